/*
 * Holds a date span and a contract id as an immutable record that compares by value.
 */
using System;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public record DateRange(DateTime From, DateTime Until, int ContractId);
}
