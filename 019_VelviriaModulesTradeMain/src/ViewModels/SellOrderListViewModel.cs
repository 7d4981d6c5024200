/*
 * Backs a sell-invoice list screen. It loads pages of invoice summaries from ISellService and
 * keeps the last loaded page in one shared list, which the grid summary row is totalled from.
 * Prism commands act on either the current row or the selected rows. Most commands first fetch the
 * full invoice by id, then open a Prism dialog, navigate the content region, or fill Stimulsoft
 * report templates and show them. A filter request chosen in a dialog is kept and reused by later
 * page loads, counts and filtered reports. Printing builds one report per invoice and shows them
 * merged as sub-reports of a single report.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so Prism calls it during navigation. SellFactor holds the grid's
    /// current row and SelectedFactors holds the multi-row selection, and each command reads one or
    /// the other, with Print falling back from the selection to the current row.
    /// </summary>
    internal class SellOrderListViewModel : ViewModelBase, INavigationAware
    {
        #region Fields
        //========================================================

        private readonly ISellService sellService;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedFloatService floatService;
        private readonly ISharedSmsService smsService;
        private readonly IProductService productService;
        private bool isLoaded;
        /// <summary>
        /// Current grid row. Single-invoice commands such as SendSms, Receive, HavalePrint and
        /// OpenDoc return, or warn and return, while it is null.
        /// </summary>
        private SellListDto sellFactor;
        /// <summary>
        /// Null until the filter dialog returns with a request. After that GetSellFactors,
        /// GetSellFactorsCount, PrintItems and PrintTotalItems all read this same object, and
        /// GetSellFactors writes Skip and Take into it in place.
        /// </summary>
        private SellFactorFindRequest filterRequest;
        /// <summary>
        /// One list instance reused across loads. GetSellFactors clears it, refills it and returns
        /// it, so SetSummaries and PrintAll only see the last loaded page, and a caller still
        /// holding an earlier return value sees its contents change.
        /// </summary>
        private List<SellListDto> factors = new();
        /// <summary>
        /// Starts as Single. ChangeSelectionMode toggles it and PrintAll forces Multiple.
        /// </summary>
        private GridSelectionMode selectionMode = GridSelectionMode.Single;
        #endregion
        #region Properties
        //========================================================

        public SellListDto SellFactor { get => sellFactor; set => SetProperty(ref sellFactor, value); }

        public GridSelectionMode SelectionMode
        {
            get => selectionMode;
            set => SetProperty(ref selectionMode, value);
        }

        /// <summary>
        /// Holds grid rows typed as object. Transfer, SendToTax and Print cast each entry to
        /// SellListDto, so an entry of any other type makes the cast throw.
        /// </summary>
        public ObservableCollection<object> SelectedFactors { get; set; } = new();

        #endregion

        #region DelegeCommands

        public DelegateCommand AddFactorCommand { get; set; }
        public DelegateCommand<SellListDto> EditFactorCommand { get; set; }
        public DelegateCommand<SellListDto> RemoveFactorCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand OpenDocCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand<object> LoadFactorsCommand { get; set; }
        public DelegateCommand FilterFactorsCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand HavalePrintCommand { get; set; }
        public DelegateCommand ChangeSelectionModeCommand { get; set; }
        public DelegateCommand ReceiveFactorCommand { get; set; }
        public DelegateCommand SendToTaxCommand { get; set; }
        public DelegateCommand TransferCommand { get; set; }
        public DelegateCommand SendSmsCommand { get; set; }
        public DelegateCommand ReOrderCommand { get; set; }
        public DelegateCommand PrintAllCommand { get; set; }
        public DelegateCommand<SellListDto> SendToPubCommand { get; set; }

        /// <summary>
        /// Only stores services and wires commands; no data is loaded here. The docService argument
        /// is stored as accountService, which OpenDoc and RemoveFactor use.
        /// </summary>
        public SellOrderListViewModel(ISellService sellService, IRegionManager regionManager, IDialogService dialogService,
            ISharedAccountService docService, ISharedFloatService floatService, ISharedSmsService smsService, IProductService productService)
        {
            Title = "لیست فاکتور فروش";

            this.sellService = sellService;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
            accountService = docService;
            this.floatService = floatService;
            this.smsService = smsService;
            this.productService = productService;

            AddFactorCommand = new DelegateCommand(AddFactor);
            ChangeSelectionModeCommand = new DelegateCommand(ChangeSelectionMode);
            EditFactorCommand = new DelegateCommand<SellListDto>(EditFactor);
            RemoveFactorCommand = new DelegateCommand<SellListDto>(RemoveFactor);
            RefreshCommand = new DelegateCommand(Refresh);
            OpenDocCommand = new DelegateCommand(OpenDoc);
            PrintCommand = new DelegateCommand(Print);
            LoadFactorsCommand = new DelegateCommand<object>(LoadFactors);
            FilterFactorsCommand = new DelegateCommand(FilterFactors);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            HavalePrintCommand = new DelegateCommand(HavalePrint);
            ReceiveFactorCommand = new DelegateCommand(Receive);
            SendToTaxCommand = new DelegateCommand(SendToTax);
            TransferCommand = new DelegateCommand(Transfer);
            SendSmsCommand = new DelegateCommand(SendSms);
            ReOrderCommand = new DelegateCommand(ReOrder);
            SendToPubCommand = new DelegateCommand<SellListDto>(SendToPub);
            PrintAllCommand = new DelegateCommand(PrintAll);
        }

        private void SendToPub(SellListDto dto)
        {
            dialogService.ShowMessageDialog("هشدار", "این عملیات به زودی به امکانات افزوده خواهد شد");
        }

        /// <summary>
        /// Replaces the selection with every row of the last loaded page and runs Print, which then
        /// prints all of them because a non-empty selection wins over the current row. It leaves
        /// the grid in Multiple mode afterwards.
        /// </summary>
        private void PrintAll()
        {
            SelectedFactors.Clear();
            SelectionMode = GridSelectionMode.Multiple;
            SelectedFactors.AddRange(factors);
            PrintCommand.Execute();
        }

        /// <summary>
        /// Opens the reorder dialog for sell transactions and reloads the list only when the dialog
        /// closes with Yes.
        /// </summary>
        private void ReOrder()
        {
            var param = new DialogParameters
            {
                { "txType",TransactionTypes.فروش }
            };
            dialogService.ShowDialog("ReOrderFactorsDView", param, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Needs the full invoice rather than the list row, because the message uses the customer
        /// id and final price carried by SellFactorDto.
        /// </summary>
        private async void SendSms()
        {
            if (SellFactor == null)
            {
                return;
            }
            var factor = await sellService.GetSellFactor(SellFactor.Id);
            await SendSms(factor);
        }

        /// <summary>
        /// Looks up the customer person to get the mobile number and account name, then sends the
        /// sell-invoice pattern with four numbered variables: name, date, final price with group
        /// separators, and company name. For a final price of 1250000, variable 3 becomes
        /// 1,250,000.
        /// </summary>
        private async Task SendSms(SellFactorDto factor)
        {
            var dto = await floatService.GetPerson(factor.SellFactor.CustomerId);
            var recipient = dto.Mobile;
            var variables = new List<VariableInput>
            {
                new VariableInput(1, dto.FloatItem.Name),
                new VariableInput(2, factor.Date),
                new VariableInput(3, $"{factor.FinalPrice:N0}"),
                new VariableInput(4, ConstValues.CompanyName)
            };

            var input = new PayamakInput(ConstValues.CompanyName, PatternTypes.SellFactorGeneral,
                variables, recipient, dto.FloatItemId);

            var result = await smsService.SendSms(input);

            // Any status other than Success stops here and shows the service message together with
            // the payload message, which is empty when Payload is null.
            if (result.Status != ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار", $"{result.Message} : {result.Payload?.Message}");
                return;
            }

            dialogService.ShowMessageDialog("پیغام", $"پیام با موفقیت ارسال شد");

        }

        /// <summary>
        /// Checks, in order, that something is selected, that none of the fetched invoices is
        /// already transferred, and that every one is formal. Only then does it open the transfer
        /// dialog with the full invoice DTOs. The first failing check shows a message and ends the
        /// method.
        /// </summary>
        private async void Transfer()
        {
            if (!SelectedFactors.Any())
            {
                dialogService.ShowMessageDialog("هشدار", $"هیچ فاکتوری انتخاب نشده است");
                return;
            }

            var sellResult = await sellService.GetSellFactors(SelectedFactors.Cast<SellListDto>().Select(a => a.Id));
            var hasSentFactor = sellResult.Where(a => a.SellFactor.IsTransfered == true).ToList();

            if (hasSentFactor.Any())
            {
                // The message lists the UId of every already transferred invoice, joined with
                // commas, for example 12, 15.
                dialogService.ShowMessageDialog("هشدار", $"فاکتور های {string.Join(", ", hasSentFactor.Select(a => a.SellFactor.UId))} قبلا ارسال شده اند");

                return;
            }

            // A single informal invoice in the selection blocks the whole transfer, not just that
            // invoice.
            if (sellResult.Any(static a => !a.SellFactor.IsFormal))
            {
                dialogService.ShowMessageDialog("هشدار", $"فقط فاکتورهای رسمی قابلیت انتقال دارند");

                return;
            }

            var dialogParams = new DialogParameters
            {
                { "sellFactors" , sellResult.ToList() }
            };
            dialogService.ShowDialog("FactorTransferDView", dialogParams, null);
        }

        /// <summary>
        /// Sends the SellFactor entities of the selected invoices, not the list rows, to the tax
        /// dialog with status New. The dialog result is not read.
        /// </summary>
        private async void SendToTax()
        {
            if (SelectedFactors == null || !SelectedFactors.Any())
            {
                dialogService.ShowMessageDialog("هشدار", $"هیچ فاکتوری انتخاب نشده است");
                return;
            }

            var selectedFactors = SelectedFactors.Cast<SellListDto>().ToList();
            var sellResult = await sellService.GetSellFactors(selectedFactors.Select(a => a.Id).ToList());
            var sellFactors = sellResult.Select(a => a.SellFactor).ToList();

            var dialogParams = new DialogParameters
            {
                { "factors" , sellFactors },
                { "Status" , TaxFactorStatuses.New}
            };

            dialogService.ShowDialog("SendFactorsToTaxDView", dialogParams, r =>
            {
            });
        }

        /// <summary>
        /// Any mode other than Single switches to Single, so the Multiple mode set by PrintAll goes
        /// back to Single on the next toggle, while Single goes to Extended.
        /// </summary>
        private void ChangeSelectionMode()
        {
            SelectionMode = SelectionMode == GridSelectionMode.Single ? GridSelectionMode.Extended : GridSelectionMode.Single;
        }

        /// <summary>
        /// Re-reads the invoice so the IsReceived check uses the stored state rather than the list
        /// row. A received invoice is refused with a message; otherwise the receive dialog gets the
        /// SellFactor entity.
        /// </summary>
        private async void Receive()
        {
            if (SellFactor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور فروش انتخاب نشده است");
                return;
            }

            var dto = await sellService.GetSellFactor(SellFactor.Id);

            if (dto.IsReceived)
            {
                dialogService.ShowMessageDialog("هشدار", "این فاکتور قبلا تسویه شده است");
                return;
            }

            var param = new DialogParameters
            {
                {"factor" ,dto.SellFactor}
            };
            dialogService.ShowDialog("ReceiveFactorDView", param, r =>
            {
            });
        }

        /// <summary>
        /// Prints the warehouse exit slip for the current row. If any article has ShowPackage set,
        /// the list template is used with per-box quantities and an optional carrier line;
        /// otherwise the plain template lists raw quantities and the product category. Both
        /// branches fill the same header variables and show their report directly rather than
        /// through Print's merged report.
        /// </summary>
        private async void HavalePrint()
        {
            if (SellFactor == null)
            {
                return;
            }
            var result = await sellService.GetSellFactor(SellFactor.Id);
            string filePath;
            if (result.SellFactor.Articles.Any(static a => a.ShowPackage))
            {
                filePath = @"Reports/WarehouseFactorList.mrt";
                var customer = await floatService.GetPerson(result.SellFactor.CustomerId);
                var report = new StiReport();
                report.Load(filePath);
                report.Dictionary.Variables["Date"].Value = result.Date;
                report.Dictionary.Variables["UId"].Value = result.SellFactor.UId.ToString();
                report.Dictionary.Variables["Person"].Value = result.SellFactor?.Customer?.Name ?? "";
                report.Dictionary.Variables["User"].Value = result.SellFactor?.User?.Name;
                report.Dictionary.Variables["Title"].Value = "حواله خروج از انبار";
                report.Dictionary.Variables["Address"].Value = customer?.Address;
                // Phone falls back to Mobile, then to an empty string, when the customer or the
                // value is null.
                report.Dictionary.Variables["Phone"].Value = customer?.Phone ?? customer?.Mobile ?? "";
                // Carrier is only set when the template defines it. It takes the first relation
                // whose Role contains the fixed role text and shows it as name - phone.
                if (report.Dictionary.Variables.Contains("Carrier"))
                {
                    if (customer?.Relations?.Any(static a => a.Role.Contains("باربر") == true) == true)
                    {
                        var relation = customer.Relations.First(static a => a.Role.Contains("باربر"));
                        report.Dictionary.Variables["Carrier"].Value = $"{relation.Name} - {relation.Phone}";
                    }
                }
                // Articles are ordered by Row. Quantity here counts boxes: 30 units with
                // InBoxCount 12 give 2.5, and an InBoxCount of 0 or less gives 0, while
                // TotalQuantity keeps the raw 30.
                report.RegBusinessObject("Items", result.SellFactor?.Articles?.OrderBy(static a => a.Row).Select(static a => new
                {
                    a.Product.Name,
                    Quantity = a.Product.InBoxCount > 0 ? a.Quantity / (decimal)a.Product.InBoxCount : 0m,
                    a.Product.UId,
                    Unit = a.Unit.Name,
                    a.Desc,
                    TotalQuantity = a.Quantity,
                    a.Product.InBoxCount
                }));
                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }
            else
            {
                filePath = @"Reports/WarehouseFactor.mrt";
                var customer = await floatService.GetPerson(result.SellFactor.CustomerId);
                var report = new StiReport();
                report.Load(filePath);
                report.Dictionary.Variables["Date"].Value = result.Date;
                report.Dictionary.Variables["UId"].Value = result.SellFactor.UId.ToString();
                report.Dictionary.Variables["Person"].Value = result.SellFactor?.Customer?.Name ?? "";
                report.Dictionary.Variables["User"].Value = result.SellFactor?.User?.Name;
                report.Dictionary.Variables["Title"].Value = "حواله خروج از انبار";
                report.Dictionary.Variables["Address"].Value = customer?.Address;
                report.Dictionary.Variables["Phone"].Value = customer?.Phone ?? customer?.Mobile ?? "";
                report.RegBusinessObject("Items", result.SellFactor?.Articles?.OrderBy(static a => a.Row).Select(static a => new
                {
                    a.Product.Name,
                    a.Quantity,
                    a.Product.UId,
                    Unit = a.Unit.Name,
                    Category = a.Product.Cat.Name,
                    a.Desc
                }));
                report.RenderWithWpf(true);
                report.ShowWithWpf();
            }
        }

        /// <summary>
        /// Handles the grid's unbound summary row event. Each known column gets the sum over the
        /// last loaded page in factors, formatted with group separators and no decimals, and is
        /// marked handled. Other columns keep Handled false, so the grid deals with them itself. A
        /// null argument returns at once.
        /// </summary>
        private void SetSummaries(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var e = (GridUnBoundRowEventsArgs)obj;

            if (e.Column.MappingName == "TotalPrice")
            {
                e.Value = $"{factors.Sum(static a => a.TotalPrice):n0}";
                e.Handled = true;
            }
            else if (e.Column.MappingName == "FinalPrice")
            {
                e.Value = $"{factors.Sum(static a => a.FinalPrice):n0}";
                e.Handled = true;
            }
            else if (e.Column.MappingName == "Discount")
            {
                e.Value = $"{factors.Sum(static a => a.Discount):n0}";
                e.Handled = true;
            }
            else if (e.Column.MappingName == "Cost")
            {
                e.Value = $"{factors.Sum(static a => a.Cost):n0}";
                e.Handled = true;
            }
            else if (e.Column.MappingName == "Extra")
            {
                e.Value = $"{factors.Sum(static a => a.Extra):n0}";
                e.Handled = true;
            }
        }

        /// <summary>
        /// The filter dialog's result picks the action. Yes stores the request and reloads the
        /// list, OK prints the filtered invoice list, and Retry prints per-customer totals. Any
        /// other result leaves filterRequest unchanged.
        /// </summary>
        private async void FilterFactors()
        {
            dialogService.ShowDialog("FactorFilterDView", async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    RaisePropertyChanged("RefreshFactors");
                }
                else if (r.Result == ButtonResult.OK)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    // Loads every match in one synchronous call, with take set to int.MaxValue.
                    // This also replaces the factors list that the grid summaries read.
                    var result = GetSellFactors(0, int.MaxValue);
                    await PrintItems(result);
                }
                else if (r.Result == ButtonResult.Retry)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    var result = GetSellFactors(0, int.MaxValue);
                    await PrintTotalItems(result);
                }
            });
        }

        /// <summary>
        /// Fetches the full invoices for the given rows, groups them by customer, and prints one
        /// line per customer with summed final price, discount, tax, article totals and invoice
        /// count. The date filters show as Shamsi dates, or as empty when not set.
        /// </summary>
        private async Task PrintTotalItems(IEnumerable<SellListDto> result)
        {
            var sellResult = await sellService.GetSellFactors(result.Select(a => a.Id).ToList());

            var filePath = @"Reports/CustomerSellReport.mrt";
            var report = new StiReport();
            report.Load(filePath);
            report.Dictionary.Variables["Subject"].Value = $"گزارش سرجمع فروش مشتریان";
            report.Dictionary.Variables["FromDate"].Value = filterRequest.FromDate.HasValue ?
                filterRequest.FromDate.Value.ConvertMiladiToShamsi() : "";
            report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi();
            report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue ?
                filterRequest.UntilDate.Value.ConvertMiladiToShamsi() : "";
            report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue ?
                filterRequest.UntilDate.Value.ConvertMiladiToShamsi() : "";
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            // Grouping uses the Customer object as key, so invoices share a group when their
            // Customer values are equal under that type's equality. Cost adds TotalPrice over all
            // articles of all invoices in the group.
            var items = sellResult.GroupBy(static a => a.SellFactor.Customer).Select(a => new
            {
                a.Key.Person.UId,
                SumPrice = a.Sum(static x => x.FinalPrice).ToStringNumber(0),
                TotalDiscount = a.Sum(static x => x.TotalDiscount),
                TotalTax = a.Sum(static x => x.TotalTax),
                Cost = a.Sum(static x => x.SellFactor.Articles.Sum(static c => c.TotalPrice)),
                Count = a.Count(),
                a.Key.Name
            }).ToList();
            report.RegBusinessObject("Items", items);
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }

        /// <summary>
        /// Prints one line per fetched invoice of the filtered list. UId shows FormalUId for formal
        /// invoices and UId otherwise, and Tax adds the summed Tax and summed Avarez of all
        /// articles, for example 90,000 + 10,000 gives 100,000.
        /// </summary>
        private async Task PrintItems(IEnumerable<SellListDto> result)
        {
            var sellResult = await sellService.GetSellFactors(result.Select(a => a.Id).ToList());

            var filePath = @"Reports/SellFactorListReport.mrt";
            var report = new StiReport();
            report.Load(filePath);
            report.Dictionary.Variables["FromDate"].Value = filterRequest.FromDate.HasValue ?
                filterRequest.FromDate.Value.ConvertMiladiToShamsi() : "";
            report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi();
            report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue ?
                filterRequest.UntilDate.Value.ConvertMiladiToShamsi() : "";
            report.RegBusinessObject("Items", sellResult.Select(a => new
            {
                UId = a.SellFactor.IsFormal ? a.SellFactor.FormalUId.ToString("N0") : a.SellFactor.UId.ToString("N0"),
                a.Date,
                Price = a.TotalPrice.ToStringNumber(0),
                Discount = a.SellFactor.Discount.ToStringNumber(0),
                Tax = (a.SellFactor.Articles.Sum(static d => d.Tax) + a.SellFactor.Articles.Sum(static e => e.Avarez)).ToStringNumber(0),
                FinalPrice = a.FinalPrice.ToStringNumber(0),
                Marketer = a.SellFactor.SellFactorMarketer?.Marketer?.Name,
                Customer = a.SellFactor.Customer?.Name
            }));
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }

        /// <summary>
        /// Raises PropertyChanged with the name RefreshFactors; the reload itself happens in
        /// whatever handles that notification.
        /// </summary>
        private void Refresh()
        {
            RaisePropertyChanged("RefreshFactors");
        }

        #region LoadFactors
        private void LoadFactors(object obj)
        {
        }

        #endregion
        #endregion

        #region override

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true tells Prism to reuse this instance when navigating to the view again.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion

        #region internal
        /// <summary>
        /// Builds the request from the stored filter when there is one, writing skip and take into
        /// that same object; otherwise it uses a fresh request with only paging. The service call
        /// runs synchronously through AsyncHelpers.RunSync. Its result replaces the contents of
        /// factors, ordered by PresentUId from highest to lowest. The returned list is factors
        /// itself, not a copy.
        /// </summary>
        internal IEnumerable<SellListDto> GetSellFactors(int skip, int take)
        {
            SellFactorFindRequest request = new();
            if (filterRequest != null)
            {
                request = filterRequest;
                request.Skip = skip;
                request.Take = take;
            }
            else
            {
                request = new SellFactorFindRequest
                {
                    Skip = skip,
                    Take = take
                };
            }

            var temp = AsyncHelpers.RunSync(() => sellService.GetSellFactorList(request));
            factors.Clear();
            factors.AddRange(temp.OrderByDescending(a => a.PresentUId));

            return factors;
        }

        /// <summary>
        /// Counts with the same stored filter object that GetSellFactors uses, so the request also
        /// carries whatever Skip and Take were last written into it. With no filter, an empty
        /// request is counted.
        /// </summary>
        internal int GetSellFactorsCount()
        {
            SellFactorFindRequest request = new();
            if (filterRequest != null)
            {
                request = filterRequest;
            }
            else
            {
                request = new SellFactorFindRequest();
            }

            return sellService.GetAllSellFactorsCount(request);
        }

        #endregion

        #region private
        /// <summary>
        /// Collects invoices from SelectedFactors, falls back to the current row when nothing is
        /// selected, and warns when neither exists. It fetches the full invoices ordered by UId and
        /// asks for a print type. It then builds one report per invoice for that type and adds them
        /// all as sub-reports of one report, which is rendered and shown once.
        /// </summary>
        private async void Print()
        {
            var printType = SellPrintTypeDViewModel.PrintTypes.Default;
            var selectedFactors = SelectedFactors?.Cast<SellListDto>()?.ToList() ?? new List<SellListDto>();

            // A non-empty selection wins over SellFactor; the current row is only used when the
            // selection is empty.
            if (selectedFactors.Count == 0 && SellFactor != null)
            {
                selectedFactors.Add(SellFactor);
            }
            else if (SellFactor == null && (SelectedFactors == null || SelectedFactors.Count <= 0))
            {
                dialogService.ShowMessageDialog("هشدار", $"هیچ فاکتوری انتخاب نشده است");
                return;
            }

            var selectedFactorIds = selectedFactors.Select(a => a.Id).ToList();
            // This local shadows the factors field, so the loop below reads the fetched invoices,
            // not the list page.
            var factors = (await sellService.GetSellFactors(selectedFactorIds)).OrderBy(a => a.UId).ToList();

            var reports = new List<StiReport>();

            // osFormalFactor tells the type dialog whether any of the fetched invoices is formal.
            var paramP = new DialogParameters
            {
                { "isFactor",false },
                { "subject","چاپ فاکتور فروش" },
                { "osFormalFactor",factors.Any(static x=>x.SellFactor.IsFormal) }
            };
            printType = SellPrintTypeDViewModel.PrintTypes.Default;
            // Prism's ShowDialog is modal, so the callback has already set printType before the
            // loop starts. Any result other than Yes keeps Default.
            dialogService.ShowDialog("SellPrintTypeDView", paramP, r =>
             {
                 if (r.Result == ButtonResult.Yes)
                 {
                     printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                 }
             });

            foreach (var factor in factors)
            {
                // Formal layout. It switches to the barcode template when any article's product
                // has a non-empty barcode.
                if (printType == SellPrintTypeDViewModel.PrintTypes.Formal)
                {
                    var filePath = @"Reports/FormalSellFactor.mrt";
                    if (factor.SellFactor.Articles.Select(a => a.Product).Any(x => !string.IsNullOrEmpty(x.Barcode)))
                    {
                        filePath = @"Reports/FormalSellFactorBarcode.mrt";
                    }
                    var customer = await floatService.GetPerson(factor.SellFactor.CustomerId);
                    var report = new StiReport();
                    report.Load(filePath);
                    // Formal prints show FormalUId, while the other layouts show UId.
                    report.Dictionary.Variables["UId"].Value = factor.SellFactor.FormalUId.ToString();
                    report.Dictionary.Variables["Date"].Value = factor.Date;
                    report.Dictionary.Variables["TitleFactor"].Value = "فاکتور فروش رسمی";
                    report.Dictionary.Variables["SellerName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["SellerEghtesadiCode"].Value = "";
                    report.Dictionary.Variables["SellerCodeMelli"].Value = "";
                    report.Dictionary.Variables["SellerTell"].Value = "";
                    report.Dictionary.Variables["SellerCodePosti"].Value = "";
                    report.Dictionary.Variables["SellerBazaryab"].Value = "";
                    report.Dictionary.Variables["SellerAddress"].Value = "";
                    report.Dictionary.Variables["PersonName"].Value = factor.SellFactor.Customer.Name;
                    report.Dictionary.Variables["PersonEcoNumber"].Value = customer.EcoCode;
                    report.Dictionary.Variables["PersonPostalCode"].Value = customer.PostalCode;
                    report.Dictionary.Variables["PersonEstate"].Value = customer.Provience?.Name;
                    report.Dictionary.Variables["PersonCity"].Value = customer.City?.Name;
                    report.Dictionary.Variables["PersonNationalCode"].Value = customer.NationalCode;
                    report.Dictionary.Variables["PersonAddress"].Value = customer.Address;
                    report.Dictionary.Variables["PersonTell"].Value = customer.Phone;
                    // The final price is written out in Persian words by NumberToWordsLib,
                    // followed by the currency word.
                    report.Dictionary.Variables["TotalWords"].Value = $"{NumberToWordsLib.HumanReadableInteger.NumberToText(factor.FinalPrice, NumberToWordsLib.Language.Persian)} ریال";
                    // Company details come from ConstValues.Settings by key; a missing key leaves
                    // the variable null.
                    report.Dictionary.Variables["CompAddress"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompAddress")?.StringValue;
                    report.Dictionary.Variables["CompSabtNum"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompSabtNum")?.StringValue;
                    report.Dictionary.Variables["CompPostalCode"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompPostalCode")?.StringValue;
                    report.Dictionary.Variables["CompPhone"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompPhone")?.StringValue;
                    report.Dictionary.Variables["CompSabt"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompSabt")?.StringValue;
                    report.Dictionary.Variables["CompEcoNumber"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompEcoNumber")?.StringValue;
                    report.Dictionary.Variables["CompName"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "CompName")?.StringValue;
                    report.Dictionary.Variables["Desc"].Value = factor.SellFactor.Desc;
                    // The balance block runs only when the setting is true and the template has
                    // CustomerRemain. It takes the last remains entry, or 0 when there is none.
                    // CustomerPureRemain is set only when the balance minus this invoice is
                    // positive: a balance of 5,000,000 and a final price of 2,000,000 give
                    // 3,000,000, while a balance of 1,500,000 gives -500,000 and leaves it unset.
                    if ((ConstValues.Settings.FirstOrDefault(static a => a.Key == "EnableRemainingInFormalSellFactor")?.BoolValue ?? false)
                        && report.Dictionary.Variables.Contains("CustomerRemain"))
                    {
                        var dto = await floatService.GetFloatRemains(new FloatRequest
                        {
                            FloatItemIds = new List<int> { customer.FloatItemId }
                        });
                        var result = dto?.LastOrDefault();
                        var remain = result?.Value ?? 0;
                        var text = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
                        report.Dictionary.Variables["CustomerRemain"].Value = text;
                        var pureRemain = $"مانده حساب بدون این فاکتور: {(remain - factor.FinalPrice).ConvertDecimalToString()}";
                        if ((remain - factor.FinalPrice) > 0)
                            report.Dictionary.Variables["CustomerPureRemain"].Value = pureRemain;
                    }
                    // ClearPrice is TotalPrice minus Discount, and TaxAvarez adds Tax and Avarez
                    // for each article.
                    var items = factor.SellFactor.Articles.Select(static a => new InvoiceItem(a.TotalPrice - a.Discount, a.Discount, a.FinalPrice, a.Price,
                        a.Product.Name, a.Quantity.ConvertDecimalToString(), a.Tax + a.Avarez,
                        a.TotalPrice, a.Product.Barcode, a.Desc, a.Unit.Name)).ToList();
                    // Pads the list with empty rows. Up to 11 items are filled to 11, so 5 items
                    // add 6 blanks. Above 11, 18 minus Count % 11 blanks are added: 14 items give
                    // mod 3 and 15 blanks for 29 rows, and 22 items give mod 0 and 18 blanks.
                    var itemCount = 0;
                    if (items.Count <= 11)
                    {
                        itemCount = 11 - items.Count;
                    }
                    else
                    {
                        var mod = items.Count % 11;
                        itemCount = 18 - mod;
                    }

                    for (var i = 0; i < itemCount; i++)
                    {
                        // An InvoiceItem built from defaults renders as a blank row, because every
                        // record member is nullable or a string.
                        items.Add(new InvoiceItem(default, default, default, default, default, default, default, default, default, default, default));
                    }
                    report.RegBusinessObject("Items", items);
                    reports.Add(report);
                }
                else if (printType == SellPrintTypeDViewModel.PrintTypes.Specs)
                {
                    // The spec layout needs product characteristics. When this invoice has none,
                    // it shows a message and skips the invoice, and the loop goes on with the next
                    // one.
                    var filePath = @"Reports/SellFactorSpec.mrt";
                    var spec = factor.SellFactor;
                    var productIds = factor.SellFactor.Articles.Select(a => a.ProductId).ToList();
                    var productChars = await productService.GetProductChars(productIds);

                    if (!productChars.Any())
                    {
                        dialogService.ShowMessageDialog("هشدار", $"هیچ کالای دارای شاخصه ای در فاکتور یافت نشد");
                        continue;
                    }
                    // For each characteristic whose Value parses as an int, multiplies it by the
                    // quantity of the first article of that product. Value 250 with quantity 4
                    // adds 1000 to total and maps the product to 1000. Values that do not parse
                    // are skipped. Dictionary.Add throws on a repeated product id, so at most one
                    // parsable characteristic per product is expected.
                    decimal total = default;
                    var productSpecs = new Dictionary<int, decimal>();
                    foreach (var item in productChars)
                    {
                        var first = spec.Articles.First(a => a.ProductId == item.ProductId);
                        if (int.TryParse(item.Value, out int value))
                        {
                            total += first.Quantity * value;
                            productSpecs.Add(first.ProductId, value * first.Quantity);
                        }
                    }
                    var quantity = spec.Articles.Sum(static a => a.Quantity).ConvertDecimalToString();
                    // The total is labelled with the first characteristic's name, so a total of
                    // 1000 prints as 1000 followed by that name.
                    var specs = $"{total.ConvertDecimalToString()} {productChars.First().Char.Name}";

                    var dto = await floatService.GetPerson(spec.CustomerId);
                    var report = new StiReport();
                    report.Load(filePath);
                    if (report.Dictionary.Variables.Contains("Marketer"))
                    {
                        report.Dictionary.Variables["Marketer"].Value = factor.SellFactor.SellFactorMarketer?.Marketer?.Name;
                    }
                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                    {
                        report.Dictionary.Variables["MarketerPhone"].Value = factor.SellFactor.SellFactorMarketer?.Marketer?.Phone;
                    }
                    report.Dictionary.Variables["Deposit"].Value = "";
                    report.Dictionary.Variables["Date"].Value = factor.Date;
                    report.Dictionary.Variables["UId"].Value = factor.SellFactor.UId.ToString();
                    report.Dictionary.Variables["Person"].Value = factor.SellFactor.Customer.Name;
                    report.Dictionary.Variables["Cost"].Value = factor.SellFactor.Cost.ToString();
                    report.Dictionary.Variables["Extra"].Value = factor.SellFactor.Extra.ToString();
                    report.Dictionary.Variables["FactorDiscount"].Value = factor.SellFactor.Discount.ToString();
                    report.Dictionary.Variables["FinalPrice"].Value = factor.FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = dto.Address;
                    report.Dictionary.Variables["Phone"].Value = dto.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                    report.Dictionary.Variables["FinalPriceValue"].Value = $"{NumberToWordsLib.HumanReadableInteger.NumberToText(factor.FinalPrice, NumberToWordsLib.Language.Persian)} ریال";
                    report.Dictionary.Variables["Mobile"].Value = dto.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = dto.PostalCode;
                    report.Dictionary.Variables["FactorDesc"].Value = factor.SellFactor.Desc;
                    report.Dictionary.Variables["SumSpecValue"].Value = specs;
                    report.Dictionary.Variables["SumQuantityValue"].Value = quantity;
                    if (report.Dictionary.Variables.Contains("TotalDiscountPercent"))
                    {
                        // Ratio of the invoice-level discount to the sum of line final prices,
                        // e.g. 50,000 / 1,000,000 = 0.05. A zero sum gives 0.
                        report.Dictionary.Variables["TotalDiscountPercent"].Value = (spec.Articles.Sum(static a => a.FinalPrice) == 0 ? 0 : spec.Discount / spec.Articles.Sum(static a => a.FinalPrice)).ToString();
                    }
                    // Applies the same balance rule as the formal branch, gated by the
                    // informal-invoice setting.
                    if ((ConstValues.Settings.FirstOrDefault(static a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue ?? false))
                    {
                        var remainingDto = await floatService.GetFloatRemains(new FloatRequest
                        {
                            FloatItemIds = new List<int> { dto.FloatItemId }
                        });
                        var result = remainingDto?.LastOrDefault();
                        var remain = result?.Value ?? 0;
                        var text = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
                        report.Dictionary.Variables["CustomerRemain"].Value = text;
                        var pureRemain = $"مانده حساب بدون این فاکتور: {(remain - factor.FinalPrice).ConvertDecimalToString()}";
                        if ((remain - factor.FinalPrice) > 0)
                        {
                            report.Dictionary.Variables["CustomerPureRemain"].Value = pureRemain;
                        }
                    }
                    // Each article is wrapped in SellArticleDto to get UnitQuantity.
                    // DiscountPercent is a fraction here: 15,000 on 100,000 gives 0.15, and a zero
                    // TotalPrice gives 0. Chars shows the product's computed value and
                    // characteristic name, or just the name part when no value was stored for that
                    // product.
                    report.RegBusinessObject("Items", factor.SellFactor.Articles.OrderBy(static a => a.Row).Select(static a =>
                    new SellArticleDto() { SellFactorArticle = a }).Select(a => new
                    {
                        a.SellFactorArticle.Product.Name,
                        a.SellFactorArticle.Price,
                        a.UnitQuantity,
                        a.SellFactorArticle.Discount,
                        a.SellFactorArticle.FinalPrice,
                        a.SellFactorArticle.Product.UId,
                        TaxAvarez = a.SellFactorArticle.Tax + a.SellFactorArticle.Avarez,
                        DiscountPercent = a.SellFactorArticle.TotalPrice == 0 ? 0 : a.SellFactorArticle.Discount / a.SellFactorArticle.TotalPrice,
                        Chars = $"{(productSpecs.ContainsKey(a.SellFactorArticle.ProductId) ? productSpecs[a.SellFactorArticle.ProductId].ConvertDecimalToString() : string.Empty)} {productChars.FirstOrDefault(x => x.ProductId == a.SellFactorArticle.ProductId)?.Char?.Name}"
                    }));
                    reports.Add(report);
                }
                else if (printType == SellPrintTypeDViewModel.PrintTypes.Default || printType == SellPrintTypeDViewModel.PrintTypes.A5)
                {
                    // Default and A5 share all variable filling and differ only in the template
                    // file they load.
                    string filePath;
                    if (printType == SellPrintTypeDViewModel.PrintTypes.Default)
                    {
                        filePath = @"Reports/SellFactor.mrt";
                    }
                    else
                    {
                        filePath = @"Reports/SellFactorA5.mrt";
                    }
                    var customer = await floatService.GetPerson(factor.SellFactor.CustomerId);
                    var report = new StiReport();
                    report.Load(filePath);
                    if (report.Dictionary.Variables.Contains("Marketer"))
                    {
                        report.Dictionary.Variables["Marketer"].Value = factor.SellFactor.SellFactorMarketer?.Marketer?.Name;
                    }
                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                    {
                        report.Dictionary.Variables["MarketerPhone"].Value = factor.SellFactor.SellFactorMarketer?.Marketer?.Phone;
                    }
                    // Optional variables are set only when the template defines them, so templates
                    // without those variables still load and fill.
                    if (report.Dictionary.Variables.Contains("TotalQuantity"))
                    {
                        report.Dictionary.Variables["TotalQuantity"].Value = factor.SellFactor.Articles.Sum(static x => x.Quantity).ConvertDecimalToString();
                    }
                    if (report.Dictionary.Variables.Contains("TotalPrice"))
                    {
                        // TotalPrice sums each article's Price field. TotalDiscount and TotalTax
                        // are only written when the template has TotalPrice.
                        report.Dictionary.Variables["TotalPrice"].Value = factor.SellFactor.Articles.Sum(static x => x.Price).ConvertDecimalToString();
                        report.Dictionary.Variables["TotalDiscount"].Value = factor.SellFactor.Articles.Sum(static x => x.Discount).ConvertDecimalToString();
                        report.Dictionary.Variables["TotalTax"].Value = factor.SellFactor.Articles.Sum(static x => x.Tax + x.Avarez).ConvertDecimalToString();
                    }
                    // The logo path from settings is read only when the template has
                    // FirstCustomMessage. The image goes into the component named Image1 when the
                    // file exists and that component is an StiImage.
                    if (report.Dictionary.Variables.Contains("FirstCustomMessage"))
                    {
                        var imagePath = ConstValues.Settings.FirstOrDefault(static a => a.Key == "LogoImageLocation")?.StringValue;
                        if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                        {
                            var bytes = File.ReadAllBytes(imagePath);
                            if (report.GetComponentByName("Image1") is StiImage image)
                            {
                                image.ImageBytes = bytes;
                            }
                        }
                        report.Dictionary.Variables["FirstCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "FirstCustomMessage")?.StringValue ?? string.Empty;
                        report.Dictionary.Variables["SecondCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "SecondCustomMessage")?.StringValue ?? string.Empty;
                    }
                    report.Dictionary.Variables["Deposit"].Value = "";
                    report.Dictionary.Variables["Date"].Value = factor.Date;
                    report.Dictionary.Variables["UId"].Value = factor.SellFactor.UId.ToString();
                    report.Dictionary.Variables["Person"].Value = factor.SellFactor.Customer.Name;
                    report.Dictionary.Variables["Cost"].Value = factor.SellFactor.Cost.ToString();
                    report.Dictionary.Variables["Extra"].Value = factor.SellFactor.Extra.ToString();
                    report.Dictionary.Variables["FactorDiscount"].Value = factor.SellFactor.Discount.ToString();
                    report.Dictionary.Variables["FinalPrice"].Value = factor.FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = customer.Address;
                    report.Dictionary.Variables["Phone"].Value = customer.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                    report.Dictionary.Variables["FinalPriceValue"].Value = $"{NumberToWordsLib.HumanReadableInteger.NumberToText(factor.FinalPrice, NumberToWordsLib.Language.Persian)} ریال";
                    report.Dictionary.Variables["Mobile"].Value = customer.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = customer.PostalCode;
                    report.Dictionary.Variables["FactorDesc"].Value = factor.SellFactor.Desc;
                    // ExpireDate is converted to Shamsi only when set; otherwise the variable gets
                    // null.
                    report.Dictionary.Variables["ExpireDate"].Value = factor.SellFactor.ExpireDate?.ConvertMiladiToShamsi();
                    if (report.Dictionary.Variables.Contains("TotalDiscountPercent"))
                    {
                        report.Dictionary.Variables["TotalDiscountPercent"].Value = (factor.SellFactor.Articles.Sum(static a => a.FinalPrice) == 0 ? 0 : factor.SellFactor.Discount / factor.SellFactor.Articles.Sum(static a => a.FinalPrice)).ToString();
                    }
                    if ((ConstValues.Settings.FirstOrDefault(static a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue ?? false))
                    {
                        var remainingDto = await floatService.GetFloatRemains(new FloatRequest
                        {
                            FloatItemIds = new List<int> { customer.FloatItemId }
                        });
                        var result = remainingDto?.LastOrDefault();
                        var remain = result?.Value ?? 0;
                        var text = $"مانده حساب خریدار: {remain.ConvertDecimalToString()}";
                        report.Dictionary.Variables["CustomerRemain"].Value = text;
                        var pureRemain = $"مانده حساب بدون این فاکتور: {(remain - factor.FinalPrice).ConvertDecimalToString()}";
                        if ((remain - factor.FinalPrice) > 0)
                        {
                            report.Dictionary.Variables["CustomerPureRemain"].Value = pureRemain;
                        }
                    }
                    report.RegBusinessObject("Items", factor.SellFactor.Articles.OrderBy(static a => a.Row).Select(static a =>
                    new SellArticleDto() { SellFactorArticle = a }).Select(a => new
                    {
                        a.SellFactorArticle.Product.Name,
                        a.SellFactorArticle.Price,
                        a.UnitQuantity,
                        a.SellFactorArticle.Discount,
                        a.SellFactorArticle.FinalPrice,
                        a.SellFactorArticle.Product.UId,
                        TaxAvarez = a.SellFactorArticle.Tax + a.SellFactorArticle.Avarez,
                        DiscountPercent = a.SellFactorArticle.TotalPrice == 0 ? 0 : a.SellFactorArticle.Discount / a.SellFactorArticle.TotalPrice
                    }));
                    reports.Add(report);
                }
                else if (printType == SellPrintTypeDViewModel.PrintTypes.Box)
                {
                    // Box layout. It shows box counts, splits discounts into the customer part and
                    // the rest, and prints the balance as of the invoice date.
                    string filePath = @"Reports/SellFactorBox.mrt";
                    var customer = await floatService.GetPerson(factor.SellFactor.CustomerId);
                    var person = customer;
                    var report = new StiReport();
                    report.Load(filePath);
                    if (report.Dictionary.Variables.Contains("Marketer"))
                    {
                        report.Dictionary.Variables["Marketer"].Value = factor.SellFactor.SellFactorMarketer?.Marketer?.Name;
                    }
                    if (report.Dictionary.Variables.Contains("MarketerPhone"))
                    {
                        report.Dictionary.Variables["MarketerPhone"].Value = factor.SellFactor.SellFactorMarketer?.Marketer?.Phone;
                    }
                    // The balance request filters by the invoice's float group, uses its
                    // CustomerId as the item id, and takes the invoice date as the upper bound.
                    // The first entry is shown, or 0 when there are none.
                    var dto = await floatService.GetFloatRemains(new FloatRequest
                    {
                        FloatGroupId = factor.SellFactor.FloatGroupId,
                        FloatItemIds = new List<int> { factor.SellFactor.CustomerId },
                        UntilDate = factor.SellFactor.Date
                    });
                    // The customer discount sums TotalPrice × percent / 100 over articles with a
                    // positive percent; 200,000 at 10 adds 20,000.
                    decimal discount = default;
                    foreach (var item in factor.SellFactor.Articles.Where(static a => a.CustomerDiscountPercent > 0))
                    {
                        var discountPercent = item.TotalPrice * (item.CustomerDiscountPercent / 100);
                        discount += discountPercent;
                    }
                    report.Dictionary.Variables["Date"].Value = factor.Date;
                    report.Dictionary.Variables["UId"].Value = factor.SellFactor.UId.ToString();
                    report.Dictionary.Variables["Person"].Value = person.FloatItem.Name;
                    report.Dictionary.Variables["FinalPrice"].Value = factor.FinalPrice.ToString();
                    report.Dictionary.Variables["Address"].Value = person.Address;
                    report.Dictionary.Variables["Phone"].Value = person.Phone;
                    report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                    report.Dictionary.Variables["FactorType"].Value = "فاکتور فروش";
                    report.Dictionary.Variables["FinalPriceValue"].Value = $"{NumberToWordsLib.HumanReadableInteger.NumberToText(factor.FinalPrice, NumberToWordsLib.Language.Persian)} ریال";
                    report.Dictionary.Variables["Mobile"].Value = person.Mobile;
                    report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
                    report.Dictionary.Variables["FactorDesc"].Value = factor.SellFactor.Desc;
                    report.Dictionary.Variables["ExpireDate"].Value = factor.SellFactor.ExpireDate?.ConvertMiladiToShamsi();
                    report.Dictionary.Variables["TotalPrice"].Value = factor.SellFactor.Articles.Sum(a => a.TotalPrice).ToString();
                    report.Dictionary.Variables["DiscountMain"].Value = discount.ToString();
                    // DiscountExtra is all line discounts plus the invoice discount minus the
                    // customer part, so 30,000 + 50,000 − 20,000 gives 60,000.
                    report.Dictionary.Variables["DiscountExtra"].Value = (factor.SellFactor.Articles.Sum(a => a.Discount) + factor.SellFactor.Discount - discount).ToString();
                    report.Dictionary.Variables["CustomerRemain"].Value = dto?.Any() == true ? dto.First().Value.ToString() : "0";
                    report.Dictionary.Variables["PersonUId"].Value = person.UId.ToString();
                    if (report.Dictionary.Variables.Contains("User"))
                    {
                        report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
                    }
                    if (report.Dictionary.Variables.Contains("FirstCustomMessage"))
                    {
                        var imagePath = ConstValues.Settings.FirstOrDefault(static a => a.Key == "LogoImageLocation")?.StringValue;
                        if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                        {
                            var bytes = File.ReadAllBytes(imagePath);
                            if (report.GetComponentByName("Image1") is StiImage image)
                            {
                                image.ImageBytes = bytes;
                            }
                        }
                        report.Dictionary.Variables["FirstCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "FirstCustomMessage")?.StringValue ?? string.Empty;
                        report.Dictionary.Variables["SecondCustomMessage"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "SecondCustomMessage")?.StringValue ?? string.Empty;
                    }
                    if (report.Dictionary.Variables.Contains("FirstSignature"))
                    {
                        report.Dictionary.Variables["FirstSignature"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "DocFirstSignature")?.StringValue;
                        report.Dictionary.Variables["SecondSignature"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "DocSecondSignature")?.StringValue;
                        report.Dictionary.Variables["ThirdSignature"].Value = ConstValues.Settings.FirstOrDefault(static a => a.Key == "DocThirdSignature")?.StringValue;
                    }

                    // For each article this works out the box count from GetBox and an extra
                    // discount percent: the line's discount percent minus the customer percent, so
                    // 15 − 10 gives 5 %. FinalPrice is reduced by this line's share of the invoice
                    // discount from GetDiscountExtra. Identifier falls back to the product UId
                    // when it is empty.
                    var items = new List<object>();
                    foreach (var article in factor.SellFactor.Articles)
                    {
                        var box = GetBox(article.Product, article.Quantity);
                        var discountPercent = GetDiscountPercent(article.TotalPrice, article.Discount);
                        var discountExtra = GetDiscountExtra(factor.SellFactor.Discount, article.TotalPrice, factor.SellFactor.Articles.Sum(a => a.TotalPrice));
                        items.Add(new
                        {
                            article.Product.Name,
                            article.Quantity,
                            article.Product.UId,
                            box,
                            article.Product.InBoxCount,
                            MainDiscountPercent = article.CustomerDiscountPercent.ConvertDecimalToString() + " % ",
                            ExtraDiscountPercent = (discountPercent - article.CustomerDiscountPercent).ConvertDecimalToString() + " % ",
                            FinalPrice = article.FinalPrice - discountExtra,
                            article.Price,
                            Identifier = string.IsNullOrEmpty(article.Product.Identifier) ? article.Product.UId.ToString() : article.Product.Identifier
                        });
                    }

                    report.RegBusinessObject("Items", items);
                    reports.Add(report);
                }
            }


            // Every per-invoice report becomes a sub-report of one report, so the whole selection
            // appears in a single preview. When no report was built, report2 has no sub-reports.
            var report2 = new StiReport();

            foreach (var item in reports)
            {
                report2.SubReports.Add(item);
            }
            report2.RenderWithWpf(true);
            report2.ShowWithWpf();
        }

        /// <summary>
        /// Spreads the invoice discount by line weight, so discount × totalPrice / total. A 90,000
        /// discount on a 300,000 line out of 900,000 gives 30,000. A zero total gives 0.
        /// </summary>
        private decimal GetDiscountExtra(decimal discount, decimal totalPrice, decimal total)
        {
            var percent = total == 0 ? 0 : discount / total;
            return totalPrice * percent;
        }

        /// <summary>
        /// Returns a percentage from 0 to 100, not a fraction. A discount of 150,000 on 1,000,000
        /// gives 15. A zero totalPrice gives 0.
        /// </summary>
        private decimal GetDiscountPercent(decimal totalPrice, decimal discount)
        {
            return totalPrice == 0 ? 0 : (discount / totalPrice) * 100;
        }

        /// <summary>
        /// Returns boxes as quantity / InBoxCount formatted by StupidFormat, so 30 and 12 give 2.5
        /// before formatting. An InBoxCount of 0 or less gives an empty string.
        /// </summary>
        private string GetBox(TrProducts product, decimal quantity)
        {
            if (product.InBoxCount <= 0)
            {
                return "";
            }
            return (quantity / (decimal)product.InBoxCount).StupidFormat();
        }

        /// <summary>
        /// Finds the accounting document for the invoice by reference type and invoice id, then
        /// opens it for editing in the content region. A missing document shows a message instead.
        /// </summary>
        private async void OpenDoc()
        {
            if (SellFactor == null)
                return;

            var factor = await sellService.GetSellFactor(SellFactor.Id);
            var doc = accountService.GetDocFromReference(DocReferenceTypes.خروج_از_انبار, factor.SellFactor.Id);
            if (doc == null)
            {
                dialogService.ShowMessageDialog("هشدار", "سند فاکتور یافت نشد");
                return;
            }

            var param = new NavigationParameters
            {
                {"isEdit", true},
                {"docUId" , doc.UId }
            };
            regionManager.RequestNavigate("ContentRegion", "AddDocView", param);
        }

        /// <summary>
        /// Checks the delete permission before anything else, then requires the user to have access
        /// to every restricted warehouse used by the articles. The first warehouse without access
        /// ends the method with a message naming it. Only after Yes in the confirmation does it
        /// remove the accounting document, then the invoice, then refresh the list.
        /// </summary>
        private async void RemoveFactor(SellListDto obj)
        {
            if (!ConstValues.Permissions.Contains(PermissionEnums.حذف_فاکتور_فروش))
            {
                dialogService.ShowMessageDialog("هشدار", "شما برای حذف فاکتور فروش مجوز ندارید");
                return;
            }

            if (obj == null)
            {
                return;
            }

            var result = await sellService.GetSellFactor(obj.Id);
            var sellFactor = result;
            if (sellFactor.SellFactor.Articles.Any(static a => !a.Warehouse.HasAccessForAllUsers))
            {
                // Warehouses with HasAccessForAllUsers skip the check; the others need an access
                // entry for ConstValues.User.Id. A warehouse used by several articles is checked
                // once per article.
                foreach (var item in sellFactor.SellFactor.Articles.Select(static a => a.Warehouse).Where(static a => !a.HasAccessForAllUsers))
                {
                    if (!item.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {item.Name} را ندارید");
                        return;
                    }
                }
            }

            dialogService.ShowMessageDialog("هشدار", $"آیا از حذف فاکتور {sellFactor.SellFactor.UId} اطمینان دارید؟",
                ButtonType.YesNo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        accountService.RemoveSellDoc(sellFactor.SellFactor);

                        sellService.RemoveSellFactor(sellFactor.SellFactor);

                        RefreshCommand.Execute();
                    }
                });
        }

        /// <summary>
        /// Re-reads the invoice. A transferred invoice can be edited only with the special edit
        /// permission. The entity goes to SellOrderView as the factor navigation parameter.
        /// </summary>
        private async void EditFactor(SellListDto obj)
        {
            if (obj == null)
            {
                return;
            }

            var factor = await sellService.GetSellFactor(obj.Id);
            if (factor.SellFactor.IsTransfered == true && !ConstValues.Permissions.Contains(PermissionEnums.ویرایش_فاکتور_محتوم))
            {
                dialogService.ShowMessageDialog("هشدار", $"شما دسترسی لازم برای ویرایش فاکتورهای منتقل شده را ندارید");
                return;

            }
            var param = new NavigationParameters
            {
                {"factor" , factor.SellFactor }
            };
            regionManager.RequestNavigate("ContentRegion", "SellOrderView", r =>
            {
                var result = r.Result ?? false;
            }, param);
        }

        /// <summary>
        /// Opens SellOrderView without a factor parameter, unlike EditFactor.
        /// </summary>
        private void AddFactor()
        {
            regionManager.RequestNavigate("ContentRegion", "SellOrderView");
        }

        /// <summary>
        /// Row model for the formal invoice template. Its nullable members let padding rows be
        /// built with default for every field.
        /// </summary>
        public record InvoiceItem(decimal? ClearPrice, decimal? Discount, decimal? FinalPrice, decimal? Price, string Product, string Quantity,
            decimal? TaxAvarez, decimal? TotalPrice, string Barcode, string Desc, string Unit);


        #endregion
    }
}
