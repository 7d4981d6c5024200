using System.Collections.ObjectModel;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Projects.Zalviro.Data.Models.Dto;
using Velviria.Projects.Zalviro.Data.Service;

namespace Velviria.Projects.Zalviro.Main.ViewModels;

/// <summary>
/// Reads a sheet of sell rows, adds the products and persons it names that are missing, and stores
/// one formal sell factor with its voucher per customer and day.
/// </summary>
internal class ImportSellFactorsDViewModel : BindableBase, IDialogAware
{
    private readonly IZalviroService service;
    private readonly ISharedAccountService accountService;
    private readonly ISharedTradeServices tradeService;
    private readonly IDialogService dialogService;
    private string filePath;
    private bool isBusy;

    public string FilePath { get => filePath; set => SetProperty(ref filePath, value); }
    public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }
    public ObservableCollection<ExcelFactorDto> Rows { get; set; } = new();
    public DelegateCommand BrowseCommand { get; set; }
    public DelegateCommand ImportCommand { get; set; }

    public ImportSellFactorsDViewModel(IZalviroService service, ISharedAccountService accountService, ISharedTradeServices tradeService, IDialogService dialogService)
    {
        this.service = service;
        this.accountService = accountService;
        this.tradeService = tradeService;
        this.dialogService = dialogService;
        BrowseCommand = new DelegateCommand(Browse);
        ImportCommand = new DelegateCommand(Import);
    }

    private void Browse()
    {
        var dialog = new OpenFileDialog { DefaultExt = ".xlsx", Filter = "Excel files (.xlsx)|*.xlsx" };
        if (dialog.ShowDialog() != true)
            return;
        FilePath = dialog.FileName;
        Rows.Clear();
        try
        {
            Rows.AddRange(service.ImportExcelSellFactors(FilePath));
        }
        catch (Exception ex)
        {
            dialogService.ShowMessageDialog("خطا", ex.Message);
        }
    }

    private async void Import()
    {
        if (string.IsNullOrEmpty(FilePath) || !Rows.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "فایل اکسل انتخاب نشده است");
            return;
        }
        if (IsBusy)
            return;
        IsBusy = true;
        try
        {
            var rows = Rows.ToList();
            var products = await service.GetProducts(rows.Select(a => a.Product).ToList());
            var persons = await service.GetPersons(rows.Select(a => a.Person).DistinctBy(a => a.NationalCode).ToList());
            var selectedAccounts = (await accountService.GetAllSelectedAccounts()).ToList();
            var factors = await service.GenerateSellFactors(rows, products, persons, selectedAccounts, tradeService.GetCats().ToList());
            if (!factors.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور جدیدی برای ثبت یافت نشد");
                return;
            }
            await service.InsertSellFactors(factors);
            dialogService.ShowMessageDialog("پیغام", $"{factors.Count} فاکتور فروش ثبت شد");
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }
        catch (Exception ex)
        {
            dialogService.ShowMessageDialog("خطا", ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    public string Title => "ورود فاکتورهای فروش از اکسل";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => !IsBusy;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters) { }
}
