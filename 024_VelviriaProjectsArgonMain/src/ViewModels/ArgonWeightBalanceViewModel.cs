/*
 * Loads person weight balances for a Persian date range into a grid and supplies the values of the
 * grid's summary row. OnNavigatedTo fills Persons for selection. Filter parses From and Until as
 * Persian dates, builds a PersonFindRequest with the optional selected Person, and replaces
 * PersonResult with the rows returned by the balance service. SetSummaries is bound to the grid's
 * unbound-row event and computes its values from PersonResult, so it always reflects whatever
 * Filter loaded last. Export and column settings reach the view through named property-changed
 * notifications rather than through actual properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Services.Contracts;
using IDialogService = Prism.Services.Dialogs.IDialogService;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main.ViewModels;

public class ArgonWeightBalanceViewModel : ViewModelBase, INavigationAware
{
    #region Fields

    private readonly IPersonService personService;
    private readonly IDialogService dialogService;
    private readonly IBalanceService balanceService;

    #endregion

    #region Properties

    public Columns AllColumns { get; set; }

    public Columns ActiveColumns { get; set; }

    public ArgPersonDto Person { get; set; }

    public DelegateCommand FilterCommand { get; set; }

    public DelegateCommand<object> SetSummariesCommand { get; set; }

    public DelegateCommand GridSettingCommand { get; set; }

    public DelegateCommand GridExportCommand { get; set; }

    /// <summary>
    /// Holds Persian date text that Filter parses with PersianDateTime; if either From or Until
    /// fails to parse, the whole request is abandoned.
    /// </summary>
    public string From { get; set; } = DateTime.Now.ToShortDateString();

    public string Until { get; set; } = DateTime.Now.ToShortDateString();

    /// <summary>
    /// Appended to on each navigation to this view, without being cleared first.
    /// </summary>
    public ObservableCollection<ArgPersonDto> Persons { get; set; } = new();

    /// <summary>
    /// Holds the rows from the last Filter call; SetSummaries reads it for column totals and for
    /// the closing Remain values.
    /// </summary>
    public ObservableCollection<ArgWeightBalanceDto> PersonResult { get; set; } = new();

    #endregion

    public ArgonWeightBalanceViewModel(IPersonService personService, IDialogService dialogService, IBalanceService balanceService)
    {
        Title = "موجودی وزنی کاربران";
        FilterCommand = new DelegateCommand(Filter);
        this.personService = personService;
        this.dialogService = dialogService;
        this.balanceService = balanceService;
        GridSettingCommand = new DelegateCommand(GridSetting);
        GridExportCommand = new DelegateCommand(GridExport);

        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
    }

    #region Private Methods

    /// <summary>
    /// obj must be a GridUnBoundRowEventsArgs, or the cast throws. Gram columns show eight decimals
    /// and rial columns show none. Setting Handled makes the grid display the supplied Value.
    /// </summary>
    private void SetSummaries(object obj)
    {
        var e = (GridUnBoundRowEventsArgs)obj;

        if (e.Column.MappingName == "Input")
        {
            // Input, Output and their price columns are summed over all rows; for example, inputs
            // of 1.5 and 2.25 display as 3.75000000 with the gram unit.
            decimal value = PersonResult.Sum(a => a.Input);

            e.Value = $"{value:n8} گرم";
            e.Handled = true;
            return;
        }

        if (e.Column.MappingName == "InputPrice")
        {
            decimal value = PersonResult.Sum(a => a.InputPrice);

            e.Value = $"{value:n0} ریال";
            e.Handled = true;
            return;
        }

        if (e.Column.MappingName == "Output")
        {
            decimal value = PersonResult.Sum(a => a.Output);

            e.Value = $"{value:n8} گرم";
            e.Handled = true;
            return;
        }

        if (e.Column.MappingName == "OutputPrice")
        {
            decimal value = PersonResult.Sum(a => a.OutputPrice);

            e.Value = $"{value:n0} ریال";
            e.Handled = true;
            return;
        }

        if (e.Column.MappingName == "Remain")
        {
            // Remain is a running balance, so the last row's value is shown instead of a sum; with
            // no rows, LastOrDefault gives 0.
            decimal value = PersonResult.Select(a => a.Remain).LastOrDefault();

            e.Value = $"{value:n8} گرم";
            e.Handled = true;
            return;
        }

        // Any other column returns with Handled left unset, so the grid keeps its own value for
        // that cell.
        if (e.Column.MappingName != "RemainPrice") return;
        {
            decimal value = PersonResult.Select(a => a.RemainPrice).LastOrDefault();

            e.Value = $"{value:n0} ریال";
            e.Handled = true;
        }
    }


    private void GridExport()
    {
        // The view listens for this name to run the export; it is a signal, not a property of this
        // class.
        RaisePropertyChanged("ExportGrid");
    }

    private void GridSetting()
    {
        // The dialog receives both column sets. Only a Yes result replaces ActiveColumns, and the
        // ActiveColumnsChanged notification lets the view reapply them.
        IDialogParameters parameters = new DialogParameters();
        parameters.Add("title", "لیست فاکتورهای فروش ارسال شده به سامانه مودیان");
        parameters.Add("allColumns", AllColumns);
        parameters.Add("activeColumns", ActiveColumns);
        dialogService.ShowDialog("GridColumnSelectorDView", parameters, r =>
        {
            if (r.Result != ButtonResult.Yes) return;

            ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
            RaisePropertyChanged("ActiveColumnsChanged");
        });
    }

    /// <summary>
    /// Because this is async void, exceptions from the balance service reach no caller. Both dates
    /// are parsed before anything is cleared, so a bad date leaves the current results on screen.
    /// </summary>
    private async void Filter()
    {
        DateTime from;
        DateTime until;

        try
        {
            from = PersianDateTime.Parse(From).ToDateTime();
            until = PersianDateTime.Parse(Until).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
            return;
        }

        PersonFindRequest request = new PersonFindRequest
        {
            From = from,
            Until = until,
            PersonId = Person?.Id
        };

        // Cleared before the await, so old rows disappear even when the new query returns nothing.
        PersonResult.Clear();

        List<ArgWeightBalanceDto> result = await balanceService.GetPersonBalance(request);

        if (!result.Any()) return;

        PersonResult.AddRange(result);
        PersonResult.Refresh();
    }

    #endregion

    #region Interface Implementation

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Because this is async void, the person list fills in after navigation has completed.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        Persons.AddRange(await personService.GetPersons());
    }

    #endregion
}
