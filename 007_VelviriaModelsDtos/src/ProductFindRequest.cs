/*
 * Filters product lookups by a single id, a category or a list of ids; each is null when not
 * given.
 */
using System.Collections.Generic;
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class ProductFindRequest
    {
        public int? ProductId { get; set; }
        public int? CatId { get; set; } = null;
        public List<int> ProductIds { get; set; } = null;
    }
}
