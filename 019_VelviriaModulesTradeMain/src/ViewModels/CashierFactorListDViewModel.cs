/*
 * Lists one cashier's sell factors for a chosen day in a dialog. The user can change each factor's
 * checkout type and source type, reprint its cash receipt or return it to the caller.
 * OnDialogOpened stores the user id and loads today's factors, and RefreshBuyFactors reloads for
 * the day typed into Date. Selecting a factor sets the seven checkout and source flags from it,
 * and a flag set to true saves that value through UpdateFactor and re-selects the updated row.
 * IsBusy is the shared guard: while it is true the SellFactor setter skips flag syncing, which
 * stops UpdateFactor's own re-selection from starting the cycle again.
 */
using Velviria.Models.Enums.Solratix;
using System;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Prism.Commands;
using PersianToolkit;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Dtos;
using System.Configuration;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class CashierFactorListDViewModel : BindableBase, IDialogAware
    {
        private readonly ISellService sellService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// The three checkout flags and four source flags form two groups, each mirroring one enum
        /// value of the selected factor.
        /// </summary>
        private bool isPosCheckout;
        private bool isCashCheckout;
        private bool isCardToCardCheckout;
        private bool isBusy;
        /// <summary>
        /// Zero until OnDialogOpened reads it; every factor query uses it.
        /// </summary>
        private int userId;
        private bool locked;
        private bool isVelviriaFactor;
        private bool isSnappFactor;
        private bool isVitrinFactor;
        private bool isDigiJetFactor;
        
        /// <summary>
        /// Setting this true with a factor selected saves SourceTypes.Velviria through
        /// UpdateFactor; setting it false saves nothing. The other source and checkout flags follow
        /// the same pattern.
        /// </summary>
        public bool IsVelviriaFactor
        {
            get { return isVelviriaFactor; }
            set
            {
                SetProperty(ref isVelviriaFactor , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , SourceTypes.Velviria);
                }
            }
        }

        public bool IsSnappFactor
        {
            get { return isSnappFactor; }
            set
            {
                SetProperty(ref isSnappFactor , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , SourceTypes.Snapp);
                }
            }
        }

        public bool IsVitrinFactor
        {
            get { return isVitrinFactor; }
            set
            {
                SetProperty(ref isVitrinFactor , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , SourceTypes.Vitrin);
                }
            }
        }

        public bool IsDigiJetFactor
        {
            get { return isDigiJetFactor; }
            set
            {
                SetProperty(ref isDigiJetFactor , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , SourceTypes.DigiJet);
                }
            }
        }

        /// <summary>
        /// Writes the source type onto the entity and saves it synchronously through the sell
        /// service. It then copies the value onto the selected row, refreshes the list and
        /// re-selects the row whose Id matches the saved factor; First throws if none matches.
        /// IsBusy is true throughout, so that re-selection does not run the SellFactor setter's
        /// flag syncing.
        /// </summary>
        private void UpdateFactor(TrSellFactors sellFactor , SourceTypes source)
        {
            IsBusy = true;
            sellFactor.SourceType = source;
            sellFactor = sellService.UpdateSellFactor(sellFactor);
            SellFactor.SellFactor.SourceType = source;
            SellFactors.Refresh();
            SellFactor = SellFactors.First(a => a.SellFactor.Id == sellFactor.Id);
            IsBusy = false;
        }
        
        public string Date
        {
            get { return date; }
            set { SetProperty(ref date , value); }
        }
        
        private bool showOptions = true;

        public bool ShowOptions
        {
            get { return showOptions; }
            set { SetProperty(ref showOptions , value); }
        }

        private bool isCheckoutEnabled = true;

        public bool IsCheckoutEnabled
        {
            get { return isCheckoutEnabled; }
            set { SetProperty(ref isCheckoutEnabled , value); }
        }

        /// <summary>
        /// Checkout controls are enabled exactly when no work is running.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                SetProperty(ref isBusy , value);
                IsCheckoutEnabled = !value;
            }
        }

        public bool IsPosCheckout
        {
            get => isPosCheckout;
            set
            {
                SetProperty(ref isPosCheckout , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , CheckoutTypes.Pos);
                }
            }
        }

        public bool IsCashCheckout
        {
            get => isCashCheckout;
            set
            {
                SetProperty(ref isCashCheckout , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , CheckoutTypes.Cash);
                }
            }
        }

        public bool IsCardToCardCheckout
        {
            get => isCardToCardCheckout;
            set
            {
                SetProperty(ref isCardToCardCheckout , value);
                if (value && SellFactor != null)
                {
                    UpdateFactor(SellFactor.SellFactor , CheckoutTypes.CardToCard);
                }
            }
        }

        private string date = PersianDateTime.Now.ToString("yyyy/MM/dd");

        public ObservableCollection<SellFactorDto> SellFactors { get; set; } = new ObservableCollection<SellFactorDto>();

        private SellFactorDto sellFactor;

        /// <summary>
        /// On a new non-null selection, when not busy, each flag is set from the factor's enum
        /// values. At most one flag per group can match. SetProperty's result is not checked, so
        /// every flag that comes out true calls UpdateFactor and saves its current value back.
        /// </summary>
        public SellFactorDto SellFactor
        {
            get { return sellFactor; }
            set
            {
                SetProperty(ref sellFactor , value);
                if (value != null && !IsBusy)
                {
                    IsPosCheckout = value.SellFactor.CheckoutType == CheckoutTypes.Pos;
                    IsCashCheckout = value.SellFactor.CheckoutType == CheckoutTypes.Cash;
                    IsCardToCardCheckout = value.SellFactor.CheckoutType == CheckoutTypes.CardToCard;
                    IsVelviriaFactor = value.SellFactor.SourceType == SourceTypes.Velviria;
                    IsSnappFactor = value.SellFactor.SourceType == SourceTypes.Snapp;
                    IsVitrinFactor = value.SellFactor.SourceType == SourceTypes.Vitrin;
                    IsDigiJetFactor = value.SellFactor.SourceType == SourceTypes.DigiJet;
                }
            }
        }

        public string Title => "لیست فاکتور ها";
        public event Action<IDialogResult>? RequestClose;

        public DelegateCommand SubmitCommand { get; set; }
        
        public DelegateCommand RePrintCommand {get;set;}

        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand RefreshBuyFactorsCommand { get; set; }

        public CashierFactorListDViewModel(ISellService sellService , IDialogService dialogService)
        {
            // ConfigHelper's language is set to Iran before Date is formatted below.
            ConfigHelper.Instance.SetLanguage(ConfigHelper.Language.Iran);
            this.sellService = sellService;
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
            RePrintCommand = new DelegateCommand(RePrint);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            RefreshBuyFactorsCommand = new DelegateCommand(RefreshBuyFactors);
            // This sets date to today's Persian date string.
            Date = PersianDateTime.Now.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// Parses Date as a Persian date. Any parse failure shows a warning dialog and leaves the
        /// list as it was; otherwise the factors of that day are reloaded.
        /// </summary>
        private async void RefreshBuyFactors()
        {
            DateTime dt;
            try
            {
                dt = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار" , "فرمت تاریخ صحیح نمی باشد");
                return;
            }

            await GetFactors(dt);
        }

        /// <summary>
        /// Public counterpart of the source-type overload for the checkout type. It uses the same
        /// save, refresh and re-select order and the same IsBusy guard.
        /// </summary>
        public void UpdateFactor(TrSellFactors sellFactor,CheckoutTypes checkoutType)
        {
            IsBusy = true;
            sellFactor.CheckoutType = checkoutType;
            sellFactor = sellService.UpdateSellFactor(sellFactor);
            SellFactor.SellFactor.CheckoutType = checkoutType;
            SellFactors.Refresh();
            SellFactor = SellFactors.First(a => a.SellFactor.Id == sellFactor.Id);
            IsBusy = false;
        }

        /// <summary>
        /// Fills two custom summary cells of the grid; obj must be a Syncfusion
        /// GridUnBoundRowEventsArgs, or the cast throws. The cash number column gets the row count
        /// and the FinalPrice column the sum, both in n0 format: for example, prices 1500 and 2000
        /// give 3,500 followed by a unit label. Handled tells the grid the value has been supplied;
        /// other columns are left alone.
        /// </summary>
        private void SetSummaries(object obj){
            var data = (GridUnBoundRowEventsArgs)obj;
            if (data.Column.MappingName=="SellFactor.CashNumber")
            {
                data.Value = $"{SellFactors.Count():n0} عدد";
                data.Handled = true;

            }

            else if(data.Column.MappingName=="FinalPrice"){
                data.Value=$"{SellFactors.Sum(a => a.FinalPrice):n0} ریال";
                data.Handled=true;
            }
            }

        /// <summary>
        /// Builds and prints a cash receipt for the selected factor from the Stimulsoft template at
        /// a relative path. The branch variable comes from the first article's warehouse, so a
        /// factor with no articles throws at First. Date is the current time, not the factor's.
        /// </summary>
        private async void RePrint()
        {
            if (SellFactor == null)
                return;

            var path = "Reports/cashFactor.mrt"; 

                StiReport cashReport = new StiReport();
                cashReport.Load(path);
            cashReport.Dictionary.Variables["Shobe"].Value = SellFactor.SellFactor.Articles.First().Warehouse.Name;
            cashReport.Dictionary.Variables["Date"].Value = PersianDateTime.Now.ToString();
            cashReport.Dictionary.Variables["Time"].Value = SellFactor.SellFactor.Time.ToHHMMSS();
            cashReport.Dictionary.Variables["UId"].Value = SellFactor.SellFactor.UId.ToString();
            cashReport.Dictionary.Variables["FinalPrice"].Value = SellFactor.FinalPrice.ToString();
            // Tax is filled only if the template defines it, as the sum of all articles' Tax plus
            // all their Avarez. For example, Tax 100 and 50 with Avarez 20 and 10 gives 180.
            if (cashReport.Dictionary.Variables.Contains("Tax"))
            {
                cashReport.Dictionary.Variables["Tax"].Value =
                    (SellFactor.SellFactor.Articles.Sum(a => a.Tax) + SellFactor.SellFactor.Articles.Sum(a => a.Avarez)).ToString();
            }

            // Each article becomes one receipt line with product name, quantity, price and total
            // price.
            cashReport.RegBusinessObject("Items",SellFactor.SellFactor.Articles.Select(a=>new CashReceiptLine<string,decimal,decimal,decimal>(a.Product.Name,a.Quantity,a.Price,a.TotalPrice)));
            await cashReport.RenderAsync();

            // Printing happens only when the CashPrinterName app setting is non-empty; otherwise
            // the report is rendered and never printed.
            var cashPrinter=System.Configuration.ConfigurationManager.AppSettings["CashPrinterName"];
          
                    if(!string.IsNullOrEmpty(cashPrinter)){
                
                    var printerSettings = new System.Drawing.Printing.PrinterSettings();
                    printerSettings.PrinterName=cashPrinter;
                    cashReport.Print(false,printerSettings);
                    }
        }

        /// <summary>
        /// Returns the selected SellFactorDto to the caller under the key factor; with nothing
        /// selected the command does nothing.
        /// </summary>
        private void Submit()
        {
            if (SellFactor == null)
                return;
            var parameters = new DialogParameters();
            parameters.Add("factor", SellFactor);
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, parameters));
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }

        /// <summary>
        /// IsBusy stays true while today's factors load, which disables checkout and keeps the
        /// SellFactor setter from syncing flags. The fromAdmin key, whatever its value, hides the
        /// options.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            IsBusy = true;
            userId = parameters.GetValue<int>("userId");
            await GetFactors(DateTime.Now);
            if (parameters.ContainsKey("fromAdmin"))
            {
                ShowOptions = false;
            }
            IsBusy = false;
        }

        /// <summary>
        /// The list is cleared before the query, so old rows are gone while the service call is
        /// pending. Results are added in the order the service returns them.
        /// </summary>
        private async Task GetFactors(DateTime dt)
        {
            SellFactors.Clear();
            var sellFactors = await sellService.GetCashierSellFactors(userId, dt);
            SellFactors.AddRange(sellFactors);
            SellFactors.Refresh();
        }
    }
}
