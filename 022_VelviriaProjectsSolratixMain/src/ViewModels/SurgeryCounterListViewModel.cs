/*
 * Drives a tabbed page that lists the counters sent by the current user, with filters, editing of
 * rejected counters and printing. On first navigation OnNavigatedTo checks permission, loads the
 * managers list and stores the user's personel id. Refresh turns the filter fields into a stored
 * CounterFindRequest and raises RefreshFactors. GetAllCountersCount and GetPersonelCounters then
 * page through results with that request. The last fetched page is kept in counters, which Print
 * reads. Editing opens SurgeryCounterDView and refreshes after a Yes result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Linq;
using Velviria.Models.Helpers.Extensions;
using Velviria.Libs.Data;
using Syncfusion.Data.Extensions;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Events;
using Velviria.Core.Events;
using System.Windows;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    class SurgeryCounterListViewModel : ViewModelBase, INavigationAware
    {
        readonly ISolratixRepo repo;
        readonly IDialogService dialogService;
        readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Filter request built by Refresh and reused by both paging methods, which stamp paging
        /// and personel fields onto it on every call.
        /// </summary>
        CounterFindRequest request;
        int personelId;
        /// <summary>
        /// Date filters start as today's date in the current culture's short format. Refresh parses
        /// them as Persian dates, and a value that fails to parse means no bound for that side.
        /// </summary>
        string fromDate = DateTime.Now.ToShortDateString();
        string untilDate = DateTime.Now.ToShortDateString();
        StatusModel status;
        PersonelDto manager;
        public ObservableCollection<PersonelDto> Managers { get; set; } = new();
        /// <summary>
        /// One entry per AkReportStatuses value, labelled with that value's description.
        /// </summary>
        public List<StatusModel> Statuses { get; } = Enum.GetValues<Models.Enums.Solratix.AkReportStatuses>()
        .Select(a => new StatusModel(a.GetDescription(), a)).ToList();
        SurgeryCounterDto counter;
        public SurgeryCounterDto Counter
        {
            get { return counter; }
            set { SetProperty(ref counter, value); }
        }

        public PersonelDto Manager
        {
            get { return manager; }
            set { SetProperty(ref manager, value); }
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
        public DelegateCommand PrintCommand { get; set; }

        public SurgeryCounterListViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            this.repo = repo;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            Title = "لیست کانترهای ارسال شده";
            RefreshCommand = new(Refresh);
            ClearFiltersCommand = new(ClearFilters);
            EditCounterCommand = new(EditCounter);
            PrintCommand = new(Print);
        }

        void Print()
        {
            // Prints only when a page of counters has been fetched.
            if (!counters.Any())
            {
                return;
            }

            var path = "Reports/SolratixCounterReport.mrt";
            var report = new Stimulsoft.Report.StiReport();
            report.Load(path);
            // Fills the report variables with the current user's name and today's date converted
            // to the Persian calendar.
            report.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
            report.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();
            // Flattens the items of every counter on the loaded page into one row set. Each row's
            // Price is the sum of its three payment amounts, so card-to-card 100, POS 50 and cash
            // 0 give 150.
            report.RegBusinessObject("Items", counters.SelectMany(a => a.CounterItems).Select(a => new
            {
                Date = a.Date,
                FullName = a.PatientFullName,
                CardToCard = a.CardToCard,
                Cash = a.Cash,
                Doctor = a.CounterItem.PreSurgeryTask.Surgery.Doctor.Name,
                Pos = a.Pos,
                TitleA = "خدمات قبل از جراحی",
                Title = a.CounterItem.PreSurgeryTask.TaskType.GetDescription(),
                Price = a.CardToCard + a.Pos + a.Cash,
                PaymentDescription = a.PaymentDescription
            }));
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }

        void EditCounter()
        {
            if(Counter is null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ کانتری انتخاب نشده است");
                return;
            }

            // Only counters with Rejected status may be resent.
            if(Counter.Counter.CounterStatus != Models.Enums.Solratix.AkReportStatuses.Rejected)
            {
                dialogService.ShowMessageDialog("هشدار", "فقط کانترهای ردشده می توانند ویرایش شوند");
                return;
            }
            // Passes the selected DTO under "counter", the key SurgeryCounterDViewModel reads, and
            // reloads the list only when that dialog reports Yes.
            dialogService.ShowDialog("SurgeryCounterDView", new DialogParameters {
                {"counter", Counter }
            }, r => {
                if(r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        void ClearFilters()
        {
            // Null dates count as empty in Refresh, so clearing removes both date bounds.
            FromDate = UntilDate = null;
            Status = null;
            Manager = null;
            Refresh();
        }

        void Refresh()
        {
            DateTime? fromTime = null, untilTime = null;
            if (!string.IsNullOrEmpty(FromDate))
            {
                try
                {
                    // Parse failures are swallowed and leave the bound as null, so a malformed
                    // date silently widens the search.
                    fromTime = PersianDateTime.Parse(fromDate).ToDateTime();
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

            request = new()
            {
                FromTime = fromTime,
                UntilTime = untilTime,
                Status = Status?.Status,
                ManagerId = Manager?.Person?.Id
            };
            // No data is fetched here. The new request is stored, and a change notification named
            // RefreshFactors is raised.
            RaisePropertyChanged("RefreshFactors");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        bool isLoaded;
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The setup runs once per instance. isLoaded is set only at the end, so a denied or
            // failed attempt runs again on the next navigation.
            if (isLoaded)
            {
                return;
            }
            if (!PermissionChecker.HasPermission(typeof(Views.SurgeryCounterListView)))
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                // Asks the shell to close this view's tab by publishing its view name.
                eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(Views.SurgeryCounterListView));
                return;
            }
            // Only personel whose person is marked as a manager are offered in the manager filter.
            Managers.AddRange((await repo.GetPersonel()).Where(x => x.Person.IsManager));
            var personel = await repo.GetPersonel(ConstValues.User.Id);
            personelId= personel.Id;
            isLoaded = true;
        }
        List<SurgeryCounterDto> counters = new();
        internal int GetAllCountersCount()
        {
            // Expects Refresh to have created the request first, because it is dereferenced here.
            request.PersonelId = personelId;
            return repo.GetAllSurgeryCountersCount(request);
        }
        internal IEnumerable<SurgeryCounterDto> GetPersonelCounters(int skip, int take)
        {
            // Blocks on the asynchronous repository call. Without a stored request it queries only
            // by paging and the user's personel id; FromManagers is false either way.
            var res = AsyncHelpers.RunSync(() =>
            {
                if (request is null)
                {
                    return repo.GetSurgeryCounters(new CounterFindRequest
                    {
                        Skip = skip,
                        Take = take,
                        PersonelId = personelId,
                        FromManagers = false
                    });
                }
                else
                {
                    request.Skip = skip;
                    request.Take = take;
                    request.PersonelId = personelId;
                    request.FromManagers = false;
                    return repo.GetSurgeryCounters(request);
                }
            });
            counters.Clear();
            // Row numbers restart at 1 for every page: skip 20 and take 10 numbers the rows 1 to
            // 10, not 21 to 30.
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            // Replaces the contents of the shared list and returns that same list, so Print always
            // sees the most recently fetched page.
            counters.AddRange(res);
            return counters;
        }


    }
}
