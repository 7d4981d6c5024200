/*
 * Lists cost centers by float group and lets the user create and edit groups and cost centers
 * through Prism dialogs. On the first navigation it caches every cost center in a private list and
 * loads the cost-center float groups into Groups. Selecting a group rebuilds Floats from that
 * cache. When a dialog confirms, the returned entity is added or substituted in the bound
 * collections, and for cost centers in the cache as well, so a later group change still shows it.
 * A separate command prints each group's linked accounts in a Stimulsoft report.
 */
using Velviria.Models.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Main.Views;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Enums.Entities;
using Velviria.Libs.Core.Helpers;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class CostCentersViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly IAccountRepository accountRepository;
        private FloatGroups group;
        private FloatCostCenters @float;
        private bool isLoaded;
        /// <summary>
        /// Unfiltered cost centers from the repository; the Group setter filters from here, so
        /// edits and additions are written here as well as to Floats.
        /// </summary>
        private List<FloatCostCenters> allCostCenters;
        public FloatGroups Group
        {
            get => group;
            set
            {
                // Floats is cleared first, so a null selection leaves it empty. Otherwise it keeps
                // the cost centers whose item has a group link with the group's Id; for example,
                // selecting group 5 keeps an item whose ItemGroups contains FloatGroupId 5.
                SetProperty(ref group, value);
                Floats.Clear();
                if (value != null)
                    Floats.AddRange(allCostCenters.Where(a => a.FloatItem.ItemGroups.Any(b => b.FloatGroupId == value.Id)));
            }
        }
        public FloatCostCenters Float
        {
            get => @float;
            set => SetProperty(ref @float, value);
        }

        public DelegateCommand CreateGroupCommand { get; set; }
        public DelegateCommand<FloatGroups> EditGroupCommand { get; set; }
        public DelegateCommand AddFloatCommand { get; set; }
        public DelegateCommand<FloatCostCenters> EditFloatCommand { get; set; }
        public DelegateCommand PrintCodingsCommand { get; set; }

        public ObservableCollection<FloatCostCenters> Floats { get; set; } = new ObservableCollection<FloatCostCenters>();
        public ObservableCollection<FloatGroups> Groups { get; set; } = new ObservableCollection<FloatGroups>();

        public CostCentersViewModel(
            IDialogService dialogService,
            IAccountRepository accountRepository)
        {
            Title = "مراکز هزینه";

            this.dialogService = dialogService;
            this.accountRepository = accountRepository;

            CreateGroupCommand = new DelegateCommand(CreateGroup);
            EditGroupCommand = new DelegateCommand<FloatGroups>(EditGroup);
            AddFloatCommand = new DelegateCommand(AddFloat);
            PrintCodingsCommand = new DelegateCommand(PrintCodings);
            EditFloatCommand = new DelegateCommand<FloatCostCenters>(EditFloat);
        }

        private void PrintCodings()
        {
            // With no groups loaded, nothing is printed and no report is opened.
            if (!Groups.Any())
                return;

            var path = "Reports/FloatGroupCodingsReport.mrt";
            var report = new StiReport();
            report.Load(path);

            ((StiExpression)report.Dictionary.Variables["ReportDate"]).Value = PersianDateTime.Now.ToString();
            ((StiExpression)report.Dictionary.Variables["FloatType"]).Value = "مراکز هزینه";
            // One row per group, whose accounts are joined as "code - desc" with one account per
            // line, for example "1101 - Cash\n1102 - Bank".
            report.RegBusinessObject("Items", Groups.Select(a => new
            {
                Group = a.Name,
                Accounts = string.Join("\n", a.GroupAccounts.Select(x => x.Account.Code + " - " + x.Account.Desc))
            }));

            report.ShowWithWpf();
        }

        private void EditFloat(FloatCostCenters obj)
        {
            if (obj == null)
                return;

            // Passes the current groups and the visible cost centers to the dialog, with
            // "isEdited" marking edit mode for the "costCenter" entry.
            var dialogParams = new DialogParameters();
            dialogParams.Add("isEdited", true);
            dialogParams.Add("costCenter", obj);
            dialogParams.Add("groups", Groups.AsEnumerable());
            dialogParams.Add("costCenters", Floats);

            dialogService.ShowDialog("AddCostCenterDView", dialogParams, r =>
            {
                // The cost-center dialog confirms with Yes and returns the saved entity under
                // "costCenter".
                if (r.Result == ButtonResult.Yes)
                {
                    var editedcostCenter = r.Parameters.GetValue<FloatCostCenters>("costCenter");

                    var temp = Floats.ToList();
                    // Single expects exactly one visible cost center with the edited Id; the entry
                    // is replaced at the same position so the list order is kept.
                    temp[temp.IndexOf(temp.Single(a => a.Id == editedcostCenter.Id))] = editedcostCenter;

                    // Floats is cleared and refilled from the copy so bound views pick up the
                    // replaced entity.
                    Floats.Clear();
                    var allIndex = allCostCenters.FindIndex(a => a.Id == editedcostCenter.Id);
                    // A negative index means the Id is not in the cache, and the cache is then
                    // left as it was.
                    if (allIndex >= 0)
                        allCostCenters[allIndex] = editedcostCenter;
                    Floats.AddRange(temp);
                }
            });
        }

        private void AddFloat()
        {
            var dialogParams = new DialogParameters();
            dialogParams.Add("groups", Groups.AsEnumerable());
            dialogParams.Add("costCenters", Floats);

            dialogService.ShowDialog("AddCostCenterDView", dialogParams, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The new cost center is appended to the visible list and to the cache.
                    Floats.Add(r.Parameters.GetValue<FloatCostCenters>("costCenter"));
                    allCostCenters.Add(r.Parameters.GetValue<FloatCostCenters>("costCenter"));
                }
            });
        }

        private void EditGroup(FloatGroups obj)
        {
            // A null group shows a warning message and opens no dialog.
            if (obj == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
                return;
            }

            var dialogParams = new DialogParameters();
            // The group dialog takes "personGroup", "isEdit" and "floatType" here, which is
            // different from the keys the cost-center dialog uses.
            dialogParams.Add("personGroup", obj);
            dialogParams.Add("isEdit", true);
            dialogParams.Add("floatType", FloatTypes.CostCenter);

            dialogService.ShowDialog("AddPersonGroupDView", dialogParams, r =>
            {
                // The group dialog confirms with OK rather than Yes and returns the group under
                // "group".
                if (r.Result == ButtonResult.OK)
                {
                    var temp = Groups.ToList();
                    Groups.Clear();

                    var editedGroup = r.Parameters.GetValue<FloatGroups>("group");
                    // The edited group replaces the one with the same Id at its old position;
                    // Single expects exactly one match.
                    temp[temp.IndexOf(temp.Single(a => a.Id == editedGroup.Id))] = editedGroup;

                    Groups.AddRange(temp);
                }
            });
        }

        private void CreateGroup()
        {
            IDialogParameters p = new DialogParameters();
            p.Add("floatType", FloatTypes.CostCenter);
            dialogService.ShowDialog("AddPersonGroupDView", p, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    Groups.Add(r.Parameters.GetValue<FloatGroups>("group"));
                }
            });
        }

        public override bool IsRepeat => true;

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view, which
        /// is why isLoaded stops the lists from being reloaded.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// async void: an exception from the repository calls is not observed by the navigation
        /// caller. allCostCenters is set before the groups are listed, so no group can be selected
        /// while it is still null.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The data is loaded only on the first navigation, so later visits keep any edits made
            // in this session.
            if (!isLoaded)
            {
                Groups.Clear();
                allCostCenters = (await accountRepository.GetCostCenters()).ToList();

                Groups.AddRange(await accountRepository.GetFloatGroupsAsync(FloatTypes.CostCenter));

                isLoaded = true;
            }
        }
    }
}
