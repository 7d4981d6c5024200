/*
 * Pairs a byte Index, so 0–255, with its string Value.
 */
namespace Velviria.Models.Dtos.Inputs;

public record VariableInput(byte Index, string Value);
