/*
 * Loads rows of TarazDto from the document service for the From–Until range and can print them as
 * a Stimulsoft report. Filter fills Result, and Print reads Result, so a printout shows whatever
 * the last filter loaded, or no rows if Filter has not run. The date range starts from
 * ConstValues.SaleMali.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Helpers.Extensions;
using Velviria.Libs.Data;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Modules.Accountant.Data.Models.Dto;

using Prism.Commands;
using Prism.Regions;

using Stimulsoft.Base.Json.Linq;
using Stimulsoft.Report;

using System.Collections.ObjectModel;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class AccTarazViewModel : ViewModelBase, INavigationAware
{
    private readonly IDocService docService;

    public DelegateCommand FilterCommand { get; set; }

    public DelegateCommand PrintCommand { get; set; }

    /// <summary>
    /// GetValueOrDefault gives default(DateTime) when the configured bound is null.
    /// </summary>
    public DateTime From { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault();

    public DateTime Until { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault();

    public ObservableCollection<TarazDto> Result { get; set; } = new();

    public AccTarazViewModel(IDocService docService)
    {
        Title = "تراز آزمایشی کل";
        this.docService = docService;
        FilterCommand = new(Filter);
        PrintCommand = new(Print);
    }

    private void Print()
    {
        StiReport report = new ();
        // A relative path, so Load resolves it against the process's current directory.
        var address = "Reports/AccTarazReport.mrt";
        report.Load(address);
        // Each variable name must exist in the template's dictionary for these assignments to
        // reach the report.
        report.Dictionary.Variables["Date"].Value = PersianDateTime.Now.ToString();
        report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
        report.Dictionary.Variables["FromDate"].Value = From.ConvertMiladiToShamsi();
        report.Dictionary.Variables["UntilDate"].Value = Until.ConvertMiladiToShamsi();
        // Each row is copied with tabs in Account replaced by "--", leaving Result untouched. For
        // example, "Cash\tBank" prints as "Cash--Bank".
        report.RegBusinessObject("Items", Result.Select(a => new TarazDto
        {
            Account = a.Account.Replace("\t", "--"),
            BedAmount = a.BedAmount,
            BesAmount = a.BesAmount,
            Code = a.Code,
        }));
        // The report is rendered before it is shown so the viewer opens with finished pages.
        report.RenderWithWpf();
        report.ShowWithWpf();
    }

    private async void Filter()
    {
        // The grid is cleared only once the query has returned. As async void, any
        // exception from the service is not returned to the command.
        var items = await docService.GetTarazReport(From, Until);
        Result.Clear();
        Result.AddRange(items);
    }

    /// <summary>
    /// Returning true lets Prism reuse this instance on navigation, so From, Until and Result keep
    /// their values.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
