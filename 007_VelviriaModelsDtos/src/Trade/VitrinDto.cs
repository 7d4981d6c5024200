/*
 * Maps a JSON response through Newtonsoft attributes: a meta block with a status code and a list
 * of orders, each with prices, discount totals and item lines. The JsonProperty names must match
 * the incoming keys exactly or those fields stay at their defaults.
 */
using Newtonsoft.Json;

namespace Velviria.Models.Dtos.Trade;
public class VitrinDto
{
    [JsonProperty("meta")]
    public VitrinMetaDto Meta { get; set; }
    [JsonProperty("data")]
    public List<VitrinDataDto> Data { get; set; }
}

public class VitrinDataDto
{
    [JsonProperty("orderId")]
    public string OrderId { get; set; }
    [JsonProperty("submittedAt")]
    public long SubmittedAt { get; set; }
    [JsonProperty("totalItemsInitialPrice")]
    public decimal TotalItemsInitialPrice { get; set; }
    [JsonProperty("finalItemsPrice")]
    public decimal FinalItemsPrice { get; set; }
    [JsonProperty("totalDiscountAmount")]
    public decimal TotalDiscountAmount { get; set; }
    [JsonProperty("items")]
    public List<VitrinItemDto> Items { get; set; }
}

public class VitrinMetaDto
{
    /// <summary>
    /// Maps the snake_case status_code key, unlike the camelCase keys used elsewhere.
    /// </summary>
    [JsonProperty("status_code")]
    public int StatusCode { get; set; }
}

public class VitrinItemDto
{
    [JsonProperty("productId")]
    public int ProductId { get; set; }
    [JsonProperty("amount")]
    public decimal Amount { get; set; }
    [JsonProperty("discountedPrice")]
    public decimal DiscountedPrice { get; set; }
}
