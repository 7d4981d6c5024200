/*
 * Backs a Prism dialog in which a cashier reviews, completes and submits the daily cash report for
 * one warehouse and date, then prints it with Stimulsoft. OnDialogOpened receives the warehouse
 * and product list and seeds the opening balance and cash sales. Changing Date runs GetValues,
 * which fills the bindable properties and the shared docs and quantities fields from a stored
 * report if one exists, otherwise from live figures from ISellService and expense documents from
 * ISharedAccountService. A PropertyChanged handler on the instance keeps SumPos, SumSell and Cash
 * in step with their parts. Submit checks the date, saves a TrCashierDailyReports built from the
 * properties, prints it and closes the dialog.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Main.Views.Sells;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Implements IDialogAware, so a Prism dialog service opens it and passes its parameters in
    /// through OnDialogOpened.
    /// </summary>
    class CashierDailyReportDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// True while GetValues is running a load and false otherwise, so the view can show
        /// progress.
        /// </summary>
        private bool isLoaded;
        public bool IsLoaded
        {
            get { return isLoaded; }
            set { SetProperty(ref isLoaded, value); }
        }



        DateTime currentDate = DateTime.Now;
        private decimal dayDebts;
        public decimal DayDebts
        {
            get { return dayDebts; }
            set { SetProperty(ref dayDebts, value); }
        }

        private decimal cashDebt;
        public decimal CashDebt
        {
            get { return cashDebt; }
            set { SetProperty(ref cashDebt, value); }
        }
        private decimal posOneDebt;
        public decimal PosOneDebt
        {
            get { return posOneDebt; }
            set { SetProperty(ref posOneDebt, value); }
        }
        private decimal posTwoDebt;
        public decimal PosTwoDebt
        {
            get { return posTwoDebt; }
            set { SetProperty(ref posTwoDebt, value); }
        }

        /// <summary>
        /// Guards GetValues so that only one load runs at a time. It is set at the start of a load
        /// and cleared in its finally block.
        /// </summary>
        private bool locked;
        /// <summary>
        /// The CashDebt amount already added into Cash. The PropertyChanged handler adds only the
        /// difference from it, and GetValues adds it back after recomputing Cash from sales.
        /// </summary>
        private decimal appliedCashDebt;
        /// <summary>
        /// PreCashAmount as read when the dialog opened. GetValues falls back to it for a date that
        /// has no stored report, using 0 if it is not positive.
        /// </summary>
        private decimal openedPreCashAmount;
        private decimal cashToCard;
        public decimal CashToCard
        {
            get { return cashToCard; }
            set { SetProperty(ref cashToCard, value); }
        }

        private decimal sumVelviria;
        public decimal SumVelviria
        {
            get { return sumVelviria; }
            set { SetProperty(ref sumVelviria, value); }
        }

        private decimal preCashAmount;
        public decimal PreCashAmount
        {
            get { return preCashAmount; }
            set { SetProperty(ref preCashAmount, value); }
        }

        private decimal remainCashAmount;

        private decimal palladiumSell;
        public decimal PalladiumSell
        {
            get { return palladiumSell; }
            set { SetProperty(ref palladiumSell, value); }
        }

        private TrWarehouses warehouse;

        private MainUsers user;

        private string brokenProduct;

        private string desc;

        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }


        /// <summary>
        /// Filled once from the "products" dialog parameter in OnDialogOpened.
        /// </summary>
        public ObservableCollection<TrProducts> Products { get; set; } = new();
        public ObservableCollection<TrCashierDailyReportExpires> Expires { get; set; } = new();
        public ObservableCollection<TrCashierDailyReportBrokens> Brokens { get; set; } = new();

        private string posOneNumber;
        private string posTwoNumber;
        private string posThreeNumber;

        private readonly ISellService sellService;

        private readonly IDialogService dialogService;
        private readonly ISharedAccountService accountService;
        private readonly ITradeRepository tradeRepository;
        private int velviriaQnt;
        private int snappQnt;
        private int vitrinQnt;
        private int expireQnt;
        private int brokenQnt;
        private int jetQnt;
        private decimal totalPosOne;
        private decimal totalPosTwo;
        private decimal totalPosThree;
        private decimal cash;
        private decimal cardToCard;
        private decimal costs;
        private decimal backOfSell;
        private decimal tankhah;
        private decimal sumSell;
        private decimal sumPos;
        private decimal sumSnapp;
        private decimal sumJet;
        private decimal sumVitrin;
        private TrProducts expireProduct;
        #region Props

        public int JetQnt
        {
            get { return jetQnt; }
            set { SetProperty(ref jetQnt, value); }
        }
        public decimal SumJet
        {
            get { return sumJet; }
            set { SetProperty(ref sumJet, value); }
        }
        public decimal SumVitrin
        {
            get { return sumVitrin; }
            set { SetProperty(ref sumVitrin, value); }
        }


        public int ExpireQnt
        {
            get { return expireQnt; }
            set { SetProperty(ref expireQnt, value); }
        }


        public int BrokenQnt
        {
            get { return brokenQnt; }
            set { SetProperty(ref brokenQnt, value); }
        }


        public TrProducts ExpireProduct
        {
            get { return expireProduct; }
            set { SetProperty(ref expireProduct, value); }
        }


        public string BrokenProduct
        {
            get { return brokenProduct; }
            set { SetProperty(ref brokenProduct, value); }
        }

        public int VelviriaQnt
        {
            get { return velviriaQnt; }
            set { SetProperty(ref velviriaQnt, value); }
        }
        public int SnappQnt
        {
            get { return snappQnt; }
            set { SetProperty(ref snappQnt, value); }
        }
        public int VitrinQnt
        {
            get { return vitrinQnt; }
            set { SetProperty(ref vitrinQnt, value); }
        }





        public decimal SumSell
        {
            get { return sumSell; }
            set { SetProperty(ref sumSell, value); }
        }

        public decimal SumPos
        {
            get { return sumPos; }
            set { SetProperty(ref sumPos, value); }
        }


        public decimal SumSnapp
        {
            get { return sumSnapp; }
            set { SetProperty(ref sumSnapp, value); }
        }

        public decimal Costs
        {
            get { return costs; }
            set { SetProperty(ref costs, value); }
        }



        public decimal BackOfSell
        {
            get { return backOfSell; }
            set { SetProperty(ref backOfSell, value); }
        }

        public decimal Tankhah
        {
            get { return tankhah; }
            set { SetProperty(ref tankhah, value); }
        }



        public decimal Cash
        {
            get { return cash; }
            set { SetProperty(ref cash, value); }
        }

        public decimal CardToCard
        {
            get { return cardToCard; }
            set { SetProperty(ref cardToCard, value); }
        }

        public decimal TotalPosOne
        {
            get { return totalPosOne; }
            set { SetProperty(ref totalPosOne, value); }
        }

        public decimal TotalPosTwo
        {
            get { return totalPosTwo; }
            set { SetProperty(ref totalPosTwo, value); }
        }

        private decimal cardToCash;
        public decimal CardToCash
        {
            get { return cardToCash; }
            set { SetProperty(ref cardToCash, value); }
        }

        public decimal TotalPosThree
        {
            get { return totalPosThree; }
            set { SetProperty(ref totalPosThree, value); }
        }


        public string PosOneNumber
        {
            get { return posOneNumber; }
            set { SetProperty(ref posOneNumber, value); }
        }

        public string PosTwoNumber
        {
            get { return posTwoNumber; }
            set { SetProperty(ref posTwoNumber, value); }
        }


        public string PosThreeNumber
        {
            get { return posThreeNumber; }
            set { SetProperty(ref posThreeNumber, value); }
        }

        public MainUsers User
        {
            get { return user; }
            set { SetProperty(ref user, value); }
        }
        public TrWarehouses Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }

        /// <summary>
        /// Starts as today's Persian (Shamsi) date in yyyy/MM/dd form. This initial value does not
        /// trigger GetValues; only a later assignment through the setter does.
        /// </summary>
        private string date = PersianDateTime.Now.ToString("yyyy/MM/dd");
        public string Date
        {
            get => date;
            set
            {
                SetProperty(ref date, value);
                // Runs after every assignment, even one that leaves the value unchanged. GetValues
                // returns at once if a load is already running or Warehouse is not yet set.
                GetValues();
            }
        }
        #endregion

        #region Commands

        public DelegateCommand AddExpireCommand { get; set; }
        public DelegateCommand AddBrokenCommand { get; set; }

        public DelegateCommand SubmitCommand { get; set; }
        private decimal returnedCustomerPrice;
        private string userName;
        /// <summary>
        /// Per-date counts and amounts from GetCashierQuantities. Item1 to Item3 feed the POS, cash
        /// and card-to-card counts, Item4 and Item6 one order row, and Item5 and Item7 another. The
        /// tuple stays all zero until a load completes.
        /// </summary>
        private (int, int, int, int, int, decimal, decimal) quantities;
        /// <summary>
        /// Expense documents for the loaded date as anonymous objects with Desc, Price and Source.
        /// GetValues rebuilds the list, and Submit and PrintReport read it through dynamic member
        /// access.
        /// </summary>
        private readonly List<dynamic> docs = new();

        public decimal ReturnedCustomerPrice
        {
            get { return returnedCustomerPrice; }
            set { SetProperty(ref returnedCustomerPrice, value); }
        }

        public DelegateCommand DownloadExternalDataCommand { get; set; }
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        #endregion

        /// <summary>
        /// The parameter named docService is stored as accountService and used for the expense
        /// document lookups in GetValues.
        /// </summary>
        public CashierDailyReportDViewModel(ISellService sellService, IDialogService dialogService, ISharedAccountService docService)
        {
            PersianToolkit.ConfigHelper.Instance.SetLanguage(PersianToolkit.ConfigHelper.Language.Fa);
            SubmitCommand = new(Submit);
            AddExpireCommand = new(AddExpire);
            AddBrokenCommand = new(AddBroken);
            DownloadExternalDataCommand = new(DownloadExternalData);
            this.sellService = sellService;
            this.dialogService = dialogService;

            accountService = docService;
            // Subscribing to its own PropertyChanged event lets derived totals recompute whenever
            // a part changes, whether the view or GetValues sets it.
            PropertyChanged += CashierDailyReportDViewModel_PropertyChanged;
        }

        /// <summary>
        /// Recomputes derived totals from the name of the property that changed. SetProperty raises
        /// the event only when a value actually changes, so assigning an equal value triggers
        /// nothing.
        /// </summary>
        private void CashierDailyReportDViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(TotalPosOne):
                case nameof(TotalPosTwo):
                case nameof(TotalPosThree):
                    // Example: 100 + 200 + 300 gives a SumPos of 600. Any direct assignment to
                    // SumPos is replaced the next time one of the three totals changes.
                    SumPos = TotalPosOne + TotalPosThree + TotalPosTwo;
                    break;
                case nameof(SumSnapp):
                case nameof(SumVelviria):
                case nameof(SumJet):
                case nameof(SumVitrin):
                    // Fires on a change to any of the four channel sums. SumSell itself is not in
                    // this case list, so setting it does not recurse.
                    SumSell = SumSnapp + SumVelviria + SumJet + SumVitrin;
                    break;
                default:
                    break;
            }
            // Each raised change of CashDebt adds the difference from the debt already applied
            // onto Cash. Cash must therefore be assigned before CashDebt, or the assignment of
            // Cash would overwrite the added amount.
            if (e.PropertyName == nameof(CashDebt))
            {
                // Example: with 0 applied, setting CashDebt to 300 raises Cash by 300. Changing it
                // to 200 later adds -100, so Cash always carries exactly the current debt.
                Cash += CashDebt - appliedCashDebt;
                appliedCashDebt = CashDebt;
            }
        }

        /// <summary>
        /// Opens the external factors dialog for the current warehouse. When that dialog closes, it
        /// refreshes only the vitrin count and sum for the current Date.
        /// </summary>
        void DownloadExternalData()
        {
            // Reads Warehouse.Id, so this command needs OnDialogOpened to have set a warehouse
            // first.
            IDialogParameters p = new DialogParameters
            {
                { "warehouseId", Warehouse.Id },
            };

            // The callback runs whatever the result r holds, and it is async, so the report
            // request finishes after the dialog has closed.
            dialogService.ShowDialog(nameof(ExternalFactorsDView), p, async (r) =>
            {
                DateTime d;
                try
                {
                    d = PersianDateTime.Parse(Date).ToDateTime();
                }
                catch
                {
                    // An unparsable Date ends the refresh silently, leaving the vitrin values as
                    // they were.
                    return;
                }
                var vitrin = await sellService.GetVitrinSellReport(Warehouse.Id, d);
                // A null report yields zeros. Setting SumVitrin also raises the SumSell
                // recomputation.
                VitrinQnt = vitrin?.Item1 ?? 0;
                SumVitrin = vitrin?.Item2 ?? 0;
            });
        }

        /// <summary>
        /// Adds one broken line from the free-text BrokenProduct and BrokenQnt, rejecting an empty
        /// name or a quantity of zero or less with a warning.
        /// </summary>
        void AddBroken()
        {
            if (string.IsNullOrEmpty(BrokenProduct) || BrokenQnt <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "محصول یا تعداد انتخاب نشده است");
                return;
            }
            Brokens.Add(new TrCashierDailyReportBrokens() { Name = BrokenProduct, Quantity = BrokenQnt });
            // The inputs are cleared after each add, so the next entry starts blank and pressing
            // the command twice cannot add the same line twice.
            BrokenQnt = 0;
            BrokenProduct = string.Empty;
        }
        /// <summary>
        /// Adds one expired line for the selected ExpireProduct, requiring a product object and a
        /// positive quantity, then clears both inputs.
        /// </summary>
        void AddExpire()
        {
            if (ExpireProduct == null || ExpireQnt <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "محصول یا تعداد انتخاب نشده است");
                return;
            }
            Expires.Add(new TrCashierDailyReportExpires() { Product = ExpireProduct, Quantity = ExpireQnt });
            ExpireQnt = 0;
            ExpireProduct = null;
        }
        /// <summary>
        /// Validates the date, builds the report from the current properties, rejects dates on or
        /// before the last stored report for the warehouse, saves it, and on success prints it and
        /// closes the dialog.
        /// </summary>
        private async void Submit()
        {
            DateTime d;
            try
            {
                // The Persian date text is converted to a Gregorian DateTime. A malformed value
                // shows a warning and stops before anything is saved.
                d = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }
            // The Brokens and Expires collections are assigned by reference, so the report holds
            // the same instances the view edits. SumSell is summed again here from its four parts
            // instead of read from the property, which the user may have edited. Example
            // RemainCashAmount: 2000 + 0 + 3000 − 500 − 1000 = 3500.
            TrCashierDailyReports cashRep = new()
            {
                Date = d,
                BackOfSell = BackOfSell,
                CardToCard = CardToCard,
                Cash = Cash,
                Costs = Costs,
                DailyReportBrokens = Brokens,
                DailyReportExpires = Expires,
                VelviriaQnt = VelviriaQnt,
                Desc = Desc,
                PosOneNumber = PosOneNumber,
                PosThreeNumber = PosThreeNumber,
                PosTwoNumber = PosTwoNumber,
                SnappQnt = SnappQnt,
                SumPos = SumPos,
                SumSell = SumVelviria + SumSnapp + SumVitrin + SumJet,
                SumSnapp = SumSnapp,
                Tankhah = Tankhah,
                TotalPosOne = TotalPosOne,
                TotalPosThree = TotalPosThree,
                TotalPosTwo = TotalPosTwo,
                User = User,
                VitrinQnt = VitrinQnt,
                Warehouse = Warehouse,
                JetQnt = JetQnt,
                SumJet = SumJet,
                SumVitrin = SumVitrin,
                PalladiumSell = PalladiumSell,
                PreCashAmount = PreCashAmount,
                RemainCashAmount = PreCashAmount + CardToCash + Cash - Costs - CashToCard,
                SumVelviria = SumVelviria,
                CardToCash = CardToCash,
                CashToCard = CashToCard,
                DayDebts = DayDebts,
                CashDebt = CashDebt,
                PosOneDebt = PosOneDebt,
                PosTwoDebt = PosTwoDebt,
                UserName = UserName,
                ReturnedCustomerPrice = ReturnedCustomerPrice,
            };
            // For today, cash costs are recomputed from docs rather than taken from the editable
            // Costs. Example: 1000 + 200 + 5000 − 800 − 400 = 5000.
            if (d.Date == DateTime.Now.Date)
            {
                decimal cashCosts = docs.Where(a => a.Source == "صندوق").Sum(a => (decimal)a.Price);
                cashRep.RemainCashAmount = PreCashAmount + CardToCash + Cash - cashCosts - CashToCard;
            }
            // The check runs after the report is built but before anything is saved. Each date
            // must be strictly later than the newest stored report date for this warehouse.
            var lastDate = sellService.GetLatestCashierReportDate(Warehouse.Id);
            // Only the date parts are compared. A report dated the same day as the latest stored
            // one is therefore refused even if its time is later.
            if (d.Date <= lastDate.Date)
            {
                dialogService.ShowMessageDialog("هشدار", $"تاریخ بستن فاکتور نمی تواند برابر یا کوچک تر از آخرین تاریخ ثبت بستن فاکتور ({lastDate.ConvertMiladiToShamsi()}) باشد");
                return;
            }
            // The report returned by the service replaces the local one and is what gets printed.
            // A null result is treated as a failed save.
            cashRep = await sellService.UpdateCashDailyReport(cashRep);
            if (cashRep == null)
            {
                dialogService.ShowMessageDialog("هشدار", $"اشکال در ثبت اطلاعات");
                return;
            }
            dialogService.ShowMessageDialog("پیغام", $"گزارش روزانه با موفقیت ثبت شد");
            // Printing uses the docs list from the last GetValues run, which is the same list used
            // in the RemainCashAmount recomputation above.
            PrintReport(cashRep, docs);
            RequestClose(new DialogResult());
        }

        /// <summary>
        /// One row of the printed cost and cashier tables. Source holds the tag of the account a
        /// cost came from, or an empty string for the cashier summary rows.
        /// </summary>
        record CostItem(string Desc, decimal Price, string Source);
        /// <summary>
        /// Fills the Stimulsoft template's variables and business objects from the saved report,
        /// the view model's properties, quantities and docs, then renders and shows it. Some rows
        /// read the saved report and others read the properties directly.
        /// </summary>
        private void PrintReport(TrCashierDailyReports cashReport, IEnumerable<dynamic> docs)
        {
            // The relative path is resolved against the process working directory, so the template
            // must be available there at run time.
            var path = "Reports/TrCashDailyReport.mrt";
            var report = new Stimulsoft.Report.StiReport();
            report.Load(path);

            // Each dynamic document becomes a typed CostItem, so later sums and filters work on a
            // known decimal Price.
            var costs = docs.Select(a => new
            CostItem(a.Desc, Price: a.Price, Source: a.Source))
                .ToList();


            // The cashier table shows the opening balance and day's cash as positive rows, and
            // cash-to-card and cash-source costs as negated rows. Summed, the rows match the
            // RemainCashAmount formula.
            var cashierItems = new List<CostItem>
            {
                new CostItem("موجودی اول روز صندوق",Price: cashReport.PreCashAmount,Source: ""),

                new CostItem("افزایش طی روز صندوق",Price: cashReport.Cash,Source: ""),
                new CostItem("صندوق به کارت",Price: cashReport.CashToCard * -1,Source: ""),
                new CostItem("کاهش طی روز صندوق",Price: costs.Where(a => a.Source == "صندوق").Sum(a => a.Price)*-1,Source: ""),
           };
            // The card-to-cash row is added only when positive, and unlike the other cashier rows
            // it carries the cash-source tag.
            if (CardToCash > 0)
                cashierItems.Add(new CostItem("کارت به صندوق", CardToCash, "صندوق"));


            report.Dictionary.Variables["Date"].Value = Date;
            report.Dictionary.Variables["Shobe"].Value = Warehouse.Name;
            report.Dictionary.Variables["Desc"].Value = Desc;
            // The template variable named SumPos receives the sum of the four sales channels, not
            // the SumPos property. The POS total goes into SumOtherSell below.
            report.Dictionary.Variables["SumPos"].Value = (SumVelviria + SumSnapp + SumVitrin + SumJet).ToString();

            // These counts come from the quantities tuple of the last load and stay 0 if no load
            // has completed.
            report.Dictionary.Variables["SumPosQnt"].Value = quantities.Item1.ToString();
            report.Dictionary.Variables["SumCashQnt"].Value = quantities.Item2.ToString();
            report.Dictionary.Variables["SumCardToCardQnt"].Value = quantities.Item3.ToString();


            // Example: SumPos 600 + CardToCard 400 + Cash 1000 gives 2000.
            report.Dictionary.Variables["SumOtherSell"].Value = (SumPos + CardToCard + Cash).ToString();
            // Every cost is truncated to long before summing, so these totals can differ from the
            // decimal prices by fractions.
            report.Dictionary.Variables["TotalCashCost"].Value = (costs.Where(a => a.Source == "صندوق").Sum(a => (long)a.Price)).ToString();
            report.Dictionary.Variables["TotalCardCost"].Value = (costs.Where(a => a.Source == "کارت").Sum(a => (long)a.Price)).ToString();
            report.Dictionary.Variables["TotalCost"].Value = (costs.Sum(a => (long)a.Price)).ToString();

            #region SumTable
            // Fixed rows of the sales summary table, in print order. POS and debt rows have no
            // count and use 0, while the other rows take their counts from quantities or the
            // channel quantity fields.
            var sellItems = new List<dynamic>
            {
                 new {
                    // Terminal titles append the stored POS number, which may be null when none
                    // was entered.
                    title = "کارتخوان پایانه " + cashReport.PosOneNumber,
                    num = 0,
                    price = cashReport.TotalPosOne
                },
                new
                {
                    title = "کارتخوان پایانه " + cashReport.PosTwoNumber,
                    num = 0,
                    price = cashReport.TotalPosTwo
                },
                new
                {
                    title = "کارتخوان پایانه " + cashReport.PosThreeNumber,
                    num = 0,
                    price = cashReport.TotalPosThree
                },
                new
                {
                    title = "کارت به کارت مشتریان",
                    num = quantities.Item3,
                    price = cashReport.CardToCard
                },
                new
                {
                    title = "فروش نقدی",
                    num = quantities.Item2,
                    price = cashReport.Cash
                },

                  new
                {
                    title = "فروش ویترین",
                    num =cashReport.VitrinQnt,
                    price = cashReport.SumVitrin
                },
                new
                {
                    title = "فروش اسنپ",
                    num = cashReport.SnappQnt,
                    price = cashReport.SumSnapp
                },
                new
                {
                    title = "فروش دیجی جت",
                    num = cashReport.JetQnt,
                    price = cashReport.SumJet
                },
                new
                {
                    title = "فروش نوآرا",
                    num = VelviriaQnt,
                    price = SumVelviria
                },
                new
                {
                    title = "تسویه بدهی به صندوق",
                    num = 0,
                    price = CashDebt
                },
                new
                {
                    title = "تسویه بدهی به کارتخوان اول",
                    num = 0,
                    price = PosOneDebt
                },
                new
                {
                    title = "تسویه بدهی به کارتخوان دوم",
                    num = 0,
                    price = PosTwoDebt
                },
                new
                {
                    title = "بدهی های تسویه نشده روز",
                    num = 0,
                    price = DayDebts
                },
                new
                {
                    title = "سفارش های مهمان",
                    num = quantities.Item4,
                    price = quantities.Item6
                },
                new
                {
                    title = "سفارش های پرسنل",
                    num = quantities.Item5,
                    price = quantities.Item7
                },
                new
                {
                    title = "برگشت وجه مشتری",
                    num = 0,
                    price = ReturnedCustomerPrice
                }
            };

            #endregion

            // The names passed here must match the data source names defined in the .mrt template.
            report.RegBusinessObject("SellItems", sellItems);
            report.RegBusinessObject("CashierItems", cashierItems);
            report.RegBusinessObject("CostItems", costs);

            // Null-conditional calls give an empty list when the report has no broken or expired
            // collection.
            var broken = cashReport.DailyReportBrokens?.Select(a => new
            {
                 name = a.Name,
                 desc = "شکسته",
                 qnt = a.Quantity,
            })?.ToList() ?? new();

            // Reads a.Product.Name, so every expired line needs a product. AddExpire enforces this
            // for lines added in the dialog.
            var expire = cashReport.DailyReportExpires?.Select(a => new
           {
               name = a.Product.Name,
               desc = "منقضی",
               qnt = a.Quantity,
           })?.ToList() ?? new();
            // Broken and expired lines are merged into one table and told apart by their desc tag.
            var brokens = new List<dynamic>();
            brokens.AddRange(broken);
            brokens.AddRange(expire);
            report.RegBusinessObject("BrokenItems", brokens);
            // Rendering must finish before ShowWithWpf displays the result.
            report.RenderWithWpf();            // Rendering Procedure	

            report.ShowWithWpf();    	// Viewing Procedure

        }

        /// <summary>
        /// Prism shows this as the dialog window title.
        /// </summary>
        public string Title => "ثبت گزارش روزانه صندوق";
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog may always close, including while a load is still running.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }



        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Expects "products" and "warehouse" parameters. It seeds PreCashAmount and Cash for the
        /// current day but does not call GetValues, so a full load waits until Date is assigned.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Products.AddRange(parameters.GetValue<IEnumerable<TrProducts>>("products"));
            Warehouse = parameters.GetValue<TrWarehouses>("warehouse");
            // The cashier recorded on the report is the globally configured current user, not a
            // dialog parameter.
            User = ConstValues.User;

            PreCashAmount = sellService.GetPreCashierAmount(Warehouse.Id, DateTime.Now);
            // Keeping this copy lets GetValues restore the opening balance for a date that has no
            // stored report, after another date has overwritten PreCashAmount.
            openedPreCashAmount = PreCashAmount;
            // This value is replaced on the first GetValues run, which also adds appliedCashDebt.
            Cash = sellService.GetTotalSellByCash(Warehouse.Id, DateTime.Now);

        }


        /// <summary>
        /// Loads everything shown for the current Date: the stored report if any, live per-channel
        /// figures and expense documents. Each property then prefers the stored report, then the
        /// live figure, then 0. async void, so callers never wait for it.
        /// </summary>
        private async void GetValues()
        {
            // A Date change that arrives while a load is running is picked up when that load
            // ends. Before OnDialogOpened sets Warehouse, nothing loads.
            if (locked || Warehouse == null)
                return;
            // The flag is taken before the first await, so a Date change made during the awaits
            // returns early instead of starting a second load.
            locked = true;
            IsLoaded = true;
            // Remembers which date this load is for, so a change made during the load can be
            // detected at the end.
            var loadingDate = Date;
            try
            {
            DateTime? d = null;
            TrCashierDailyReports cashReport = null;
            // A parse or lookup failure is swallowed and leaves d and cashReport null. Later steps
            // then use DateTime.MinValue through GetValueOrDefault and fall back to live values or
            // zeros.
            try
            {
                d = PersianDateTime.Parse(Date).ToDateTime();
                cashReport = sellService.GetCashDailyReport(Warehouse?.Id ?? 0, d.GetValueOrDefault());
            }
            catch
            {
            }

            // The list is cleared before the awaits, so Submit or PrintReport running mid-load see
            // a partial list.
            docs.Clear();
            // Card-account expense documents are fetched for the single day, dropping those with
            // no Desc and those whose Desc contains a fixed marker phrase. Price is the sum of the
            // creditor articles posted to that account.
            if (ConstValues.User.UserCashierSettings.TankhahCardAccountId != null)
                docs.AddRange((await accountService.GetDocs(new DocFindRequest()
                {
                    AccountId = ConstValues.User.UserCashierSettings.TankhahCardAccountId,
                    From = d.GetValueOrDefault().Date,
                    Until = d.GetValueOrDefault().Date,
                    UserId = User.Id,
                }))
                    .Where(a => a.Doc.Desc != null && !a.Doc.Desc.Contains("بابت بستن"))
                    .Select(a => new
                    {
                        Desc = a.Doc.Desc,
                        Price = a.Doc.Children
                        .Where(c => c.Type == ArticleNature.Creditor && c.AccountId == ConstValues.User.UserCashierSettings.TankhahCardAccountId)
                        .Sum(g => g.Amount),
                        Source = "کارت",
                    }));

            // Same query for the cash account, tagged with the cash-source value that Costs,
            // Submit and PrintReport filter on.
            if (ConstValues.User.UserCashierSettings.TankhahCashAccountId != null)
                docs.AddRange((await accountService.GetDocs(new DocFindRequest()
                {
                    AccountId = ConstValues.User.UserCashierSettings.TankhahCashAccountId,
                    From = d.GetValueOrDefault().Date,
                    Until = d.GetValueOrDefault().Date,
                    UserId = User.Id,
                }))
                    .Where(a => a.Doc.Desc != null && !a.Doc.Desc.Contains("بابت بستن"))
                     .Select(a => new
                     {
                         Desc = a.Doc.Desc,
                         Price = a.Doc.Children
                        .Where(c => c.Type == ArticleNature.Creditor && c.AccountId == ConstValues.User.UserCashierSettings.TankhahCashAccountId)
                        .Sum(g => g.Amount),
                         Source = "صندوق",
                     }));

            (int, decimal)? velviria = null, vitrin = null, snapp = null;

            // Each channel figure is a nullable (count, amount) pair used only when the stored
            // report gives no value.
            velviria = await sellService.GetVelviriaCashReport(Warehouse.Id, d, SourceTypes.Velviria);
            quantities = await sellService.GetCashierQuantities(Warehouse.Id, d);
            vitrin = await sellService.GetVelviriaCashReport(Warehouse.Id, d, SourceTypes.Vitrin);
            snapp = await sellService.GetVelviriaCashReport(Warehouse.Id, d, SourceTypes.Snapp);
            (int, decimal)? jet = await sellService.GetVelviriaCashReport(Warehouse.Id, d, SourceTypes.DJet);


            // Values that have no live source come from the stored report or fall back to 0.
            BackOfSell = cashReport?.BackOfSell ?? 0;
            // For today the card-to-card total comes live from the service. For any other date it
            // is the stored value or 0.
            CardToCard = d.GetValueOrDefault().Date == DateTime.Now.Date ? sellService.GetCardToCardReport(Warehouse.Id, DateTime.Now) : cashReport?.CardToCard ?? 0;
            // Cash is always recomputed from the sales for the date, plus the debt already
            // applied, and never taken from the stored report.
            Cash = sellService.GetTotalSellByCash(Warehouse.Id, d.GetValueOrDefault()) + appliedCashDebt;

            // Only cash-source documents count here.
            Costs = docs.Where(a => a.Source == "صندوق").Sum(a => (decimal)a.Price);


            // Stored broken and expired lines replace the current lists. The lists are left
            // empty when no report exists for the date.
            Brokens.Clear();
            Expires.Clear();
            if (cashReport != null)
            {
                Brokens.AddRange(cashReport.DailyReportBrokens);
                Expires.AddRange(cashReport.DailyReportExpires);
            }
            // Example: with no stored report and a live Velviria figure of (12, 3400), VelviriaQnt
            // becomes 12. With neither, it becomes 0.
            VelviriaQnt = cashReport?.VelviriaQnt ?? velviria?.Item1 ?? 0;
            VitrinQnt = cashReport?.VitrinQnt ?? vitrin?.Item1 ?? 0;
            SumVitrin = cashReport?.SumVitrin ?? vitrin?.Item2 ?? 0;
            Desc = cashReport?.Desc;
            PosOneNumber = cashReport?.PosOneNumber;
            PosTwoNumber = cashReport?.PosTwoNumber;
            PosThreeNumber = cashReport?.PosThreeNumber;
            SnappQnt = cashReport?.SnappQnt ?? snapp?.Item1 ?? 0;
            // SumPos and SumSell are set before their parts. When the totals or channel sums
            // assigned below change, the PropertyChanged handler replaces these values with
            // recomputed sums.
            SumPos = cashReport?.SumPos ?? 0;
            SumSell = cashReport?.SumSell ?? 0;
            SumSnapp = cashReport?.SumSnapp ?? snapp?.Item2 ?? 0;
            Tankhah = cashReport?.Tankhah ?? 0;
            TotalPosOne = cashReport?.TotalPosOne ?? 0;
            TotalPosThree = cashReport?.TotalPosThree ?? 0;
            TotalPosTwo = cashReport?.TotalPosTwo ?? 0;
            PalladiumSell = cashReport?.PalladiumSell ?? 0;
            // With no stored report, the opening balance from dialog open is used if it is
            // positive, otherwise 0.
            PreCashAmount = cashReport?.PreCashAmount ?? (openedPreCashAmount > 0 ? openedPreCashAmount : 0);
            remainCashAmount = cashReport?.RemainCashAmount ?? 0;
            // Setting SumVelviria and, on the next line, SumJet can each trigger the SumSell
            // recomputation.
            SumVelviria = cashReport?.SumVelviria ?? velviria?.Item2 ?? 0;
            SumJet = cashReport?.SumJet ?? jet?.Item2 ?? 0;
            JetQnt = cashReport?.JetQnt ?? jet?.Item1 ?? 0;
            CardToCash = cashReport?.CardToCash ?? 0;
            CashToCard = cashReport?.CashToCard ?? 0;
            // Set after Cash so the handler adjusts it by the change. Example: sales 1000 with 300
            // applied gives Cash 1300, and a stored CashDebt of 0 then subtracts 300, leaving
            // 1000.
            CashDebt = cashReport?.CashDebt ?? 0;
            PosOneDebt = cashReport?.PosOneDebt ?? 0;
            PosTwoDebt = cashReport?.PosTwoDebt ?? 0;
            DayDebts = cashReport?.DayDebts ?? 0;
            UserName = cashReport?.UserName;
            ReturnedCustomerPrice = cashReport?.ReturnedCustomerPrice ?? 0;
            }
            catch (Exception ex)
            {
                // Any failure after the date parse, including failed service calls, is shown as a
                // warning and leaves the properties as far as they had been updated.
                dialogService.ShowMessageDialog("هشدار", ex.Message);
            }
            finally
            {
                // Runs even on failure, so a failed load never leaves the view busy or blocks
                // later loads.
                IsLoaded = false;
                locked = false;
            }
            // If Date changed while this load was running, the early-returned request is replayed
            // now for the newest date.
            if (loadingDate != Date)
                GetValues();
        }

    }


}
