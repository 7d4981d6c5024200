using Velviria.Models.Entities;

namespace Velviria.Projects.Solratix.Data.Dtos;

/// <summary>
/// A record that represents a service for skin care.
/// </summary>
/// <param name="Row">The row number of the service.</param>
/// <param name="Service">The skin care service.</param>
public record SkinServiceDto(int Row, AkTurnServices Service);
