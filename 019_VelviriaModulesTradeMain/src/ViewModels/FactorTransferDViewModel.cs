/*
 * Copies a chosen set of buy or sell invoices, with their accounting documents, from the active
 * company into another company's database. OnDialogOpened takes the invoices, loads their
 * documents and builds one coding row for each source account those documents use. Refresh opens a
 * context on the chosen destination company and pre-matches destination accounts by code. Submit
 * rebuilds each document with the mapped accounts, checks its balance, saves new invoices and
 * document references to the destination, marks the source invoices as transferred and can merge
 * same-day documents. Submit uses the context that Refresh creates, and IsBusy stops these entry
 * points from running over each other.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Org.Entities;
using Velviria.Modules.Shared.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class FactorTransferDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Destination company context. Only Refresh assigns it, so Submit depends on Refresh having
    /// run for the selected company.
    /// </summary>
    private DatabaseContext desContext = null!;
    /// <summary>
    /// Set by OnDialogOpened from whichever parameter key was passed. If neither key is present it
    /// keeps the default value, Buy.
    /// </summary>
    private FactorType _type;
    private readonly IOrgRepository orgRepo;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService sharedAccountService;
    private readonly IBuyService buyService;
    private readonly ISellService sellService;
    private Organizations company = null!;
    /// <summary>
    /// When true, copied invoices keep their source UId. When false, they are numbered upward from
    /// NewUId.
    /// </summary>
    private bool isMutualUId = true;
    /// <summary>
    /// When true, Submit merges the new documents that share a calendar date after saving them.
    /// </summary>
    private bool shouldBeMerged = false;
    /// <summary>
    /// When true, GenerateDocArticles collapses articles into one per destination account and
    /// nature.
    /// </summary>
    private bool shouldBeCummulative = true;
    /// <summary>
    /// Only one of these two lists is filled for a dialog, sorted by invoice UId, depending on
    /// _type.
    /// </summary>
    private List<BuyFactorDto> buyFactors = new();
    private List<SellFactorDto> sellFactors = new();
    /// <summary>
    /// Source documents whose UId and category match one of the invoices. Submit looks each
    /// invoice's document up here by DocUId.
    /// </summary>
    private List<DocDto> factorDocs = new();
    private int newUId = 0;
    private bool isBusy = false;
    public bool ShouldBeCummulative
    {
        get => shouldBeCummulative;
        set => SetProperty(ref shouldBeCummulative, value);
    }
    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }
    public int NewUId
    {
        get => newUId;
        set => SetProperty(ref newUId, value);
    }
    public bool IsMutualUId
    {
        get => isMutualUId;
        set => SetProperty(ref isMutualUId, value);
    }
    public bool ShouldBeMerged
    {
        get => shouldBeMerged;
        set => SetProperty(ref shouldBeMerged, value);
    }

    public ObservableCollection<FactorDto> Factors { get; set; } = new();
    public ObservableCollection<Organizations> Companies { get; set; } = new();
    public ObservableCollection<AccountDto> SourceAccounts { get; set; } = new();
    public ObservableCollection<AccountDto> DesAccounts { get; set; } = new();
    /// <summary>
    /// One row for each distinct source account found in the loaded documents. Each row pairs that
    /// account with the destination account it is posted to.
    /// </summary>
    public ObservableCollection<CodingDto> Codings { get; set; } = new();
    public Organizations Company
    {
        get => company;
        set => SetProperty(ref company, value);
    }
    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }
    public FactorTransferDViewModel(IOrgRepository orgRepo,
        IDialogService dialogService,
        ISharedAccountService sharedAccountService,
        IBuyService buyService,
        ISellService sellService)
    {
        this.orgRepo = orgRepo;
        this.dialogService = dialogService;
        this.sharedAccountService = sharedAccountService;
        this.buyService = buyService;
        this.sellService = sellService;
        RefreshCommand = new(Refresh);
        SubmitCommand = new(Submit);
    }

    /// <summary>
    /// Runs as async void from the command, so exceptions thrown after the first await are not
    /// observed by the caller and IsBusy stays true.
    /// </summary>
    private async void Submit()
    {
        if (IsBusy)
        {
            dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
            return;
        }
        IsBusy = true;
        // Every coding row needs both accounts, including rows whose IsEnabled is false.
        if (Codings.Any(a => a.SourceAccount is null || a.DesAccount is null))
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ کدام از کدینگ ها نمی توانند خالی بمانند");
            IsBusy = false;
            return;
        }
        if (!IsMutualUId && NewUId <= 0)
        {
            dialogService.ShowMessageDialog("هشدار", "شماره فاکتور آغازین انتخاب نشده است");
            IsBusy = false;
            return;
        }
        // Holds one less than the start number because the invoice generators pre-increment it.
        // For example, NewUId 100 gives si 99, so the invoices become 100, 101, and so on. A null
        // si keeps the source numbers.
        int? si = null;
        if (!IsMutualUId)
            si = NewUId - 1;
        // Highest document UId already in the destination, or 0 when it has none. GenerateDoc
        // pre-increments c through ref, so a maximum of 250 yields new documents 251, 252 and
        // onward.
        var uid = desContext.Set<AccDocs>().OrderByDescending(a => a.UId).Select(a => a.UId).FirstOrDefault();
        var c = uid;
        var docRefs = new List<AccDocReferences>();
        switch (_type)
        {
            case FactorType.Buy:
                foreach (var fac in buyFactors)
                {
                    // First throws if none of the loaded documents has the invoice's DocUId.
                    var doc = factorDocs.First(a => a.Doc.UId == fac.DocUId).Doc;

                    // source to source doc
                    var newDoc = GenerateDoc(doc, Codings.ToList(), ref c);

                    // Articles whose coding is disabled are dropped, so the rebuilt document can
                    // be unbalanced even when the source one was balanced. Grouping in cumulative
                    // mode keeps the totals unchanged.
                    var debit = newDoc.Children.Where(a => a.Type is ArticleNature.Debit).Sum(a => a.Amount);
                    var credit = newDoc.Children.Where(a => a.Type is ArticleNature.Credit).Sum(a => a.Amount);
                    // Nothing has been added to the destination context yet, so returning here
                    // writes nothing. The flags set on earlier invoices in this loop are reset in
                    // memory.
                    if (debit != credit)
                    {
                        dialogService.ShowMessageDialog("هشدار", $"سند فاکتور {fac.BuyFactor.UId} تراز نیست");
                        IsBusy = false;
                        buyFactors.ForEach(a => a.BuyFactor.IsTransfered = false);
                        return;
                    }
                    // Each reference links the new invoice to its new document. Adding the
                    // references later also adds these new entities, which EF Core reaches through
                    // the navigation properties.
                    docRefs.Add(new()
                    {
                        BuyFactor = GenerateBuyFactor(fac.BuyFactor, ref si),
                        Doc = newDoc,
                        DocReferenceType = DocReferenceTypes.Buy,
                    });

                    // update source factor
                    fac.BuyFactor.IsTransfered = true;
                }
                break;
            case FactorType.Sell:
                foreach (var fac in sellFactors)
                {
                    var doc = factorDocs.First(a => a.Doc.UId == fac.DocUId).Doc;

                    // source to source doc
                    var newDoc = GenerateDoc(doc, Codings.ToList(), ref c);

                    // Same balance check as the buy branch: total debit must equal total credit
                    // after mapping.
                    var debit = newDoc.Children.Where(a => a.Type is ArticleNature.Debit).Sum(a => a.Amount);
                    var credit = newDoc.Children.Where(a => a.Type is ArticleNature.Credit).Sum(a => a.Amount);
                    if (debit != credit)
                    {
                        dialogService.ShowMessageDialog("هشدار", $"سند فاکتور {fac.SellFactor.UId} تراز نیست");
                        IsBusy = false;
                        sellFactors.ForEach(a => a.SellFactor.IsTransfered = false);
                        return;
                    }

                    docRefs.Add(new()
                    {
                        SellFactor = GenerateSellFactor(fac.SellFactor, ref si),
                        Doc = newDoc,
                        DocReferenceType = DocReferenceTypes.Sell,
                    });

                    // update source factor
                    fac.SellFactor.IsTransfered = true;
                }
                break;
        }
        // All new references, invoices and documents are written in one SaveChangesAsync call.
        desContext.Set<AccDocReferences>().AddRange(docRefs);
        await desContext.SaveChangesAsync();
        // The source invoices are flagged as transferred through the service only after the
        // destination save has completed.
        if (_type is FactorType.Buy)
            await buyService.UpdateBuyFactors(buyFactors.Select(a => a.BuyFactor));
        else
            await sellService.UpdateSellFactors(sellFactors.Select(a => a.SellFactor));

        // The documents were saved above, so their Ids exist for MergeDoc to use as the merge
        // target reference.
        if (ShouldBeMerged)
        {
            var dt = docRefs.Select(a => a.Doc!).ToList();
            await MergeDocs(dt, desContext);
        }
        IsBusy = false;
        dialogService.ShowMessageDialog("پیغام", "عملیات انتقال با موفقیت انجام شد");
        // Closes the dialog with Yes after a successful transfer.
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
    }

    /// <summary>
    /// Groups the documents by calendar date and merges only groups with more than one document.
    /// Merged documents are numbered after the highest UId in the list. For example, with 251 and
    /// 252 on one date and 253 on another, one merged document 254 is created and 253 is left
    /// alone.
    /// </summary>
    private async Task<List<AccDocs>> MergeDocs(List<AccDocs> docs, DatabaseContext context)
    {
        List<AccDocs> result = new();
        // Max throws if the list is empty.
        var uid = docs.Max(a => a.UId);
        foreach (var items in docs.GroupBy(a => a.DocDate.Date).Select(a => a.ToList()))
        {
            if (items.Count > 1)
            {
                result.Add(await MergeDoc(items, context, ++uid));
            }
        }
        return result;
    }

    /// <summary>
    /// Creates a new approved general document dated at the group's latest date, with a description
    /// listing the merged UIds. The articles are not copied: the source documents and their
    /// articles are only pointed at the new document through MergingDocId.
    /// </summary>
    private async Task<AccDocs> MergeDoc(List<AccDocs> docs, DatabaseContext context, int uid)
    {
        var doc = new AccDocs
        {
            IsCreateFromMerge = true,
            IsAuto = true,
            SaleMaliId = docs.First().SaleMaliId,
            UserId = ConstValues.User.Id,
            UId = uid,
            Cat = DocCats.General,
            Desc = "بابت ادغام فاکتورهای " + string.Join(", ", docs.Select(a => a.UId)),
            IsActiveReport = true,
            Status = DocStatus.Approved,
            DocDate = docs.Max(a => a.DocDate),
        };
        // Collects the documents' own articles plus any articles they already hold through earlier
        // merges.
        List<AccDocArticles> mergingArticles = new();
        foreach (var item in docs.Where(a => a.Children != null).SelectMany(a => a.Children!))
        {
            mergingArticles.Add(item);
        }
        mergingArticles.AddRange(docs.Where(a => a.MergingArticles != null).SelectMany(a => a.MergingArticles!));
        List<AccDocArticles> items = new();
        foreach (var item in mergingArticles)
        {
            items.Add(item);
        }
        // Saved first so that doc.Id is populated before it is written into the source documents
        // and articles.
        context.AccDocs.Add(doc);
        await context.SaveChangesAsync();
        var docs1 = docs.ToList();
        docs1.ForEach(a => a.MergingDocId = doc.Id);
        context.AccDocs.UpdateRange(docs1);
        await context.SaveChangesAsync();
        items.ForEach(a => a.MergingDocId = doc.Id);
        context.AccDocArticles.UpdateRange(items);
        await context.SaveChangesAsync();
        return doc;
    }

    /// <summary>
    /// Copies a document header into a new entity of category General. The UId is pre-incremented
    /// through ref, so the caller's counter advances once per call.
    /// </summary>
    private AccDocs GenerateDoc(AccDocs preDoc, List<CodingDto> codings, ref int uid) => new()
    {
        Cat = DocCats.General,
        Desc = preDoc.Desc,
        DocDate = preDoc.DocDate,
        IsAuto = preDoc.IsAuto,
        IsActive = preDoc.IsActive,
        IsActiveReport = preDoc.IsActiveReport,
        SaleMaliId = preDoc.SaleMaliId,
        Status = preDoc.Status,
        UId = ++uid,
        UserId = preDoc.UserId,
        Children = GenerateDocArticles(preDoc.Children!, codings),
    };
    /// <summary>
    /// Maps each source article to its destination account through the coding whose source account
    /// Id matches, skipping articles whose coding is disabled. First throws if no coding matches.
    /// The throw inside the initializer fires when the coding has no destination account.
    /// </summary>
    private List<AccDocArticles> GenerateDocArticles(ICollection<AccDocArticles> children, List<CodingDto> codings)
    {
        List<AccDocArticles> documentArticles = new();
        foreach (var child in children)
        {
            if (codings.First(a => a.SourceAccount.Account.Id == child.AccountId).IsEnabled is true)
            {
                documentArticles.Add(new()
                {
                    AccountId = codings.FirstOrDefault(a => a.SourceAccount.Account.Id == child.AccountId)?.DesAccount?.Account.Id ?? throw new("کدینک مقصد انتخاب نشده است"),
                    FloatDocArticles = GenerateFloatDocArticles(child.FloatDocArticles),
                    Amount = child.Amount,
                    Desc = child.Desc,
                    Row = child.Row,
                    IsActive = child.IsActive,
                    Status = child.Status,
                    TrackNum = child.TrackNum,
                    Type = child.Type,
                    UserId = child.UserId,
                });
            }
        }
        // In non-cumulative mode the articles keep their source rows and are only ordered by
        // nature.
        if (ShouldBeCummulative is false)
            return documentArticles.OrderBy(a => a.Type).ToList();
        // calculate cummulative
        List<AccDocArticles> cummulativeDocArticles = new();
        // Groups by destination account and nature, so source accounts mapped to the same
        // destination merge. For example, debits of 100 and 50 become one debit of 150. Rows are
        // numbered in group order before the sort by Type, so row numbers can appear out of order
        // after sorting.
        cummulativeDocArticles.AddRange(documentArticles.GroupBy(a => new { a.AccountId, a.Type }).Select((a, i) => new AccDocArticles
        {
            AccountId = a.Key.AccountId,
            Amount = a.Sum(x => x.Amount),
            Row = i + 1,
            Type = a.Key.Type,
            Desc = string.Empty,
            FloatDocArticles = a.SelectMany(x => x.FloatDocArticles).ToList(),
            UserId = a.First().UserId,
        }));
        return cummulativeDocArticles.OrderBy(a => a.Type).ToList();
    }

    /// <summary>
    /// Builds new float article instances carrying only the group and item ids, so they are
    /// inserted as new rows under the new article.
    /// </summary>
    private List<FloatDocArticles> GenerateFloatDocArticles(ICollection<FloatDocArticles> floatDocArticles)
    {
        List<FloatDocArticles> floatDocArticles1 = new();
        foreach (var item in floatDocArticles)
        {
            floatDocArticles1.Add(new()
            {
                FloatGroupId = item.FloatGroupId,
                FloatItemId = item.FloatItemId,
            });
        }
        return floatDocArticles1;
    }

    /// <summary>
    /// With a null uid the source number is kept. Otherwise uid is pre-incremented, which also
    /// advances the caller's counter through ref. SourceUId always records the source invoice
    /// number.
    /// </summary>
    private TrSellFactors GenerateSellFactor(TrSellFactors fac, ref int? uid) => new()
    {
        CheckoutType = fac.CheckoutType,
        Cost = fac.Cost,
        CustomerId = fac.CustomerId,
        Date = fac.Date,
        Desc = fac.Desc,
        Discount = fac.Discount,
        ExpireDate = fac.ExpireDate,
        Extra = fac.Extra,
        FactorType = fac.FactorType,
        IsFormal = fac.IsFormal,
        SaleMaliId = fac.SaleMaliId,
        Serial = fac.Serial,
        Status = fac.Status,
        Time = fac.Time,
        UId = uid is null ? fac.UId : ++uid ?? 0,
        UserId = fac.UserId,
        Articles = GenerateSellFactorArticles(fac.Articles),
        CashNumber = fac.CashNumber,
        FactorReason = fac.FactorReason,
        FloatGroupId = fac.FloatGroupId,
        FormalUId = fac.FormalUId,
        IsCash = fac.IsCash,
        HasDoc = fac.HasDoc,
        SourceUId = fac.UId,
        SourceType = fac.SourceType,
    };
    /// <summary>
    /// Applies the same numbering rule as GenerateSellFactor and copies the buy articles as new
    /// instances.
    /// </summary>
    private TrBuyFactors GenerateBuyFactor(TrBuyFactors fac, ref int? uid) => new()
    {
        CheckoutType = fac.CheckoutType,
        Cost = fac.Cost,
        CustomerId = fac.CustomerId,
        Date = fac.Date,
        Desc = fac.Desc,
        Discount = fac.Discount,
        ExpireDate = fac.ExpireDate,
        Extra = fac.Extra,
        FactorType = fac.FactorType,
        IsFormal = fac.IsFormal,
        SaleMaliId = fac.SaleMaliId,
        Serial = fac.Serial,
        Status = fac.Status,
        Time = fac.Time,
        UId = uid is null ? fac.UId : ++uid ?? 0,
        UserId = fac.UserId,
        SourceUId = fac.UId,
        BuyFactorArticles = GenerateBuyFactorArticles(fac.BuyFactorArticles)
    };
    /// <summary>
    /// Copies each article field by field into a new instance without its key or parent reference,
    /// so it is inserted under the new invoice.
    /// </summary>
    private List<TrSellFactorArticles> GenerateSellFactorArticles(ICollection<TrSellFactorArticles> articles)
    {
        List<TrSellFactorArticles> TrSellFactorArticles = new();
        foreach (var item in articles)
        {
            TrSellFactorArticles tsfa = new()
            {
                Avarez = item.Avarez,
                CustomerDiscountPercent = item.CustomerDiscountPercent,
                Desc = item.Desc,
                Discount = item.Discount,
                FinalPrice = item.FinalPrice,
                Price = item.Price,
                ProductId = item.ProductId,
                Quantity = item.Quantity,
                Row = item.Row,
                ShowPackage = item.ShowPackage,
                Tax = item.Tax,
                TotalPrice = item.TotalPrice,
                UnitId = item.UnitId,
                UserUnitId = item.UserUnitId,
                WarehouseId = item.WarehouseId
            };
            TrSellFactorArticles.Add(tsfa);
        }
        return TrSellFactorArticles;
    }
    /// <summary>
    /// Same field-by-field copy as GenerateSellFactorArticles, and it also carries ExpireDate.
    /// </summary>
    private List<TrBuyFactorArticles> GenerateBuyFactorArticles(ICollection<TrBuyFactorArticles> buyFactorArticles)
    {
        List<TrBuyFactorArticles> trArticles = new();
        foreach (var item in buyFactorArticles)
        {
            TrBuyFactorArticles tbfa = new()
            {
                Avarez = item.Avarez,
                CustomerDiscountPercent = item.CustomerDiscountPercent,
                Desc = item.Desc,
                Discount = item.Discount,
                ExpireDate = item.ExpireDate,
                FinalPrice = item.FinalPrice,
                Price = item.Price,
                ProductId = item.ProductId,
                Quantity = item.Quantity,
                Row = item.Row,
                ShowPackage = item.ShowPackage,
                Tax = item.Tax,
                TotalPrice = item.TotalPrice,
                UnitId = item.UnitId,
                UserUnitId = item.UserUnitId,
                WarehouseId = item.WarehouseId
            };
            trArticles.Add(tbfa);
        }
        return trArticles;
    }

    /// <summary>
    /// Checks the selected company, connects to its database, loads its accounts with display
    /// names, then pre-fills each coding's destination account.
    /// </summary>
    private async void Refresh()
    {
        if (IsBusy)
        {
            dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
            return;
        }
        IsBusy = true;
        if (Company is null)
        {
            dialogService.ShowMessageDialog("هشدار", "شرکت مقصد انتخاب نشده است");
            IsBusy = false;
            return;
        }
        // Rejects a target company whose name equals the active company's name.
        if (Company.Name.Equals(ConstValues.CompanyName))
        {
            dialogService.ShowMessageDialog("هشدار", "شرکت باید با شرکت فعال متفاوت باشد");
            IsBusy = false;
            return;
        }
        // Chooses the server from a current-user registry value, which defaults to 1 when the
        // value is missing. int.Parse throws if the value is not numeric.
        var numVM = GetNumVm();
        var dbName = Company.DbName;
        var serverName = GetServerName(numVM);
        var connectionString = $"Data Source={serverName}; Initial Catalog = {dbName}; User=sa; Password = YOUR_PASSWORD;MultipleActiveResultSets=True;TrustServerCertificate=True";
        // A run that is not a server (the launcher's IsServer setting) reaches the destination company on its own local server.
        if (!bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["IsServer"], out var isServer) || !isServer)
            connectionString = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(System.Configuration.ConfigurationManager.AppSettings["LocalConnectionString"] ?? "") { InitialCatalog = dbName }.ConnectionString;
        DbContextOptionsBuilder options = new DbContextOptionsBuilder().UseSqlServer(connectionString);
        // Each refresh replaces the destination context, so Submit writes to the company selected
        // at the last refresh.
        desContext = new(options.Options);
        List<AccountDto> desAccounts = new();
        foreach (var item in await desContext.AccAccounts.Select(a => new AccountDto { Account = a }).ToListAsync())
        {
            string nameWithParent = GetNameWithParents(item.Account);
            string codeNameWithParent = item.Account.Code ?? "";
            // Builds display text such as "code - name <- parent <- grandparent".
            item.NameWithParent = codeNameWithParent + " - " + nameWithParent;
            desAccounts.Add(item);
        }
        DesAccounts.Clear();
        DesAccounts.AddRange(desAccounts);
        // Matches destination accounts by equal Code. An unmatched coding gets null, and Submit
        // rejects it until one is chosen by hand. Every refresh overwrites earlier manual choices.
        Codings.ForEach(a => a.DesAccount = DesAccounts.FirstOrDefault(x => x.Account.Code == a.SourceAccount.Account.Code));
        IsBusy = false;
    }

    public string Title => "فرایند انتقال اطلاعات بین شرکتی";

    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed() { }

    /// <summary>
    /// Reads buy or sell invoices from the dialog parameters, then loads companies, leaf source
    /// accounts, the invoices' documents and the coding rows built from them.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        if (IsBusy)
        {
            dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
            return;
        }
        IsBusy = true;
        if (parameters.ContainsKey("buyFactors"))
        {
            _type = FactorType.Buy;
            var fc = parameters.GetValue<List<BuyFactorDto>>("buyFactors");
            buyFactors.AddRange(fc.OrderBy(a => a.BuyFactor.UId));
            // AddRange enumerates the converter, so an invoice without a document throws here.
            Factors.AddRange(ConvertBuyFactorToFactors(buyFactors));
        }
        else if (parameters.ContainsKey("sellFactors"))
        {
            _type = FactorType.Sell;
            var fc = parameters.GetValue<List<SellFactorDto>>("sellFactors");
            sellFactors.AddRange(fc.OrderBy(a => a.SellFactor.UId));
            Factors.AddRange(ConvertSellFactorToFactors(sellFactors));
        }
        // load companies
        Companies.AddRange(await orgRepo.GetOrganizations());
        // Keeps only leaf accounts, meaning accounts with no children.
        var leafAccounts = (await sharedAccountService.GetRawAccountsWithParent(true)).Result.Where(a => a.Children is null || !a.Children.Any()).ToList();
        SourceAccounts.AddRange(leafAccounts);
        // Fetches documents by the UId range of the invoices. Min and Max throw if there are no
        // invoices.
        var docs = await sharedAccountService.GetDocs(new()
        {
            FromNum = Factors.Min(a => a.DocUId),
            UntilNum = Factors.Max(a => a.DocUId),
            Cat = _type is FactorType.Buy ? DocCats.BuyFactor : DocCats.SellFactor,
        });
        var cat = _type is FactorType.Buy ? DocCats.BuyFactor : DocCats.SellFactor;
        // The range can include unrelated documents, so only exact UId matches in the expected
        // category are kept.
        factorDocs.AddRange(docs.Where(a => Factors.Any(x => x.DocUId == a.Doc.UId) && a.Doc.Cat == cat));
        // Creates one coding per distinct account used in the documents. First throws if that
        // account is not among the leaf source accounts.
        Codings.AddRange(factorDocs.SelectMany(a => a.Doc.Children!).GroupBy(a => a.Account).Select(a => new CodingDto(SourceAccounts.First(x => x.Account.Id == a.Key.Id))));
        IsBusy = false;
    }

    /// <summary>
    /// Recurses up through Parent, joining descriptions with " &lt;- " from the account up to the
    /// root.
    /// </summary>
    private string GetNameWithParents(AccAccounts acc)
    {
        string result = acc.Desc;
        if (acc.Parent is not null)
            result += " <- " + GetNameWithParents(acc.Parent);
        return result;
    }

    /// <summary>
    /// Builds the display rows lazily. Row is the invoice's 1-based position in the list, and
    /// missing sell totals show as 0.
    /// </summary>
    private IEnumerable<FactorDto> ConvertSellFactorToFactors(List<SellFactorDto> sellFactors)
    {
        foreach (var item in sellFactors)
        {
            var f = new FactorDto
            {
                Date = item.Date,
                FactorType = item.SellFactor.IsFormal ? "رسمی" : "غیر رسمی",
                Person = item.SellFactor.Customer.Name,
                Row = sellFactors.IndexOf(item) + 1,
                TotalDiscount = item.TotalDiscount ?? 0,
                TotalPrice = item.TotalPrice,
                FinalPrice = item.FinalPrice,
                TotalTax = item.TotalTax ?? 0,
                UId = item.SellFactor.UId,
                Articles = ConvertSellArticlesToArticleDto(item.SellFactor.Articles),
                DocUId = item.DocUId ?? throw new("فاکتور بدون سند نمی تواند منتقل شود")

            };
            yield return f;
        }
    }
    /// <summary>
    /// Buy counterpart of ConvertSellFactorToFactors. It also throws when an invoice has no
    /// document UId.
    /// </summary>
    private IEnumerable<FactorDto> ConvertBuyFactorToFactors(List<BuyFactorDto> buyFactors)
    {
        foreach (var item in buyFactors)
        {
            var f = new FactorDto
            {
                Date = item.Date,
                FactorType = item.BuyFactor.IsFormal ? "رسمی" : "غیر رسمی",
                Person = item.BuyFactor.Customer.Name,
                Row = buyFactors.IndexOf(item) + 1,
                TotalDiscount = item.TotalDiscount,
                TotalPrice = item.TotalPrice,
                FinalPrice = item.FinalPrice,
                TotalTax = item.TotalTax,
                UId = item.BuyFactor.UId,
                Articles = ConvertBuyArticlesToArticleDto(item.BuyFactor.BuyFactorArticles),
                DocUId = item.DocUId ?? throw new("فاکتور بدون سند نمی تواند منتقل شود")
            };
            yield return f;
        }
    }
    /// <summary>
    /// Row is the article's 1-based position in its collection. Product, category, unit and
    /// warehouse names are read through navigation properties.
    /// </summary>
    private IEnumerable<FactorArticleDto> ConvertSellArticlesToArticleDto(ICollection<TrSellFactorArticles> articles)
    {
        foreach (var item in articles)
        {
            var factorArticle = new FactorArticleDto
            {
                Avarez = item.Avarez,
                Cat = item.Product.Cat.Name,
                Product = item.Product.Name,
                Discount = item.Discount,
                FinalPrice = item.FinalPrice,
                Price = item.Price,
                Quantity = item.Quantity,
                Row = articles.IndexOf(item) + 1,
                Tax = item.Tax,
                TotalPrice = item.TotalPrice,
                Unit = item.Unit.Name,
                Warehouse = item.Warehouse.Name,
            };
            yield return factorArticle;
        }
    }
    private IEnumerable<FactorArticleDto> ConvertBuyArticlesToArticleDto(ICollection<TrBuyFactorArticles> buyFactorArticles)
    {
        foreach (var item in buyFactorArticles)
        {
            var factorArticle = new FactorArticleDto
            {
                Avarez = item.Avarez,
                Cat = item.Product.Cat.Name,
                Product = item.Product.Name,
                Discount = item.Discount,
                FinalPrice = item.FinalPrice,
                Price = item.Price,
                Quantity = item.Quantity,
                Row = buyFactorArticles.IndexOf(item) + 1,
                Tax = item.Tax,
                TotalPrice = item.TotalPrice,
                Unit = item.Unit.Name,
                Warehouse = item.Warehouse.Name,
            };
            yield return factorArticle;
        }
    }
    /// <summary>
    /// Returns the registry setting that selects the destination server for GetServerName.
    /// </summary>
    private int GetNumVm()
    {
        string a = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DaAccSettings")?.GetValue("SysNumVM")?.ToString() ?? "1";
        return int.Parse(a);
    }
    /// <summary>
    /// A value of 2 selects one server address, and any other value selects the other.
    /// </summary>
    private string GetServerName(int numVM) => numVM switch
    {
        2 => "tcp:203.0.113.10,1433",
        _ => "tcp:203.0.113.11,1434\\SQLEXPRESS01",
    };
    enum FactorType
    {
        Buy,
        Sell,
    }

    /// <summary>
    /// Bindable row mapping one source account to a destination account. Turning IsEnabled off
    /// drops that account's articles from the copied documents.
    /// </summary>
    public class CodingDto : BindableBase
    {
        private AccountDto? sourceAccount;
        private AccountDto? desAccount;
        private bool isEnabled = true;

        public CodingDto(AccountDto sourceAccount)
        {
            SourceAccount = sourceAccount;
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }
        public AccountDto? DesAccount
        {
            get => desAccount;
            set => SetProperty(ref desAccount, value);
        }
        public AccountDto? SourceAccount
        {
            get => sourceAccount;
            set => SetProperty(ref sourceAccount, value);
        }
    }
}
