using Velviria.Models.Entities;

namespace Velviria.Modules.Production.Data.Models;

public record CostDto(AccAccounts Account, decimal UnitPrice, string Desc);
