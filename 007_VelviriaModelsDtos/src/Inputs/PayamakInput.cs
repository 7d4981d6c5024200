/*
 * Holds one Payamak request: company, pattern type, indexed variables, destination and person id.
 */
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;

namespace Velviria.Models.Dtos.Inputs;

public record PayamakInput(string CompanyName, PatternTypes PatternType, List<VariableInput> Variables, string Destination, int PersonId);
