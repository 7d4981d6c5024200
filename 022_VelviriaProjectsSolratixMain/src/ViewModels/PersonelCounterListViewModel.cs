/*
 * Backs a paged list of counters for the signed-in user's personnel record, with filters for date
 * range, status and manager, editing of rejected counters, and two printable reports. Navigation
 * loads the manager list and the personnel id once. Refresh turns the filter fields into a stored
 * CounterFindRequest and raises a change notification. GetAllCountersCount and GetPersonelCounters
 * then query the repository with that request, after stamping it with the personnel id and page
 * bounds. Both query methods write into the shared request, so it keeps the last page size and
 * personnel id across calls.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class PersonelCounterListViewModel : ViewModelBase, INavigationAware
    {
        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Stays null until the first Refresh; the query methods fall back to an unfiltered request
        /// while it is null.
        /// </summary>
        private CounterFindRequest request;
        /// <summary>
        /// Stays 0 until OnNavigatedTo finishes, so queries made before then filter on id 0.
        /// </summary>
        private int personelId;
        /// <summary>
        /// One buffer reused by every GetPersonelCounters call and returned as is, so a caller
        /// holding the previous result sees it cleared and refilled.
        /// </summary>
        private List<PersonelCounterDto> counters = new List<PersonelCounterDto>();
        private StatusModel status;
        private PersonelDto manager;
        private PersonelCounterDto counter;
        /// <summary>
        /// Holds the current culture's short date text, while Refresh parses it as a Persian date;
        /// text that fails to parse simply drops that bound.
        /// </summary>
        private string fromDate = DateTime.Now.ToShortDateString();
        private string untilDate = DateTime.Now.ToShortDateString();
        /// <summary>
        /// Set only after a successful load, so a denied or failed navigation is retried on the
        /// next visit.
        /// </summary>
        private bool isLoaded;

        public ObservableCollection<PersonelDto> Managers { get; set; } = new ObservableCollection<PersonelDto>();
        /// <summary>
        /// One entry per AkReportStatuses value, labelled with that value's description, for the
        /// status filter.
        /// </summary>
        public List<StatusModel> Statuses { get; } = Enum.GetValues<AkReportStatuses>().Select(a => new StatusModel(a.GetDescription(), a)).ToList();

        public PersonelDto? Manager
        {
            get { return manager; }
            set { SetProperty(ref manager, value); }
        }

        public PersonelCounterDto? Counter
        {
            get { return counter; }
            set { SetProperty(ref counter, value); }
        }

        public StatusModel Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        public string FromDate
        {
            get { return fromDate; }
            set { SetProperty(ref fromDate, value); }
        }

        public string UntilDate
        {
            get { return untilDate; }
            set { SetProperty(ref untilDate, value); }
        }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand ClearFiltersCommand { get; set; }
        public DelegateCommand EditCounterCommand { get; set; }
        public DelegateCommand PrintCounterCommand { get; set; }
        public DelegateCommand PrintReceivedCounterCommand { get; set; }

        public PersonelCounterListViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;

            Title = "لیست کانترهای ارسال شده";

            RefreshCommand = new DelegateCommand(Refresh);
            ClearFiltersCommand = new DelegateCommand(ClearFilters);
            EditCounterCommand = new DelegateCommand(EditCounter);
            PrintCounterCommand = new DelegateCommand(PrintCounter);
            PrintReceivedCounterCommand = new DelegateCommand(PrintReceivedCounter);
        }
        /// <summary>
        /// Prints a receipt-style report of the selected counter. It computes per-turn sums of
        /// receipts grouped by checkout type; a missing selection does nothing.
        /// </summary>
        private void PrintReceivedCounter()
        {
            if (Counter == null)
                return;

            var report = "Reports/SolratixCounterReport.mrt";

            var reportInstance = new StiReport();

            reportInstance.Load(report);

            reportInstance.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
            reportInstance.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();

            // Each item's turn is wrapped in a TurnDto so the projection can read its Date,
            // Service and ReceiveDescription. The ?? 0 covers a null Receives list, since Sum of
            // an empty list already gives 0.
            reportInstance.RegBusinessObject("Items", Counter.Items.Select(a => new TurnDto() { Turn = a.ReportItem.Turn }).Select(a => new
            {
                Date = a.Date,
                PatientFullname = $"{a.Turn.Patient.Name} {a.Turn.Patient.LastName}",
                BasePrice = a.Service?.BasePrice,
                Price = a.Turn.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Realy)?.Sum(by => by.Amount) ?? 0,
                Receive = a.Turn.Receives?.Where(dt => dt.CheckoutType == CheckoutTypes.Cash)?.Sum(on => on.Amount) ?? 0,
                DoctorPrerscriptionName = a.Turn.Doctor.Name,
                PatientOtherCost = a.Turn.Receives?.Where(uc => uc.CheckoutType == CheckoutTypes.Cost)?.Sum(cse => cse.Amount) ?? 0,
                OtherCost = a.Turn.Services?.Sum(cs => cs.Price) - a.Turn.Receives?.Sum(sf => sf.Amount),
                OtherMedicalServicePrice = a.Turn.Services?.Sum(cs => cs.Price),
                SectionName = a.Service?.Section?.Name,
                ServiceName = a.Service?.Name,
                TotalAmount = a.Turn.Receives?.Sum(sf => sf.Amount),
                Description = a.ReceiveDescription
            }));

            // Rendering must happen before ShowWithWpf so the viewer opens with the pages already
            // built.
            reportInstance.RenderWithWpf(true);

            reportInstance.ShowWithWpf();
        }
        /// <summary>
        /// Prints the response report, one row per counter item, with the turn date converted to
        /// the Shamsi calendar and the manager's description.
        /// </summary>
        private void PrintCounter()
        {
            if (Counter == null)
                return;

            var report = "Reports/SolratixCounterResponseReport.mrt";

            var reportInstance = new StiReport();

            reportInstance.Load(report);

            reportInstance.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
            reportInstance.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();

            reportInstance.RegBusinessObject("Items", Counter.Items.Select(a => new
            {
                BasePrice = a.Service?.BasePrice,
                Date = a.ReportItem.Turn.Date.ConvertMiladiToShamsi(),
                ManagerDescription = a.ReportItem.ManagerDesc,
                DoctorFullname = a.ReportItem.Turn.Doctor.Name,
                PatientName = a.ReportItem.Turn.Patient.Name,
                PatientLastname = a.ReportItem.Turn.Patient.LastName,
                Price = a.Price,
                SectionName = a.Service?.Section?.Name,
                ServiceName = a.Service?.Name
            }));

            reportInstance.RenderWithWpf(true);

            reportInstance.ShowWithWpf();
        }
        /// <summary>
        /// Editing is limited to a selected counter whose report status is Rejected; the list
        /// reloads only when the dialog returns Yes.
        /// </summary>
        private void EditCounter()
        {
            if (Counter == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ کانتری انتخاب نشده است");

                return;
            }

            if (Counter.Report.ReportStatus != AkReportStatuses.Rejected)
            {
                dialogService.ShowMessageDialog("هشدار", "فقط کانترهای ردشده می توانند ویرایش شوند");

                return;
            }

            var parameters = new DialogParameters()
            {
                { "counter", Counter }
            };

            dialogService.ShowDialog(nameof(PersonelEditCounterDView), parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                    RefreshCommand.Execute();

                return;
            });
        }
        /// <summary>
        /// Nulls every filter, including both dates, so the following Refresh sends a request with
        /// no date, status or manager bounds.
        /// </summary>
        private void ClearFilters()
        {
            FromDate = UntilDate = null;

            Status = null;

            Manager = null;

            Refresh();
        }
        /// <summary>
        /// Loads nothing itself: it replaces the stored request and raises a notification under the
        /// name RefreshFactors, which is not a property of this class. Skip, Take and PersonelId
        /// are left unset here and filled in by the query methods.
        /// </summary>
        private void Refresh()
        {
            DateTime? fromDate = null, untilDate = null;

            if (!string.IsNullOrEmpty(this.FromDate))
            {
                // A parse failure is swallowed and leaves the bound null, so a malformed date
                // widens the search rather than raising an error.
                try { fromDate = PersianDateTime.Parse(this.FromDate).ToDateTime(); } catch { }
            }

            if (!string.IsNullOrEmpty(this.UntilDate))
            {
                try { untilDate = PersianDateTime.Parse(this.UntilDate).ToDateTime(); } catch { }
            }

            this.request = new CounterFindRequest()
            {
                FromTime = fromDate,
                UntilTime = untilDate,
                Status = Status?.Status,
                ManagerId = Manager?.Person?.Id
            };

            RaisePropertyChanged("RefreshFactors");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Later navigations to the same view skip reloading, so Managers is not filled twice.
            if (isLoaded)
            {
                return;
            }

            // When permission is missing the tab is closed and nothing is loaded.
            if (!PermissionChecker.HasPermission(typeof(PersonelCounterListView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");

                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(PersonelCounterListView));
                return;
            }

            // Only personnel whose Person is flagged IsManager appear in the manager filter.
            Managers.AddRange((await repo.GetPersonel()).Where(x => x.Person.IsManager));

            var personel = await repo.GetPersonel(ConstValues.User.Id);

            personelId = personel.Id;

            isLoaded = true;
        }

        /// <summary>
        /// Uses the stored request, or a fresh unfiltered one that is not kept. Either way the
        /// personnel id is written into it before counting.
        /// </summary>
        internal int GetAllCountersCount()
        {
            var countRequest = request ?? new CounterFindRequest();

            countRequest.PersonelId = personelId;

            return repo.GetAllCountersCount(countRequest);
        }

        /// <summary>
        /// Blocks on the repository call through AsyncHelpers.RunSync. When a request exists, it is
        /// mutated in place with the page bounds and personnel id; otherwise a one-off request
        /// carries only those three values.
        /// </summary>
        internal IEnumerable<PersonelCounterDto> GetPersonelCounters(int skip, int take)
        {
            var res = AsyncHelpers.RunSync(() =>
            {
                if (request != null)
                {
                    request.Skip = skip;
                    request.Take = take;

                    request.PersonelId = personelId;

                    return repo.GetCounters(request);
                }

                return repo.GetCounters(new CounterFindRequest()
                {
                    Skip = skip,
                    Take = take,
                    PersonelId = personelId
                });
            });

            counters.Clear();

            // Row numbers count from 1 within the page, not across the whole list: with skip 20
            // and take 10, the rows are numbered 1 to 10, not 21 to 30.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);

            counters.AddRange(res);

            return counters;
        }
    }
}
