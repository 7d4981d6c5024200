using System.Collections.ObjectModel;
using System.Globalization;
using Prism.Mvvm;
using Velviria.Libs.Data;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Models.Dashboard;
using Velviria.Modules.Accountant.Data.Service.Contracts;

namespace Velviria.Modules.Accountant.Main.ViewModels;

/// <summary>
/// The dashboard window's data: the current fiscal year's document lines for its pivot grid, by
/// account and Shamsi month. "LoadedItems" tells the window to refresh the pivot.
/// </summary>
internal class AccountantDashboardWindowViewModel : BindableBase
{
    public ObservableCollection<DocArticleModel> Items { get; } = new();

    public AccountantDashboardWindowViewModel(IDocService docService)
    {
        Load(docService);
    }

    private async void Load(IDocService docService)
    {
        var calendar = new PersianCalendar();
        var lines = await docService.GetMatrixReport(ConstValues.SaleMali.From.GetValueOrDefault(), ConstValues.SaleMali.Until.GetValueOrDefault(), null);
        foreach (var line in lines)
            Items.Add(new DocArticleModel
            {
                Account = line.AccountCode + " - " + line.AccountDesc,
                Month = MonthModel.Names[calendar.GetMonth(line.DocDate) - 1],
                DocDate = line.DocDate,
                Bed = line.Bed,
                Bes = line.Bes
            });
        RaisePropertyChanged("LoadedItems");
    }
}
