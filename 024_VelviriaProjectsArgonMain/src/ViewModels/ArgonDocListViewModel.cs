/*
 * A paged list of accounting documents, filtered by one of two subjects chosen through
 * IsReferrals. The grid asks GetDocsCount for the total using the shared filterRequest, and
 * GetDocs for each page. GetDocs copies that filter before applying the page window, so paging
 * does not change the shared request. Each fetched document has its articles and children sorted
 * by type before it is stored in docs and returned. RefreshCommand raises a RefreshFactors
 * notification as a reload signal, and PlatformCompareCommand opens a compare dialog for one
 * document.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.Data.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    internal class ArgonDocListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IArgonRepo argonRepo;
        private readonly IDialogService dialogService;
        public override bool IsRepeat => true;

        private DocDto doc;
        public DocDto Doc
        {
            get { return doc; }
            set { SetProperty(ref doc, value); }
        }

        private bool isBusy;
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<DocDto> PlatformCompareCommand { get; set; }
        /// <summary>
        /// The shared filter for both the count and the page queries; this class sets only its
        /// Subject.
        /// </summary>
        private ArgonDocFindRequest filterRequest = new();
        public ObservableCollection<object> SelectedDocs { get; set; } = new ObservableCollection<object>();
        private List<DocDto> docs = new();
        /// <summary>
        /// Starts true, so the constructor's SetRequestSubject call selects the referral subject
        /// before any query runs.
        /// </summary>
        private bool isReferrals = true;
        public bool IsReferrals
        {
            get { return isReferrals; }
            set
            {
                SetProperty(ref isReferrals, value);
                // Runs after SetProperty, so the subject follows the new flag value.
                SetRequestSubject();
            }
        }

        public ArgonDocListViewModel(IArgonRepo argonRepo, IDialogService dialogService)
        {
            Title = "لیست اسناد";
            this.argonRepo = argonRepo;
            this.dialogService = dialogService;
            SetRequestSubject();
            RefreshCommand = new DelegateCommand(Refresh);
            PlatformCompareCommand = new DelegateCommand<DocDto>(PlatformComapre);
        }
        private void PlatformComapre(DocDto doc)
        {
            if (doc is null)
                return;
            DialogParameters parameters = new DialogParameters();
            parameters.Add("doc", doc);
            dialogService.ShowDialog("DocCompareDView", parameters, null);
        }

        private void SetRequestSubject()
        {
            // true picks the referral commission subject, and false picks the other fixed subject
            // string.
            filterRequest.Subject = IsReferrals ? "کمیسیون رفرال" : "هجینگ";
        }

        private void Refresh()
        {
            RaisePropertyChanged("RefreshFactors");
        }
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext) { }
        public void OnNavigatedTo(NavigationContext navigationContext) { }
        internal int GetDocsCount()
        {
            return argonRepo.GetAllDocsCount(filterRequest);
        }

        /// <summary>
        /// Copies filterRequest so the page window set below never reaches the shared filter that
        /// GetDocsCount uses.
        /// </summary>
        internal IEnumerable<DocDto> GetDocs(int skip, int take)
        {
            ArgonDocFindRequest findReq = new()
            {
                Skip = filterRequest.Skip,
                AccNature = filterRequest.AccNature,
                AccountId = filterRequest.AccountId,
                AccountType = filterRequest.AccountType,
                Cat = filterRequest.Cat,
                CostCenterGroupId = filterRequest.CostCenterId,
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
                Subject = filterRequest.Subject
            };
            // Blocks the calling thread until the repository returns the page for the given skip
            // and take.
            var res = AsyncHelpers.RunSync<IEnumerable<DocDto>>(async () =>
            {
                if (findReq != null)
                {
                    findReq.Skip = skip;
                    findReq.Take = take;
                    return await argonRepo.GetDocs(findReq);
                }
                return await argonRepo.GetDocs(new ArgonDocFindRequest
                {
                    Skip = skip,
                    Take = take,
                    Subject = filterRequest.Subject
                });

            });
            docs.Clear();
            // Reorders articles by their Article.Type and each document's children by Type, so
            // rows display in type order. OrderBy is stable, so items with equal types keep their
            // original relative order.
            res.ForEach(a =>
                a.Articles = a.Articles.OrderBy(e => e.Article.Type).ToList());
            res.ForEach(a => a.Doc.Children = a.Doc.Children.OrderBy(e => e.Type).ToList());
            // docs is cleared and refilled in place, so every call returns a reference to the same
            // list.
            docs.AddRange(res);
            return docs;
        }
    }
}
