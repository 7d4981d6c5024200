/*
 * Backs a WPF list screen of service invoices (ServiceFactorDto), with Prism commands to add,
 * edit, delete, filter, print, convert drafts and send selected invoices to a tax dialog. The view
 * pages the data through GetServiceFactors and GetServiceFactorsCount, which both read the shared
 * filterRequest set by the filter dialog. Each page load replaces the factors list, and
 * SetSummaries totals that same list for the grid's unbound summary row. Most commands act on the
 * single Factor bound to the current row, while SendToTax reads SelectedFactors, which can hold
 * several rows once ChangeSelectionMode has switched the grid to Extended. Reloads are requested
 * by raising a "RefreshFactors" property change, not by loading data here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Microsoft.Win32;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class ServiceFactorListViewModel : ViewModelBase, INavigationAware
{
    private readonly ISellService sellService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;
    private readonly ISharedFloatService floatService;
    /// <summary>
    /// Holds the last page loaded by GetServiceFactors. The same instance is cleared, refilled on
    /// each load and returned to the caller, so summary totals always reflect the rows most
    /// recently fetched.
    /// </summary>
    private List<ServiceFactorDto> factors = new();
    /// <summary>
    /// Items are cast to ServiceFactorDto in SendToTax, so anything else placed here makes that
    /// cast throw InvalidCastException.
    /// </summary>
    public ObservableCollection<object> SelectedFactors { get; set; } = new();
    private ServiceFactorDto factor;

    public ServiceFactorDto Factor
    {
        get => factor;
        set => SetProperty(ref factor, value);
    }

    /// <summary>
    /// Starts as Single so commands work on one row. ChangeSelectionMode flips it to Extended so
    /// several factors can be chosen for SendToTax.
    /// </summary>
    private GridSelectionMode selectionMode = GridSelectionMode.Single;

    public GridSelectionMode SelectionMode
    {
        get => selectionMode;
        set => SetProperty(ref selectionMode, value);
    }


    public DelegateCommand AddFactorCommand { get; set; }
    public DelegateCommand<ServiceFactorDto> EditFactorCommand { get; set; }
    public DelegateCommand RemoveFactorCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand OpenDocCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    public DelegateCommand FilterFactorsCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand ChangeSelectionModeCommand { get; set; }
    public DelegateCommand SendToTaxCommand { get; set; }
    public DelegateCommand ConvertDraftCommand { get; set; }

    public ServiceFactorListViewModel(ISellService sellService, IRegionManager regionManager, IDialogService dialogService, ISharedAccountService docService, ISharedFloatService floatService)
    {
        Title = "لیست فاکتور خدمات";
        this.sellService = sellService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        accountService = docService;
        this.floatService = floatService;
        AddFactorCommand = new DelegateCommand(AddFactor);
        ChangeSelectionModeCommand = new DelegateCommand(ChangeSelectionMode);
        EditFactorCommand = new DelegateCommand<ServiceFactorDto>(EditFactor);
        RemoveFactorCommand = new DelegateCommand(RemoveFactor);
        RefreshCommand = new DelegateCommand(Refresh);
        OpenDocCommand = new DelegateCommand(OpenDoc);
        PrintCommand = new DelegateCommand(Print);
        FilterFactorsCommand = new DelegateCommand(FilterFactors);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        SendToTaxCommand = new DelegateCommand(SendToTax);
        ConvertDraftCommand = new DelegateCommand(ConvertDraft);
    }

    /// <summary>
    /// Turns a draft into a final invoice: it clears IsDraft, saves through the sell service, then
    /// creates the accounting document from the entity returned by that update. The update
    /// therefore runs before the document is built from it.
    /// </summary>
    private async void ConvertDraft()
    {
        if (Factor == null)
        {
            return;
        }
        if (!Factor.ServiceFactor.IsDraft)
        {
            dialogService.ShowMessageDialog("هشدار", "فاکتور انتخاب شده، از نوع پیش فاکتور نیست");
            return;
        }
        TrServiceFactors factor = Factor.ServiceFactor;
        factor.IsDraft = false;
        factor = sellService.UpdateServiceFactor(factor);
        // A single float article links the document to the invoice's float group, with its
        // customer as the float item.
        var articles = new List<FloatDocArticles>()
                {
                    new FloatDocArticles()
                    {
                        FloatGroupId = factor.FloatGroupId,
                        FloatItemId = factor.CustomerId
                    }
                };
        // The document's account is the one currently selected for the Float account type.
        Response<AccAccounts> acc = accountService.GetSelectedAccount(SelectedAccountTypes.Float);
        await accountService.AddServiceDoc(factor, acc.Payload, articles);
        dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        // Reloads the list so the grid shows the updated invoice.
        RefreshCommand.Execute();
    }

    /// <summary>
    /// Hands the entity of every selected row to the tax dialog under the key "factors" and ignores
    /// the dialog result. An empty selection only shows a warning.
    /// </summary>
    private void SendToTax()
    {
        if (SelectedFactors == null || !SelectedFactors.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
            return;
        }
        var factors = SelectedFactors.Cast<ServiceFactorDto>().Select(a => a.ServiceFactor).ToList();
        var dialogParam = new DialogParameters
            {
                { "factors",factors }
            };
        dialogService.ShowDialog("SendServiceToTaxDView", dialogParam, r => { });
    }

    private void ChangeSelectionMode()
    {
        SelectionMode = SelectionMode == GridSelectionMode.Single ? GridSelectionMode.Extended : GridSelectionMode.Single;
    }

    /// <summary>
    /// Fills the grid's unbound summary cells. Only the TotalPrice, FinalPrice and
    /// SellFactor.Discount columns are handled; for any other column the args are left as they
    /// came. Totals use the n0 format, which rounds to whole numbers with group separators, so a
    /// sum of 1234567.6 shows as 1,234,568 in an English culture.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if (obj == null)
        {
            return;
        }

        // A non-null argument of another type makes this cast throw InvalidCastException.
        GridUnBoundRowEventsArgs args = (GridUnBoundRowEventsArgs)obj;
        if (args.Column.MappingName == "TotalPrice")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.TotalPrice));
            args.Handled = true;
            return;
        }
        if (args.Column.MappingName == "FinalPrice")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.FinalPrice));
            args.Handled = true;
            return;
        }
        if (args.Column.MappingName == "SellFactor.Discount")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.Discount));
            args.Handled = true;
            return;
        }
    }

    /// <summary>
    /// Last filter confirmed in the filter dialog. It stays null until then, and in that case
    /// paging requests carry only Skip and Take.
    /// </summary>
    SellFactorFindRequest filterRequest;
    /// <summary>
    /// The filter dialog returns Yes to apply the filter to the list and OK to print every matching
    /// invoice. Any other result leaves the current filter unchanged.
    /// </summary>
    private void FilterFactors()
    {
        dialogService.ShowDialog("FactorFilterDView", r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                RaisePropertyChanged("RefreshFactors");
            }
            else if (r.Result == ButtonResult.OK)
            {
                filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                // Skip 0 and Take int.MaxValue fetch all matches in one call. This also replaces
                // the factors list, so the summaries then reflect the printed set. Because
                // GetServiceFactors writes paging into the stored filter, that filter keeps these
                // values until the next page load.
                var items = GetServiceFactors(0, int.MaxValue);
                PrintItems(items);
            }
        });
    }

    /// <summary>
    /// Prints the list report for the given invoices and expects filterRequest to be set, as
    /// FilterFactors does before calling it. The report file path is relative.
    /// </summary>
    private void PrintItems(IEnumerable<ServiceFactorDto> result)
    {
        string reportFile = "Reports/SellFactorListReport.mrt";
        StiReport report = new StiReport();
        report.Load(reportFile);
        // A missing filter date prints as an empty string; a present one, like today's date, is
        // converted to the Shamsi calendar.
        report.Dictionary.Variables["FromDate"].Value = filterRequest.FromDate.HasValue ? filterRequest.FromDate.Value.ConvertMiladiToShamsi() : "";
        report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi();
        report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue ? filterRequest.UntilDate.Value.ConvertMiladiToShamsi() : "";
        // Each row's Tax is the sum of Tax plus Avarez over the invoice's articles. For example,
        // articles with Tax 90 and 10 and Avarez 30 and 0 give 130.
        report.RegBusinessObject("Items", result.Select(a => new
        {
            Number = a.ServiceFactor.UId.ToString("N0"),
            Date = a.Date,
            TotalPrice = a.TotalPrice.ToStringNumber(0),
            Tax = (a.ServiceFactor.ServiceFactorArticles.Sum(d => d.Tax) + a.ServiceFactor.ServiceFactorArticles.Sum(e => e.Avarez)).ToStringNumber(0),
            FinalPrice = a.FinalPrice.ToStringNumber(0),
            PersonName = a.ServiceFactor.Customer?.Name
        }));
        report.RenderWithWpf();
        report.ShowWithWpf();
    }

    /// <summary>
    /// Only raises the "RefreshFactors" notification; this view model loads nothing itself here.
    /// </summary>
    private void Refresh()
    {
        RaisePropertyChanged("RefreshFactors");
    }

    /// <summary>
    /// Loads one page of invoices. With a stored filter, Skip and Take are written onto that same
    /// filter object, so it keeps the last paging used; without one, a fresh request is built. The
    /// service call runs through AsyncHelpers.RunSync, which blocks the caller until it completes.
    /// </summary>
    internal IEnumerable<ServiceFactorDto> GetServiceFactors(int skip, int take)
    {
        SellFactorFindRequest req = new SellFactorFindRequest();
        if (filterRequest != null)
        {
            req = filterRequest;
            req.Skip = skip;
            req.Take = take;
        }
        else
        {
            req = new SellFactorFindRequest()
            {
                Skip = skip,
                Take = take
            };
        }
        var items = AsyncHelpers.RunSync(() => sellService.GetAllServiceFactors(req));
        // Refilling the shared list in place keeps the summaries tied to this page. The returned
        // list is that same instance, so a caller holding it sees it change on the next load.
        factors.Clear();
        factors.AddRange(items);
        return factors;
    }

    /// <summary>
    /// Asks for a print type, then builds either the default service invoice report or the formal
    /// sell invoice report from Factor and the customer's person record. Any other print type
    /// prints nothing.
    /// </summary>
    private async void Print()
    {
        if (Factor == null)
        {
            return;
        }
        var dialogParam = new DialogParameters
            {
                { "isFactor",false},
                { "subject","چاپ فاکتور خدمات"},
                { "isFormalFactor",Factor.ServiceFactor.IsFormal}
            };
        SellPrintTypeDViewModel.PrintTypes printType = SellPrintTypeDViewModel.PrintTypes.Default;
        // Prism's ShowDialog is modal, so this callback has run before printType is read below.
        // Closing the dialog with anything but Yes keeps Default and prints the default report.
        dialogService.ShowDialog("SellPrintTypeDView", dialogParam, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
            }
        });

        if (printType == SellPrintTypeDViewModel.PrintTypes.Default)
        {
            string reportFile = "Reports/ServiceFactor.mrt";
            // Address, phone, mobile and postal code come from the person record fetched by the
            // invoice's customer id. The printed name comes from the invoice's Customer navigation
            // property.
            var person = await floatService.GetPerson(Factor.ServiceFactor.CustomerId);
            StiReport report = new StiReport();
            report.Load(reportFile);
            report.Dictionary.Variables["Date"].Value = Factor.Date;
            report.Dictionary.Variables["UId"].Value = Factor.ServiceFactor.UId.ToString();
            report.Dictionary.Variables["Person"].Value = Factor.ServiceFactor.Customer.Name;
            report.Dictionary.Variables["Tax"].Value = Factor.ServiceFactor.ServiceFactorArticles.Sum(a => a.Tax + a.Avarez).ConvertDecimalToString();
            report.Dictionary.Variables["FinalPrice"].Value = Factor.FinalPrice.ConvertDecimalToString();
            report.Dictionary.Variables["Address"].Value = person.Address;
            report.Dictionary.Variables["Phone"].Value = person.Phone;
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["FactorType"].Value = Factor.ServiceFactor.IsDraft ? "پیش فاکتور خدمات" : "فاکتور خدمات";
            // The final price is also spelled out in Persian words, with the rial unit appended.
            report.Dictionary.Variables["FinalPriceValue"].Value = HumanReadableInteger.NumberToText(Factor.FinalPrice, Language.Persian) + " ریال";
            report.Dictionary.Variables["Mobile"].Value = person.Mobile;
            report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
            report.Dictionary.Variables["FactorDesc"].Value = Factor.ServiceFactor.Desc;
            // Each article row shows the quantity text followed by a space and the service's unit
            // name, and combines Tax and Avarez into one tax figure.
            report.RegBusinessObject("Items", Factor.Articles.Select(a => new
            {
                Name = a.Article.Service.Name,
                Price = a.Article.Price.ConvertDecimalToString(),
                Quantity = $"{a.Article.Quantity.ConvertDecimalToString()} {a.Article.Service.Unit.Name}",
                Discount = a.Article.Discount,
                FinalPrice = a.Article.FinalPrice,
                UId = a.Article.Service.UId,
                Tax = a.Article.Tax + a.Article.Avarez,
                StartDate = a.StartDate,
                EndDate = a.EndDate
            }));
            report.RenderWithWpf();
            report.ShowWithWpf();
        }
        else if (printType == SellPrintTypeDViewModel.PrintTypes.Formal)
        {
            string reportFile = "Reports/FormalSellFactor.mrt";
            var person = await floatService.GetPerson(Factor.ServiceFactor.CustomerId);
            StiReport report = new StiReport();
            report.Load(reportFile);
            report.Dictionary.Variables["UId"].Value = Factor.ServiceFactor.UId.ToString();
            report.Dictionary.Variables["Date"].Value = Factor.Date;
            report.Dictionary.Variables["TitleFactor"].Value = "فاکتور فروش رسمی";
            report.Dictionary.Variables["SellerName"].Value = ConstValues.CompanyName;
            // Seller identity fields print blank; the company's own details come from the settings
            // entries below.
            report.Dictionary.Variables["SellerEghtesadiCode"].Value = "";
            report.Dictionary.Variables["SellerCodeMelli"].Value = "";
            report.Dictionary.Variables["SellerTell"].Value = "";
            report.Dictionary.Variables["SellerCodePosti"].Value = "";
            report.Dictionary.Variables["SellerBazaryab"].Value = "";
            report.Dictionary.Variables["SellerAddress"].Value = "";
            report.Dictionary.Variables["PersonName"].Value = Factor.ServiceFactor.Customer.Name;
            report.Dictionary.Variables["PersonEcoNumber"].Value = person.EcoCode;
            report.Dictionary.Variables["PersonPostalCode"].Value = person.PostalCode;
            report.Dictionary.Variables["PersonNationalCode"].Value = person.NationalCode;
            report.Dictionary.Variables["PersonAddress"].Value = person.Address;
            report.Dictionary.Variables["PersonTell"].Value = person.Phone;
            // Reads the factor field, which is the same object Factor returns. The price is
            // rounded half away from zero before being spelled out, so 1250.5 becomes 1251.
            report.Dictionary.Variables["TotalWords"].Value = HumanReadableInteger.NumberToText(Math.Round(factor.FinalPrice, 0, MidpointRounding.AwayFromZero), Language.Persian) + " ریال";
            // Each company value is looked up by key in ConstValues.Settings and prints as null
            // when that key is missing.
            report.Dictionary.Variables["CompAddress"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompAddress")?.StringValue;
            report.Dictionary.Variables["CompSabtNum"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompSabtNum")?.StringValue;
            report.Dictionary.Variables["CompPostalCode"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompPostalCode")?.StringValue;
            report.Dictionary.Variables["CompPhone"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompPhone")?.StringValue;
            report.Dictionary.Variables["CompSabt"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompSabt")?.StringValue;
            report.Dictionary.Variables["CompEcoNumber"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompEcoNumber")?.StringValue;
            report.Dictionary.Variables["CompName"].Value = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompName")?.StringValue;
            report.Dictionary.Variables["Desc"].Value = Factor.ServiceFactor.Desc;
            // InvoiceItem's first argument is the price after discount, TotalPrice minus Discount;
            // for example, 1000 less 150 gives 850. Rows keep the articles' order.
            var invoiceItems = Factor.ServiceFactor.ServiceFactorArticles.Select(a => new SellOrderListViewModel.InvoiceItem(
                a.TotalPrice - a.Discount, a.Discount, a.FinalPrice, a.Price, a.Service.Name, a.Quantity.ConvertDecimalToString(), a.Tax + a.Avarez, a.TotalPrice, null, a.Desc, a.Service.Unit.Name)).ToList();
            // Pads the table with blank rows. Up to 11 items are padded to exactly 11, so 4 items
            // get 7 blanks. Above 11, the count is 18 minus the remainder by 11: 14 items get 15
            // blanks for 29 rows, and 22 items get 18.
            int emptyRows = 0;
            if (invoiceItems.Count <= 11)
            {
                emptyRows = 11 - invoiceItems.Count;
            }
            else
            {
                int mod = invoiceItems.Count % 11;

                emptyRows = 18 - mod;
            }

            for (int i = 0; i < emptyRows; i++)
            {
                // A blank row has every constructor argument null.
                invoiceItems.Add(new SellOrderListViewModel.InvoiceItem(null, null, null, null, null, null, null, null, null, null, null));
            }
            report.RegBusinessObject("Items", invoiceItems);
            report.RegBusinessObject("Items", invoiceItems);

            report.RenderWithWpf();
            report.ShowWithWpf();
        }
    }

    /// <summary>
    /// Finds the accounting document whose reference is this service invoice and opens it for
    /// editing by its UId in the main content region.
    /// </summary>
    private void OpenDoc()
    {
        if (Factor == null)
        {
            return;
        }
        var doc = accountService.GetDocFromReference(DocReferenceTypes.FactorService, Factor.ServiceFactor.Id);
        if (doc == null)
        {
            dialogService.ShowMessageDialog("هشدار", "سند فاکتور یافت نشد");
            return;
        }
        var navigationParam = new NavigationParameters
            {
                { "isEdit",true },
                { "docUId",doc.UId }
            };
        regionManager.RequestNavigate("ContentRegion", "AddDocView", navigationParam);
    }

    /// <summary>
    /// After confirmation, deletes the invoice's accounting document before the invoice itself,
    /// then reloads the list.
    /// </summary>
    private void RemoveFactor()
    {
        if (Factor == null)
        {
            return;
        }
        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف فاکتور {Factor.ServiceFactor.UId} اطمینان دارید؟", MessagesButton.OkCancel, r =>
        {
            // Acts only when the dialog reports Yes; any other result leaves the invoice in place.
            if (r.Result == ButtonResult.Yes)
            {
                accountService.RemoveServiceSellDoc(Factor.ServiceFactor);
                sellService.RemoveServiceSellFactor(Factor.ServiceFactor);
                dialogService.ShowMessageDialog("پیغام", "حذف فاکتور با موفقیت انجام شد");
                RefreshCommand.Execute();
            }
        });
    }

    /// <summary>
    /// Opens the order editor with the invoice entity under the key "factor"; AddFactor opens the
    /// same view without parameters.
    /// </summary>
    private void EditFactor(ServiceFactorDto obj)
    {
        if (obj == null)
        {
            return;
        }
        var navParam = new NavigationParameters
            {
                { "factor",obj.ServiceFactor }
            };
        regionManager.RequestNavigate("ContentRegion", "ServiceOrderView", r =>
        {
            var result = r.Result;
        }, navParam);
    }

    private void AddFactor()
    {
        regionManager.RequestNavigate("ContentRegion", "ServiceOrderView");
    }

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning true lets Prism reuse this existing instance when the list view is navigated to
    /// again, so the stored filter and selection stay on it.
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

    /// <summary>
    /// Gives the total count of matching invoices for paging. It passes the stored filter, which is
    /// null until a filter has been applied.
    /// </summary>
    internal int GetServiceFactorsCount()
    {
        return sellService.GetAllServiceFactorsCount(filterRequest);
    }
}
