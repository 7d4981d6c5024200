/*
 * Prints barcode labels for one product through a Stimulsoft report, either with the product's
 * stored barcode or with a code built from chosen variable values. When the dialog opens, it reads
 * the "product" parameter, loads every variable from the product service and creates one input for
 * each variable linked to the product. Both commands end in PrintBarcode, which loads the same
 * report template PrintCount times and shows the copies together as subreports of one report. The
 * commands depend on OnDialogOpened having set product first.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System.Collections.ObjectModel;
using System.Text;
using Syncfusion.Data.Extensions;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class BarcodePrintDViewModel : Prism.Mvvm.BindableBase, IDialogAware
    {
        private ProductDto? product;

        public int PrintCount
        {
            get => printCount;
            set => SetProperty(ref printCount, value);
        }

        private string productName;
        public string ProductName
        {
            get => productName;
            set => SetProperty(ref productName, value);
        }

        private string productBarcode;
        public string ProductBarcode
        {
            get => productBarcode;
            set => SetProperty(ref productBarcode, value);
        }

        public DelegateCommand SimplePrintCommand { get; set; }
        public DelegateCommand VariablePrintCommand { get; set; }
        public ObservableCollection<AddFactorArticleDViewModel.VarInput> Variables { get; set; } = new();

        private List<TrVariables> allVars = new();
        /// <summary>
        /// Starts at 1, so one label prints unless this is changed. Zero or a negative count adds
        /// no subreports.
        /// </summary>
        private int printCount = 1;

        private readonly IProductService productService;
        private readonly IDialogService dialogService;

        public BarcodePrintDViewModel(IProductService productService, IDialogService dialogService)
        {
            SimplePrintCommand = new(PrintSimple);
            VariablePrintCommand = new(PrintVariables);
            this.productService = productService;
            this.dialogService = dialogService;
        }

        private void PrintVariables()
        {
            // A null or empty list means the product has no variables, so a warning is shown and
            // nothing prints.
            if (Variables == null || !Variables.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "این محصول بدون متغیر است");
                return;
            }

            // Every variable needs some text. If any is empty, a warning is shown and nothing
            // prints.
            if (Variables.Any() && Variables.Any(x => string.IsNullOrEmpty(x.SelectedText)))
            {
                dialogService.ShowMessageDialog("هشدار", "یک یا چند متغیر تعریف نشده اند");
                return;
            }

            // Turns each input's text into a value record before the code is built. This step can
            // create new values through the service.
            Variables.ForEach(a => a.SelectedValue = GetVariable(a));

            // Example: product 12 with variable 3 set to value 7 and variable 5 set to value 9
            // gives "P12S3V7S5V9".
            var barcodeVar = new StringBuilder();
            barcodeVar.Append("P");
            barcodeVar.Append(product!.Product.Id);
            Variables.ForEach(a =>
            {
                barcodeVar.Append("S");
                barcodeVar.Append(a.Var.Id);
                barcodeVar.Append("V");
                barcodeVar.Append(a.SelectedValue.Id);
            });

            // Only the barcode is passed, so product stays null there: the label has no name and
            // an empty price.
            PrintBarcode(barcode: barcodeVar.ToString());
        }

        /// <summary>
        /// Looks for an exact text match among the variable's existing values. If none matches,
        /// productService adds the text as a new value, so any typed text ends up stored.
        /// </summary>
        private TrVariableValues? GetVariable(AddFactorArticleDViewModel.VarInput a)
        {
            return a.Var.Values.Any(x => x.Value == a.SelectedText)
                ? a.Var.Values.First(x => x.Value == a.SelectedText)
                : productService.AddVarValue(a.Var.Id, a.SelectedText);
        }

        private void PrintSimple()
        {
            // Simple printing uses the stored barcode. If it is null or empty, a warning is shown
            // and nothing prints.
            if (string.IsNullOrEmpty(product!.Product.Barcode))
            {
                dialogService.ShowMessageDialog("هشدار", "این محصول فاقد بارکد است");
                return;
            }

            PrintBarcode(product.Product);
        }

        /// <summary>
        /// An explicit barcode takes precedence over the product's own barcode.
        /// </summary>
        private void PrintBarcode(TrProducts? product = null, string? barcode = null)
        {
            var reportAddress = "Reports/Barcode.mrt";
            var reportList = new List<StiReport>();
            for (int i = 0; i < PrintCount; i++)
            {
                var report = new StiReport();
                report.Load(reportAddress);
                report.Dictionary.Variables["Code"].Value = barcode ?? product?.Barcode;
                report.Dictionary.Variables["ProductName"].Value = product?.Name;
                // Uses the first Sell-side price, formatted with group separators and no decimals,
                // followed by the currency suffix. With no product or no Sell price, the field is
                // empty.
                report.Dictionary.Variables["ProductPrice"].Value = product == null || product.ProductPrices.All(x => x.PriceSide != PriceSides.Sell)
                    ? string.Empty
                    : $"{product.ProductPrices.First(a => a.PriceSide == PriceSides.Sell).Price:N0} ریال";

                reportList.Add(report);
            }

            // Each copy is a separately loaded report added to this container, which is rendered
            // and previewed in WPF once.
            var rpt = new StiReport();
            foreach (var item in reportList)
            {
                rpt.SubReports.Add(item);
            }

            rpt.RenderWithWpf();
            rpt.ShowWithWpf();
        }

        #region Base

        public void OnDialogClosed()
        {
        }

        public event Action<IDialogResult>? RequestClose;

        /// <summary>
        /// Closing is never blocked.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Because this method is async void, the dialog can be visible before the variables finish
        /// loading. Each product variable's VarId must be among the loaded variables, because First
        /// is used to find it.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            product = parameters.GetValue<ProductDto>("product");
            allVars.AddRange(await productService.GetVars());
            ProductName = product.Product.Name;
            ProductBarcode = product.Product.Barcode;
            if (product.Product.ProductVars?.Any() == true)
            {
                Variables.AddRange(product.Product.ProductVars.Select(a =>
                    new AddFactorArticleDViewModel.VarInput(allVars.First(x => x.Id == a.VarId))));
            }
        }

        public string Title => "چاپ بارکد کالا";

        #endregion
    }
}
