using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos;

namespace Velviria.Modules.Trade.Main.ViewModels;

// Filter for the invoice lists: Yes filters the grid, OK prints the detailed list, Retry prints the per-customer summary; each returns the request under "request".
internal class FactorFilterDViewModel : BindableBase, IDialogAware
{
    public FactorFilterDViewModel()
    {
        FilterCommand = new DelegateCommand(() => Close(ButtonResult.Yes));
        PrintCommand = new DelegateCommand(() => Close(ButtonResult.OK));
        PrintTotalCommand = new DelegateCommand(() => Close(ButtonResult.Retry));
    }

    public SellFactorFindRequest Request { get; } = new();
    public int? FromUId { get => Request.FromUId; set { Request.FromUId = value; RaisePropertyChanged(); } }
    public int? UntilUId { get => Request.UntilUId; set { Request.UntilUId = value; RaisePropertyChanged(); } }
    public DateTime? FromDate { get => Request.FromDate; set { Request.FromDate = value; RaisePropertyChanged(); } }
    public DateTime? UntilDate { get => Request.UntilDate; set { Request.UntilDate = value; RaisePropertyChanged(); } }
    public int? PersonId { get => Request.PersonId; set { Request.PersonId = value; RaisePropertyChanged(); } }
    public int? WarehouseId { get => Request.WarehouseId; set { Request.WarehouseId = value; RaisePropertyChanged(); } }
    public decimal? FromFinalPrice { get => Request.FromFinalPrice; set { Request.FromFinalPrice = value; RaisePropertyChanged(); } }
    public decimal? UntilFinalPrice { get => Request.UntilFinalPrice; set { Request.UntilFinalPrice = value; RaisePropertyChanged(); } }
    public DelegateCommand FilterCommand { get; }
    public DelegateCommand PrintCommand { get; }
    public DelegateCommand PrintTotalCommand { get; }
    public string Title => "فیلتر فاکتورها";
    public event Action<IDialogResult> RequestClose;

    private void Close(ButtonResult result) =>
        RequestClose?.Invoke(new DialogResult(result, new DialogParameters { { "request", Request } }));

    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters) { }
}
