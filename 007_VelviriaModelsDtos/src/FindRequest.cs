/*
 * Holds common search parameters: an optional date range, an id, a free-text query, a parent id
 * defaulting to 0, and paging values left null when unused. DocFindRequest derives from it.
 */
using System;

namespace Velviria.Models.Dtos
{
    public class FindRequest
    {
        public DateTime? From { get; set; }
        public DateTime? Until { get; set; }
        public int Id { get; set; }
        public string Query { get; set; } = null;
        public int ParentId { get; set; } = 0;
        public int? Page { get; set; } = null;
        public int? Take { get; set; } = null;
        public int? Skip { get; set; } = null;
    }
}
