/*
 * Reports a Payamak status; Message defaults to null when not supplied.
 */
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos.Inputs;

public record PayamakResultDto(PayamakStatus Status, string? Message = null);
