using Velviria.Models.Entities;

namespace Velviria.Projects.Solratix.Data.Dtos;

/// <summary>
/// A product a service uses, with its row number in the service's component list.
/// </summary>
public record ServiceComponentDto(int Row, AkServiceComponents Component);
