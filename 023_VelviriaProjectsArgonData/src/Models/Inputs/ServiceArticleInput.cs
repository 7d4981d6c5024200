/*
 * Holds a service line that pairs a ServiceTypes value with a quantity and a unit price, and
 * stores no total.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models.Inputs;

public record ServiceArticleInput(ServiceTypes Service, decimal Quantity, decimal UnitPrice) : IInput;
