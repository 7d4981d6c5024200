/*
 * Lists accounting documents, pages them in through the account repository and runs commands on
 * the selected ones. GetDocsCount and GetDocs are internal and block on the repository. Both use
 * filterRequest, which the filter dialog replaces, and GetDocs keeps the last page in factors.
 * Refresh does not load data; it only raises a RefreshFactors property change, and the remove,
 * reorder, unmerge and filter actions end with it. Create, copy and edit navigate to AddDocView in
 * the content region, passing state as navigation parameters. Print turns each chosen document
 * into a Stimulsoft report and shows them together as subreports.
 */
using Velviria.Modules.Accountant.Main.Views;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using NumberToWordsLib;
using PersianToolkit;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    /// <summary>
    /// Navigation confirmation is refused whenever isBusy is true, and IsNavigationTarget lets the
    /// same instance be reused for every navigation request.
    /// </summary>
    class DocListViewModel : ViewModelBase, INavigationAware, IConfirmNavigationRequest
    {
        private readonly IAccountRepository accountRepository;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;

        /// <summary>
        /// Has no setter logic of its own; the Doc setter recomputes it on every assignment.
        /// </summary>
        public bool IsMergeDoc
        {
            get { return isMergeDoc; }
            set { SetProperty(ref isMergeDoc, value); }
        }

        /// <summary>
        /// ChangeSelectionMode switches this between Single and Extended, and PrintAll sets it to
        /// Multiple before printing.
        /// </summary>
        public GridSelectionMode SelectionMode
        {
            get { return selectionMode; }
            set { SetProperty(ref selectionMode, value); }
        }

        /// <summary>
        /// Holds the current row; Print falls back to it when SelectedDocs is empty.
        /// </summary>
        public DocListDto Doc
        {
            get { return doc; }
            set
            {
                SetProperty(ref doc, value);
                // A null row gives false, so a cleared selection never reports a merged document.
                IsMergeDoc = value != null && value.IsCreateFromMerge;
            }
        }

        public DocFindRequest Request
        {
            get { return request; }
            set { SetProperty(ref request, value); }
        }

        /// <summary>
        /// Starts at ConstValues.SaleMali.From; Until below starts at ConstValues.SaleMali.Until.
        /// </summary>
        public DateTime? From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        public DateTime? Until
        {
            get { return until; }
            set { SetProperty(ref until, value); }
        }

        public IEnumerable<AccountDto> Accounts { get; set; }

        /// <summary>
        /// Merge and HideDoc edit this collection in place, so rows can disappear or appear without
        /// a repository reload.
        /// </summary>
        public SmartCollection<DocDto> Docs { get; set; } = new SmartCollection<DocDto>();
        /// <summary>
        /// Items are typed as object. Print casts every item to DocListDto and Merge casts every
        /// item to DocDto, so an item of the other type makes Cast throw InvalidCastException when
        /// the list is enumerated.
        /// </summary>
        public ObservableCollection<object> SelectedDocs { get; set; } = new ObservableCollection<object>();

        public DelegateCommand FilterDocsCommand { get; set; }
        public DelegateCommand LoadMoreCommand { get; set; }
        public DelegateCommand LoadAllCommand { get; set; }
        public DelegateCommand<DocDto> HideDocCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand ChangeSelectionModeCommand { get; set; }
        public DelegateCommand MergeCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand<DocListDto> EditDocCommand { get; set; }
        public DelegateCommand AutoDocDescCommand { get; set; }
        public DelegateCommand<DocListDto> UnmergeCommand { get; set; }
        public DelegateCommand ReOrderCommand { get; set; }
        public DelegateCommand CreateDocCommand { get; set; }
        public DelegateCommand<DocListDto> RemoveDocCommand { get; set; }
        public DelegateCommand<DocListDto> CopyCommand { get; set; }
        public DelegateCommand PrintAllCommand { get; set; }
        public override bool IsRepeat => true;


        private DocFindRequest request = new();
        /// <summary>
        /// The active filter. FilterDocs replaces it or resets it, and GetDocs and GetDocsCount
        /// read it for every page and count.
        /// </summary>
        private DocFindRequest filterRequest = new();
        /// <summary>
        /// Incremented each time HideDoc takes a row out of Docs.
        /// </summary>
        private int removedCount;
        private bool isBusy;
        /// <summary>
        /// The page most recently returned by GetDocs. The same list instance is cleared and
        /// refilled on every call, and PrintAll copies it into the selection.
        /// </summary>
        private List<DocListDto> factors = new();
        private DateTime? from = ConstValues.SaleMali.From;
        private DateTime? until = ConstValues.SaleMali.Until;
        private GridSelectionMode selectionMode = GridSelectionMode.Single;
        private DocListDto? doc;
        private bool isMergeDoc = false;

        public DocListViewModel(IAccountRepository accountRepository,
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            IRegionManager regionManager)
        {
            Title = "لیست اسناد";
            this.accountRepository = accountRepository;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;



            FilterDocsCommand = new DelegateCommand(FilterDocs);
            HideDocCommand = new DelegateCommand<DocDto>(HideDoc);
            RefreshCommand = new DelegateCommand(Refresh);
            ChangeSelectionModeCommand = new DelegateCommand(ChangeSelectionMode);
            MergeCommand = new DelegateCommand(Merge);
            PrintCommand = new DelegateCommand(Print);
            EditDocCommand = new DelegateCommand<DocListDto>(EditDoc);
            AutoDocDescCommand = new DelegateCommand(AutoDocDesc);
            UnmergeCommand = new DelegateCommand<DocListDto>(Unmerge);
            ReOrderCommand = new DelegateCommand(ReOrder);
            CreateDocCommand = new DelegateCommand(CreateDoc);
            RemoveDocCommand = new DelegateCommand<DocListDto>(RemoveDoc);
            CopyCommand = new DelegateCommand<DocListDto>(Copy);
            PrintAllCommand = new DelegateCommand(PrintAll);
        }

        /// <summary>
        /// The selection is cleared before the page is added, so the printed set is exactly the
        /// last loaded page. If that page is empty and Doc is null, Print shows its "nothing
        /// selected" warning.
        /// </summary>
        private void PrintAll()
        {
            SelectedDocs.Clear();
            SelectionMode = GridSelectionMode.Multiple;
            SelectedDocs.AddRange(this.factors);
            PrintCommand.Execute();
        }

        /// <summary>
        /// Builds new article objects from the stored document, copying account, amount,
        /// description, row, type and float links, and stamps each with the current user.
        /// AddDocView then receives them with isCopy set, so a new document can start with the same
        /// lines. A null row is ignored.
        /// </summary>
        private async void Copy(DocListDto obj)
        {
            if (obj == null) return;
            var doc = await accountRepository.GetDocDto(obj.Id);

            var articles = new List<DocArticleDto>();
            foreach (var a in doc.Articles)
            {
                articles.Add(new DocArticleDto()
                {
                    Article = new AccDocArticles()
                    {
                        Account = a.Article.Account,
                        AccountId = a.Article.AccountId,
                        Amount = a.Article.Amount,
                        Desc = a.Article.Desc,
                        FloatDocArticles = a.Article.FloatDocArticles.Select(x =>
                        {
                            // The float links are rebuilt per article, so the copy does not hold
                            // the FloatDocArticles instances of the loaded source.
                            return new FloatDocArticles()
                            {
                                FloatItemId = x.FloatItemId,
                                FloatGroupId = x.FloatGroupId,
                                FloatGroup = x.FloatGroup,
                                FloatItem = x.FloatItem
                            };
                        }).ToList(),
                        Row = a.Article.Row,
                        Type = a.Article.Type,
                        UserId = ConstValues.User.Id
                    }
                });
            }

            var navParam = new NavigationParameters();
            navParam.Add("isCopy", true);
            navParam.Add("articles", articles);
            regionManager.RequestNavigate(RegionNames.ContentRegion, nameof(AddDocView), navParam);
        }

        /// <summary>
        /// Reloads the document by Id and checks its category. Only Other, EndOfTime,
        /// BeginningOfTime and ClosureOfIncomeExpenseAccounts documents can be deleted. Any other
        /// category gets a warning and no confirmation dialog.
        /// </summary>
        private async void RemoveDoc(DocListDto obj)
        {
            if (obj == null) return;
            var docDto = await accountRepository.GetDocDto(obj.Id);
            var doc = docDto;
            if (doc.Doc.Cat != DocCats.Other && doc.Doc.Cat != DocCats.EndOfTime && doc.Doc.Cat != DocCats.BeginningOfTime && doc.Doc.Cat != DocCats.ClosureOfIncomeExpenseAccounts)
            {
                dialogService.ShowMessageDialog("هشدار", "فقط سندهای مرکب، افتتاحیه، اختتامیه و بستن سود و زیان قابلیت حذف دارند.");
                return;
            }

            // The delete and the refresh run only when the user answers Yes. Any other answer
            // leaves the document untouched.
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این سند اطمینان دارید؟", ConversationButton.YesNo, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    accountRepository.DeleteDoc(doc.Doc);
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Without the AddDoc permission the method returns silently, with no message.
        /// </summary>
        private void CreateDoc()
        {
            if (!ConstValues.Permissions.Contains(PermissionEnums.AddDoc)) return;
            regionManager.RequestNavigate(RegionNames.ContentRegion, nameof(AddDocView));
        }

        /// <summary>
        /// The confirmation warns that document numbers will be reassigned by date. On Yes,
        /// ReOrderDocs is called, a success message is shown and the list is refreshed.
        /// </summary>
        private void ReOrder()
        {
            dialogService.ShowMessageDialog("هشدار", "با انجام مرتب سازی، شماره سند های شما بر اساس تاریخ تغییر خواهد کرد. آیا مطمئن هستید؟", ConversationButton.YesNo, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    accountRepository.ReOrderDocs();
                    dialogService.ShowMessageDialog("پیغام", "مرتب سازی با موفقیت انجام شد");
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Checks IsCreateFromMerge on the document reloaded from the repository, not on the list
        /// row, so a stale row cannot unmerge a document that is not merged.
        /// </summary>
        private async void Unmerge(DocListDto obj)
        {
            if (obj == null) return;
            var doc = await accountRepository.GetDocDto(obj.Id);
            if (!doc.Doc.IsCreateFromMerge) return;
            await accountRepository.UnmergeDoc(doc.Doc);
            dialogService.ShowMessageDialog("هشدار", "تفکیک اسناد با موفقیت انجام شد");
            Refresh();
        }

        private void AutoDocDesc()
        {
            dialogService.ShowDialog(nameof(AutoDocDescDView));
        }

        /// <summary>
        /// Requires the EditDoc permission and looks the document up by UId, while Copy, RemoveDoc
        /// and Unmerge use Id. A merged document is refused with a message asking the user to
        /// unmerge it first.
        /// </summary>
        private async void EditDoc(DocListDto obj)
        {
            if (!ConstValues.Permissions.Contains(PermissionEnums.EditDoc)) return;
            if (obj == null) return;
            var dbDoc = await accountRepository.GetDoc(obj.UId);
            if (dbDoc.IsCreateFromMerge)
            {
                dialogService.ShowMessageDialog("هشدار", "سند های ادغام شده قابل ویرایش نیستند. لطفا ابتدا آنها را تفکیک کنید و سپس ویرایش کنید");
                return;
            }
            // AddDocView receives the entity itself under editDoc, together with the isEdit flag.
            var navParam = new NavigationParameters { { "isEdit", true }, { "editDoc", dbDoc } };
            regionManager.RequestNavigate(RegionNames.ContentRegion, nameof(AddDocView), navParam);
        }

        /// <summary>
        /// Chooses which documents to print. When Doc is null and nothing is selected, it warns and
        /// stops. Otherwise the selection is used, or Doc alone when the selection is empty.
        /// </summary>
        private async void Print()
        {
            #region det docs to print
            if (this.Doc == null)
            {
                if (this.SelectedDocs != null && this.SelectedDocs.Count > 0)
                {

                }
                else
                {
                    dialogService.ShowMessageDialog("هشدار", "هیچ سندی انتخاب نشده است");
                    return;
                }
            }

            var selectedDocs = this.SelectedDocs.Cast<DocListDto>().ToList();
            if (this.SelectedDocs.Count == 0)
            {
                selectedDocs.Add(this.Doc);
            }
            var selectedDocIds = selectedDocs.Select(a => a.Id).ToList();
            // The documents are reloaded with their articles and sorted by UId, so the combined
            // report follows document number and not grid order.
            var data = await accountRepository.GetDocs(selectedDocIds);
            var docs = data.OrderBy(a => a.Doc.UId).ToList();
            #endregion
            var reports = new List<StiReport>();
            foreach (var doc in docs)
            {
                // Each document gets its own report loaded from the relative path
                // Reports/DocReport.mrt, so the file must be reachable from the working directory.
                var reportPath = @"Reports/DocReport.mrt";
                var report = new StiReport();
                report.Load(reportPath);
                report.Dictionary.Variables["DocUId"].Value = doc.Doc.UId.ToString();
                report.Dictionary.Variables["DocDesc"].Value = doc.Doc.Desc;
                report.Dictionary.Variables["DocDate"].Value = doc.Doc.DocDate.ConvertMiladiToShamsi();
                // The signature texts come from settings by key. A missing key leaves the variable
                // null.
                report.Dictionary.Variables["FirstSignature"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "DocFirstSignature")?.StringValue;
                report.Dictionary.Variables["SecondSignature"].Value =
                    ConstValues.Settings.FirstOrDefault(a => a.Key == "DocSecondSignature")?.StringValue;
                report.Dictionary.Variables["ThirdSignature"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "DocThirdSignature")?.StringValue;
                // Sums the debit amounts of doc.Doc.Children and writes the total in Persian
                // words. For example, debits of 1500 and 2500 give 4000, printed as text.
                report.Dictionary.Variables["TotalPricePersian"].Value = doc.Doc.Children.Where(a => a.Type == ArticleNature.Debit).Sum(a => a.Amount).NumberToText(Language.Persian);

                // Rows are appended in a fixed order: asset debits, income debits, liability
                // debits, then the same three groups for credits. In ArticleRecord, the third
                // argument carries a detail article's amount, the fourth a debit total and the
                // fifth a credit total.
                var items = new List<AddDocViewModel.ArticleRecord>();
                var childsAsets = doc.Articles.Select(a => a.Article).Where(a => a.Account.Nature == AccountNatures.Asset)
                    .OrderBy(a => a.Type).ToList();
                var childsIncome = doc.Articles.Select(a => a.Article).Where(a => a.Account.Nature == AccountNatures.Income).OrderBy(a => a.Type)
                    .ToList();
                // incomeParents holds the distinct parent accounts of the asset articles, and
                // expenseParents those of the income articles, each sorted by code. Every
                // article's Account.Parent must be loaded, or ordering by Code throws on a null
                // parent.
                var incomeParents = childsAsets.DistinctBy(a => a.Account.ParentId).Select(a => a.Account.Parent).OrderBy(a => a.Code).ToList();
                var expenseParents = childsIncome.DistinctBy(a => a.Account.ParentId).Select(a => a.Account.Parent).OrderBy(a => a.Code).ToList();
                foreach (var acc in incomeParents)
                {
                    // A parent appears only when its debit children sum above zero. For example,
                    // children of 300 and 700 give a header row with 1000 in the fourth argument,
                    // then two detail rows with 300 and 700 in the third.
                    var amount = childsAsets.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Debit).Sum(a => a.Amount);
                    if (amount > 0)
                    {
                        items.Add(new AddDocViewModel.ArticleRecord(acc.Code, acc.Desc, 0, amount, 0, string.Empty, string.Empty));
                        foreach (var article in childsAsets.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Debit))
                        {
                            // Joins the names of the article's float items with " , ". Each
                            // FloatItem must be loaded, because Name is read without a null check.
                            var floatStr = string.Join(" , ", article.FloatDocArticles.Select(a => a.FloatItem.Name));
                            items.Add(new AddDocViewModel.ArticleRecord(article.Account.Code, article.Account.Desc, article.Amount, 0, 0, article.Desc, floatStr));
                        }
                    }
                }

                foreach (var acc in expenseParents)
                {
                    var amount = childsIncome.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Debit).Sum(a => a.Amount);
                    if (amount > 0)
                    {
                        items.Add(new AddDocViewModel.ArticleRecord(acc.Code, acc.Desc, 0, amount, 0, string.Empty, string.Empty));
                        foreach (var article in childsIncome.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Debit))
                        {
                            var floatStr = string.Join(" , ", article.FloatDocArticles.Select(a => a.FloatItem.Name));
                            items.Add(new AddDocViewModel.ArticleRecord(article.Account.Code, article.Account.Desc, article.Amount, 0, 0, article.Desc, floatStr));
                        }
                    }
                }

                // Liability debit articles are listed one by one, with no parent header row. The
                // debit amount goes in the fourth argument.
                foreach (var article in doc.Articles.Where(a => a.Article.Type == ArticleNature.Debit)
                    .Select(a => a.Article).Where(a => a.Account.Nature == AccountNatures.Liability).OrderBy(a => a.Type))
                {
                    var floatStr = string.Join(" , ", article.FloatDocArticles.Select(a => a.FloatItem.Name));
                    items.Add(new AddDocViewModel.ArticleRecord(article.Account.Code, article.Account.Desc, 0, article.Type == ArticleNature.Debit ? article.Amount : 0,
                        article.Type == ArticleNature.Debit ? 0 : article.Amount, article.Desc, floatStr));
                }

                // Mirrors the debit pass for credits. Header totals go in the fifth argument,
                // while detail rows still put their amount in the third.
                foreach (var acc in incomeParents)
                {
                    var amount = childsAsets.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Credit).Sum(a => a.Amount);
                    if (amount > 0)
                    {
                        items.Add(new AddDocViewModel.ArticleRecord(acc.Code, acc.Desc, 0, 0, amount, string.Empty, string.Empty));
                        foreach (var article in childsAsets.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Credit))
                        {
                            var floatStr = string.Join(" , ", article.FloatDocArticles.Select(a => a.FloatItem.Name));
                            items.Add(new AddDocViewModel.ArticleRecord(article.Account.Code, article.Account.Desc, article.Amount, 0, 0, article.Desc, floatStr));
                        }
                    }
                }

                foreach (var acc in expenseParents)
                {
                    var amount = childsIncome.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Credit).Sum(a => a.Amount);
                    if (amount > 0)
                    {
                        items.Add(new AddDocViewModel.ArticleRecord(acc.Code, acc.Desc, 0, 0, amount, string.Empty, string.Empty));
                        foreach (var article in childsIncome.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Credit))
                        {
                            var floatStr = string.Join(" , ", article.FloatDocArticles.Select(a => a.FloatItem.Name));
                            items.Add(new AddDocViewModel.ArticleRecord(article.Account.Code, article.Account.Desc, article.Amount, 0, 0, article.Desc, floatStr));
                        }
                    }
                }

                // Liability credit articles are listed one by one. The credit amount goes in the
                // fifth argument.
                foreach (var article in doc.Articles.Select(a => a.Article).Where(a => a.Type == ArticleNature.Credit)
                    .Where(a => a.Account.Nature == AccountNatures.Liability).OrderBy(a => a.Type))
                {
                    var floatStr = string.Join(" , ", article.FloatDocArticles.Select(a => a.FloatItem.Name));
                    items.Add(new AddDocViewModel.ArticleRecord(article.Account.Code, article.Account.Desc, 0, article.Type == ArticleNature.Debit ? article.Amount : 0,
                        article.Type == ArticleNature.Debit ? 0 : article.Amount, article.Desc, floatStr));
                }

                // Registers the rows under the name Items, which is how the report template
                // reaches them.
                report.RegBusinessObject("Items", items);

                reports.Add(report);
            }

            // The per-document reports become subreports of one report, which is rendered and then
            // shown in a single WPF viewer.
            var allReport = new StiReport();
            foreach (var report in reports)
            {
                allReport.SubReports.Add(report);
            }
            allReport.RenderWithWpf(true);
            allReport.ShowWithWpf();
        }

        /// <summary>
        /// Concatenates one labelled entry per float link with no separator. It returns null for an
        /// empty collection because df starts as null, and a missing FloatItem yields an empty name
        /// instead of throwing.
        /// </summary>
        private string GetFloats(ICollection<FloatDocArticles> floatDocArticles)
        {
            string df = null;
            foreach (var f in floatDocArticles)
            {
                df += $"شخص: {f?.FloatItem?.Name}";
            }

            return df;
        }

        /// <summary>
        /// At least two selected documents are needed; with fewer, the warning is shown and no
        /// dialog opens. Items are cast to DocDto.
        /// </summary>
        private void Merge()
        {
            var selectedItems = SelectedDocs.Cast<DocDto>().ToList();
            if (selectedItems == null || selectedItems.Count < 2)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ سندی انتخاب نشده است");
                return;
            }

            IDialogParameters param = new DialogParameters();
            param.Add("docs", selectedItems);

            // When DocMergeDView returns a non-null result, the source rows are removed from Docs
            // and the merged document is appended. A null result leaves the list as it was.
            dialogService.ShowDialog("DocMergeDView", param, result =>
            {
                var doc = result.Parameters.GetValue<DocDto>("result");
                if (doc != null)
                {
                    foreach (var item in selectedItems)
                    {
                        Docs.Remove(item);
                    }
                    Docs.Add(doc);
                    Docs.Refresh();
                }
            });
        }

        /// <summary>
        /// Any mode other than Single, including the Multiple set by PrintAll, switches back to
        /// Single.
        /// </summary>
        private void ChangeSelectionMode()
        {
            SelectionMode = SelectionMode == GridSelectionMode.Single ? GridSelectionMode.Extended : GridSelectionMode.Single;
        }

        /// <summary>
        /// Loads no data itself. It only raises PropertyChanged with the name RefreshFactors, which
        /// no property of this class has.
        /// </summary>
        private void Refresh()
        {
            this.RaisePropertyChanged("RefreshFactors");
        }

        /// <summary>
        /// Removes the row only from the displayed collection. The repository is not called, so the
        /// document returns on the next load.
        /// </summary>
        private void HideDoc(DocDto obj)
        {
            removedCount++;
            Docs.Remove(obj);
        }

        /// <summary>
        /// Yes stores the dialog's filter, and No resets to an empty DocFindRequest. Any other
        /// result keeps the current filter, yet the refresh runs in every case.
        /// </summary>
        private void FilterDocs()
        {
            dialogService.ShowDialog("DocFilterDView", r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    this.filterRequest = r.Parameters.GetValue<DocFindRequest>("filter");
                }
                else if (r.Result == ButtonResult.No)
                {
                    this.filterRequest = new DocFindRequest();
                }

                RefreshCommand.Execute();
            });
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            return;
        }

        /// <summary>
        /// The accounts are loaded by blocking on the repository call, then the method waits one
        /// second without blocking before refreshing.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            Accounts = AsyncHelpers.RunSync(() =>
               accountRepository.GetRawAccountsWithParent(false));
            await Task.Delay(1000);
            Refresh();
        }

        /// <summary>
        /// The warning is shown only when navigation is refused. The callback always receives the
        /// opposite of isBusy.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا چند لحظه صبر کرده و مجددا تلاش کنید");
            }
            continuationCallback(!isBusy);
        }


        /// <summary>
        /// Counts with the active filter, but Skip and Take are not overridden here as they are in
        /// GetDocs.
        /// </summary>
        internal int GetDocsCount()
        {
            return accountRepository.GetAllDocsCount(filterRequest);
        }

        internal IEnumerable<DocListDto> GetDocs(int skip, int take)
        {
            // Copies the stored filter field by field into a new request, so overriding Skip and
            // Take below does not change filterRequest for later pages or for GetDocsCount.
            var findReq = new DocFindRequest()
            {
                Skip = filterRequest.Skip,
                AccNature = filterRequest.AccNature,
                AccountId = filterRequest.AccountId,
                AccountType = filterRequest.AccountType,
                Cat = filterRequest.Cat,
                CostCenterGroupId = filterRequest.CostCenterGroupId,
                CostCenterId = filterRequest.CostCenterId,
                From = filterRequest.From,
                FromNum = filterRequest.FromNum,
                IsAutomatic = filterRequest.IsAutomatic,
                Id = filterRequest.Id,
                IsFinal = filterRequest.IsFinal,
                Page = filterRequest.Page,
                ParentId = filterRequest.ParentId,
                PersonGroupId = filterRequest.PersonGroupId,
                PersonId = filterRequest.PersonId,
                ProjectGroupId = filterRequest.ProjectGroupId,
                ProjectId = filterRequest.ProjectId,
                Query = filterRequest.Query,
                Separated = filterRequest.Separated,
                Take = filterRequest.Take,
                Until = filterRequest.Until,
                UntilNum = filterRequest.UntilNum,
                UserId = filterRequest.UserId,
                DocSubject = filterRequest.DocSubject,
                JustTempDocs = filterRequest.JustTempDocs
            };

            var docs = AsyncHelpers.RunSync(async () =>
            {
                if (findReq != null)
                {
                    // The caller's paging replaces the filter's own values. For example, skip 40
                    // and take 20 return rows 41 to 60, the third page of twenty.
                    findReq.Skip = skip;
                    findReq.Take = take;
                    return await accountRepository.GetDocList(findReq);
                }
                else
                {
                    return await accountRepository.GetDocList(new DocFindRequest() { Skip = skip, Take = take });
                }
            });

            // The returned list is the factors field itself, so a reference a caller kept from an
            // earlier page now shows the new page.
            factors.Clear();
            docs.Where(a => a.Articles != null).ToList().ForEach(a => a.Articles.OrderBy(b => b.Type).ToList());
            factors.AddRange(docs);
            return factors;
        }
    }
}
