/*
 * Lists cashier daily reports for the chosen warehouses and date range, prints them through a
 * Stimulsoft template, and turns a selected report into accounting documents. Filter fills Result
 * from the sell service, and the grid's current row becomes SelectedResult, which ShowFactorList,
 * GenerateDoc and RemoveDocs act on. GenerateDoc builds a bank (POS) document and a cash document
 * for the report. Each document is made of balanced debit/credit article pairs whose accounts come
 * from the reporting user's cashier settings, and the new document ids are written back to the
 * report. Print builds one template instance per row of Result and merges them into a single
 * preview. The user list is read once in the constructor and shared by both article builders.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class CashierDailyReportViewModel : ViewModelBase, INavigationAware
    {
        #region [- Private Region -]

        private readonly IWarehouseService warehouseService;
        private readonly IDialogService dialogService;
        private readonly ISellService sellService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedUserService userService;
        /// <summary>
        /// Filled once in the constructor. Both article builders find the report's user here to
        /// reach its cashier account settings, and throw when the user is not in this list.
        /// </summary>
        private IEnumerable<MainUsers> users;
        /// <summary>
        /// Counts and totals from GetCashierQuantities for one report. Print overwrites this for
        /// each row of Result and reads it only within that same iteration.
        /// </summary>
        private (int SumPosQnt, int SumCashQnt, int SumCardToCardQnt, int VisitorsTotalQnt, int CompanyTotalQnt, decimal VisitorsTotalAmount, decimal CompanyTotalAmount) quantities;
        private TrCashierDailyReports selectedResult;

        /// <summary>
        /// Bound to the grid's current row; SetProperty raises change notification. ShowFactorList,
        /// RemoveDocs and GenerateDoc each work on this single report and warn when it is null.
        /// </summary>
        public TrCashierDailyReports SelectedResult
        {
            get { return selectedResult; }
            set { SetProperty(ref selectedResult, value); }
        }

        /// <summary>
        /// One line of the printed cashier and cost tables. Source separates card expenses from
        /// cash expenses, and is empty for most cashier balance lines.
        /// </summary>
        private record CostItem(string Desc, decimal Price, string Source);

        #endregion [- Private Region -]

        #region [- Public Region -]

        /// <summary>
        /// The default filter range is the fiscal year's bounds, and GetValueOrDefault turns a
        /// missing bound into DateTime.MinValue. Filter parses both strings back as Persian dates.
        /// </summary>
        public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string EndDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
        /// <summary>
        /// Holds the multi-select picks as plain objects; Filter casts each one to TrWarehouses.
        /// </summary>
        public ObservableCollection<object> SelectedWarehouses { get; set; } = [];
        public ObservableCollection<TrWarehouses> Warehouses { get; set; } = [];
        public TrWarehouses Warehouse { get; set; }
        public ObservableCollection<TrCashierDailyReports> Result { get; set; } = [];
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand GenerateDocCommand { get; set; }
        public DelegateCommand RemoveDocsCommand { get; set; }
        public DelegateCommand ShowFactorListCommand { get; set; }
        #endregion [- Public Region -]

        #region [- Constructor Region -]

        /// <summary>
        /// The docService argument is the shared account service, used below for document UIds,
        /// creation, lookup and removal.
        /// </summary>
        public CashierDailyReportViewModel(IWarehouseService warehouseService, IDialogService dialogService, ISellService sellService, ISharedAccountService docService, ISharedUserService userService)
        {
            Title = "گزارش روزانه صندوق";

            this.warehouseService = warehouseService;
            this.dialogService = dialogService;
            this.sellService = sellService;
            this.accountService = docService;
            this.userService = userService;

            // Blocks on the task so the user list is ready before any command can build articles.
            users = userService.GetUsers().Result;

            FilterCommand = new DelegateCommand(Filter);
            PrintCommand = new DelegateCommand(Print);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            GenerateDocCommand = new DelegateCommand(GenerateDoc);
            RemoveDocsCommand = new DelegateCommand(RemoveDocs);
            ShowFactorListCommand = new DelegateCommand(ShowFactorList);
        }


        #endregion [- Constructor Region -]

        #region [- Overrides Region -]

        private void ShowFactorList()
        {
            if (SelectedResult == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ گزارشی انتخاب نشده است");
                return;
            }

            // Passes the selected report's cashier and day to the factor list dialog; the callback
            // ignores the dialog result.
            var parameters = new DialogParameters
            {
                { "userId", SelectedResult.UserId },
                { "fromAdmin", true },
                { "date", SelectedResult.Date.Date }
            };
            dialogService.ShowDialog("CashierFactorListDView", parameters, r =>
            {
                return;
            });
        }

        /// <summary>
        /// Deletes the accounting documents linked to the selected report after the user confirms.
        /// Both DocId and PosDocId are collected, so one confirmation removes the cash document and
        /// the bank document together. An id is taken only when it is positive, so null and zero
        /// are skipped.
        /// </summary>
        private void RemoveDocs()
        {
            List<TrCashierDailyReports> selectedReports = [];

            if (SelectedResult == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ گزارشی انتخاب نشده است");
                return;
            }

            selectedReports.Clear();
            selectedReports.Add(SelectedResult);

            List<int> docIds = [];
            docIds.AddRange(selectedReports.Cast<TrCashierDailyReports>().Where(a => a.DocId > 0).Select(a => a.DocId.GetValueOrDefault()));
            docIds.AddRange(selectedReports.Cast<TrCashierDailyReports>().Where(a => a.PosDocId > 0).Select(a => a.PosDocId.GetValueOrDefault()));

            // Nothing can be removed when neither id is set, for example a report that was never
            // turned into documents.
            if (!docIds.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ گزارش سندداری انتخاب نشده است");
                return;
            }

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف سند گزارشهای انتخاب شده اطمینان دارید؟", 1, async r =>
            {
                if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
                {
                    // The in-memory rows are updated only after the removal call completes. The
                    // grid is then refreshed so the document columns show empty.
                    await accountService.RemoveDocs(docIds);

                    // Update Statuses inside Report result
                    Result.Where(a => selectedReports.Cast<TrCashierDailyReports>().Any(x => x == a && x.DocId > 0)).ToList().ForEach(a => a.DocId = null);
                    Result.Where(a => selectedReports.Cast<TrCashierDailyReports>().Any(x => x == a && x.PosDocId > 0)).ToList().ForEach(a => a.PosDocId = null);

                    Result.Refresh();
                }
            });
        }

        /// <summary>
        /// Creates the missing documents for the selected report. The bank document comes first,
        /// built from the three POS totals and dated by the user through SelectDateDView; the cash
        /// document follows, dated with the report's own date. A side that already has a positive
        /// id is reused. UIds continue from the latest used one: with a latest of 40 and both
        /// documents missing, the bank document gets 41 and the cash document 42. If the bank
        /// document already exists, the cash document gets 41.
        /// </summary>
        private async void GenerateDoc()
        {
            if (SelectedResult == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ گزارشی انتخاب نشده است");
                return;
            }

            // Only a report that already has both documents is rejected here. A report missing
            // either one continues, and only the missing side is created.
            if (SelectedResult.PosDocId > 0 && SelectedResult.DocId > 0)
            {
                dialogService.ShowMessageDialog("هشدار", "سند این گزارش از قبل موجود است");
                return;
            }

            // The selection is wrapped in a list and grouped by day, so the loop handles one group
            // per date. With a single selected report there is exactly one group.
            var groupedReports = new List<TrCashierDailyReports>() { SelectedResult }.GroupBy(a => a.Date.Date).Select(a => a.ToList());
            List<int> warehouseIds = [];
            warehouseIds.Add(SelectedResult.WarehouseId);

            if (warehouseIds.Count() > 1)
            {
                dialogService.ShowMessageDialog("هشدار", "برای تولید سند بیش از یک شعبه نمی توانید انتخاب کنید");
                return;
            }

            int latestDocUId = accountService.GetLatestDocUId();
            // counter counts only documents created in this run, not reused ones. With one report
            // the closing message therefore shows 1 or 2.
            int counter = 0;
            foreach (var groupedReport in groupedReports)
            {
                latestDocUId++;
                // Zero means no bank document yet; the dialog callback replaces it with the new
                // id.
                int? posDocId = 0;
                if (!groupedReport.First().PosDocId.HasValue || groupedReport.First().PosDocId <= 0)
                {
                    var parameters = new DialogParameters
                    {
                        { "date", groupedReport.First().Date },
                        { "subject", "انتخاب تاریخ ثبت سند بانک" }
                    };
                    // The code after this call reads posDocId. That relies on ShowDialog being
                    // modal, so the callback has already run when the call returns.
                    dialogService.ShowDialog("SelectDateDView", parameters, r =>
                    {
                        if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
                        {
                            var date = r.Parameters.GetValue<DateTime>("date");
                            // The bank document takes the current UId, and the increment below
                            // moves the counter past it for the cash document.
                            posDocId = GeneratePosDoc(groupedReport, latestDocUId, date).Id;
                            latestDocUId++;
                            counter++;
                            return;
                        }

                        dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب نشد");
                    });

                    // Cancelling the date dialog leaves posDocId at 0. The method then stops
                    // before building the cash document, and nothing is saved to the reports.
                    if (posDocId == 0)
                    {
                        return;
                    }
                }
                else
                    posDocId = groupedReport.First().PosDocId;

                int? docId;
                if (!groupedReport.First().DocId.HasValue || groupedReport.First().DocId <= 0)
                {
                    try
                    {
                        docId = GenerateDoc(groupedReport, latestDocUId).Id;
                    }
                    catch (Exception ex)
                    {
                        // When the cash document fails, for example because an account id is
                        // missing from the cashier settings, the bank document created above is
                        // still saved on the report. A later run then reuses it instead of
                        // creating it again. The exception text is shown to the user.
                        groupedReport.ForEach(a => a.PosDocId = posDocId);
                        await sellService.UpdateCashDailyReports(groupedReports.SelectMany(a => a.ToList()));
                        dialogService.ShowMessageDialog("هشدار", ex.Message);
                        return;
                    }
                    latestDocUId++;
                    counter++;
                }
                else
                    docId = groupedReport.First().DocId;

                // Both ids, new or reused, are written to every report of the group before the
                // batch update below.
                groupedReport.ForEach(a =>
                {
                    a.DocId = docId;
                    a.PosDocId = posDocId;
                });
            }

            // update reports with doc ids
            await sellService.UpdateCashDailyReports(groupedReports.SelectMany(a => a.ToList()));

            dialogService.ShowMessageDialog("پیغام", $"تعداد {counter} سند با موفقیت ثبت شد");
        }

        /// <summary>
        /// Builds and saves the bank document of the Daily category from the POS articles, dated
        /// with the day the user picked. The caller reads the new Id from the document that AddDoc
        /// returns.
        /// </summary>
        private AccDocs GeneratePosDoc(List<TrCashierDailyReports> groupedReport, int docUId, DateTime date)
        {
            var doc = new AccDocs()
            {
                Cat = (SellDefinitions.AccDocCat.Daily.ToEntity()).ToEnum<DocCats>(),
                Desc = $"بابت بستن حساب نقد صندوق {groupedReport.FirstOrDefault()?.Warehouse.Name} در تاریخ {groupedReport.FirstOrDefault()?.Date.ConvertMiladiToShamsi()}",
                IsAuto = true,
                SaleMaliId = ConstValues.SaleMali.Id,
                Status = DocStatus.Accepted,
                UId = docUId,
                UserId = ConstValues.User.Id,
                DocDate = date,
                // Article -> users cashier setting
                Children = GeneratePosDocArtciles(groupedReport)
            };

            doc = accountService.AddDoc(doc);

            return doc;
        }

        /// <summary>
        /// Collects the POS article pairs of every report in the group, using the cashier settings
        /// of the first report's user for all of them. An unknown user aborts with an exception
        /// before any article is built.
        /// </summary>
        private List<AccDocArticles> GeneratePosDocArtciles(List<TrCashierDailyReports> groupedReport)
        {
            List<AccDocArticles> result = [];

            var user = users.FirstOrDefault(a => a.Id == groupedReport.FirstOrDefault()?.UserId);

            if (user == null)
            {
                throw new Exception($"User not Found with Id ${groupedReport.FirstOrDefault()?.UserId}");
            }

            foreach (var cashReport in groupedReport)
            {
                result.AddRange(GenerateDocArticle("Pos1", user.UserCashierSettings, GetAmount("Pos1", cashReport)));
                result.AddRange(GenerateDocArticle("Pos2", user.UserCashierSettings, GetAmount("Pos2", cashReport)));
                result.AddRange(GenerateDocArticle("Pos3", user.UserCashierSettings, GetAmount("Pos3", cashReport)));
            }

            // Set row ids
            result.ForEach(a =>
            {
                // Rows are numbered from 1 in list order after all pairs are added, so each
                // debit/credit pair takes two consecutive rows.
                a.Row = result.IndexOf(a) + 1;
            });

            return result;
        }

        /// <summary>
        /// Builds and saves the cash document from the seven non-POS amounts. Unlike the bank
        /// document, its date is the first report's date rather than a date the user picks.
        /// </summary>
        private AccDocs GenerateDoc(List<TrCashierDailyReports> groupedReport, int docUId)
        {
            var doc = new AccDocs()
            {
                Cat = (SellDefinitions.AccDocCat.Daily.ToEntity()).ToEnum<DocCats>(),
                Desc = $"بابت بستن حساب صندوق {groupedReport.FirstOrDefault()?.Warehouse.Name} در تاریخ {groupedReport.FirstOrDefault()?.Date.ConvertMiladiToShamsi()}",
                IsAuto = true,
                SaleMaliId = ConstValues.SaleMali.Id,
                Status = DocStatus.Accepted,
                UId = docUId,
                UserId = ConstValues.User.Id,
                DocDate = groupedReport.First().Date,
                // Article -> users cashier setting
                Children = GenerateDocArtciles(groupedReport)
            };

            doc = accountService.AddDoc(doc);

            return doc;
        }

        /// <summary>
        /// Works like the POS builder, but covers card-to-card, cash sales, the three channel sales
        /// and both transfer directions. Keys with a zero amount add no rows, so the document holds
        /// only the channels used that day.
        /// </summary>
        private List<AccDocArticles> GenerateDocArtciles(List<TrCashierDailyReports> groupedReport)
        {
            List<AccDocArticles> result = [];

            var user = users.FirstOrDefault(a => a.Id == groupedReport.FirstOrDefault()?.UserId);

            if (user == null)
            {
                throw new Exception($"User not Found with Id ${groupedReport.FirstOrDefault()?.UserId}");
            }

            foreach (var cashReport in groupedReport)
            {
                result.AddRange(GenerateDocArticle("C2C", user.UserCashierSettings, GetAmount("C2C", cashReport)));
                result.AddRange(GenerateDocArticle("CashSell", user.UserCashierSettings, GetAmount("CashSell", cashReport)));
                result.AddRange(GenerateDocArticle("Vitrin", user.UserCashierSettings, GetAmount("Vitrin", cashReport)));
                result.AddRange(GenerateDocArticle("Snapp", user.UserCashierSettings, GetAmount("Snapp", cashReport)));
                result.AddRange(GenerateDocArticle("Jet", user.UserCashierSettings, GetAmount("Jet", cashReport)));
                result.AddRange(GenerateDocArticle("CashToCard", user.UserCashierSettings, GetAmount("CashToCard", cashReport)));
                result.AddRange(GenerateDocArticle("CardToCash", user.UserCashierSettings, GetAmount("CardToCash", cashReport)));
            }

            // Set row ids
            result.ForEach(a =>
            {
                a.Row = result.IndexOf(a) + 1;
            });

            return result;
        }

        /// <summary>
        /// Maps an article key to the report field it posts. These keys must match those in
        /// GetAccountId and GetNature, and an unlisted key gives 0, which produces no articles.
        /// </summary>
        private decimal GetAmount(string v, TrCashierDailyReports report)
        {
            switch (v)
            {
                case "Pos1":
                    return report.TotalPosOne;

                case "Pos2":
                    return report.TotalPosTwo;

                case "Pos3":
                    return report.TotalPosThree;

                case "C2C":
                    return report.CardToCard;

                case "CashSell":
                    return report.Cash;

                case "Vitrin":
                    return report.SumVitrin;

                case "Snapp":
                    return report.SumSnapp;

                case "Jet":
                    return report.SumJet;

                case "CashToCard":
                    return report.CashToCard;

                case "CardToCash":
                    return report.CardToCash;
            }

            return 0;
        }

        /// <summary>
        /// Returns a balanced pair for one amount. The first article posts to the key's own account
        /// with the key's nature; the second posts the same amount to a counter account with the
        /// opposite nature. For Pos1 with 500, the pair is 500 debit on FirstPosAccountId and 500
        /// credit on ShobeAccountId. A missing account id throws, which stops the whole document.
        /// </summary>
        private List<AccDocArticles> GenerateDocArticle(string v, TrUserCashierSettings cashierSettings, decimal amount)
        {
            // A zero amount yields no articles, so unused channels leave no lines; any nonzero
            // amount, including a negative one, still yields a pair.
            if (amount == 0)
            {
                return [];
            }

            var nature = GetNature(v);
            int accId;
            int shobeAccId;

            // Get acc Id
            var accountId = GetAccountId(v, cashierSettings);

            if (!accountId.HasValue)
            {
                throw new Exception("account id not found for type " + v);
            }

            accId = accountId.Value;

            // The two transfer keys post against each other instead of against the branch account.
            // CardToCash 200 gives 200 credit on TankhahCardAccountId and 200 debit on
            // TankhahCashAccountId; CashToCard credits the cash account and debits the card
            // account.
            if (v == "CardToCash" || v == "CashToCard")
            {
                if (v == "CardToCash")
                {
                    accountId = GetAccountId("CashToCard", cashierSettings);
                    if (!accountId.HasValue)
                    {
                        throw new Exception("account id not found for type CashToCard");
                    }
                    shobeAccId = accountId.Value;
                }
                else
                {
                    accountId = GetAccountId("CardToCash", cashierSettings);
                    if (!accountId.HasValue)
                    {
                        throw new Exception("account id not found for type CashToCard");
                    }
                    shobeAccId = accountId.Value;
                }
            }

            else
            {
                // Get shobe Acc Id
                accountId = GetAccountId("Shobe", cashierSettings);

                if (!accountId.HasValue)
                {
                    throw new Exception("account id not found for type " + v);
                }
                shobeAccId = accountId.Value;
            }

            List<FloatDocArticles> accArticleFloats = [];

            // The branch person float is attached only when both its group and person ids are
            // positive, and only to the counter article of non-transfer keys. The first article of
            // a pair never carries floats.
            if (cashierSettings.ShobePersonId.HasValue && cashierSettings.ShobePersonGroupId.HasValue && cashierSettings.ShobePersonGroupId > 0 && cashierSettings.ShobePersonId > 0)
            {
                if (v != "CardToCash" && v != "CashToCard")
                {
                    accArticleFloats.Add(new FloatDocArticles()
                    {
                        FloatGroupId = cashierSettings.ShobePersonGroupId.Value,
                        FloatItemId = cashierSettings.ShobePersonId.Value
                    });
                }
            }

            // Generate Doc Article with Amount and Nature
            var result = new List<AccDocArticles>()
            {
                new AccDocArticles(){AccountId = accId, Amount = amount, Type = nature, UserId = ConstValues.User.Id},
                new AccDocArticles(){AccountId = shobeAccId, Amount = amount, Type = (nature == ArticleNature.Debitor) ? ArticleNature.Creditor : ArticleNature.Debitor, UserId = ConstValues.User.Id, FloatDocArticles = accArticleFloats}
            };

            return result;
        }


        /// <summary>
        /// Any key not listed, including "Shobe", falls back to ShobeAccountId, which is how
        /// GenerateDocArticle gets the branch counter account.
        /// </summary>
        private int? GetAccountId(string v, TrUserCashierSettings cashierSettings)
        {
            switch (v)
            {
                case "Pos1":
                    return cashierSettings.FirstPosAccountId;

                case "Pos2":
                    return cashierSettings.SecondPosAccountId;

                case "Pos3":
                    return cashierSettings.ThirdPosAccountId;

                case "C2C":
                    return cashierSettings.CardToCardSellAccountId;

                case "CashSell":
                    return cashierSettings.CashSellAccountId;

                case "Vitrin":
                    return cashierSettings.VitrinAccountId;

                case "Snapp":
                    return cashierSettings.SnappAccountId;

                case "Jet":
                    return cashierSettings.DigiJetAccountId;

                case "CashToCard":
                    return cashierSettings.TankhahCashAccountId;

                case "CardToCash":
                    return cashierSettings.TankhahCardAccountId;
            }

            return cashierSettings.ShobeAccountId;
        }

        /// <summary>
        /// Money received through POS, cash sales or card-to-card is debited to its own account.
        /// Every other key, meaning the channel sales and both transfers, is credited.
        /// </summary>
        private ArticleNature GetNature(string v)
        {
            if (v == "Pos1" || v == "Pos2" || v == "Pos3" || v == "CashSell" || v == "C2C")
            {
                return ArticleNature.Debitor;
            }

            return ArticleNature.Creditor;
        }

        /// <summary>
        /// Fills the grid's unbound summary row. The column's mapping name picks which Result field
        /// to total, and the sum is formatted with group separators and no decimals. Columns not
        /// listed leave the event unhandled, and a null argument is ignored.
        /// </summary>
        private void SetSummaries(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var ev = (GridUnBoundRowEventsArgs)obj;

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.TotalPosOne))
            {
                ev.Value = $"{Result.Sum(a => a.TotalPosOne):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.TotalPosTwo))
            {
                ev.Value = $"{Result.Sum(a => a.TotalPosTwo):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.TotalPosThree))
            {
                ev.Value = $"{Result.Sum(a => a.TotalPosThree):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.Cash))
            {
                ev.Value = $"{Result.Sum(a => a.Cash):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.CardToCard))
            {
                ev.Value = $"{Result.Sum(a => a.CardToCard):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.PalladiumSell))
            {
                ev.Value = $"{Result.Sum(a => a.PalladiumSell):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.Costs))
            {
                ev.Value = $"{Result.Sum(a => a.Costs):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.BackOfSell))
            {
                ev.Value = $"{Result.Sum(a => a.BackOfSell):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.Tankhah))
            {
                ev.Value = $"{Result.Sum(a => a.Tankhah):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.SumSell))
            {
                ev.Value = $"{Result.Sum(a => a.SumSell):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.SumPos))
            {
                ev.Value = $"{Result.Sum(a => a.SumPos):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.SumSnapp))
            {
                ev.Value = $"{Result.Sum(a => a.SumSnapp):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.SumVitrin))
            {
                ev.Value = $"{Result.Sum(a => a.SumVitrin):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.SumJet))
            {
                ev.Value = $"{Result.Sum(a => a.SumJet):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.VelviriaQnt))
            {
                ev.Value = $"{Result.Sum(a => a.VelviriaQnt):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.SnappQnt))
            {
                ev.Value = $"{Result.Sum(a => a.SnappQnt):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.VitrinQnt))
            {
                ev.Value = $"{Result.Sum(a => a.VitrinQnt):n0}";
                ev.Handled = true;
            }

            if (ev.Column.MappingName == nameof(TrCashierDailyReports.JetQnt))
            {
                ev.Value = $"{Result.Sum(a => a.JetQnt):n0}";
                ev.Handled = true;
            }
        }

        /// <summary>
        /// Builds one template instance per row of Result, fills its variables and business
        /// objects, then merges all of them as subreports into one WPF preview. An empty Result
        /// returns without showing anything.
        /// </summary>
        private async void Print()
        {
            if (!Result.Any())
            {
                return;
            }

            string reportFile = "Reports/TrCashDailyReport.mrt";

            List<StiReport> reports = [];

            foreach (var cashReport in Result)
            {
                // The quantities call runs synchronously inside the loop. The shared field then
                // feeds the quantity variables and sale rows of this iteration only.
                quantities = AsyncHelpers.RunSync(() => sellService.GetCashierQuantities(cashReport.WarehouseId, cashReport.Date));

                var report = new StiReport();
                report.Load(reportFile);

                // Fetch Cart debtors docs articles

                List<object> docs = new();
                // Card expenses are the documents that touch this cashier's card petty-cash
                // account on the report's day for the report's user. Each one is priced as the sum
                // of its creditor articles on that account.
                if (cashReport.User.UserCashierSettings.TankhahCardAccountId.HasValue)
                {
                    var responses = await accountService.GetDocs(new DocFindRequest()
                    {
                        AccountId = cashReport.User.UserCashierSettings.TankhahCardAccountId,
                        From = cashReport.Date.Date,
                        Until = cashReport.Date.Date,
                        UserId = cashReport.UserId
                    });

                    // Documents whose description contains the closing phrase that GenerateDoc and
                    // GeneratePosDoc write are excluded, so the day's closing entries are not
                    // listed as expenses. Documents with no description are skipped as well.
                    docs.AddRange(responses.Where(a => a.Doc.Desc != null && !a.Doc.Desc.Contains("بابت بستن")).Select(a =>
                    new
                    {
                        Desc = a.Doc.Desc,
                        Price = a.Doc.Children.Where(c => c.Type == ArticleNature.Creditor && c.AccountId == cashReport.User.UserCashierSettings.TankhahCardAccountId).Sum(g => g.Amount),
                        Source = "کارت"
                    }));
                }

                // fetch Cash debtors
                if (cashReport.User.UserCashierSettings.TankhahCashAccountId.HasValue)
                {
                    var responses = await accountService.GetDocs(new DocFindRequest()
                    {
                        AccountId = cashReport.User.UserCashierSettings.TankhahCashAccountId,
                        From = cashReport.Date.Date,
                        Until = cashReport.Date.Date,
                        UserId = cashReport.UserId,
                    });

                    // Cash expenses follow the same rule on the cash petty-cash account and are
                    // tagged with the cash source, which the totals below filter on.
                    docs.AddRange(responses.Where(a => a.Doc.Desc != null && !a.Doc.Desc.Contains("بابت بستن")).Select(a =>
                    new
                    {
                        Desc = a.Doc.Desc,
                        Price = a.Doc.Children.Where(c => c.Type == ArticleNature.Creditor && c.AccountId == cashReport.User.UserCashierSettings.TankhahCashAccountId).Sum(g => g.Amount),
                        Source = "صندوق"
                    }));
                }

                // Cost Items
                var costItems = docs.Select(a => new CostItem(((dynamic)a).Desc, ((dynamic)a).Price, ((dynamic)a).Source)).ToList();

                // Inflows keep their sign and outflows are negated. With an opening balance of
                // 1,000, cash of 400, cash-to-card of 100 and cash expenses of 50, the rows are
                // 1000, 400, -100 and -50.
                var cashierItems = new List<CostItem>()
                {
                    new CostItem("موجودی اول روز صندوق", cashReport.PreCashAmount, ""),
                    new CostItem("افزایش طی روز صندوق", cashReport.Cash, ""),
                    new CostItem("صندوق به کارت", cashReport.CashToCard * -1, ""),
                    new CostItem("کاهش طی روز صندوق", costItems.Where(a => a.Source == "صندوق").Sum(a => a.Price) * -1, "")
                };

                // Card-to-cash is added only when positive, and is tagged with the cash source.
                if (cashReport.CardToCash > 0)
                {
                    cashierItems.Add(new CostItem("کارت به صندوق", cashReport.CardToCash, "صندوق"));
                }

                report.Dictionary.Variables["Date"].Value = cashReport.Date.ConvertMiladiToShamsi(format: "yyyy/MM/dd");
                report.Dictionary.Variables["Shobe"].Value = cashReport.Warehouse.Name;
                report.Dictionary.Variables["Desc"].Value = cashReport.Desc;
                report.Dictionary.Variables["SumPos"].Value = (cashReport.SumVelviria + cashReport.SumSnapp + cashReport.SumVitrin + cashReport.SumJet).ToString();
                report.Dictionary.Variables["SumOtherSell"].Value = (cashReport.SumPos + cashReport.CardToCard + cashReport.Cash).ToString();
                // Each price is cast to long before summing, so any fractional part is dropped
                // from the three cost totals.
                report.Dictionary.Variables["TotalCashCost"].Value = costItems.Where(a => a.Source == "صندوق").Sum(a => (long)a.Price).ToString();
                report.Dictionary.Variables["TotalCardCost"].Value = costItems.Where(a => a.Source == "کارت").Sum(a => (long)a.Price).ToString();
                report.Dictionary.Variables["TotalCost"].Value = costItems.Sum(a => (long)a.Price).ToString();
                report.Dictionary.Variables["SumPosQnt"].Value = quantities.SumPosQnt.ToString();
                report.Dictionary.Variables["SumCashQnt"].Value = quantities.SumCashQnt.ToString();
                report.Dictionary.Variables["SumCardToCardQnt"].Value = quantities.SumCardToCardQnt.ToString();

                // The three POS rows carry a quantity of 0. The other quantities come either from
                // the report or from the quantities fetched above for this row.
                report.RegBusinessObject("SellItems", new List<dynamic>()
                {
                    new { Desc = "کارتخوان پایانه "+ cashReport.PosOneNumber, Quantity = 0, Price = cashReport.TotalPosOne },
                    new { Desc = "کارتخوان پایانه " + cashReport.PosTwoNumber, Quantity = 0, Price = cashReport.TotalPosTwo },
                    new { Desc = "کارتخوان پایانه " + cashReport.PosThreeNumber, Quantity = 0, Price = cashReport.TotalPosThree },
                    new { Desc = "کارت به کارت مشتریان", Quantity = quantities.SumCardToCardQnt, Price = cashReport.CardToCard },
                    new { Desc = "فروش نقدی", Quantity = quantities.SumCashQnt, Price = cashReport.Cash },
                    new { Desc = "فروش ویترین", Quantity = cashReport.VitrinQnt, Price = cashReport.SumVitrin },
                    new { Desc = "فروش اسنپ", Quantity = cashReport.SnappQnt, Price = cashReport.SumSnapp },
                    new { Desc = "فروش دیجی جت", Quantity = cashReport.JetQnt, Price = cashReport.SumJet },
                    new { Desc = "فروش آوینا", Quantity = cashReport.VelviriaQnt, Price = cashReport.SumVelviria },
                    new { Desc = "تسویه بدهی به صندوق", Quantity = 0, Price = cashReport.CashDebt },
                    new { Desc = "تسویه بدهی به کارتخوان اول", Quantity = 0, Price = cashReport.PosOneDebt },
                    new { Desc = "تسویه بدهی به کارتخوان دوم", Quantity = 0, Price = cashReport.PosTwoDebt },
                    new { Desc = "بدهی های تسویه نشده روز", Quantity = 0, Price = cashReport.DayDebts },
                    new { Desc = "سفارش های مهمان", Quantity = quantities.VisitorsTotalQnt, Price = quantities.VisitorsTotalAmount},
                    new { Desc = "سفارش های پرسنل", Quantity = quantities.CompanyTotalQnt, Price = quantities.CompanyTotalAmount },
                    new { Desc = "برگشت وجه مشتری", Quantity = 0, Price = cashReport.ReturnedCustomerPrice }
                });

                report.RegBusinessObject("CashierItems", cashierItems);
                report.RegBusinessObject("CostItems", costItems.Select(a => new { Desc = a.Desc, Price = a.Price, Source = a.Source }));

                var brokens = new List<dynamic>();

                // Broken and expired products share one table and are told apart by the Type
                // column; either list may be null and is then skipped.
                if (cashReport.DailyReportBrokens != null)
                {
                    brokens.AddRange(cashReport.DailyReportBrokens.Select(a => new { Name = a.Name, Type = "شکسته", Quantity = a.Quantity }));
                }

                if (cashReport.DailyReportExpires != null)
                {
                    brokens.AddRange(cashReport.DailyReportExpires.Select(a => new { Name = a.Product.Name, Type = "منقضی", Quantity = a.Quantity }));
                }

                report.RegBusinessObject("BrokenItems", brokens);

                reports.Add(report);
            }

            // Each per-row report becomes a subreport of an empty container, which is rendered and
            // then opened in the WPF viewer.
            var mergedReport = new StiReport();
            foreach (var item in reports)
            {
                mergedReport.SubReports.Add(item);
            }
            mergedReport.RenderWithWpf(true);
            mergedReport.ShowWithWpf();
        }

        /// <summary>
        /// Reloads Result for the picked warehouses and the Persian date range. If no warehouse is
        /// picked or a date does not parse, it warns and leaves the current rows untouched.
        /// Otherwise the old rows are cleared before the awaited load.
        /// </summary>
        private async void Filter()
        {
            var selectedWarehouses = SelectedWarehouses.Cast<TrWarehouses>().ToList();
            if (selectedWarehouses == null || selectedWarehouses.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ انباری انتخاب نشده است");
                return;
            }

            DateTime from;
            DateTime until;
            try
            {
                from = PersianDateTime.Parse(FromDate).ToDateTime();
                until = PersianDateTime.Parse(EndDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
                return;
            }

            Result.Clear();

            Result.AddRange(await sellService.GetCashDailyReports(new SellFactorFindRequest() { FromDate = from, UntilDate = until, WarehouseIds = selectedWarehouses.Select(a => a.Id).ToList() }));

            Result.Refresh();
        }


        #endregion [- Overrides Region -]

        #region [- INavigationAware interface -]

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this same instance on later navigations to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Appends the warehouse payload to the selection list each time the view is navigated to.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            Warehouses.AddRange((await warehouseService.GetWarehouses()).Payload);
        }

        #endregion [- INavigationAware interface -]
    }
}
