using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Modules.Trade.Data.Models.Dto;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

/// <summary>
/// Average cost prices of products, used by profit and loss and stock value reports.
/// </summary>
public interface IAvgPriceService
{
    /// <summary>
    /// Gets average prices of products for each day
    /// </summary>
    /// <returns>Dictionary of product ids and each product average for some dates</returns>
    Task<Dictionary<int, Dictionary<DateTime, decimal>>> GetProductAverages(AvgPriceRequest request, IEnumerable<ProductAvgPriceDto> articles = null);
    /// <summary>
    /// Keyed by product id, with the stock quantity as a decimal for each product.
    /// </summary>
    Task<Dictionary<int, decimal>> GetProductMojudis(AvgPriceRequest avgPriceRequest);
    /// <summary>
    /// Keyed by product id, but the average is a double here, unlike the decimal values from
    /// GetProductAverages.
    /// </summary>
    Task<Dictionary<int, double>> GetAvgPrices(AvgPriceRequest avgPriceRequest);
    /// <summary>
    /// Get Products For Correction Avg Price Report
    /// </summary>
    /// <param name="productIds">Each product for previous uses</param>
    Task<IEnumerable<AvgCorrectionDto>> GetCorrectionAvgPrices(IEnumerable<int> productIds, DateTime? from, DateTime? until);
}
