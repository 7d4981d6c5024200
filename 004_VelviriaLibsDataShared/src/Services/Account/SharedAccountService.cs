/*
 * Turns trade factors (sell, service, warehouse, buy and back-of-buy) into accounting documents
 * and keeps those documents in step when a factor is edited or removed, alongside thin
 * pass-throughs to the account repository. For each factor kind, a private converter builds the
 * debtor and creditor articles. An Add method wraps those articles in a new final, automatic
 * AccDocs linked back to the factor through a DocReferences entry, and an Update method finds the
 * linked doc, replaces its Children and saves it again. Factor removal sets IsDeleted on the
 * linked doc and saves it through UpdateDoc, and most update and remove paths refuse a doc whose
 * MergingDocId is zero or more. The current user and SaleMali are read from ConstValues, so those
 * must be set before any document is built.
 */
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.Account;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Models.Dtos;
using Models.Dtos.Accountant;
using Models.Entities;
using Models.Enums.Entities;
using Trade.Contracts;
using Contracts;
using Models.Dtos.Common.Response;

public class SharedAccountService : ISharedAccountService
{
    /// <summary>
    /// Repository behind every read and write; the service holds no other state between calls
    /// besides this and the trade service.
    /// </summary>
    private readonly ISharedAccountRepository repo;
    /// <summary>
    /// Supplies the product category list (GetCats) that the converters walk to find the account
    /// for each product.
    /// </summary>
    private readonly ISharedTradeServices tradeService;

    public SharedAccountService(ISharedAccountRepository repo, ISharedTradeServices tradeService)
    {
        this.repo = repo;
        this.tradeService = tradeService;
    }

    public async Task<AccDocs?> GetDoc(int docId)
    {
        return await repo.GetDocById(docId);
    }

    public async Task<IEnumerable<FloatGroupAccounts>> GetAllGroupAccounts()
    {
        return await repo.GetAllGroupAccounts();
    }

    /// <summary>
    /// Soft-deletes the doc linked to a receive factor by setting IsDeleted and saving it; a
    /// missing doc is ignored, and MergingDocId is not consulted on this path.
    /// </summary>
    public void RemoveReceiveDoc(int receiveId)
    {
        var doc = repo.GetDocFromReference(DocReferenceTypes.ReceiveFactor, receiveId);
        if (doc is null) return;
        doc.IsDeleted = true;
        UpdateDoc(doc);
    }

    /// <summary>
    /// Same soft delete as RemoveReceiveDoc, keyed on the PaymentFactor reference type.
    /// </summary>
    public void RemovePaymentDoc(int paymentId)
    {
        var doc = repo.GetDocFromReference(DocReferenceTypes.PaymentFactor, paymentId);
        if (doc is null) return;
        doc.IsDeleted = true;
        UpdateDoc(doc);
    }

    public async Task<IEnumerable<DocDto>> GetDocs(DocFindRequest request)
    {
        return await repo.GetDocs(request);
    }

    /// <summary>
    /// Wraps the repository's account list in a success ListResponseBase; withCode is passed
    /// through unchanged and defaults to true.
    /// </summary>
    public async Task<ListResponseBase<AccountDto>> GetRawAccountsWithParent(bool withCode = true)
    {
        var res = await repo.GetRawAccountsWithParent(withCode);
        return ListResponseBase<AccountDto>.Success(res);
    }

    public async Task<IEnumerable<AccTankhah>> GetTankhahItems()
    {
        return await repo.GetTankhahItems();
    }

    #region Sell

