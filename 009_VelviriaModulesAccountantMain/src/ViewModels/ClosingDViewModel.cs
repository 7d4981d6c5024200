/*
 * Drives a Prism dialog that closes a fiscal year's books by building accounting documents and
 * inserting them through the account repository. SubmitPL reads the profit-and-loss articles of
 * the current fiscal year (ConstValues.SaleMali). It turns each account's balance into a reversing
 * article and posts the net remainder to the chosen Account, which gives one PL closing document.
 * Submit does the same for balance-sheet accounts, stops when the reversal is off balance by more
 * than 100, inserts a closing document in the current year, and then inserts an opening document
 * with every side swapped in the selected target year. OnDialogOpened fills the Accounts and
 * SaleMalis lists the user picks from, and progress text builds up in PLStatus and Status.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using PersianDateTime;
using Velviria.Models.Base;
using Velviria.Libs.Data;
using Velviria.Models.Enums.Entities;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class ClosingDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// Supplies the article reviews, existence checks, document numbering and document inserts used
    /// by both submit paths.
    /// </summary>
    private readonly IAccountRepository accountRepository;
    /// <summary>
    /// Used only to list the fiscal years offered as the opening target.
    /// </summary>
    private readonly ISharedUserRepository userRepository;

    private string? status;
    /// <summary>
    /// Progress and error log of the balance-sheet closing; Submit resets it to null at the start
    /// of each run and then extends it line by line.
    /// </summary>
    public string? Status
    {
        get => status;
        set => SetProperty(ref status, value);
    }
    private string? plStatus;
    /// <summary>
    /// The same kind of log for the profit-and-loss closing run by SubmitPL.
    /// </summary>
    public string? PLStatus
    {
        get => plStatus;
        set => SetProperty(ref plStatus, value);
    }

    /// <summary>
    /// Counterpart account that receives the PL remainder; SubmitPL stops with a message while it
    /// is null.
    /// </summary>
    public AccountDto? Account { get; set; }
    /// <summary>
    /// Target fiscal year for the opening document; Submit stops unless it is set and differs from
    /// ConstValues.SaleMali.
    /// </summary>
    public SaleMaliDto SaleMali { get; set; }
    public ObservableCollection<SaleMaliDto> SaleMalis { get; set; } = new();
    public ObservableCollection<AccountDto> Accounts { get; set; } = new();

    /// <summary>
    /// Date stamped on both the PL and the balance-sheet closing documents; it defaults to the end
    /// of the current fiscal year, or to the current time when that year has no end date.
    /// </summary>
    public DateTime DocDate { get; set; }
        = ConstValues.SaleMali.Until.HasValue ? ConstValues.SaleMali.Until.Value : DateTime.Now;

    /// <summary>
    /// Defaults to the end of the current fiscal year, or to DateTime's default value when Until is
    /// null.
    /// </summary>
    public DateTime PLDocDate { get; set; }
        = ConstValues.SaleMali.Until.GetValueOrDefault();

    public bool SetSaleMaliAsActive { get; set; } = true;

    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand SubmitPLCommand { get; set; }

    public ClosingDViewModel(IAccountRepository accountRepository, ISharedUserRepository userRepository)
    {
        this.accountRepository = accountRepository;
        this.userRepository = userRepository;
        SubmitCommand = new(Submit);
        SubmitPLCommand = new(SubmitPL);
    }

    #region Submit pl
    /// <summary>
    /// Builds and inserts the profit-and-loss closing document for ConstValues.SaleMali; nothing is
    /// inserted when Account is missing or a PL closing document already exists for that year.
    /// </summary>
    private async void SubmitPL()
    {
        PLStatus = null;

        if (Account == null)
        {
            PLStatus = "طرف حساب سود و زیان مشخص نشده است";
            return;
        }

        PLStatus += "- آغاز عملیات";
        PLStatus += "\n در حال جستجوی سند سود و زیان در لیست اسناد";
        // Allows one PL closing document per fiscal year; plId returns the existing document's
        // number for the message.
        if (accountRepository.PLDocExists(ConstValues.SaleMali.Id, out int plId))
        {
            PLStatus += $"\n سند بستن حساب سود و زیان با شماره {plId} از قبل موجود است";
            return;
        }
        PLStatus += "\n در حال ایجاد سند سود و زیان";
        var r = new AccFindRequest
        {
            AccountType = AccountTypes.PL,
            CheckSaleMali = true,
        };
        // Groups the year's PL articles by account and totals each side; SubtractBedAmount and
        // SubtractBesAmount on the resulting AccountDto supply the balance used below.
        var plRootAccounts = (await accountRepository.GetReviewAccountArticles(r))
            .GroupBy(a => a.Account).Select((g, i) => new AccountDto
            {
                Account = g.Key,
                TotalBedAmount = g.Where(a => a.Type == ArticleNature.Bed)
                .Sum(a => a.Amount),
                TotalBesAmount = g.Where(a => a.Type == ArticleNature.Bes)
                .Sum(a => a.Amount),
            }).ToList();

        List<AccDocArticles> PLDocArticles = new();
        foreach (var item in plRootAccounts)
        {
            // Merge branch for an account already in the list: a SubtractBedAmount would become a
            // Bes article, so it subtracts from an existing Bed article and adds to a Bes one;
            // SubtractBesAmount works the other way round.
            if (PLDocArticles.Any(a => a.AccountId == item.Account.Id))
            {
                if (PLDocArticles.First(a => a.AccountId == item.Account.Id).Type == ArticleNature.Bed)
                {
                    if (item.SubtractBedAmount > 0)
                    {
                        PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount -= item.SubtractBedAmount;
                    }
                    else
                    {
                        PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount += item.SubtractBesAmount;
                    }
                }
                else
                {
                    if (item.SubtractBedAmount > 0)
                    {
                        PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount += item.SubtractBedAmount;
                    }
                    else
                    {
                        PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount -= item.SubtractBesAmount;
                    }
                }
                // A negative result means the other side now outweighs, so the article switches
                // side and keeps the absolute amount. Example: Bed 500 followed by
                // SubtractBedAmount 800 gives -300, which is stored as Bes 300.
                if (PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount < 0)
                {
                    if (PLDocArticles.First(a => a.AccountId == item.Account.Id).Type == ArticleNature.Bes)
                    {
                        PLDocArticles.First(a => a.AccountId == item.Account.Id).Type = ArticleNature.Bed;
                    }
                    else
                    {
                        PLDocArticles.First(a => a.AccountId == item.Account.Id).Type = ArticleNature.Bes;
                    }

                    PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount = 
                        Math.Abs(PLDocArticles.First(a => a.AccountId == item.Account.Id).Amount);
                }
            }
            else
            {
                // A positive SubtractBedAmount is reversed on the Bes side; otherwise
                // SubtractBesAmount is reversed on Bed. An account with nothing to reverse adds no
                // article.
                decimal d = item.SubtractBedAmount > 0 ? item.SubtractBedAmount : item.SubtractBesAmount;
                if (d > 0)
                {
                    // Row numbers stay consecutive because each one follows the list length at the
                    // moment of insertion.
                    PLDocArticles.Add(new AccDocArticles
                    {
                        AccountId = item.Account.Id,
                        Amount = d,
                        Desc = "آرتیکل برگردان بستن حساب سود و زیان اختتامیه",
                        Row = PLDocArticles.Count + 1,
                        Type = item.SubtractBedAmount > 0 ? ArticleNature.Bes
                    : ArticleNature.Bed
                    });
                }
            }
        }
        // Posts the net of the reversals to the counterpart so the document balances. Example:
        // rounded Bed 1000 and Bes 400 give x = 600, which is added as Bes 600; when x = 0, a
        // zero-amount Bed article is still added.
        decimal x = GetRemainAmount(PLDocArticles);
        PLDocArticles.Add(new AccDocArticles
        {
            AccountId = Account.Account.Id,
            Amount = Math.Abs(x),
            Desc = "آرتیکل برگردان سود و زیان - طرف حساب",
            Row = PLDocArticles.Count + 1,
            Type = x > 0 ? ArticleNature.Bes : ArticleNature.Bed,
        });
        // Document numbers run per fiscal year; when the year has no documents, the repository's
        // null becomes 0, so the first number is 1.
        int latest = await accountRepository.GetLatestDocUIdAsync(ConstValues.SaleMali.Id) ?? 0;

        // Created as a draft in the PLClose category with all articles as Children, so a single
        // insert stores the whole document.
        AccDocs plDoc = new()
        {
            Cat = DocCats.PLClose,
            DocDate = DocDate,
            Desc =
                   "سند بستن حساب سود و زیان سال مالی " + ConstValues.SaleMali.Desc + " ",
            SaleMaliId = ConstValues.SaleMali.Id,
            UserId = ConstValues.User.Id,
            Status = DocStatus.Drafted,
            UId = latest + 1,

            Children = PLDocArticles
        };
        // The returned id is stored back on the document, while the message reports UId, the
        // per-year number.
        plDoc.Id = await accountRepository.InsertDocAsync(plDoc);
        PLStatus += $"\n سند بستن حساب های سود و زیان با شماره {plDoc.UId} ایجاد شد";
    }
    #endregion

    #region Submit bsd
    /// <summary>
    /// Closes the balance-sheet accounts of ConstValues.SaleMali and opens them in the selected
    /// SaleMali. The steps run in order: guards, duplicate check, build, balance check, closing
    /// insert, then opening insert.
    /// </summary>
    private async void Submit()
    {
        Status = null;

        if (SaleMali == null)
        {
            Status = "سال مالی یا طرف حساب انتخاب نشده است";
            return;
        }

        // Rejects a target year that is the same as the year being closed.
        if (ConstValues.SaleMali.Id == SaleMali.SaleMali.Id)
        {
            Status = "سال مالی هدف به درستی انتخاب نشده است";
            return;
        }

        Status += "- آغاز عملیات";
        Status += "\n در حال جستجوی سند اختتامیه در لیست اسناد";
        // Allows one closing document per fiscal year; a second run reports the existing number
        // and inserts nothing.
        if (accountRepository.CloseDocExists(ConstValues.SaleMali.Id, out int docId))
        {
            Status += $"\n سند اختتامیه با شماره {docId} از قبل موجود است";
            return;
        }
        var r = new AccFindRequest
        {
            AccountType = AccountTypes.BS,
            CheckSaleMali = true,
        };
        var articles = await accountRepository.GetReviewAccountArticles(r);
        // For each account, totals both sides and also builds float item totals from the articles'
        // FloatDocArticles, grouped by float item and float group.
        var bsAccounts = articles.GroupBy(a => new { a.Account })
             .Select((g, i) => new AccountDto
             {
                 Account = g.Key.Account,
                 FloatItems = g
                    .SelectMany(a =>
                        a.FloatDocArticles.GroupBy(x => new { x.FloatItem, x.FloatGroup })
                        .Select(x => new FloatItemDto
                        {
                            FloatGroup = x.Key.FloatGroup,
                            FloatItem = x.Key.FloatItem,
                            TotalBedAmount = x.Where(z => z.DocArticle.Type == ArticleNature.Bed).Sum(z => z.DocArticle.Amount),
                            TotalBesAmount = x.Where(z => z.DocArticle.Type == ArticleNature.Bes).Sum(z => z.DocArticle.Amount),
                        })
                     ).ToList(),
                 TotalBedAmount = g.Where(a => a.Type == ArticleNature.Bed)
                   .Sum(a => a.Amount),
                 TotalBesAmount = g.Where(a => a.Type == ArticleNature.Bes)
                   .Sum(a => a.Amount),
             }).ToList();

        List<AccDocArticles> bsDocArticles = new();
        foreach (var item in bsAccounts)
        {
            // Skips accounts that have nothing to reverse on either side.
            if (item.SubtractBedAmount > 0 || item.SubtractBesAmount > 0)
            {
                // Uses the same merge and side-flip rule as SubmitPL.
                if (bsDocArticles.Any(a => a.AccountId == item.Account.Id))
                {
                    if (bsDocArticles.First(a => a.AccountId == item.Account.Id).Type == ArticleNature.Bed)
                    {
                        if (item.SubtractBedAmount > 0)
                        {
                            bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount -= item.SubtractBedAmount;
                        }
                        else
                        {
                            bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount += item.SubtractBesAmount;
                        }
                    }
                    else
                    {
                        if (item.SubtractBedAmount > 0)
                        {
                            bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount += item.SubtractBedAmount;
                        }
                        else
                        {
                            bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount -= item.SubtractBesAmount;
                        }
                    }
                    if (bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount < 0)
                    {
                        if (bsDocArticles.First(a => a.AccountId == item.Account.Id).Type == ArticleNature.Bes)
                        {
                            bsDocArticles.First(a => a.AccountId == item.Account.Id).Type = ArticleNature.Bed;
                        }
                        else
                        {
                            bsDocArticles.First(a => a.AccountId == item.Account.Id).Type = ArticleNature.Bes;
                        }

                        bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount =
                            Math.Abs(bsDocArticles.First(a => a.AccountId == item.Account.Id).Amount);
                    }
                }
                else
                {
                    // New reversing article: a positive SubtractBedAmount goes to Bes; otherwise
                    // SubtractBesAmount goes to Bed.
                    var next = new AccDocArticles
                    {
                        AccountId = item.Account.Id,
                        Amount = item.SubtractBedAmount > 0 ? item.SubtractBedAmount : item.SubtractBesAmount,
                        Desc =
                        "آرتیکل برگردان بستن حساب اختتامیه",
                        Row = bsDocArticles.Count + 1,
                        Type = item.SubtractBedAmount > 0 ? ArticleNature.Bes
                    : ArticleNature.Bed
                    };
                    bsDocArticles.Add(next);
                }
            }
        }
        // Merged articles can net to zero; they are dropped before the balance check and before
        // the articles are mirrored into the opening document.
        bsDocArticles = bsDocArticles.Where(a => a.Amount != 0).ToList();
        decimal remain = GetRemainAmount(bsDocArticles);
        // A rounded Bed-minus-Bes difference beyond 100 in either direction aborts before any
        // insert and replaces the progress log with an error. A difference of, say, 50 is
        // accepted, and no balancing article is added.
        if (remain < -100 || remain > 100)
        {
            Status = "یک یا چند سند تراز نیست. لطفا حساب ها را بررسی کنید";
            return;
        }

        // Synchronous variant that returns an int; the closing document takes the next number in
        // the current year.
        int latest = accountRepository.GetLatestDocUId(ConstValues.SaleMali.Id);

        AccDocs bsDoc = new()
        {
            Cat = DocCats.Close,
            DocDate = DocDate,
            Desc =
                   "سند بستن حساب سال مالی " + ConstValues.SaleMali.Desc + " ",
            SaleMaliId = ConstValues.SaleMali.Id,
            UserId = ConstValues.User.Id,
            Status = DocStatus.Drafted,
            UId = latest + 1,

            Children = bsDocArticles
        };
        bsDoc.Id = await accountRepository.InsertDocAsync(bsDoc);
        Status += $"\n سند بستن حساب های ترازنامه با شماره {bsDoc.UId} ایجاد شد";

        // Mirrors each remaining closing article into the target year with its side swapped, so a
        // Bed closing article becomes a Bes opening one. Account and amount are copied, and rows
        // are renumbered from 1.
        List<AccDocArticles> opArticles = new();
        foreach (var item in bsDocArticles)
        {
            opArticles.Add(new AccDocArticles
            {
                Account = item.Account,
                AccountId = item.AccountId,
                Amount = item.Amount,
                Desc = "آرتیکل  حساب افتتاحیه",
                Row = opArticles.Count + 1,
                Type = item.Type == ArticleNature.Bed ? ArticleNature.Bes : ArticleNature.Bed,
            });
        }
        opArticles = opArticles.Where(a => a.Amount != 0).ToList();
        // The opening document is numbered within the target year, not within the year being
        // closed.
        int opLatest = await accountRepository.GetLatestDocUIdAsync(SaleMali.SaleMali.Id) ?? 0;

        // Dated at the start of the target year, or at DateTime's default value when From is null;
        // the description names the year being closed.
        AccDocs opDoc = new()
        {
            Cat = DocCats.Open,
            DocDate = SaleMali.SaleMali.From.GetValueOrDefault(),
            Desc = "سند افتتاح حساب سال مالی " + ConstValues.SaleMali.Desc + " ",
            SaleMaliId = SaleMali.SaleMali.Id,
            UserId = ConstValues.User.Id,
            Status = DocStatus.Drafted,
            UId = opLatest + 1,

            Children = opArticles
        };
        opDoc.Id = await accountRepository.InsertDocAsync(opDoc);
        Status += $"\n سند افتتاحیه با شماره {opDoc.UId} ایجاد شد";
    }
    #endregion

    /// <summary>
    /// Returns the rounded Bed total minus the rounded Bes total, so a positive result means Bed is
    /// heavier. Each amount is rounded to a whole number with banker's rounding before summing, so
    /// 2.5 counts as 2 and 3.5 as 4.
    /// </summary>
    private decimal GetRemainAmount(List<AccDocArticles> pLDocArticles)
    {
        var x = pLDocArticles.Where(a => a.Type == ArticleNature.Bed).Select(a => Math.Round(a.Amount, 0, MidpointRounding.ToEven)).Sum(a => a);
        var y = pLDocArticles.Where(a => a.Type == ArticleNature.Bes).Select(a => Math.Round(a.Amount, 0, MidpointRounding.ToEven)).Sum(a => a);
        return x - y;
    }

    #region IDialogAware
    /// <summary>
    /// Empty title; the dialog can always be closed, and nothing runs on close.
    /// </summary>
    public string Title => "";
    public bool CanCloseDialog() => true;
    public event Action<IDialogResult>? RequestClose;
    public void OnDialogClosed() { }

    /// <summary>
    /// Fills the selection lists when the dialog opens; items are added to the existing collections
    /// without clearing them first.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        var accounts = await accountRepository.GetRawAccountsWithParent(true);
        // Keeps only balance-sheet accounts whose Children is null or empty.
        Accounts.AddRange(
            accounts.Where(a => (a.Children == null || a.Children.Count() == 0) && 
                        a.Account.Type == AccountTypes.BS));
        // Wraps each fiscal year returned by the user repository in a SaleMaliDto for the picker.
        SaleMalis.AddRange(userRepository.GetSaleMalis().Select(a => new SaleMaliDto { SaleMali = a }));
    }

    #endregion
}
