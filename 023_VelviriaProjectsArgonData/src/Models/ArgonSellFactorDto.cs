/*
 * Wraps a sell factor and lists its articles as row-numbered DTOs.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Projects.Argon.Data.Models
{
    public class ArgonSellFactorDto : SellFactorDto
    {
        public List<ArgonSellFactorArticleDto> Articles { get; set; }

        public ArgonSellFactorDto(TrSellFactors factor)
        {
            SellFactor = factor;
            // Rows come from the Select index plus one, so three articles get rows 1, 2 and 3; a
            // null Articles collection gives an empty list, not null.
            Articles = SellFactor.Articles?.Select((a, i) => new ArgonSellFactorArticleDto(a, i + 1)).ToList() ??
                       Enumerable.Empty<ArgonSellFactorArticleDto>().ToList();
        }
    }
}