    /// <summary>
    /// Builds the articles of a sell doc. Each sell article yields a debtor line on the selected
    /// Kala account and a matching creditor line on its category's account, both valued at average
    /// price times quantity. Optional tax/avarez, discount, cost and extra lines follow, then a
    /// creditor line on the selected Sell account for the summed TotalPrice and a debtor line on
    /// sellAccount carrying the floats. First throws InvalidOperationException when a required
    /// selected-account type is not configured.
    /// </summary>
    private async Task<ICollection<AccDocArticles>> ConvertSellFactorArticlesToDocArticles(TrSellFactors sellFactor,
        AccAccounts sellAccount,
        IEnumerable<FloatDocArticles> floats,
        Dictionary<int, double> avgPrices)
    {
        var sellArticles = sellFactor.Articles.ToList();
        var selectedAccounts = await repo.GetSelectedAccounts();
        var docArticles = new List<AccDocArticles>();
        var selectedSellAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Sell)
            .Account;
        var selectedKalaAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Kala)
            .Account;
        var cats = tradeService.GetCats();
        // The customer name comes from the loaded Customer navigation and, when that is empty,
        // from a person lookup by CustomerId. It can still end up null, which then renders as
        // empty text in the descriptions.
        var customerName = sellFactor?.Customer?.Name;
        if (string.IsNullOrEmpty(customerName))
        {
            var person = await repo.GetPerson(sellFactor.CustomerId);
            customerName = person?.Name;
        }
        foreach (var sellArticle in sellArticles)
        {
            // A product missing from avgPrices is valued at zero, so both lines of its pair get
            // Amount 0. For example, avgPrice 2.5 with Quantity 4 gives 10 on each line.
            var avgPrice = 0.0;
            if (avgPrices.ContainsKey(sellArticle.ProductId))
            {
                avgPrice = avgPrices[sellArticle.ProductId];
            }
            docArticles.Add(new AccDocArticles
            {
                Account = selectedKalaAccount,
                Amount = Convert.ToDecimal(avgPrice) * sellArticle.Quantity,
                CreatedAt = DateTime.Now,
                Desc = $"فروش {sellArticle.Quantity} {sellArticle.Product?.Name} به {customerName}",
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Debtor,
            });
            // This is the creditor half of the pair. Its account comes from the product's category
            // through GetCatAccountId, so Product must be loaded here, since its CatId is read
            // directly.
            docArticles.Add(new AccDocArticles
            {
                AccountId = GetCatAccountId(sellArticle.Product.CatId),
                Amount = Convert.ToDecimal(avgPrice) * sellArticle.Quantity,
                CreatedAt = DateTime.Now,
                Desc = $"فروش {sellArticle.Quantity} {sellArticle.Product?.Name} به {customerName}",
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Creditor
            });
        }

        // One combined creditor line on the TaxAvarezDue account, summing Avarez and Tax over all
        // articles. It is added only when at least one article has either value above zero.
        if (sellArticles.Any(a => a.Avarez > 0 || a.Tax > 0))
        {
            docArticles.Add(new AccDocArticles
            {
                Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.TaxAvarezDue)
                    .Account,
                Amount = sellArticles.Sum(a => a.Avarez) + sellArticles.Sum(a => a.Tax),
                CreatedAt = DateTime.Now,
                Desc = $"مالیات و عوارض فاکتور فروش شماره {sellFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Creditor,
                UserId = ConstValues.User.Id
            });
        }

        // Discount becomes a debtor line on DiscountIssuedInSales covering per-article discounts
        // plus the factor-level Discount. For example, article discounts of 3 and 2 with a factor
        // Discount of 5 give 10.
        if (sellArticles.Any(a => a.Discount > 0) || sellFactor.Discount > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account =
                    selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.DiscountIssuedInSales)
                        .Account,
                Amount = sellArticles.Sum(a => a.Discount) + sellFactor.Discount,
                CreatedAt = DateTime.Now,
                Desc = $"تخفیف فاکتور فروش شماره {sellFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Debtor,
                UserId = ConstValues.User.Id
            });
        }

        // Cost becomes a creditor line on the CostSell account, added only when it is positive.
        if (sellFactor.Cost > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.CostSell).Account,
                Amount = sellFactor.Cost,
                CreatedAt = DateTime.Now,
                Desc = $"بابت هزینه فاکتور فروش {sellFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Creditor,
            });
        }

        // Extra likewise becomes a creditor line, on the AddSell account, only when positive.
        if (sellFactor.Extra > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.AddSell).Account,
                Amount = sellFactor.Extra,
                CreatedAt = DateTime.Now,
                Desc = $"بابت اضافات فاکتور فروش {sellFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Creditor,
            });
        }

        // Creditor line on the selected Sell account for the gross sum of article TotalPrice
        // values.
        docArticles.Add(new AccDocArticles
        {
            Account = selectedSellAccount,
            Amount = sellFactor.Articles.Sum(a => a.TotalPrice),
            CreatedAt = DateTime.Now,
            Desc = "فروش  به " + customerName,
            Row = docArticles.Count + 1,
            UserId = ConstValues.User.Id,
            Type = ArticleNature.Creditor,
        });
        // Debtor line on the caller's sellAccount, the only line in this doc that carries the
        // floats. Its Amount is the FinalPrice sum plus Cost and Extra minus the factor Discount.
        // For example, FinalPrice 100 and 50, Cost 10, Extra 5 and Discount 20 give 145.
        docArticles.Add(new AccDocArticles
        {
            Account = sellAccount,
            FloatDocArticles = floats.ToList(),
            Amount = sellFactor.Articles.Sum(a => a.FinalPrice) + sellFactor.Cost + sellFactor.Extra -
                     sellFactor.Discount,
            CreatedAt = DateTime.Now,
            Desc = "فروش  به " + customerName,
            Row = docArticles.Count + 1,
            UserId = ConstValues.User.Id,
            Type = ArticleNature.Debtor
        });
        // OrderBy is stable, so the articles are grouped by the underlying ArticleNature value
        // while keeping insertion order inside each group. Row is then renumbered 1..n to match
        // the new order, replacing the provisional Count + 1 values set while building.
        docArticles = docArticles.OrderBy(a => a.Type).ToList();
        docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
        return docArticles;
        
        // Walks up the category tree from catId until it reaches a category with a positive
        // RelatedAccountId, then returns that id. Single throws unless exactly one category has
        // the id, and reaching a category with neither an account nor a ParentCatId throws on
        // .Value. For example, a leaf with RelatedAccountId 0 whose parent has 12 yields 12.
        int GetCatAccountId(int catId)
        {
            var cat = cats.Single(a => a.Id == catId);
            if (cat.RelatedAccountId <= 0 || cat.RelatedAccountId == null)
                return GetCatAccountId(cat.ParentCatId.Value);
            return cat.RelatedAccountId.Value;
        }
    }

    /// <summary>
    /// Unlike the removers that return a Response, this one skips a missing or merged doc
    /// (MergingDocId zero or more) silently.
    /// </summary>
    public void RemoveServiceSellDoc(TrServiceFactors serviceFactor)
    {
        var doc = repo.GetDocFromReference(DocReferenceTypes.ServiceFactor, serviceFactor.Id);
        if (doc is null || doc.MergingDocId >= 0) return;
        doc.IsDeleted = true;
        UpdateDoc(doc);
    }

    public AccDocs? GetServiceDoc(int serviceFactorId)
    {
        return repo.GetDocFromReference(DocReferenceTypes.ServiceFactor, serviceFactorId);
    }

    /// <summary>
    /// Builds the articles of a service sell doc. Each article becomes one creditor line on its
    /// service's own AccountId at TotalPrice, followed by optional tax/avarez and discount lines
    /// and a closing debtor line on sellAccount at the FinalPrice sum with the floats attached.
    /// There is no Kala/category pair, no factor-level Discount, Cost or Extra, and no line on the
    /// selected Sell account.
    /// </summary>
    private async Task<ICollection<AccDocArticles>> ConvertServiceFactorArticlesToDocArticles(
        TrServiceFactors serviceFactor,
        AccAccounts sellAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var sellArticles = serviceFactor.ServiceFactorArticles.ToList();
        var selectedAccounts = await repo.GetSelectedAccounts();
        var docArticles = new List<AccDocArticles>();
        var selectedSellAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Sell)
            .Account;
        var selectedKalaAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Kala)
            .Account;
        var cats = tradeService.GetCats();
        var customerName = serviceFactor?.Customer?.Name;
        if (string.IsNullOrWhiteSpace(customerName))
        {
            var person = await repo.GetPerson(serviceFactor.CustomerId);
            customerName = person?.Name;
        }
        foreach (var sellArticle in sellArticles)
        {
            // An article's own Desc is used when it has text; otherwise the generated text
            // applies. Service must be loaded, because AccountId is read from it directly.
            docArticles.Add(new AccDocArticles
            {
                AccountId = sellArticle.Service.AccountId,
                Amount = sellArticle.TotalPrice,
                CreatedAt = DateTime.Now,
                Desc = string.IsNullOrEmpty(sellArticle.Desc) ? $"فروش {sellArticle.Quantity} {sellArticle.Service?.Name} به {customerName}" : sellArticle.Desc,
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Creditor
            });
        }

        if (sellArticles.Any(a => a.Avarez > 0 || a.Tax > 0))
        {
            docArticles.Add(new AccDocArticles
            {
                Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.TaxAvarezDue)
                    .Account,
                Amount = sellArticles.Sum(a => a.Avarez) + sellArticles.Sum(a => a.Tax),
                CreatedAt = DateTime.Now,
                Desc = $"مالیات و عوارض فاکتور خدمات شماره {serviceFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Creditor,
                UserId = ConstValues.User.Id
            });
        }

        // Only per-article discounts are summed here; the service factor contributes no discount
        // of its own.
        if (sellArticles.Any(a => a.Discount > 0))
        {
            docArticles.Add(new AccDocArticles
            {
                Account =
                    selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.DiscountIssuedInSales)
                        .Account,
                Amount = sellArticles.Sum(a => a.Discount),
                CreatedAt = DateTime.Now,
                Desc = $"تخفیف فاکتور خدمات شماره {serviceFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Debtor,
                UserId = ConstValues.User.Id
            });
        }

        // The debtor total is the FinalPrice sum; for example, two services with FinalPrice 80 and
        // 40 give 120. Its description is built from the factor Desc rather than the customer
        // name.
        docArticles.Add(new AccDocArticles
        {
            Account = sellAccount,
            FloatDocArticles = floats.ToList(),
            Amount = serviceFactor.ServiceFactorArticles.Sum(a => a.FinalPrice),
            CreatedAt = DateTime.Now,
            Desc = "خدمات - " + serviceFactor.Desc,
            Row = docArticles.Count + 1,
            UserId = ConstValues.User.Id,
            Type = ArticleNature.Debtor
        });
        // Same stable regrouping by ArticleNature and 1..n renumbering as in the sell converter.
        docArticles = docArticles.OrderBy(a => a.Type).ToList();
        docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
        return docArticles;
    }

    #endregion

    #region Warehouse

    public AccDocs? GetWarehouseDoc(int warehouseFactorId)
    {
        return repo.GetDocFromReference(DocReferenceTypes.Warehouse, warehouseFactorId);
    }

    /// <summary>
    /// Rebuilds the articles of an existing warehouse doc. The doc is taken from the factor's
    /// loaded DocReference navigation rather than looked up by id, so that navigation must be
    /// loaded. A missing or merged doc returns a Failure with nothing changed. Otherwise the new
    /// Desc embeds the sum of creditor amounts, and the doc is saved through UpdateDoc.
    /// </summary>
    public async Task<Response<AccDocs>> UpdateWarehouseDoc(TrWarehouseFactors warehouseFactor,
        AccAccounts warehouseAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var preDoc = warehouseFactor?.DocReference?.Doc;
        if (preDoc is null) return Response<AccDocs>.Failure(ResponseStatus.Error, "سند این فاکتور یافت نشد");
        if (preDoc.MergingDocId >= 0)
        {
            return Response<AccDocs>.Failure(ResponseStatus.Error,
                "امکان ویرایش حواله هایی که سند آنها ادغام شده اند وجود ندارد");
        }

        var customerName = warehouseFactor?.Customer?.Name;
        // The person lookup runs only when CustomerId has a value; with no customer, the name
        // stays null and prints as empty text.
        if (string.IsNullOrWhiteSpace(customerName) && warehouseFactor.CustomerId != null)
        {
            var person = await repo.GetPerson((int)warehouseFactor.CustomerId);
            customerName = person?.Name;
        }

        // Children is replaced with a new collection from the converter rather than edited in
        // place.
        preDoc.Children = await ConvertWarehouseFactorArticlesToDocArticles(warehouseFactor, warehouseAccount, floats);
        preDoc.Desc =
            $"حواله {preDoc.Children.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount)} به {customerName}";
        preDoc.DocDate = warehouseFactor.Date;
        return Response<AccDocs>.Success(UpdateDoc(preDoc));
    }

    /// <summary>
    /// Creates and inserts a new doc for a warehouse factor, with Cat DocCats.ManagerAccount,
    /// status Final and IsAuto true. UId is one above the latest UId for the current SaleMali, so a
    /// latest of 41 gives 42. The Warehouse reference entry is what lets GetWarehouseDoc find this
    /// doc later.
    /// </summary>
    public async Task<AccDocs> AddWarehouseFactorDoc(TrWarehouseFactors warehouseFactor,
        AccAccounts warehouseAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var warehouseArticles = warehouseFactor.WarehouseFactorArticles.ToList();
        var docArticles =
            await ConvertWarehouseFactorArticlesToDocArticles(warehouseFactor, warehouseAccount, floats);

        var doc = new AccDocs
        {
            Cat = DocCats.ManagerAccount,
            Children = docArticles.ToList(),
            UserId = ConstValues.User.Id,
            CreatedAt = DateTime.Now,
            Desc = $"حواله انبار فاکتور {warehouseFactor.UId} - {warehouseFactor.Desc}",
            DocDate = warehouseFactor.Date,
            SaleMaliId = ConstValues.SaleMali.Id,
            UId = GetLatestDocUId() + 1,
            User = ConstValues.User,
            Status = DocStatus.Final,
            IsAuto = true,
            DocReferences = new List<AccDocReferences>
            {
                new()
                {
                    WarehouseFactorId = warehouseFactor.Id,
                    DocReferenceType = DocReferenceTypes.Warehouse
                }
            }
        };
        return AddDoc(doc);
    }

    /// <summary>
    /// Hands the doc straight to repo.RemoveDoc, with no reference lookup and no MergingDocId
    /// check.
    /// </summary>
    public void RemoveDoc(AccDocs preDoc)
    {
        repo.RemoveDoc(preDoc);
    }

    /// <summary>
    /// Builds a warehouse doc's articles in pairs: a debtor line on warehouseAccount and a creditor
    /// line on the product category's account, both at Price times Quantity. For example, Price 15
    /// with Quantity 3 gives 45 on each line. No selected accounts are read, and each warehouse
    /// article adds exactly two equal lines, so the result balances.
    /// </summary>
    private async Task<ICollection<AccDocArticles>> ConvertWarehouseFactorArticlesToDocArticles(
        TrWarehouseFactors warehouseFactor,
        AccAccounts warehouseAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var warehouseArticles = warehouseFactor.WarehouseFactorArticles.ToList();
        var docArticles = new List<AccDocArticles>();
        var cats = tradeService.GetCats();
        var customerName = warehouseFactor?.Customer?.Name;
        if (string.IsNullOrWhiteSpace(customerName) && warehouseFactor.CustomerId != null)
        {
            var person = await repo.GetPerson((int)warehouseFactor.CustomerId);
            customerName = person?.Name;
        }

        foreach (var warehouseArticle in warehouseArticles)
        {
            // Each debtor line gets its own new FloatDocArticles copies holding only FloatGroupId
            // and FloatItemId, so no float object is shared between articles. When floats is null
            // or empty, the value is null instead.
            docArticles.Add(new AccDocArticles
            {
                Account = warehouseAccount,
                Amount = warehouseArticle.Price * warehouseArticle.Quantity,
                CreatedAt = DateTime.Now,
                Desc =
                    $"حواله انبار {warehouseArticle.Quantity} {warehouseArticle.Product.Name} به {customerName}",
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Debtor,
                FloatDocArticles = floats is not null && floats.Count() > 0 ? floats.Select(a => new FloatDocArticles
                {
                    FloatGroupId = a.FloatGroupId,
                    FloatItemId = a.FloatItemId
                }).ToList() : null,
            });
            docArticles.Add(new AccDocArticles
            {
                AccountId = GetCatAccountId(warehouseArticle.Product.CatId),
                Amount = warehouseArticle.Price * warehouseArticle.Quantity,
                CreatedAt = DateTime.Now,
                Desc =
                    $"حواله انبار  {warehouseArticle.Quantity} {warehouseArticle.Product.Name} به {customerName}",
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Creditor
            });
        }

        // Same stable regrouping by ArticleNature and 1..n renumbering as the other converters.
        docArticles = docArticles.OrderBy(a => a.Type).ToList();
        docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
        return docArticles;

        // Same category walk as in the sell converter: it climbs ParentCatId until a positive
        // RelatedAccountId is found.
        int GetCatAccountId(int catId)
        {
            var cat = cats.Single(a => a.Id == catId);
            if (cat.RelatedAccountId <= 0 || cat.RelatedAccountId == null)
                return GetCatAccountId(cat.ParentCatId.Value);
            return cat.RelatedAccountId.Value;
        }
    }

    /// <summary>
    /// Soft-deletes a warehouse doc. A missing or merged doc (MergingDocId zero or more) returns a
    /// Failure and nothing is saved. Otherwise IsDeleted is set, and the saved doc comes back as
    /// Success.
    /// </summary>
    public Response<AccDocs> RemoveWarehouseFactorDoc(TrWarehouseFactors warehouseFactor)
    {
        var doc = GetWarehouseDoc(warehouseFactor.Id);
        if (doc is null) return Response<AccDocs>.Failure(ResponseStatus.Error, "سند این فاکتور یافت نشد");
        if (doc.MergingDocId >= 0)
        {
            return Response<AccDocs>.Failure(ResponseStatus.Error,
                "امکان حذف فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
        }

        doc.IsDeleted = true;
        return Response<AccDocs>.Success(UpdateDoc(doc));
    }

    /// <summary>
    /// Creates a service sell doc with Cat SellServiceFactor, linked through a ServiceFactor
    /// reference. Desc takes the factor's own Desc when it has text and falls back to the generated
    /// text when it is empty. UId follows the same latest-plus-one rule as the other Add methods.
    /// </summary>
    public async Task<AccDocs> AddServiceDoc(TrServiceFactors serviceFactor,
        AccAccounts sellAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var sellArticles = serviceFactor.ServiceFactorArticles.ToList();
        var docArticles =
            (await ConvertServiceFactorArticlesToDocArticles(serviceFactor, sellAccount, floats)).ToList();

        var doc = new AccDocs
        {
            Cat = DocCats.SellServiceFactor,
            Children = docArticles,
            UserId = ConstValues.User.Id,
            CreatedAt = DateTime.Now,
            Desc = string.IsNullOrEmpty(serviceFactor.Desc)
                ? $"فروش فاکتور {serviceFactor.UId} - {serviceFactor.Desc}"
                : serviceFactor.Desc,
            DocDate = serviceFactor.Date,
            SaleMaliId = ConstValues.SaleMali.Id,
            UId = GetLatestDocUId() + 1,
            User = ConstValues.User,
            Status = DocStatus.Final,
            IsAuto = true,
            DocReferences = new List<AccDocReferences>
            {
                new()
                {
                    ServiceFactorId = serviceFactor.Id, DocReferenceType = DocReferenceTypes.ServiceFactor
                }
            }
        };
        return AddDoc(doc);
    }

    /// <summary>
    /// When no doc is linked yet, this creates one through AddServiceDoc, so the same call serves
    /// both a first save and an edit. An existing merged doc returns a Failure. Otherwise Children
    /// is rebuilt and, when the factor Desc is empty, Desc embeds the creditor total; for example,
    /// creditor lines of 120 and 12 give 132.
    /// </summary>
    public async Task<Response<AccDocs>> UpdateServiceDoc(TrServiceFactors serviceFactor,
        AccAccounts sellAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var preDoc = GetServiceDoc(serviceFactor.Id);
        if (preDoc is null)
            preDoc = await AddServiceDoc(serviceFactor, sellAccount, floats);
        else
        {
            if (preDoc.MergingDocId >= 0)
            {
                return Response<AccDocs>.Failure(ResponseStatus.Error,
                    "امکان ویرایش فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
            }

            var customerName = serviceFactor?.Customer?.Name;
            if (string.IsNullOrWhiteSpace(customerName))
            {
                var person = await repo.GetPerson(serviceFactor.CustomerId);
                customerName = person?.Name;
            }

            preDoc.Children = await ConvertServiceFactorArticlesToDocArticles(serviceFactor, sellAccount, floats);
            preDoc.Desc = string.IsNullOrEmpty(serviceFactor.Desc)
                ? $"فروش {preDoc.Children.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount)} به {customerName}"
                : serviceFactor.Desc;
            preDoc.DocDate = serviceFactor.Date;
            preDoc = UpdateDoc(preDoc);
        }

        return Response<AccDocs>.Success(preDoc);
    }

    /// <summary>
    /// Creates a sell doc with Cat SellFactor from the sell converter; avgPrices is passed through
    /// to value the Kala/category pairs.
    /// </summary>
    public async Task<AccDocs> AddSellDoc(TrSellFactors sellFactor, AccAccounts sellAccount,
        IEnumerable<FloatDocArticles> floats,
        Dictionary<int, double> avgPrices)
    {
        var sellArticles = sellFactor.Articles.ToList();
        var docArticles =
            (await ConvertSellFactorArticlesToDocArticles(sellFactor, sellAccount, floats, avgPrices)).ToList();

        var doc = new AccDocs
        {
            Cat = DocCats.SellFactor,
            Children = docArticles,
            UserId = ConstValues.User.Id,
            CreatedAt = DateTime.Now,
            Desc = $"فروش فاکتور {sellFactor.UId} - {sellFactor.Desc}",
            DocDate = sellFactor.Date,
            SaleMaliId = ConstValues.SaleMali.Id,
            UId = GetLatestDocUId() + 1,
            User = ConstValues.User,
            Status = DocStatus.Final,
            IsAuto = true,
            DocReferences = new List<AccDocReferences>
            {
                new()
                {
                    SellFactorId = sellFactor.Id, DocReferenceType = DocReferenceTypes.SellFactor
                }
            }
        };
        return AddDoc(doc);
    }

    /// <summary>
    /// Follows the same create-or-rebuild flow as UpdateServiceDoc, except that Desc is always
    /// regenerated from the creditor total and the customer name. For example, creditor lines of 40
    /// (category), 130 (Sell) and 10 (tax) give 180 in the description.
    /// </summary>
    public async Task<Response<AccDocs>> UpdateSellDoc(TrSellFactors sellFactor, AccAccounts sellAccount,
        IEnumerable<FloatDocArticles> floats,
        Dictionary<int, double> avgPrices)
    {
        var preDoc = GetSellDoc(sellFactor.Id);
        if (preDoc is null)
            preDoc = await AddSellDoc(sellFactor, sellAccount, floats, avgPrices);
        else
        {
            if (preDoc.MergingDocId >= 0)
            {
                return Response<AccDocs>.Failure(ResponseStatus.Error,
                    "امکان ویرایش فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
            }
            var customerName = sellFactor?.Customer?.Name;
            if (string.IsNullOrWhiteSpace(customerName))
            {
                var person = await repo.GetPerson(sellFactor.CustomerId);
                customerName = person?.Name;
            }
            
            preDoc.Children =
                await ConvertSellFactorArticlesToDocArticles(sellFactor, sellAccount, floats, avgPrices);
            preDoc.Desc =
                $"فروش {preDoc.Children.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount)} به {customerName}";
            preDoc.DocDate = sellFactor.Date;
            preDoc = UpdateDoc(preDoc);
        }

        return Response<AccDocs>.Success(preDoc);
    }

    public async Task<ListResponseBase<FloatGroupAccounts>> GetFloatGroupAccounts()
    {
        return ListResponseBase<FloatGroupAccounts>.Success(await repo.GetFloatGroupAccounts());
    }

    public async Task<ListResponseBase<FloatItemGroupDto>> GetFloatItemGroupDtos()
    {
        return ListResponseBase<FloatItemGroupDto>.Success(await repo.GetFloatItemGroupDtos());
    }

    public AccDocs? GetDocFromReference(DocReferenceTypes referenceType, int refId)
    {
        return repo.GetDocFromReference(referenceType, refId);
    }

    /// <summary>
    /// Every write to an existing doc in this service, including the soft deletes, goes through
    /// here.
    /// </summary>
    public AccDocs UpdateDoc(AccDocs doc)
    {
        return repo.UpdateDoc(doc);
    }

    /// <summary>
    /// Without an argument, the current ConstValues.SaleMali is used, so UIds are counted per
    /// SaleMali.
    /// </summary>
    public int GetLatestDocUId(int? saleMaliId = null)
    {
        return repo.GetLatestDocUId(saleMaliId ?? ConstValues.SaleMali.Id);
    }

    public AccDocs? GetSellDoc(int sellFactorId)
    {
        return repo.GetDocFromReference(DocReferenceTypes.SellFactor, sellFactorId);
    }

    /// <summary>
    /// The single insert point for every Add method; it returns whatever repo.InsertDoc returns.
    /// </summary>
    public AccDocs AddDoc(AccDocs doc)
    {
        return repo.InsertDoc(doc);
    }

    public async Task<IEnumerable<AccSelectedAccounts>> GetAllSelectedAccounts()
    {
        return await repo.GetSelectedAccounts();
    }

    #endregion

    #region Buy

    /// <summary>
    /// Back-of-buy docs are linked and looked up under DocReferenceTypes.BackfOfBuy, the same type
    /// that AddBackOfBuyDoc writes.
    /// </summary>
    public AccDocs? GetBackOfBuyDoc(int backOfBuyId)
    {
        return repo.GetDocFromReference(DocReferenceTypes.BackfOfBuy, backOfBuyId);
    }

    /// <summary>
    /// Soft-deletes a buy doc. A missing or merged doc returns a Failure; otherwise IsDeleted is
    /// set and the saved doc is returned as Success.
    /// </summary>
    public Response<AccDocs> RemoveBuyDoc(TrBuyFactors buyFactor)
    {
        var doc = GetBuyDoc(buyFactor.Id);
        if (doc is null) return Response<AccDocs>.Failure(ResponseStatus.Error, "سند این فاکتور یافت نشد");
        if (doc.MergingDocId >= 0)
        {
            return Response<AccDocs>.Failure(ResponseStatus.Error,
                "امکان حذف فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
        }

        doc.IsDeleted = true;
        return Response<AccDocs>.Success(UpdateDoc(doc));
    }

    public AccDocs? GetBuyDoc(int buyFactorId)
    {
        return repo.GetDocFromReference(DocReferenceTypes.BuyFactor, buyFactorId);
    }

    /// <summary>
    /// Builds a buy doc. Each article yields one debtor line on its category account at TotalPrice,
    /// followed by optional debtor lines for tax/avarez, Cost and Extra, an optional creditor
    /// discount line, and a closing creditor line on buyAccount. The tax and discount accounts are
    /// looked up with FirstOrDefault, while the Cost and Extra accounts use First and throw if not
    /// configured.
    /// </summary>
    private async Task<ICollection<AccDocArticles>> ConvertBuyFactorArticlesToDocArticles(TrBuyFactors buyFactor,
        AccAccounts buyAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var selectedAccounts = await repo.GetSelectedAccounts();
        var buyArticles = buyFactor.BuyFactorArticles.ToList();
        var docArticles = new List<AccDocArticles>();
        var cats = tradeService.GetCats();
        var TaxAccount = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.TaxAvarezReceivable)
            ?.Account;
        var discountAccount = selectedAccounts
            .FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.DiscountReceiveInPurchases)?.Account;
        var customerName = buyFactor?.Customer?.Name;
        if (string.IsNullOrWhiteSpace(customerName))
        {
            var person = await repo.GetPerson(buyFactor.CustomerId);
            customerName = person?.Name;
        }

        foreach (var buyArticle in buyArticles)
        {
            // Each debtor line gets fresh FloatDocArticles copies carrying only the group and item
            // ids. Select is called on floats directly, so floats must not be null here.
            docArticles.Add(new AccDocArticles
            {
                AccountId = GetCatAccountId(buyArticle.Product.CatId),
                FloatDocArticles = floats.Select(a => new FloatDocArticles
                {
                    FloatGroupId = a.FloatGroupId,
                    FloatItemId = a.FloatItemId
                }).ToList(),
                Amount = buyArticle.TotalPrice,
                CreatedAt = DateTime.Now,
                Desc =
                    $"خرید {buyArticle.Quantity} {buyArticle.Product.Name} از {customerName}",
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Debtor,
            });
        }


        if (buyArticles.Any(a => a.Avarez > 0 || a.Tax > 0))
        {
            docArticles.Add(new AccDocArticles
            {
                AccountId = TaxAccount.Id,
                Amount = buyArticles.Sum(a => a.Avarez) + buyArticles.Sum(a => a.Tax),
                CreatedAt = DateTime.Now,
                Desc = $"مالیات و عوارض فاکتور خرید شماره {buyFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Debtor,
                UserId = ConstValues.User.Id
            });
        }

        // Discount covers article discounts plus the factor Discount and is posted as a creditor
        // line.
        if (buyArticles.Any(a => a.Discount > 0) || buyFactor.Discount > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account = discountAccount,
                Amount = buyArticles.Sum(a => a.Discount) + buyFactor.Discount,
                CreatedAt = DateTime.Now,
                Desc = $"تخفیف فاکتور خرید شماره {buyFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Creditor,
                UserId = ConstValues.User.Id
            });
        }

        if (buyFactor.Cost > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.CostPurchases)
                    .Account,
                Amount = buyFactor.Cost,
                CreatedAt = DateTime.Now,
                Desc = $"بابت هزینه فاکتور خرید {buyFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Debtor,
            });
        }

        if (buyFactor.Extra > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Increase).Account,
                Amount = buyFactor.Extra,
                CreatedAt = DateTime.Now,
                Desc = $"بابت اضافات فاکتور خرید {buyFactor.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Debtor,
            });
        }

        // The closing creditor amount is every debtor line so far minus all discounts, which
        // balances the doc. For example, TotalPrice 100 and 200, tax 30 and Cost 10 make 340 in
        // debtors; article discounts of 15 and a factor Discount of 5 leave 320 here, and 320 + 20
        // = 340.
        docArticles.Add(new AccDocArticles
        {
            Account = buyAccount,
            Amount = docArticles.Where(a => a.Type == ArticleNature.Debtor).Sum(a => a.Amount) -
                     buyArticles.Sum(a => a.Discount) - buyFactor.Discount,
            CreatedAt = DateTime.Now,
            Desc = "خرید از " + customerName,
            FloatDocArticles = floats.Select(a => new FloatDocArticles
            {
                FloatGroupId = a.FloatGroupId,
                FloatItemId = a.FloatItemId
            }).ToList(),
            Row = docArticles.Count + 1,
            Type = ArticleNature.Creditor,
            UserId = ConstValues.User.Id
        });
        // Same stable regrouping by ArticleNature and 1..n renumbering as the other converters.
        docArticles = docArticles.OrderBy(a => a.Type).ToList();
        docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
        return docArticles;

        // Same category walk as in the sell converter.
        int GetCatAccountId(int catId)
        {
            var cat = cats.Single(a => a.Id == catId);
            if (cat.RelatedAccountId <= 0 || cat.RelatedAccountId == null)
                return GetCatAccountId(cat.ParentCatId.Value);
            return cat.RelatedAccountId.Value;
        }
    }

    /// <summary>
    /// When no doc is linked, this creates one via AddBuyDoc and returns it directly. Otherwise a
    /// merged doc is refused, Children is rebuilt and Desc is written from the creditor total. That
    /// total includes the discount line as well as the closing line, so the converter's example
    /// reads 340.
    /// </summary>
    public async Task<Response<AccDocs>> UpdateBuyDoc(TrBuyFactors buyFactor,
        AccAccounts buyAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var preDoc = GetBuyDoc(buyFactor.Id);
        if (preDoc is null)
        {
            preDoc = await AddBuyDoc(buyFactor, buyAccount, floats);
            return Response<AccDocs>.Success(preDoc);
        }
        if (preDoc.MergingDocId >= 0)
        {
            return Response<AccDocs>.Failure(ResponseStatus.Error,
                "امکان ویرایش فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
        }

        preDoc.Children = await ConvertBuyFactorArticlesToDocArticles(buyFactor, buyAccount, floats);
        var customerName = buyFactor?.Customer?.Name;
        if (string.IsNullOrWhiteSpace(customerName))
        {
            var person = await repo.GetPerson(buyFactor.CustomerId);
            customerName = person?.Name;
        }

        preDoc.Desc =
            $"خرید {preDoc.Children.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount)} از {customerName}";
        preDoc.DocDate = buyFactor.Date;
        return Response<AccDocs>.Success(UpdateDoc(preDoc));
    }


    /// <summary>
    /// Bulk removal by id, delegated to the repository.
    /// </summary>
    public async Task RemoveDocs(IEnumerable<int> docIds)
    {
        await repo.RemoveDocs(docIds);
    }

    /// <summary>
    /// Soft-deletes a sell doc, with the same missing/merged Failure checks as RemoveBuyDoc.
    /// </summary>
    public Response<AccDocs> RemoveSellDoc(TrSellFactors sellFactor)
    {
        var doc = GetSellDoc(sellFactor.Id);
        if (doc is null) return Response<AccDocs>.Failure(ResponseStatus.Error, "سند این فاکتور یافت نشد");
        if (doc.MergingDocId >= 0)
        {
            return Response<AccDocs>.Failure(ResponseStatus.Error,
                "امکان حذف فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
        }

        doc.IsDeleted = true;
        return Response<AccDocs>.Success(UpdateDoc(doc));
    }

    /// <summary>
    /// Creates a buy doc with Cat BuyFactor, linked through a BuyFactor reference; UId is
    /// latest-plus-one for the current SaleMali.
    /// </summary>
    public async Task<AccDocs> AddBuyDoc(TrBuyFactors buyFactor, AccAccounts buyAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var buyArticles = buyFactor.BuyFactorArticles.ToList();
        var docArticles =
            (await ConvertBuyFactorArticlesToDocArticles(buyFactor, buyAccount, floats)).ToList();

        var doc = new AccDocs
        {
            Cat = DocCats.BuyFactor,
            Children = docArticles,
            UserId = ConstValues.User.Id,
            CreatedAt = DateTime.Now,
            Desc = $" خرید فاکتور {buyFactor.UId} - {buyFactor.Desc}",
            DocDate = buyFactor.Date,
            SaleMaliId = ConstValues.SaleMali.Id,
            UId = GetLatestDocUId() + 1,
            User = ConstValues.User,
            Status = DocStatus.Final,
            IsAuto = true,
            DocReferences = new List<AccDocReferences>
            {
                new()
                {
                    BuyFactorId = buyFactor.Id, DocReferenceType = DocReferenceTypes.BuyFactor
                }
            }
        };
        return AddDoc(doc);
    }

    /// <summary>
    /// Creates a back-of-buy doc with Cat BackOfBuy, linked under DocReferenceTypes.BackfOfBuy, the
    /// type that GetBackOfBuyDoc searches.
    /// </summary>
    public async Task<AccDocs> AddBackOfBuyDoc(TrBackOfBuys factor, AccAccounts account,
        List<FloatDocArticles> floats)
    {
        var docArticles = (await ConvertBackBuyArticlesToDocArticles(factor, account, floats)).ToList();

        var doc = new AccDocs
        {
            Cat = DocCats.BackOfBuy,
            Children = docArticles,
            UserId = ConstValues.User.Id,
            CreatedAt = DateTime.Now,
            Desc = $"برگشت از خرید فاکتور {factor.UId} - {factor.Desc}",
            DocDate = factor.Date,
            SaleMaliId = ConstValues.SaleMali.Id,
            UId = GetLatestDocUId() + 1,
            User = ConstValues.User,
            Status = DocStatus.Final,
            IsAuto = true,
            DocReferences = new List<AccDocReferences>
            {
                new()
                {
                    BackOfBuyId = factor.Id, DocReferenceType = DocReferenceTypes.BackfOfBuy
                }
            }
        };
        return AddDoc(doc);
    }

    /// <summary>
    /// Unlike the buy and sell updaters, a missing doc here returns a Failure instead of creating
    /// one; a merged doc is refused the same way.
    /// </summary>
    public async Task<Response<AccDocs>> UpdateBackOfBuyDoc(TrBackOfBuys backOfBuy,
        AccAccounts account,
        IEnumerable<FloatDocArticles> floats)
    {
        var preDoc = GetBackOfBuyDoc(backOfBuy.Id);
        if (preDoc is null) return Response<AccDocs>.Failure(ResponseStatus.Error, "سند این فاکتور یافت نشد");
        if (preDoc.MergingDocId >= 0)
        {
            return Response<AccDocs>.Failure(ResponseStatus.Error,
                "امکان ویرایش فاکتورهایی که سند آنها ادغام شده اند وجود ندارد");
        }

        preDoc.Children = await ConvertBackBuyArticlesToDocArticles(backOfBuy, account, floats);
        var customerName = backOfBuy?.Customer?.Name;
        if (string.IsNullOrWhiteSpace(customerName))
        {
            var person = await repo.GetPerson(backOfBuy.CustomerId);
            customerName = person?.Name;
        }

        preDoc.Desc =
            $"برگشت از خرید {preDoc.Children.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount)} از {customerName}";
        preDoc.DocDate = backOfBuy.Date;
        return Response<AccDocs>.Success(UpdateDoc(preDoc));
    }

    /// <summary>
    /// Mirrors a buy in reverse. Each article becomes a creditor line on its category account at
    /// TotalPrice, discounts become a debtor line, backBuyAccount takes a debtor line, and
    /// tax/avarez becomes a creditor line on the TaxAvarezReceivable account.
    /// </summary>
    private async Task<ICollection<AccDocArticles>> ConvertBackBuyArticlesToDocArticles(TrBackOfBuys backBuy,
        AccAccounts backBuyAccount,
        IEnumerable<FloatDocArticles> floats)
    {
        var selectedAccounts = await repo.GetSelectedAccounts();
        var backArticles = backBuy.Articles.ToList();
        var docArticles = new List<AccDocArticles>();
        var cats = tradeService.GetCats();
        var TaxAccount = selectedAccounts.FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.TaxAvarezReceivable)
            ?.Account;
        var discountAccount = selectedAccounts
            .FirstOrDefault(a => a.SelectedAccountType == SelectedAccountTypes.DiscountReceiveInPurchases)?.Account;
        var customerName = backBuy?.Customer?.Name;
        if (string.IsNullOrWhiteSpace(customerName))
        {
            var person = await repo.GetPerson(backBuy.CustomerId);
            customerName = person?.Name;
        }

        foreach (var backArticle in backArticles)
        {
            docArticles.Add(new AccDocArticles
            {
                AccountId = GetCatAccountId(backArticle.Product.CatId),
                Amount = backArticle.TotalPrice,
                CreatedAt = DateTime.Now,
                Desc =
                    $"برگشت از خرید {backArticle.Quantity} {backArticle.Product.Name} از {customerName}",
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Creditor
            });
        }

        if (backArticles.Any(a => a.Discount > 0) || backBuy.Discount > 0)
        {
            docArticles.Add(new AccDocArticles
            {
                Account = discountAccount,
                Amount = backArticles.Sum(a => a.Discount) + backBuy.Discount,
                CreatedAt = DateTime.Now,
                Desc = $"تخفیف برگشت از خرید شماره {backBuy.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Debtor,
                UserId = ConstValues.User.Id
            });
        }

        // This amount is computed before the tax line is added, so its creditor sum covers only
        // the article lines. It equals those lines minus discounts plus tax and avarez. For
        // example, TotalPrice 300, discounts of 20 and tax of 30 give 310, so the debtors (20 +
        // 310) match the creditors (300 + 30).
        docArticles.Add(new AccDocArticles
        {
            Account = backBuyAccount,
            Amount = docArticles.Where(a => a.Type == ArticleNature.Creditor).Sum(a => a.Amount) -
                     backArticles.Sum(a => a.Discount) - backBuy.Discount +
                     backArticles.Sum(a => a.Tax) + backArticles.Sum(a => a.Avarez),
            CreatedAt = DateTime.Now,
            Desc = "برگشت از خرید از " + customerName,
            FloatDocArticles = floats.ToList(),
            Row = docArticles.Count + 1,
            Type = ArticleNature.Debtor,
            UserId = ConstValues.User.Id
        });

        if (backArticles.Any(a => a.Avarez > 0 || a.Tax > 0))
        {
            docArticles.Add(new AccDocArticles
            {
                AccountId = TaxAccount.Id,
                Amount = backArticles.Sum(a => a.Avarez) + backArticles.Sum(a => a.Tax),
                CreatedAt = DateTime.Now,
                Desc = $"مالیات و عوارض برگشت از خرید شماره {backBuy.UId}",
                Row = docArticles.Count + 1,
                Type = ArticleNature.Creditor,
                UserId = ConstValues.User.Id
            });
        }

        // Same stable regrouping by ArticleNature and 1..n renumbering as the other converters.
        docArticles = docArticles.OrderBy(a => a.Type).ToList();
        docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
        return docArticles;

        // Same category walk as in the sell converter.
        int GetCatAccountId(int catId)
        {
            var cat = cats.Single(a => a.Id == catId);
            if (cat.RelatedAccountId <= 0 || cat.RelatedAccountId == null)
                return GetCatAccountId(cat.ParentCatId.Value);
            return cat.RelatedAccountId.Value;
        }
    }

    #endregion

    /// <summary>
    /// Totals the repository's articles per float item. Each article is keyed by the FloatItemId of
    /// its first float article, or by null when it has none, so all float-less articles share one
    /// group and an article with several floats counts only under the first. For example, debtor 50
    /// and creditor 20 on item 7 plus debtor 10 with no floats give (7, 50, 20) and (null, 10, 0).
    /// </summary>
    public async Task<List<AccountRemainDto>> GetAccountRemain(AccFindRequest accFindRequest)
    {
        var values = await repo.GetAccountRemain(accFindRequest);
        var cleanValues = values.Select(a =>
            new { a.Amount, a.Type, a.FloatDocArticles?.FirstOrDefault()?.FloatItemId }).ToList();
        var grouped = cleanValues.GroupBy(a => a.FloatItemId).Select(a => a.ToList());
        return grouped.Select(a => new AccountRemainDto()
            {
                FloatItemId = a.FirstOrDefault()?.FloatItemId,
                TotalBed = a.Where(x => x.Type == ArticleNature.Debtor).Sum(x => x.Amount),
                TotalBes = a.Where(x => x.Type == ArticleNature.Creditor).Sum(x => x.Amount)
            })
            .ToList();
    }

    /// <summary>
    /// Wraps whatever repo.GetSelectedAccount returns in a Success response, without checking the
    /// result.
    /// </summary>
    public Response<AccAccounts> GetSelectedAccount(SelectedAccountTypes accountType)
    {
        return Response<AccAccounts>.Success(repo.GetSelectedAccount(accountType));
    }
}
