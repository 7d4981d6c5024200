/*
 * Manages marketer groups and the marketers assigned to them. On the first navigation GetMarketers
 * loads the groups and every marketer from the sell service. allMarkters keeps that full list, and
 * Marketers is the bound subset. Choosing a MarketerGroup rebuilds Marketers from allMarkters
 * without another service call. Adding or editing a marketer opens AddMarketerDView and reloads
 * everything on OK. Creating or editing a group opens AddMarketerGroupDView and only patches
 * MarketerGroups locally. Printing builds a Stimulsoft report for the selected Marketer.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class MarketersViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly ISellService sellService;
        private bool isLoaded;
        private TrMarketerGroups marketerGroup;
        public TrMarketerGroups MarketerGroup
        {
            get { return marketerGroup; }
            set
            {
                SetProperty(ref marketerGroup, value);
                // A null group leaves Marketers as last filled. Example: for group Id 3, a
                // marketer with items for groups 1 and 3 stays, and one with no items is dropped.
                if (value != null)
                {
                    Marketers.Clear();
                    Marketers.AddRange(allMarkters.Where(a => a.Marketer.MarketerGroupItems.Any(c => c.MarketerGroupId == value.Id)));
                }

            }
        }
        /// <summary>
        /// Current selection that the print and edit commands act on. It is a plain auto-property,
        /// so setting it raises no change notification.
        /// </summary>
        public MarketerDto Marketer { get; set; }
        public DelegateCommand CreateMarketerGroupCommand { get; set; }
        public DelegateCommand<TrMarketerGroups> EditMarketerGroupCommand { get; set; }
        public DelegateCommand AddMarketerCommand { get; set; }
        public DelegateCommand<MarketerDto> EditMarketerCommand { get; set; }
        public DelegateCommand<MarketerDto> PrintMarketerCommand { get; set; }

        /// <summary>
        /// Full unfiltered list from the last load; the MarketerGroup setter filters from this
        /// copy.
        /// </summary>
        List<MarketerDto> allMarkters = new();
        public ObservableCollection<TrMarketerGroups> MarketerGroups { get; set; } = new();

        public ObservableCollection<MarketerDto> Marketers { get; set; } = new();

        public MarketersViewModel(IDialogService dialogService, ISellService sellService)
        {
            Title = "بازاریاب ها";
            CreateMarketerGroupCommand = new(CreateMarketerGroup);
            EditMarketerGroupCommand = new(EditMarketerGroup);
            AddMarketerCommand = new(AddMarketer);
            EditMarketerCommand = new(EditMarketer);
            PrintMarketerCommand = new(PrintMarketer);
            this.dialogService = dialogService;
            this.sellService = sellService;
        }

        void PrintMarketer(MarketerDto dto)
        {
            // Works from the bound Marketer selection; the dto argument is not read, and nothing
            // is printed when no marketer is selected.
            if (Marketer == null)
                return;
            // Relative path to the report template, loaded into a new StiReport on every print.
            string path = "Reports/MarketerReport.mrt";
            var report = new Stimulsoft.Report.StiReport();
            report.Load(path);

            (report.Dictionary.Variables["Date"] as Stimulsoft.Report.Components.StiExpression).Value = DateTime.Now.ConvertMiladiToShamsi();
            (report.Dictionary.Variables["CompanyName"] as Stimulsoft.Report.Components.StiExpression).Value = Libs.Data.ConstValues.CompanyName;
            (report.Dictionary.Variables["Marketer"] as Stimulsoft.Report.Components.StiExpression).Value = Marketer.Marketer.Name;
            // Each person linked to the marketer becomes one row of the Items business object,
            // carrying its UId, float item name, mobile and address.
            report.RegBusinessObject("Items", Marketer.Persons.Select(a => new
            {
                Uid = a.UId,
                a.FloatItem.Name,
                a.Mobile,
                a.Address
            }));
            report.RenderWithWpf();
            report.ShowWithWpf();
        }

        void EditMarketer(MarketerDto obj)
        {
            if (Marketer == null)
                return;
            IDialogParameters parameters = new DialogParameters();
            // Sending editedMarketer alongside the group list is what separates this from
            // AddMarketer, which passes only marketerGroups to the same dialog.
            parameters.Add("editedMarketer", Marketer.Marketer);
            parameters.Add("marketerGroups", MarketerGroups.ToList());
            dialogService.ShowDialog("AddMarketerDView", parameters, async (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    // On OK everything is reloaded from the service instead of patching one entry,
                    // so Marketers is refilled with all marketers.
                    await GetMarketers();
                }
            });
        }

        void AddMarketer()
        {
            IDialogParameters parameters = new DialogParameters();
            parameters.Add("marketerGroups", MarketerGroups.ToList());
            dialogService.ShowDialog("AddMarketerDView", parameters, async (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    await GetMarketers();
                }

            });
        }

        void EditMarketerGroup(TrMarketerGroups obj)
        {
            if (obj == null)
                return;
            IDialogParameters parameters = new DialogParameters();
            parameters.Add("editedGroup", obj);
            dialogService.ShowDialog("AddMarketerGroupDView", parameters, (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    // The dialog returns the edited group under the same key it was sent with.
                    // NotifyItemUpdated receives both the old and the returned instance, so
                    // MarketerGroups shows the edit without a reload.
                    TrMarketerGroups parameter = r.Parameters.GetValue<TrMarketerGroups>("editedGroup");
                    MarketerGroups.NotifyItemUpdated(obj, parameter);
                }
            });
        }

        void CreateMarketerGroup()
        {
            dialogService.ShowDialog("AddMarketerGroupDView", (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    // A new group comes back under the key "group", unlike the "editedGroup" key
                    // of the edit path, and is appended locally.
                    TrMarketerGroups parameter = r.Parameters.GetValue<TrMarketerGroups>("group");
                    MarketerGroups.Add(parameter);
                }
            });
        }
        public override bool IsRepeat => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Loads only once per instance; later navigations keep the current lists. isLoaded is
            // set after the awaited load, so a load that throws leaves it false and the next
            // navigation tries again.
            if (!isLoaded)
            {
                await GetMarketers();
                isLoaded = true;
            }
        }

        private async Task GetMarketers()
        {
            // All three collections are cleared before refilling, so groups and marketers come
            // from the same reload and Marketers starts unfiltered.
            MarketerGroups.Clear();
            allMarkters.Clear();
            Marketers.Clear();
            MarketerGroups.AddRange(await sellService.GetMarketerGroups());
            allMarkters.AddRange(await sellService.GetAllMarketers());
            Marketers.AddRange(allMarkters);
            Marketers.Refresh();
        }
    }
}
