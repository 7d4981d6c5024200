/*
 * Backs a paged grid of receipts. It loads pages and counts from the exchequer service through the
 * shared filterRequest and caches the latest page for the grid's TotalPrice summary row. Add,
 * edit, filter and accounting-document actions go through Prism region navigation and dialogs.
 * Removal checks every cheque's status history before asking for confirmation. Printing builds one
 * sub-report per person and shows them together. Refresh only raises a "RefreshFactors" property
 * change, so any actual reload happens in whatever listens for it.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using ReceiveDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ReceiveDto;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Exchequer.ViewModels
{
    internal class ReceiveListViewModel : ViewModelBase, INavigationAware
    {
        #region Private

        private readonly IExchequerService exchequerService;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;
        private readonly ISharedAccountService accountService;
        private ReceiveDto receive;
        /// <summary>
        /// Holds only the page most recently returned by GetReceives, so the summary row totals
        /// that page rather than every receipt matching the filter.
        /// </summary>
        private List<ReceiveDto> receives = new();
        /// <summary>
        /// Shared by GetReceives, GetReceivesCount and Filter, so the count and the pages come from
        /// the same criteria.
        /// </summary>
        private ExFindRequest filterRequest = new ExFindRequest();

        #endregion

        #region Public

        public ReceiveDto Receive
        {
            get { return receive; }
            set => SetProperty(ref receive, value);
        }
        /// <summary>
        /// Nothing in this class fills this collection; Remove only takes the deleted item out of
        /// it.
        /// </summary>
        public ObservableCollection<ReceiveDto> Receives { get; set; } = new();
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<ReceiveDto> EditCommand { get; set; }
        public DelegateCommand<ReceiveDto> PrintCommand { get; set; }
        public DelegateCommand<ReceiveDto> RemoveCommand { get; set; }
        public DelegateCommand<ReceiveDto> OpenDocCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }

        #endregion

        public ReceiveListViewModel(IExchequerService exchequerService, IRegionManager regionManager, IDialogService dialogService, ISharedAccountService accountService)
        {
           
            #region Command
            RefreshCommand = new DelegateCommand(Refresh);
            EditCommand = new DelegateCommand<ReceiveDto>(Edit);
            PrintCommand = new DelegateCommand<ReceiveDto>(Print);
            RemoveCommand = new DelegateCommand<ReceiveDto>(Remove);
            OpenDocCommand = new DelegateCommand<ReceiveDto>(OpenDoc);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            AddCommand = new DelegateCommand(Add);
            FilterCommand = new DelegateCommand(Filter);
            #endregion

            Title = "لیست دریافت ها";
            this.exchequerService = exchequerService;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
            this.accountService = accountService;
        }
        private void Add()
        {
            regionManager.RequestNavigate("ContentRegion", "ReceiveView");
        }

        private void Filter()
        {
            // Only an OK result replaces the filter and triggers a refresh; any other result keeps
            // the previous criteria.
            dialogService.ShowDialog("ExFilterDView", r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    filterRequest = r.Parameters.GetValue<ExFindRequest>("request");
                    RefreshCommand.Execute();
                }
            });
        }
        private void SetSummaries(object obj)
        {
            // The cast throws if the command parameter is not grid unbound-row event data. Only
            // the TotalPrice column is filled; other columns are left to the grid.
            var e = (GridUnBoundRowEventsArgs)obj;
            if (e.Column.MappingName == "TotalPrice")
            {
                // For example, a cached page with prices 1500 and 250000 shows as 251,500 with the
                // current culture's group separator.
                e.Value = string.Format("{0:n0}", receives.Sum(a => a.TotalPrice));
                e.Handled = true;
            }
        }
        private void OpenDoc(ReceiveDto obj)
        {
            if(obj == null)
            {
                return;
            }

            // Finds the accounting document whose reference is this receipt's Id, then opens it in
            // AddDocView in edit mode by its UId.
            var doc = accountService.GetDocFromReference(DocReferenceTypes.Receive, obj.Receive.Id);
            if(doc == null)
            {
                dialogService.ShowMessageDialog("هشدار", "سند فاکتور یافت نشد");
                return;
            }

            NavigationParameters p = new NavigationParameters();
            p.Add("isEdit", true);
            p.Add("docUId", doc.UId);
            regionManager.RequestNavigate("ContentRegion", "AddDocView", p);
        }
        private async void Remove(ReceiveDto obj)
        {
            if (obj == null)
            {
                return;
            }

            // Only articles that carry a cheque are checked. Each cheque's status list is fetched
            // in turn, and the first status that is not Current stops the removal before any
            // confirmation appears.
            var cheques = obj.Receive.ReceiveArticles.Where(a => a.ChequeId > 0).Select(a => a.Cheque);
            foreach (var cheque in cheques)
            {
                var stats = await exchequerService.GetSimpleChequeStatuses(cheque.Id);
                if (stats.Any(a => a.ChequeStatus != ChequeStatuses.Current))
                {
                    dialogService.ShowMessageDialog("هشدار", "این دریافت حاوی چک یا چک هایی است که منتقل شده اند. لذا امکان حذف وجود ندارد");
                    return;
                }
            }

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دریافت اطمینان دارید؟", 1, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The service removal is awaited first; only then is the row dropped locally,
                    // the refresh raised and success reported.
                    await exchequerService.RemoveReceive(obj.Receive);
                    Receives.Remove(obj);
                    RefreshCommand.Execute();
                    dialogService.ShowMessageDialog("پیغام", "دریافت با موفقیت حذف شد");
                }
            });
        }

        private void Print(ReceiveDto obj)
        {
            if (obj == null)
            {
                return;
            }

            string url = "Reports/ReceiveReport.mrt";
            var reports = new List<StiReport>();

            // One report per payer. For example, articles of 100 and 200 for person A and 50 for
            // person B give two sub-reports, with totals 300 and 50. First() cannot fail because
            // every group has at least one article.
            var receiveArticlesGroup = obj.Receive.ReceiveArticles.GroupBy(a => a.PersonId).Select(a => a.ToList());
            foreach (var artclicles in receiveArticlesGroup)
            {
                var temp = new StiReport();
                temp.Load(url);

                temp.Dictionary.Variables["UId"].Value = obj.Receive.UId.ToString();
                temp.Dictionary.Variables["Date"].Value = obj.Receive.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
                temp.Dictionary.Variables["Person"].Value = artclicles.First().Person.Name;
                temp.Dictionary.Variables["TotalPrice"].Value = artclicles.Sum(a => a.Price).ToString();
                // The same per-person sum is also written out in Persian words.
                temp.Dictionary.Variables["TotalPriceValue"].Value = HumanReadableInteger.NumberToText(artclicles.Sum(a => a.Price), Language.Persian);
                temp.Dictionary.Variables["Desc"].Value = obj.Receive.Desc;

                // Each article becomes one Items row. The cheque number is filled only for cheque
                // articles, and the description joins Babat with the article's ReasonUId.
                temp.RegBusinessObject("Items", artclicles.Select(a => new ReceiveArticleDto() { ReceiveArticle = a }).Select(a => new
                {
                    BankName = GetBankName(a),
                    ChequeNumber = a.ReceiveArticle.ReceiveType == ReceiveTypes.Cheaque ? a.ReceiveArticle.Cheque.Number : "",
                    ChequePrice = a.ReceiveArticle.Price.ToString(),
                    ReceiveType = a.ReceiveType,
                    Description = $"{a.Babat} {a.ReceiveArticle.ReasonUId}",
                    ChqueDate = a.ChqueDate
                }));

                reports.Add(temp);
            }

            // A container report gathers the per-person reports as sub-reports so they are
            // rendered and shown in one viewer.
            var report = new StiReport();
            foreach (var item in reports)
            {
                report.SubReports.Add(item);
            }
            
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }

        /// <summary>
        /// Cheque articles take the bank from their cheque, and bank deposits take it from their
        /// bank. Every other receive type prints an empty bank column.
        /// </summary>
        private string GetBankName(ReceiveArticleDto a)
        {
            switch (a.ReceiveArticle.ReceiveType)
            {
                case ReceiveTypes.Cheaque:
                    return a.ReceiveArticle.Cheque.BankName;
                case ReceiveTypes.BankDeposit:
                    return a.ReceiveArticle.Bank.Name;
                default:
                    return "";
            }
        }

        private void Edit(ReceiveDto obj)
        {
            if (obj == null)
            {
                return;
            }

            var p = new NavigationParameters();
            // Passes the whole row object so ReceiveView opens it for editing, whereas Add
            // navigates to the same view without parameters.
            p.Add("receive", obj);
            regionManager.RequestNavigate("ContentRegion", "ReceiveView", p);
        }

        private void Refresh()
        {
            RaisePropertyChanged("RefreshFactors");
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this instance whenever ReceiveListView is navigated to,
        /// so the filter and cache survive navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            
        }

        internal int GetReceivesCount()
        {
            // Uses the current filter unchanged, including the Skip and Take left in it by the
            // last GetReceives call.
            return exchequerService.GetReceivesCount(filterRequest);
        }

        internal IEnumerable<ReceiveDto> GetReceives(int skip, int take)
        {
            // Blocks the calling thread until the async query finishes. Paging values are written
            // into the shared filter, so they stay in it afterwards. A null filter is replaced by
            // a new request that carries only paging.
            var result = AsyncHelpers.RunSync(async () =>
            {
                if (filterRequest != null)
                {
                    filterRequest.Skip = skip;
                    filterRequest.Take = take;
                    return await exchequerService.GetReceives(filterRequest);
                }

                return await exchequerService.GetReceives(new ExFindRequest()
                {
                    Skip = skip,
                    Take = take
                });
            });
            // Refills the cache in place and returns that same list object, so a caller holding it
            // sees its contents change on the next call.
            receives.Clear();
            receives.AddRange(result);
            return receives;
        }
    }
}
