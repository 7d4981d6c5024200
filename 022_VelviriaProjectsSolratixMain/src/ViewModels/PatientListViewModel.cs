/*
 * Backs a paged patient list guarded by a super-admin check. The four filter properties feed a
 * PatientFindRequest built by Refresh, which asks the repository for a count to set TotalPages and
 * then raises a "RefreshFactors" change notice. A listener then calls GetPatients with skip and
 * take to fetch one page synchronously using the stored request. The request, the reused patients
 * list and the NewDataRetrieved flag are the state shared between these calls.
 */
using System;
using System.Collections.Generic;

using Velviria.Libs.Core.Helpers;
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Data.Dtos;

using Syncfusion.Data.Extensions;

using Prism.Regions;
using Prism.Events;
using Prism.Commands;
using Prism.Services.Dialogs;

using Velviria.Libs.Data;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    class PatientListViewModel : ViewModelBase, INavigationAware
    {
        #region Fields

        private readonly IDialogService dialogService;
        private readonly ISolratixRepo repo;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Null until Refresh first runs; GetPatients then falls back to a new unfiltered request,
        /// while GetAllPatientsCount passes the null on to the repository.
        /// </summary>
        private PatientFindRequest request;
        /// <summary>
        /// One list instance is reused for every page, and GetPatients clears and refills it, so a
        /// caller holding an earlier return sees its contents replaced.
        /// </summary>
        private List<PatientDto> patients = new List<PatientDto>();
        private PatientDto patient;

        private string patientName;
        private string patientNationalCode;
        private string patientMobile;
        private string patientPhone;
        private bool isLoaded;
        private int totalPages;
        #endregion

        #region Propeties
        public int TotalPages
        {
            get => totalPages;
            set => SetProperty(ref totalPages, value);
        }
        /// <summary>
        /// Reset by Refresh and set by GetPatients, so it tells whether a page has been fetched
        /// since the last refresh.
        /// </summary>
        public bool NewDataRetrieved { get; set; }
        public string PatientPhone
        {
            get => patientPhone;
            set => SetProperty(ref patientPhone, value);
        }

        public string PatientName
        {
            get => patientName;
            set => SetProperty(ref patientName, value);
        }

        public string PatientNationalCode
        {
            get => patientNationalCode;
            set => SetProperty(ref patientNationalCode, value);
        }

        public string PatientMobile
        {
            get => patientMobile;
            set => SetProperty(ref patientMobile, value);
        }

        public PatientDto Patient
        {
            get => patient;
            set => SetProperty(ref patient, value);
        }
        #endregion

        #region Commands

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand ClearFiltersCommand { get; set; }
        public DelegateCommand ShowProfileCommand { get; set; }
        #endregion

        #region Constructor

        public PatientListViewModel(IDialogService dialogService, ISolratixRepo repo, IEventAggregator eventAggregator)
        {
            this.Title = "بهجویان";

            this.dialogService = dialogService;
            this.repo = repo;
            this.eventAggregator = eventAggregator;

            this.RefreshCommand = new DelegateCommand(Refresh);
            this.ShowProfileCommand = new DelegateCommand(ShowProfile);
            this.ClearFiltersCommand = new DelegateCommand(ClearFilters);
        }

        /// <summary>
        /// Needs a selected patient, which is passed to the profile dialog under the key "patient".
        /// Refresh reruns only when the dialog closes with Yes.
        /// </summary>
        private void ShowProfile()
        {
            if (this.Patient is null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا یک بیمار را انتخاب کنید");
                return;
            }
            var param = new DialogParameters
            {
                {"patient", this.Patient}
            };
            dialogService.ShowDialog(nameof(Views.PatientProfileDView), param, r => { if (r.Result == ButtonResult.Yes) this.RefreshCommand.Execute(); });
        }

        private void ClearFilters()
        {
            // The chained assignment sets all four filters to null, and the refresh that follows
            // reloads the list unfiltered.
            this.PatientMobile = PatientName = PatientNationalCode = PatientPhone = null;
            this.RefreshCommand.Execute();
        }
        #endregion

        #region Methods
        private void Refresh()
        {
            NewDataRetrieved = false;
            this.request = new PatientFindRequest
            {
                Name = this.PatientName,
                Mobile = this.PatientMobile,
                NationalCode = this.PatientNationalCode,
                Phone = this.PatientPhone
            };
            // Pages hold 50 rows, and the decimal cast avoids integer division so a partial page
            // counts. For example, 101 patients gives 2.02, which rounds up to 3 pages, while 0
            // patients gives 0 pages.
            this.TotalPages = (int)Math.Ceiling((decimal)this.GetAllPatientsCount() / 50);
            // No property of this class has this name, so PropertyChanged listeners use it as a
            // signal to reload.
            this.RaisePropertyChanged("RefreshFactors");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) { }

        /// <summary>
        /// The body runs fully only once. isLoaded stays false when access is refused, so each
        /// later navigation checks the permission again.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded)
                return;

            if (!ConstValues.User.IsSuperAdmin)
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(Views.PatientListView));
                return;
            }
            // Triggers the first load without calling Refresh, so the request is still null and
            // the first page is unfiltered.
            this.RaisePropertyChanged("RefreshFactors");
            isLoaded = true;
        }

        internal int GetAllPatientsCount()
        {
            return repo.GetAllPatientsCount(this.request);
        }

        internal IEnumerable<PatientDto> GetPatients(int skip, int take)
        {
            // Blocks on the repository call. Skip and Take are written onto the shared request, so
            // the filters from the last Refresh apply to every page.
            var res = AsyncHelpers.RunSync(() =>
            {
                if (this.request is object)
                {
                    this.request.Skip = skip;
                    this.request.Take = take;
                    return repo.GetPatients(this.request);
                }
                else
                {
                    return repo.GetPatients(new PatientFindRequest { Skip = skip, Take = take });
                }
            });

            patients.Clear();
            // Each row gets its position in the result starting at 1, so numbering restarts per
            // page; skip 50, take 50 still yields rows 1 to 50.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            patients.AddRange(res);
            this.NewDataRetrieved = true;
            return patients;
        }

        #endregion
    }
}
