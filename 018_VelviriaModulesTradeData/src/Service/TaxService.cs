/*
 * Builds invoice payloads for the national tax service from sale and service factors, and sends
 * them or checks their status through the TaxCollectData library. GetSellInvoice and
 * GetServiceInvoice each pick a random serial, stamp the factor's date, and generate a tax id from
 * the serial. They also convert every article line into a body DTO, sum the lines into a header,
 * and link amendments to an earlier tax id via the ins code. GetTaxApi prepares the shared
 * TaxApiService instance, whose ITaxApis is then passed to SendInvoices or GetInvoiceStatus.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Data.Utils;
using Mapster;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TaxCollectData.Library.Abstraction;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Config;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Properties;
using TaxCollectData.Library.Dto.Transfer;
using TaxCollectData.Library.Enums;

namespace Velviria.Modules.Trade.Data.Service;
public class TaxService : ITaxService
{
    /// <summary>
    /// The generator takes its arguments in a different order (client id, serial, time) than this
    /// method does.
    /// </summary>
    public string GenerateTaxId(long serial, DateTime now, string clientId) => new TaxIdGenerator(new VelviriaVerhoffProvider()).GenerateTaxId(clientId, serial, now);
    /// <summary>
    /// Maps the transaction type to the ins code: Edit gives 2, Remove gives 3, Back gives 4, and
    /// any other type gives 1. An ins of 1 marks an original invoice, which the Irtaxid lookups use
    /// to return null.
    /// </summary>
    public int GetSellIns(OldTxType txType)
    {
        if (txType == OldTxType.Edit)
            return 2;

        if (txType == OldTxType.Remove)
            return 3;

        if (txType == OldTxType.Back)
            return 4;

        return 1;
    }
    public string? GetSellIrtaxid(TrSellFactors factor, int ins)
    {
        if (ins == 1)
            return null;

        // Among the factor's tax records that succeeded, are not cancelled and have status
        // IsNotSend, the one with the highest Row is the reference. A null TaxFactors collection
        // also ends in the throw below.
        var referenceTax = factor.TaxFactors?
            .Where(a => a.IsSuccess && !a.IsCancelled && a.TaxFactorStatus == TaxFactorStatuses.IsNotSend)
            .OrderByDescending(a => a.Row)
            .FirstOrDefault();

        if (referenceTax is null)
            throw new Exception("صورتحساب مرجع یافت نشد");

        return referenceTax.TaxId;
    }
    public List<InvoiceBodyDto> GetServiceInvoiceArticles(List<TrServiceFactorArticles> articles)
    {
        // The line rate is the Tax setting plus the Avarez setting for the current fiscal year.
        // First throws if either setting is missing. For example, 0.09 plus 0.01 gives 0.10.
        var avarez = ConstValues.Settings.First(a => a.Key.Equals("Tax") && a.SaleMaliId == ConstValues.SaleMali.Id).DecimalValue;
        avarez += ConstValues.Settings.First(a => a.Key.Equals("Avarez") && a.SaleMaliId == ConstValues.SaleMali.Id).DecimalValue;
        var result = new List<InvoiceBodyDto>();
        foreach (var article in articles)
        {
            // Formatting with "0.########" and parsing back keeps at most eight fractional digits
            // before the value is used in the line math.
            var quantity = decimal.Parse(article.Quantity.ToString("0.########"));
            var price = decimal.Parse(article.Price.ToString("0.########"));
            // Only used as a flag: the article's stored Tax plus Avarez, rounded to a whole
            // number, decides whether the line is taxed at all. A stored sum below 0.5 therefore
            // counts as untaxed.
            var totalCost = Convert.ToDecimal(Convert.ToInt64(article.Tax + article.Avarez));
            // Worked example: a price of 1500.5 and a quantity of 3 give 4501.5, which rounds
            // toward negative infinity to 4501. A discount of 1 then leaves 4500, a rate of 0.10
            // gives a tax of 450, and the line total is 4950.
            var fee = Convert.ToInt64(Math.Round(price * quantity, 0, MidpointRounding.ToNegativeInfinity));
            var prdis = Convert.ToInt64(article.Discount);
            var priceAfterDiscount = fee - prdis;
            long fTax;
            if (totalCost != decimal.Zero)
            {
                var val = Convert.ToDecimal(priceAfterDiscount) * avarez;
                fTax = Convert.ToInt64(Math.Round(val, 0, MidpointRounding.ToNegativeInfinity));
            }
            else
                fTax = 0;
            var totalTax = fTax;
            var sstam = priceAfterDiscount + totalTax;

            var invoiceArticle = new InvoiceBodyDto
            {
                Sstid = article.Service.TaxCode,
                Sstt = article.Service.Name,
                Mu = article.Service?.Unit?.TaxCode,
                Am = quantity,
                Fee = price,
                Prdis = fee,
                Dis = prdis,
                Adis = priceAfterDiscount,
                Vra = totalCost == decimal.Zero ? decimal.Zero : Math.Round(avarez * 100, 0, MidpointRounding.ToZero),
                Vam = totalCost == decimal.Zero ? 0 : totalTax,
                Tsstam = sstam
            };
            result.Add(invoiceArticle);
        }
        return result;
    }
    public string? GetServiceIrtaxid(TrServiceFactors factor, int ins)
    {
        if (ins == 1)
            return null;
        // Unlike the sale lookup, this takes the latest service tax record by Id without
        // filtering, and returns null instead of throwing when none exists.
        var referenceTax = factor.TaxServiceFactors?
            .OrderByDescending(a => a.Id)
            .FirstOrDefault();

        return referenceTax?.TaxId;
    }
    public InvoiceDto GetServiceInvoice(ServiceInvoiceInput input)
    {
        var factor = input.Factor;
        // The random serial feeds both the tax id and the hex invoice number. Values from
        // 1,000,000,000 up to 9,999,999,998 produce 8 or 9 hex digits, which are padded to 10.
        var uniqId = new Random().NextInt64(1_000_000_000, 9_999_999_999);
        var date = factor.Date.Date.Add(factor.Time);

        // A removal whose factor date is more than 12 days from the current time, in either
        // direction, is stamped with the current time instead.
        if (input.TxType == OldTxType.Remove && Math.Abs((date - DateTime.Now).TotalDays) > 12)
            date = DateTime.Now;

        var now = date
            .ToTehran();

        // The Unix millisecond timestamp and the tax id are both derived from the same converted
        // time.
        var indatim = new DateTimeOffset(now).ToUnixTimeMilliseconds();
        var taxid = GenerateTaxId(uniqId, now, input.ClientId);

        var articles = GetServiceInvoiceArticles(factor.ServiceFactorArticles.ToList());

        // Sum
        var tprdis = Convert.ToInt64(articles.Sum(a => a.Prdis));
        // Header totals are sums of the per-line values. Vam is nullable here, so a null sum falls
        // back to zero before rounding.
        var tadis = Math.Round(Convert.ToDecimal(articles.Sum(a => a.Adis)), 0);
        var tdis = Convert.ToInt64(articles.Sum(a => a.Dis));
        var tbill = Convert.ToInt64(articles.Sum(a => a.Tsstam));
        var tvam = Math.Round(articles.Sum(a => a.Vam) ?? 0, MidpointRounding.AwayFromZero);

        // HasEcoCode selects type 2, which requires an economic code on the customer and later
        // decides whether Bid or Tinb is sent.
        var inty = input.HasEcoCode ? 2 : 1;
        var tinb = string.IsNullOrEmpty(factor.Customer?.Person?.EcoCode) ? null : factor.Customer?.Person?.EcoCode?.Trim();
        var bid = string.IsNullOrEmpty(factor.Customer?.Person?.NationalCode) ? null : factor.Customer?.Person?.NationalCode?.Trim();
        var bbc = string.IsNullOrEmpty(factor.Customer?.Person?.ShobeCode) ? null : factor.Customer?.Person?.ShobeCode?.Trim();
        var ins = GetSellIns(input.TxType);
        var irtaxid = GetServiceIrtaxid(factor, ins);

        // A branch code, when present after trimming, must be exactly four characters.
        if (!string.IsNullOrEmpty(bbc) && bbc.Length != 4)
            throw new InvalidOperationException("کد شعبه حتما باید 4 رقم باشد");

        if (inty == 2 && tinb == null)
            throw new InvalidOperationException("برای شخص حقوقی، کد اقتصادی تعریف نشده است");

        var header = new InvoiceHeaderDto
        {
            Inty = inty == 1 ? 2 : 1,
            Inp = 1,
            Inno = $"{uniqId:X}".PadLeft(10, '0'),
            Ins = ins,
            Tins = input.CompAcoNumber,
            Tprdis = tprdis,
            Tadis = tadis,
            Tdis = tdis,
            Tvam = tvam,
            Todam = 0,
            Tbill = tbill,
            Setm = inty == 1 ? 1 : Convert.ToBoolean(factor.IsCash) ? 1 : 2,
            Tax17 = 0,
            Indatim = indatim,
            Taxid = taxid,
            Bid = inty == 2 ? null : bid,
            Tinb = inty == 2 ? tinb : null,
            Tob = inty,
            Irtaxid = irtaxid,
            Bbc = bbc
        };

        return new InvoiceDto
        {
            Body = articles,
            Header = header,
            Payments = new List<PaymentDto>()
        };
    }
    public InvoiceDto GetSellInvoice(InvoiceInput input, TrBackOfSells? backOfSell = null)
    {
        var factor = input.Factor;
        var uniqId = new Random().NextInt64(1_000_000_000, 9_999_999_999);

        var date = factor.Date.Date.Add(factor.Time);

        if (input.TxType == OldTxType.Remove && Math.Abs((date - DateTime.Now).TotalDays) > 12)
            date = DateTime.Now;

        var now = date
            .ToTehran();

        var indatim = new DateTimeOffset(now).ToUnixTimeMilliseconds();
        var taxid = GenerateTaxId(uniqId, now, input.ClientId);

        // Returned quantities from the back-of-sell record are subtracted from each sale line
        // before pricing.
        var articles = GetSellInvoiceArticles(factor.Articles.ToList(), backOfSell?.Articles?.ToList());

        // Sum
        var tprdis = Convert.ToInt64(articles.Sum(a => a.Prdis));
        var tvam = Convert.ToInt64(articles.Sum(a => a.Vam));
        var ins = GetSellIns(input.TxType);
        var tdis = Convert.ToInt64(articles.Sum(a => a.Dis));

        // In the sale path, the person type decides the type, while the header's Inty depends only
        // on whether an economic code is present.
        var inty = input.PersonType == PersonTypes.Person ? 1 : 2;
        var tinb = string.IsNullOrEmpty(factor.Customer?.Person?.EcoCode) ? null : factor.Customer?.Person?.EcoCode?.Trim();
        var bid = string.IsNullOrEmpty(factor.Customer?.Person?.NationalCode) ? null : factor.Customer?.Person?.NationalCode?.Trim();
        var bbc = string.IsNullOrEmpty(factor.Customer?.Person?.ShobeCode) ? null : factor.Customer?.Person?.ShobeCode?.Trim();

        if (!string.IsNullOrEmpty(bbc) && bbc.Length != 4)
            throw new InvalidOperationException("کد شعبه حتما باید 4 رقم باشد");

        if (inty == 2 && tinb == null)
            throw new InvalidOperationException("برای شخص حقوقی، کد اقتصادی تعریف نشده است");


        var header = new InvoiceHeaderDto
        {
            Inty = string.IsNullOrEmpty(tinb) ? 2 : 1,
            Inp = 1,
            Inno = $"{uniqId:X}".PadLeft(10, '0'),
            Ins = ins,
            Tins = input.CompAcoNumber,
            Tprdis = tprdis,
            Tadis = Convert.ToInt64(Math.Round(Convert.ToDecimal(articles.Sum(a => a.Adis)), 0)),
            Tdis = tdis,
            Tvam = tvam,
            Todam = 0,
            Tbill = Convert.ToInt64(articles.Sum(a => a.Tsstam)),
            Setm = inty == 1 ? 1 : Convert.ToBoolean(factor.IsCash) ? 1 : 2,
            Tax17 = 0,
            Indatim = indatim,
            Taxid = taxid,
            Bid = bid,
            Tinb = tinb,
            Tob = inty,
            Irtaxid = GetSellIrtaxid(factor, ins),
            Bbc = bbc
        };

        return new InvoiceDto
        {
            Body = articles,
            Header = header
        };
    }
    public List<InvoiceBodyDto> GetSellInvoiceArticles(List<TrSellFactorArticles> articles, List<TrBackOfSellArticles>? backOfSellArticles)
    {
        var avarez = ConstValues.Settings.First(a => a.Key.Equals("Tax") && a.SaleMaliId == ConstValues.SaleMali.Id).DecimalValue;
        avarez += ConstValues.Settings.First(a => a.Key.Equals("Avarez") && a.SaleMaliId == ConstValues.SaleMali.Id).DecimalValue;

        var result = new List<InvoiceBodyDto>();

        foreach (var article in articles)
        {

            // Only the first returned line matching the article's id is subtracted. Lines with no
            // return keep their full quantity.
            var backQuantity = backOfSellArticles?.FirstOrDefault(a => a.SellFactorArticleId == article.Id)?.Quantity ?? 0;

            // Uses the same rounding, rate and flag rules as the service lines, but with the net
            // quantity after returns.
            var quantity = decimal.Parse((article.Quantity - backQuantity).ToString("0.########"));
            var price = decimal.Parse(article.Price.ToString("0.########"));
            var totalCost = Convert.ToDecimal(Convert.ToInt64(article.Tax + article.Avarez));
            var fee = Convert.ToInt64(Math.Round(price * quantity, 0, MidpointRounding.ToNegativeInfinity));
            var prdis = Convert.ToInt64(article.Discount);
            var priceAfterDiscount = fee - prdis;

            long fTax;
            if (totalCost != decimal.Zero)
            {
                var val = Convert.ToDecimal(priceAfterDiscount) * avarez;
                fTax = Convert.ToInt64(Math.Round(val, 0, MidpointRounding.ToNegativeInfinity));
            }
            else
                fTax = 0;
            var totalTax = fTax;
            var sstam = priceAfterDiscount + totalTax;

            var invoiceArticle = new InvoiceBodyDto
            {
                Sstid = article.Product.TaxCode,
                Sstt = article.Product.Name,
                Mu = article.Product.BaseUnit.TaxCode,
                Am = quantity,
                Fee = price,
                Prdis = fee,
                Dis = prdis,
                Adis = priceAfterDiscount,
                Vra = totalCost == decimal.Zero ? decimal.Zero : Math.Round(avarez * 100, 0, MidpointRounding.ToZero),
                Vam = totalCost == decimal.Zero ? 0 : totalTax,
                Tsstam = sstam
            };

            result.Add(invoiceArticle);
        }

        return result;
    }
    public ITaxApis GetTaxApi(string memberId, string privateKey)
    {
        // Line breaks are stripped from the key so that a multi-line key becomes a single line
        // before it is given to the signatory config.
        privateKey = privateKey
            .Trim()
            .Replace("\n", "")
            .Replace("\r", "")
            .Trim();

        // Initializes the shared singleton and returns its TaxApis. Every caller of this method
        // therefore works with that same library instance.
        TaxApiService.Instance.Init(memberId, new SignatoryConfig(privateKey, null), new NormalProperties(ClientType.Dongle, ""), "https://tp.tax.gov.ir/req/api/");
        return TaxApiService.Instance.TaxApis;
    }
    public async Task<List<PacketResponse>> SendInvoices(List<InvoiceDto> factors, ITaxApis taxApi)
    {
        var result = new List<PacketResponse>();
        // Server information is fetched before the token is requested and before sending. Failures
        // from the token request are ignored and sending still proceeds.
        await taxApi.GetServerInformationAsync();

        try
        {
            await taxApi.RequestTokenAsync();
        }
        catch (Exception)
        {
        }

        // The JSON round trip gives the library a separate list of invoice objects built from the
        // caller's list.
        var invoice = JsonConvert.DeserializeObject<List<InvoiceDto>>(JsonConvert.SerializeObject(factors));
        var response = await taxApi.SendInvoicesAsync(invoice);


        // An empty list is returned when the response has no results, and any errors are only
        // written to the console.
        if (response?.Body?.Result is not null && response.Body.Result.Any())
        {
            Console.WriteLine("success send invoice, response" + response.Body.Result?.ToString());
            result = response.Body.Result.ToList();
        }
        else
        {
            Console.WriteLine(response?.Body?.Errors);
        }

        return result;
    }
    public async Task<List<InquiryResultModel>> GetInvoiceStatus(List<string> references, ITaxApis taxApi)
    {
        // Follows the same order as sending, but here a failed token request propagates to the
        // caller.
        await taxApi.GetServerInformationAsync();

        await taxApi.RequestTokenAsync();

        return await taxApi.InquiryByReferenceIdAsync(references);
    }
}
