/*
 * A Prism dialog view model that shows one account's amounts summed per float item of a given
 * float type. When the dialog opens, it builds a DocFindRequest from the passed request and
 * account and fetches ledger articles. It keeps the float doc articles of the requested type,
 * links each to its article and groups them by FloatItem. For each group it sums the amounts by
 * ArticleNature. SetSummaries fills grid summary cells from those rows, and SelectItem navigates
 * to AddDocView for a row's document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Main.Views;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Syncfusion.Data.Extensions;

namespace Velviria.Modules.Accountant.Main.ViewModels {
    internal class ReviewDViewModel : BindableBase, IDialogAware {
        private readonly IAccountRepository accountRepository;
        private readonly IRegionManager     regionManager;

        private FloatItemDto floatAccount;

        public FloatItemDto FloatAccount {
            get => floatAccount;
            set => SetProperty(ref floatAccount, value);
        }

        /// <summary>
        /// Holds one row per float item, filled once in OnDialogOpened.
        /// </summary>
        public ObservableCollection<FloatItemDto> FloatAccounts { get; set; } = new ObservableCollection<FloatItemDto>();

        public ReviewDViewModel(IAccountRepository accountRepository, IRegionManager regionManager) {
            this.accountRepository = accountRepository;
            this.regionManager     = regionManager;
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            SelectItemCommand   = new DelegateCommand<FloatItemDto>(SelectItem);
        }

        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand<FloatItemDto> SelectItemCommand { get; set; }

        private void SelectItem(FloatItemDto obj) {
            if (obj == null) return;
            // Opens the row's document in AddDocView in the "ContentRegion" region, passing isEdit
            // and the document's DocUId.
            var param = new NavigationParameters {
                {"isEdit", true},
                {"docUId", obj.DocUId}
            };
            regionManager.RequestNavigate("ContentRegion", nameof(AddDocView), param);
        }

        private void SetSummaries(object obj) {
            // The command parameter must be a GridUnBoundRowEventsArgs, or the cast throws
            // InvalidCastException.
            var query = (GridUnBoundRowEventsArgs) obj;
            // Each of the four named columns gets its property summed over all rows, formatted
            // with "n0" as a whole number with group separators (1200 + 350 gives "1,550" under an
            // English culture), and is marked Handled; any other column is left untouched.
            if (query.Column.MappingName == "TotalBedAmount") {
                query.Value   = $"{FloatAccounts.Sum(a => a.TotalBedAmount):n0}";
                query.Handled = true;
                return;
            }

            if (query.Column.MappingName == "TotalBesAmount") {
                query.Value   = $"{FloatAccounts.Sum(a => a.TotalBesAmount):n0}";
                query.Handled = true;
                return;
            }

            if (query.Column.MappingName == "SubtractBedAmount") {
                query.Value   = $"{FloatAccounts.Sum(a => a.SubtractBedAmount):n0}";
                query.Handled = true;
                return;
            }

            if (query.Column.MappingName == "SubtractBesAmount") {
                query.Value   = $"{FloatAccounts.Sum(a => a.SubtractBesAmount):n0}";
                query.Handled = true;
            }
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() {
            return true;
        }

        public void OnDialogClosed() {
        }

        public async void OnDialogOpened(IDialogParameters parameters) {
            // account is dereferenced for Nature below, so it must be passed; request may be
            // absent, and then every other filter field is null.
            var account   = parameters.GetValue<AccAccounts>("account");
            var floatType = parameters.GetValue<FloatTypes>("floatType");
            var request   = parameters.GetValue<AccFindRequest>("request");

            var docRequest = new DocFindRequest {
                From              = request?.From,
                FromNum           = request?.FromDocNum,
                Until             = request?.Until,
                UntilNum          = request?.UntilDocNum,
                AccNature         = account.Nature,
                PersonGroupId     = request?.PersonGroupId,
                PersonId          = request?.PersonId,
                ProjectGroupId    = request?.ProjectGroupId,
                ProjectId         = request?.ProjectId,
                CostCenterGroupId = request?.CostCenterGroupId,
                CostCenterId      = request?.CostCenterId
            };
            var items = await accountRepository.GetLedgerArticles(docRequest, account, false);
            // For each ledger item, keeps only the float doc articles whose FloatItem has the
            // requested type; null items and items without Article or FloatDocArticles are dropped
            // by the Where.
            var articles = items.Select(a => {
                if(a is null) return null;
                return a.Article?.FloatDocArticles?.Where(x => x.FloatItem.FloatType == floatType);
            }).Where(a => a is not null).ToList();
            var finalFloats = new List<FloatDocArticles>();
            foreach (var floatDocArticleses in articles) {
                floatDocArticleses.ForEach(a => {
                    // Each float article is linked back to its article by Id; First throws if no
                    // fetched item has a matching Article.Id.
                    a.DocArticle = items.First(x => x.Article.Id == a.DocArticleId).Article;
                });
                finalFloats.AddRange(floatDocArticleses);
            }
            // One row per FloatItem: articles of Bed 100, Bed 50 and Bes 30 give TotalBedAmount
            // 150 and TotalBesAmount 30. The date and DocUId come from the group's first article,
            // and DocUId is 0 when that article has no Doc.
            FloatAccounts.AddRange(finalFloats.GroupBy(x => x.FloatItem).Select((a, g) => new FloatItemDto {
                FloatItem = a.Key,
                TotalBedAmount =
                    a.Where(x => x.DocArticle.Type == ArticleNature.Bed).Sum(x => x.DocArticle.Amount),
                TotalBesAmount =
                    a.Where(x => x.DocArticle.Type == ArticleNature.Bes).Sum(x => x.DocArticle.Amount),

                PersianDocDate = a.FirstOrDefault()?.DocArticle?.Doc?.DocDate.ConvertMiladiToShamsi(),
                DocUId  = a.FirstOrDefault()?.DocArticle?.Doc?.UId ?? 0
            }));
            FloatAccounts.Refresh();
        }
    }
}
