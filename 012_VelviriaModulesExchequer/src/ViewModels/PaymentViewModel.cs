/*
 * Runs a payment entry screen that creates or edits a payment made of article rows. OnNavigatedTo
 * picks the mode: a "payment" navigation parameter loads an existing PaymentDto for editing,
 * otherwise the next payment number is fetched. Rows enter Articles through the PaymentEvent
 * handler and can be edited or removed through dialogs. Submit validates the date and rows, then
 * inserts or updates through IExchequerService. PrintPayment can then build one Stimulsoft report
 * per person and show them as a single combined report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using ChequeDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ChequeDto;
using Velviria.Modules.Exchequer.Events;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Syncfusion.Data.Extensions;

namespace Velviria.Modules.Exchequer.ViewModels
{
    /// <summary>
    /// Shared state across calls: isEdit and prePayment are set once by OnNavigatedTo and read by
    /// Submit, and isBusy guards Submit against reentry while its awaits are pending.
    /// </summary>
    class PaymentViewModel : ViewModelBase, INavigationAware
    {
        private ObservableCollection<PaymentArticleDto> _articles = new ObservableCollection<PaymentArticleDto>();
        private bool isLoaded = false;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly IExchequerService exService;
        public string Desc
        {
            get { return _desc; }
            set { SetProperty(ref _desc, value); }
        }

        /// <summary>
        /// Always false for this view model.
        /// </summary>
        public override bool IsRepeat
        {
            get
            {
                return false;
            }
        }

        private int _uId;

        public ObservableCollection<PaymentArticleDto> Articles
        {
            get { return _articles; }
            set { _articles = value; }
        }

        public PaymentArticleDto Article
        {
            get { return _article; }
            set { SetProperty(ref _article, value); }
        }

        public string Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        public int UId
        {
            get { return _uId; }
            set { SetProperty(ref _uId, value); }
        }

        /// <summary>
        /// The PaymentEvent subscription made here is the only path in this class that adds rows to
        /// Articles.
        /// </summary>
        public PaymentViewModel(IDialogService dialogService, IEventAggregator eventAggregator, IExchequerService exService)
        {
            AddArticleCommand = new DelegateCommand(AddArticle);
            SubmitCommand = new DelegateCommand(Submit);
            EditArticleCommand = new DelegateCommand<PaymentArticleDto>(EditArticle);
            RemoveCommand = new DelegateCommand<PaymentArticleDto>(Remove);

            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.exService = exService;
            eventAggregator.GetEvent<PaymentEvent>().Subscribe(HandlePaymentChequeEvent);
        }

        /// <summary>
        /// The row is removed only when the confirmation callback reports ButtonResult.Yes; a null
        /// argument shows no dialog.
        /// </summary>
        private void Remove(PaymentArticleDto obj)
        {
            if (obj != null)
            {
                dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دریافت اطمینان دارید؟",
                    MessageBoxButton.OKCancel, result =>
                    {
                        if (result.Result == ButtonResult.Yes)
                        {
                            Articles.Remove(obj);
                        }
                    });
            }
        }

        private void EditArticle(PaymentArticleDto obj)
        {
            if (obj == null)
            {
                return;
            }

            // Rows of type Again are refused here, so the user must delete and re-add them
            // instead.
            if (obj.PaymentArticle.PaymentType == PaymentTypes.Again)
            {
                dialogService.ShowMessageDialog("هشدار", "ویرایش این نوع از پرداخت پشتیبانی نمی شود. لطفا ابتدا ردیف را حذف نموده، سپس ویرایش کنید");
                return;
            }

            var parameters = new DialogParameters();
            parameters.Add("isEdit", true);
            parameters.Add("payment", obj.PaymentArticle);
            // On Yes, the dialog returns the edited entity under "article". It is wrapped in a
            // fresh DTO, with a ChequeDto attached for cheque rows, and passed with the old row to
            // NotifyItemUpdated.
            dialogService.ShowDialog("AddPaymentDView", parameters, (r) =>
            {
             if (r.Result == ButtonResult.Yes)
             {
                 var article = r.Parameters.GetValue<ExPaymentArticles>("article");
                 var dto = new PaymentArticleDto()
                 {
                     PaymentArticle = article
                 };
                 if (article.PaymentType == PaymentTypes.Cheque)
                 {
                     dto.Cheque.Add(new ChequeDto()
                     {
                         Cheque = article.Cheque
                     });
                 }
                 
                 Articles.NotifyItemUpdated(obj, dto);
             }
            });
        }
        
        /// <summary>
        /// async void, so exceptions are not returned to a caller. Every early validation exit
        /// resets isBusy so the command can run again.
        /// </summary>
        private async void Submit()
        {
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
                return;
            }
            
            isBusy = true;
            // A payment with no rows is rejected before any date parsing or service call.
            if (Articles.Count <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "پرداخت بدون ردیف نمی تواند ثبت شود");
                isBusy = false;
                return;
            }

            DateTime date;
            try
            {
                // Date holds a Persian calendar string. Any parse failure, including a null or
                // empty Date, is caught and reported as a missing or invalid date.
                date = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ مشخص نشده است یا قابل قبول نیست");
                isBusy = false;
                return;
            }

            // A missing fiscal-year bound leaves that side open: From falls back to
            // DateTime.MinValue and Until to DateTime.MaxValue. For example, with From set and
            // Until null, only dates before From are rejected.
            if (date.Date < ConstValues.SaleMali.From.GetValueOrDefault().Date ||
                date.Date > ConstValues.SaleMali.Until.GetValueOrDefault(DateTime.MaxValue).Date)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                isBusy = false;
                return;
            }

            // Every cheque row is marked IsOurs before saving, in both insert and edit mode.
            Articles.Where(a => a.PaymentArticle.PaymentType == PaymentTypes.Cheque)
                .ForEach(a => { a.PaymentArticle.Cheque.IsOurs = true; });
            
            // Edit mode reuses the loaded PaymentDto, overwrites date, rows, user and description,
            // and replaces prePayment with the updated result from the service.
            if (isEdit)
            {
                prePayment.Payment.Date = date;
                prePayment.Payment.PaymentArticles = Articles.Select(a => a.PaymentArticle).ToList();
                prePayment.Payment.UserId = ConstValues.User.Id;
                prePayment.Payment.Desc = Desc;
                prePayment = await exService.UpdatePayment(prePayment);

                // Collects the received-cheque ids still referenced after the update. The HasValue
                // filter means the ?? 0 fallback never yields 0.
                newFromReceiveChequeIds = new List<int>();
                if (Articles.Any(x => x.PaymentArticle.ReceivedChequeId.HasValue))
                {
                    newFromReceiveChequeIds.AddRange(prePayment.Articles.Where(x => x.PaymentArticle.ReceivedChequeId.HasValue)
                        .Select(a => a.PaymentArticle.ReceivedChequeId??0));
                }
                
                // Received cheques that were paid before editing but are no longer referenced get
                // their latest status removed. Example: paidFromReceiveChequeIds {4, 7} and
                // newFromReceiveChequeIds {7} give ids [4].
                if (paidFromReceiveChequeIds.Any())
                {
                    var ids = paidFromReceiveChequeIds.Where(a => !newFromReceiveChequeIds.Contains(a)).ToList();
                    if (ids.Any())
                    {
                        await exService.RemoveLatestChequeStatuses(ids);
                    }
                }

                dialogService.ShowMessageDialog("پیغام", "پرداخت با موفقیت ویرایش شد", MessageBoxButton.OKCancel, (r) =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        PrintPayment(prePayment.Payment);
                    }
                    // The tab is closed whatever button is chosen, after optional printing.
                    eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("PaymentView");
                }, "چاپ");
            }
            else
            {
                // Insert mode uses the fiscal year, current user and the UId shown on screen.
                var payment = new ExPayments()
                {
                    Date = date,
                    PaymentArticles = Articles.Select(a => a.PaymentArticle).ToList(),
                    SaleMaliId = ConstValues.SaleMali.Id,
                    UId = UId,
                    UserId = ConstValues.User.Id,
                    Desc = Desc
                };
                payment = await exService.InsertPayment(payment);
                // The callback prints the local payment object, whose PaymentArticles list was
                // built by ToList, so the Articles.Clear below does not empty what gets printed.
                dialogService.ShowMessageDialog("پیغام", "پرداخت با موفقیت ثبت شد", MessageBoxButton.OKCancel, (r) =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        PrintPayment(payment);
                    }
                }, "چاپ و بعدی", "بعدی");
                
                // Resets the screen for the next entry: rows are cleared and the payment number
                // advances by one.
                Articles.Clear();
                UId++;
            }

            isBusy = false;
        }

        /// <summary>
        /// Builds one report per PersonId group from the Pardakht.mrt template, then adds each as a
        /// subreport of a new report that is rendered and shown.
        /// </summary>
        private async void PrintPayment(ExPayments payment)
        {
            var reportFile = "Reports/Pardakht.mrt";
            List<StiReport> reports = new List<StiReport>();
            // Rows paid with a received cheque have their cheque details fetched in one call, so
            // the per-row lookups below search this list.
            var chequeIds = payment.PaymentArticles.Where(a=> a.ReceivedChequeId.HasValue)
                .Select(x=>x.ReceivedChequeId??0).ToList();
            var fromReceiveCheques = await exService.GetCheques(chequeIds);
            // Grouping by PersonId gives one page set per person. Example: two rows for person A
            // and one for person B produce two subreports.
            foreach (var item in payment.PaymentArticles
                         .GroupBy(a=>a.PersonId)
                         .Select(a=>a.ToList())
                         .ToList())
            {
                var report = new StiReport();
                report.Load(reportFile);
                report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                report.Dictionary.Variables["UId"].Value = payment.UId.ToString();
                report.Dictionary.Variables["Date"].Value = payment.Date.ConvertMiladiToShamsi("yyyy/MM/dd");
                // The customer name comes from the first row of the group; all rows in a group
                // share the same PersonId.
                report.Dictionary.Variables["CustomerName"].Value = item.FirstOrDefault()?.Person?.Name;
                // The amount in words is the sum of Price over this person's rows only, not the
                // whole payment.
                report.Dictionary.Variables["PriceToWord"].Value =
                    HumanReadableInteger.NumberToText(item.Sum(a => a.Price), Language.Persian) + " ریال";
                report.Dictionary.Variables["Des"].Value = payment.Desc;
                
                // Each row's Bank, Number and Date come from the matching received cheque when
                // ReceivedChequeId is set, and otherwise from the DTO's own properties. A missing
                // match yields null for those fields.
                report.RegBusinessObject("Items", item.Select(a => new PaymentArticleDto()
                {
                    PaymentArticle = a
                }).Select(a => new{
                    Bank = a.PaymentArticle.ReceivedChequeId.HasValue
                        ? fromReceiveCheques.FirstOrDefault(x => x.Id == a.PaymentArticle.ReceivedChequeId)?.Bank?.Name
                        : a.Bank,
                    Number = a.PaymentArticle.ReceivedChequeId.HasValue
                        ? fromReceiveCheques.FirstOrDefault(x => x.Id == a.PaymentArticle.ReceivedChequeId)?.Number
                        : a.ChequeNumber,
                    Price = a.PaymentArticle.Price.ToString(),
                    Date = a.PaymentArticle.ReceivedChequeId.HasValue
                        ? fromReceiveCheques.FirstOrDefault(x => x.Id == a.PaymentArticle.ReceivedChequeId)
                            ?.ReceiptDate.ConvertMiladiToShamsi()
                        : a.ChqueDate,
                    a.PaymentType,
                    a.PaymentArticle.Bank?.AcountNumber
                }));
                
                reports.Add(report);
            }

            var res = new StiReport();
            foreach (var report in reports)
            {
                res.SubReports.Add(report);
            }
            res.RenderWithWpf(true);
            res.ShowWithWpf();
        }

        /// <summary>
        /// Returns the cheque's BankName for cheque rows and an empty string for any other payment
        /// type.
        /// </summary>
        private string GetBankName(PaymentArticleDto a)
        {
            if (a.PaymentArticle.PaymentType == PaymentTypes.Cheque)
            {
                return a.PaymentArticle.Cheque.BankName;
            }
            return "";
        }
        
        /// <summary>
        /// Handles PaymentEvent by wrapping the published entity in a DTO and appending it. Cheque
        /// rows also get a ChequeDto in the DTO's Cheque list so they match rows built by
        /// EditArticle. A null payload is ignored.
        /// </summary>
        private void HandlePaymentChequeEvent(ExPaymentArticles obj)
        {
            if (obj != null)
            {
                var newDto = new PaymentArticleDto
                {
                    PaymentArticle = obj
                };

                if (obj.PaymentType == PaymentTypes.Cheque)
                {
                    newDto.Cheque.Add(new ChequeDto()
                    {
                        Cheque = obj.Cheque
                    });
                }
                Articles.Add(newDto);
            }
        }

        /// <summary>
        /// Opens the add-payment dialog with context about rows already listed. The callback does
        /// not use the result, so new rows arrive only through the PaymentEvent handler.
        /// </summary>
        private void AddArticle()
        {
            IDialogParameters paramters = new DialogParameters();
            
            // latestChequeUId is the highest UId among unsaved cheques, those with Id 0. Example:
            // unsaved cheque UIds 12 and 15 send 15. When there are none, the key is not added at
            // all.
            if (Articles.Any(a=>a.PaymentArticle.PaymentType == PaymentTypes.Cheque && a.PaymentArticle.Cheque.Id == 0))
            {
                paramters.Add("latestChequeUId", Articles
                    .Where(a=>a.PaymentArticle.PaymentType == PaymentTypes.Cheque && a.PaymentArticle.Cheque.Id == 0)
                    .Max(a=>a.PaymentArticle.Cheque.UId));
            }
            // preCheckNumbers lists the cheque numbers of every cheque row, saved or not, and may
            // be an empty list.
            paramters.Add("preCheckNumbers", Articles.Where(a => a.PaymentArticle.PaymentType == PaymentTypes.Cheque)
                .Select(a => a.ChequeNumber).ToList());
            
            dialogService.ShowDialog("AddPaymentDView", paramters, (r) =>
            {
                
            });
        }

        /// <summary>
        /// Always true, so Prism reuses this instance when navigating to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The isLoaded guard makes setup run once per instance, so renavigating to a reused
        /// instance keeps the rows already entered.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                if (navigationContext.Parameters.ContainsKey("payment"))
                {
                    // Edit mode copies number, date, rows and description from the passed
                    // PaymentDto and switches Submit to the update path.
                    prePayment = navigationContext.Parameters.GetValue<PaymentDto>("payment");
                    UId = prePayment.Payment.UId;
                    Date = prePayment.Date;
                    _articles.AddRange(prePayment.Articles);
                    isEdit = true;
                    Title = $"ویرایش پرداخت {prePayment.Payment.UId}";
                    Desc = prePayment.Payment.Desc;
                    
                    // Records the received cheques paid by the loaded payment; Submit compares
                    // them with the ids referenced after the update.
                    if (prePayment.Articles.Any(x => x.PaymentArticle.ReceivedChequeId.HasValue))
                    {
                        paidFromReceiveChequeIds.AddRange(prePayment.Articles.Where(x => x.PaymentArticle.ReceivedChequeId.HasValue)
                            .Select(a => a.PaymentArticle.ReceivedChequeId??0));
                    }
                }
                else
                {
                    // New mode takes its payment number from the service before marking the
                    // instance loaded.
                    UId = await exService.GetLatestPaymentUId();
                    Title = "عملیات پرداخت";
                }

                isLoaded = true;
            }
        }

        #region Prop
        /// <summary>
        /// Defaults to the current date as a Persian calendar string, the format Submit parses
        /// back.
        /// </summary>
        private string _date = new PersianDateTime(DateTime.Now).ToString();
        private PaymentArticleDto _article;
        private PaymentDto prePayment;
        private List<int> paidFromReceiveChequeIds = new List<int>();
        private List<int> newFromReceiveChequeIds = new List<int>();
        private bool isEdit = false;
        private string _desc;
        private bool isBusy;
        
        
        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand<PaymentArticleDto> EditArticleCommand { get; set; }
        public DelegateCommand<PaymentArticleDto> RemoveCommand { get; set; }
        #endregion
        
    }
}
