/*
 * Pairs a marketer entity with its optional list of persons.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos.Trade;
public class MarketerDto
{
    public TrMarketers Marketer { get; set; }
    public List<FloatPersons>? Persons { get; set; }
}
