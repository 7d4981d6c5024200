/*
 * Lists surgery counters for a manager in a paged grid, filtered by a Persian-calendar date range,
 * a status and a staff member. Refresh turns the filter fields into a CounterFindRequest and
 * raises a change notification. GetAllCountersCount and GetManagerCounters then write the manager
 * id, paging values and manager flag into that request before they query the repository. The page
 * fetched last is kept in counters, which Print turns into a report. OnNavigatedTo must finish
 * first: it sets managerId and fills Personels once, and only for users whom the repository marks
 * as managers.
 */
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Libs.Core;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Core.Events;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Entities;
using Stimulsoft.Report;
using Syncfusion.Data.Extensions;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class SurgeryManagerCounterListViewModel : ViewModelBase, INavigationAware
    {

        private readonly ISolratixRepo repo;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Null until Refresh first runs, and replaced as a whole on each Refresh, so the query
        /// methods add the paging and manager fields again each time.
        /// </summary>
        private CounterFindRequest? request;
        /// <summary>
        /// Set in OnNavigatedTo from the logged-in user's personnel record, and 0 until then.
        /// </summary>
        private int managerId;
        /// <summary>
        /// Holds only the page most recently returned by GetManagerCounters; that same list
        /// instance is handed back to the caller.
        /// </summary>
        private List<SurgeryCounterDto> counters = [];
        private StatusModel? status;
        private PersonelDto? personel;
        private SurgeryCounterDto? counter;
        public SurgeryCounterDto? Counter
        {
            get => counter;
            set => SetProperty(ref counter, value);
        }
        public PersonelDto? Personel 
        {
            get => personel;
            set => SetProperty(ref personel, value);
        }
        public StatusModel? Status 
        { 
            get => status;
            set => SetProperty(ref status, value);
        }
        /// <summary>
        /// Both dates start as today's short date string, and Refresh later parses them as Persian
        /// dates.
        /// </summary>
        private string? fromDate = DateTime.Now.ToShortDateString();
        public string? FromDate 
        { 
            get => fromDate; 
            set => SetProperty(ref fromDate, value);
        }
        private string? untilDate = DateTime.Now.ToShortDateString();
        public string? UntilDate 
        { 
            get => untilDate; 
            set => SetProperty(ref untilDate, value);
        }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand ClearFiltersCommand { get; set; }
        public DelegateCommand EditCounterCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public ObservableCollection<PersonelDto> Personels { get; set; } = [];
        /// <summary>
        /// One entry for each AkReportStatuses value, labelled with its description, for the status
        /// filter.
        /// </summary>
        public List<StatusModel> Statuses { get; }
            = Enum.GetValues<AkReportStatuses>().Select(a => new StatusModel(a.GetDescription(), a)).ToList();

        public SurgeryManagerCounterListViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;

            Title = "لیست کانترهای جراحی دریافت شده";

            RefreshCommand = new DelegateCommand(Refresh);
            ClearFiltersCommand = new DelegateCommand(ClearFilters);
            EditCounterCommand = new DelegateCommand(EditCounter);
            PrintCommand = new DelegateCommand(Print);
        }

        private void Print()
        {
            // Nothing is printed when the current page is empty, and only the counters on that
            // page go into the report, not those on other pages.
            if(!counters.Any()) return;
            var path = "Reports/SolratixCounterReport.mrt";
            StiReport report = new();

            report.Load(path);

            // Load variables
            report.Dictionary.Variables["Cashier"].Value = ConstValues.User!.Name;
            report.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();

            // Each item of each counter becomes one report row; Total adds the three payment
            // parts, so card-to-card 100, POS 50 and cash 25 give 175.
            report.RegBusinessObject("Items", counters.SelectMany(a => a.CounterItems).Select(a => new
            {
                a.Date,
                a.PatientFullName,
                a.CardToCard,
                a.Cash,
                DoctorName = a.CounterItem!.PreSurgeryTask!.Surgery!.Doctor!.Name,
                a.Pos,
                Service = "خدمات قبل از جراحی",
                TaskType = a.CounterItem!.PreSurgeryTask!.TaskType.GetDescription(),
                Total = a.CardToCard + a.Pos + a.Cash,
                a.PaymentDescription
            }));

            report.RenderWithWpf();
            report.ShowWithWpf();
        }

        private void EditCounter()
        {
            if (Counter is not null)
            {
                // Accepted and rejected counters only get a warning; any other status opens the
                // edit dialog.
                if (Counter.Counter!.CounterStatus == AkReportStatuses.Accepted)
                {
                    dialogService.ShowMessageDialog("هشدار", "کانترهای تایید شده امکان بازبینی مجدد ندارند");
                }
                else if (Counter.Counter!.CounterStatus == AkReportStatuses.Rejected)
                {
                    dialogService.ShowMessageDialog("هشدار", "برای کانترهای رد شده، منتظر پاسخ پذیرش باشید");
                }
                else
                {
                    DialogParameters p = new()
                    {
                        { "counter", Counter },
                        { "managerId", managerId }
                    };
                    dialogService.ShowDialog("ManagerSurgeryCounterDView", p, r =>
                    {
                        // Only a Yes result rebuilds the request through RefreshCommand.
                        if (r.Result == ButtonResult.Yes)
                            RefreshCommand.Execute();
                    });
                }
            }
            else dialogService.ShowMessageDialog("هشدار", "هیچ کانتری انتخاب نشده است");
        }

        private void ClearFilters()
        {
            // With every filter cleared, Refresh builds a request whose date, status and staff
            // fields are all null.
            FromDate = UntilDate = null;
            Status = null;
            Personel = null;
            Refresh();
        }

        private void Refresh()
        {
            DateTime? fromTime = null, untilTime = null;
            if (!string.IsNullOrEmpty(FromDate))
            {
                try
                {
                    // A date that fails to parse is swallowed and left null, so that bound is not
                    // applied.
                    fromTime = PersianDateTime.Parse(FromDate).ToDateTime();
                }
                catch { }
            }

            if (!string.IsNullOrEmpty(UntilDate))
            {
                try
                {
                    untilTime = PersianDateTime.Parse(UntilDate).ToDateTime();
                }
                catch { }
            }

            request = new CounterFindRequest
            {
                FromTime = fromTime,
                UntilTime = untilTime,
                Status = Status?.Status,
                PersonelId = Personel?.Person?.Id
            };

            // The request is not sent here; the named change notification tells listeners to
            // reload with the new request.
            RaisePropertyChanged("RefreshFactors");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        private bool isLoaded;
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Later visits reuse what was loaded; for a non-manager isLoaded stays false, so the
            // check runs again on each visit.
            if (isLoaded) return;
            var managerPersonel = await repo.GetPersonel(ConstValues.User!.Id);
            // A non-manager gets a warning and the tab is closed; nothing is loaded.
            if (!managerPersonel.IsManager)
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("ManagerCounterListView");
                return;
            }
            // The personnel list is fetched only after the manager check passes.
            Personels.AddRange(await repo.GetPersonel());
            managerId = managerPersonel.Id;
            isLoaded = true;
        }

        internal int GetAllCountersCount()
        {
            // Refresh must have run before this, because request is used without a null check;
            // this also writes the manager scope into the shared request.
            request!.ManagerId = managerId;
            request!.FromManagers = true;
            return repo.GetAllSurgeryCountersCount(request);
        }

        internal IEnumerable<SurgeryCounterDto> GetManagerCounters(int skip, int take)
        {
            var res = AsyncHelpers.RunSync(() =>
            {
                if (request != null)
                {
                    request!.Skip = skip;
                    request!.Take = take;
                    request!.FromManagers = true;
                    request!.ManagerId = managerId;
                    return repo.GetSurgeryCounters(request);
                }
                // Before any Refresh, a request with only paging and manager scope is used, so no
                // date, status or staff filter applies.
                return repo.GetSurgeryCounters(new CounterFindRequest
                {
                    Skip = skip,
                    Take = take,
                    ManagerId = managerId,
                    FromManagers = true
                });
            });
            counters.Clear();

            res.ForEach(a =>
            {
                // Rows are numbered from 1 within the page whatever skip is: skip 20 with take 10
                // still gives rows 1 to 10.
                a.Row = res.IndexOf(a) + 1;
            });

            counters.AddRange(res);
            return counters;
        }
    }
}
