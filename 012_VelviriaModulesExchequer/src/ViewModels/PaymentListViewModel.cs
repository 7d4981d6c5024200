/*
 * Drives a payment list screen whose commands either open Prism dialogs, navigate the
 * "ContentRegion" region, or call the exchequer service. Paged rows come from GetPayments and
 * GetPaymentsCount, and both read the shared filterRequest. Filter replaces that request when its
 * dialog returns OK and then executes RefreshCommand, which only raises a "RefreshFactors" change
 * notification. Removal checks the status history of every attached cheque before asking for
 * confirmation. Printing builds one Stimulsoft report that holds a sub-report per person, and
 * cheque printing first checks that the company has the Payment feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using MD.PersianDateTime;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;


namespace Velviria.Modules.Exchequer.ViewModels
{
    internal class PaymentListViewModel : ViewModelBase, INavigationAware
    {

        private PaymentDto? _Payment;
        private readonly IExchequerService exchequerService;
        private readonly ISharedAccountService accountService;
        private readonly IRegionManager regionManager;
        private readonly IDialogService dialogService;
        private readonly ISharedSmsService sharedSmsService;

        public PaymentDto? Payment
        {
            get => _Payment;
            set => SetProperty(ref _Payment, value);
        }

        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<PaymentDto?> EditCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand<PaymentDto?> PrintCommand { get; set; }
        public DelegateCommand<PaymentDto?> RemoveCommand { get; set; }
        public DelegateCommand<PaymentDto?> OpenDocCommand { get; set; }
        public DelegateCommand<PaymentDto?> PrintCheckCommand { get; set; }
        public DelegateCommand<PaymentDto?> PaymentOrderCommand { get; set; }
        public DelegateCommand FilterCommand { get; set; }

        /// <summary>
        /// Shared by GetPaymentsCount and GetPayments, so the count and the page always use the
        /// same filter; Filter replaces the whole object rather than editing it.
        /// </summary>
        private ExFindRequest filterRequest = new();
        /// <summary>
        /// One list instance is reused by every GetPayments call, which clears and refills it, so
        /// the caller always receives this same object.
        /// </summary>
        private List<PaymentDto?> payments = new();
        public PaymentListViewModel(IExchequerService exchequerService, ISharedAccountService accountService, IRegionManager regionManager, IDialogService dialogService, ISharedSmsService sharedSmsService)
        {
            RefreshCommand = new DelegateCommand(Refresh);
            EditCommand = new DelegateCommand<PaymentDto?>(Edit);
            PrintCommand = new DelegateCommand<PaymentDto?>(Print);
            RemoveCommand = new DelegateCommand<PaymentDto?>(Remove);
            AddCommand = new DelegateCommand(Add);
            OpenDocCommand = new DelegateCommand<PaymentDto?>(OpenDoc);
            PrintCheckCommand = new DelegateCommand<PaymentDto?>(PrintCheck);
            PaymentOrderCommand = new DelegateCommand<PaymentDto?>(PaymentOrder);
            FilterCommand = new DelegateCommand(Filter);

            Title = "لیست پرداخت ها";
            this.exchequerService = exchequerService;
            this.accountService = accountService;
            this.regionManager = regionManager;
            this.dialogService = dialogService;
            this.sharedSmsService = sharedSmsService;
        }

        /// <summary>
        /// Opens the filter dialog in payment mode ("isPayment" true). Only an OK result replaces
        /// filterRequest with the dialog's "request" value and triggers a refresh; any other result
        /// keeps the previous filter.
        /// </summary>
        private void Filter()
        {
            DialogParameters parameters = new DialogParameters { { "isPayment", true } };
            dialogService.ShowDialog("ExFilterDView", parameters, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    filterRequest = r.Parameters.GetValue<ExFindRequest>("request");
                    RefreshCommand.Execute();
                }

            });
        }

        /// <summary>
        /// Reuses the cheque print dialog with "isOrder" set, and passes the row even when it is
        /// null; no result callback is handled.
        /// </summary>
        private void PaymentOrder(PaymentDto? dto)
        {
            DialogParameters parameters = new DialogParameters { { "payment", dto }, { "isOrder", true } };
            dialogService.ShowDialog("CheckPrintDView", parameters, null);
        }

        /// <summary>
        /// The feature check runs before the null check, so a user without the Payment feature sees
        /// the warning even when no row is supplied.
        /// </summary>
        private async void PrintCheck(PaymentDto? payment)
        {
            var hasAccess = await sharedSmsService.HasCompanyFeature(ConstValues.CompanyName, FeatureTypes.Payment);

            if (!hasAccess.Payload)
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                return;
            }

            if (payment == null) return;

            DialogParameters parameters = new DialogParameters { { "payment", payment } };
            dialogService.ShowDialog("CheckPrintDView", parameters, null);
        }



        private Guid GetGuid(string companyName)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            byte[] sElleitedGuid = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(companyName.Trim()));
            return new Guid(sElleitedGuid);
        }

        private void Add()
        {
            regionManager.RequestNavigate("ContentRegion", "PaymentView");
        }

        /// <summary>
        /// Finds the accounting document that references this payment's Id. If one exists, it opens
        /// AddDocView in edit mode keyed by that document's UId; otherwise it shows a warning and
        /// stays on the list.
        /// </summary>
        private void OpenDoc(PaymentDto? payment)
        {
            if (payment == null) return;

            var doc = accountService.GetDocFromReference(DocReferenceTypes.Payment, payment.Payment.Id);

            if (doc == null)
            {
                dialogService.ShowMessageDialog("هشدار", "سند فاکتور یافت نشد");
                return;
            }

            var parameters = new NavigationParameters
            {
                { "isEdit", true },
                { "docUId", doc.UId }
            };

            regionManager.RequestNavigate("ContentRegion", "AddDocView", parameters);
        }

        /// <summary>
        /// Deletion is blocked when any cheque article (ChequeId greater than 0) has a status other
        /// than Create, checked one cheque at a time with an awaited call each. A payment with no
        /// cheque articles goes straight to confirmation.
        /// </summary>
        private async void Remove(PaymentDto? obj)
        {
            if (obj == null) return;

            var articles = obj.Payment.PaymentArticles.Where(a => a.ChequeId > 0);

            foreach (var cheq in articles.Select(a => a.Cheque))
            {


                var statuses = await exchequerService.GetSimpleChequeStatuses(cheq.Id);

                if (statuses.Any(a => a.ChequeStatus != ChequeStatuses.Create))
                {
                    dialogService.ShowMessageDialog("هشدار", "این پرداخت حاوی چک یا چک هایی است که منتقل شده اند. لذا امکان حذف وجود ندارد");
                    return;
                }
            }



            // Removal, refresh and the success message run only inside the callback, after the
            // confirmation dialog closes with a Yes result.
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این پرداخت اطمینان دارید؟", DialogButton.OKCancel, async (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    await exchequerService.RemovePayment(obj.Payment);

                    RefreshCommand.Execute();
                    dialogService.ShowMessageDialog("پیغام", "پرداخت با موفقیت حذف شد");
                }
            });


        }

        /// <summary>
        /// Produces a single preview that holds one sub-report per person on the payment, each
        /// loaded fresh from the same template.
        /// </summary>
        private async void Print(PaymentDto? obj)
        {
            if (obj == null) return;

            var reportFile = "Reports/Pardakht.mrt";

            List<StiReport> reports = new();

            // Received cheques referenced by articles are fetched in one call, so the row mapping
            // below can look up their bank name, number and receipt date by Id.
            var fromReceiveCheques = await exchequerService.GetCheques(obj.Articles
                .Where(a => a.PaymentArticle.ReceivedChequeId.HasValue)
                .Select(x => x.PaymentArticle.ReceivedChequeId.Value)
                .ToList()
            );




            // Groups by PersonId. For example, three articles where two belong to person A and one
            // to person B give two groups and therefore two sub-reports.
            var allArticles = obj.Payment.PaymentArticles.GroupBy(a => a.PersonId).Select(a => a.ToList()).ToList();
            foreach (var articles in allArticles)
            {
                var report = new StiReport();

                report.Load(reportFile);

                report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
                report.Dictionary.Variables["UId"].Value = obj.Payment.UId.ToString();
                report.Dictionary.Variables["Date"].Value = obj.Date;
                report.Dictionary.Variables["CustomerName"].Value = articles.FirstOrDefault()?.Person?.Name;
                // The amount in words is the group total. For example, person A with articles of
                // 1,500,000 and 500,000 gets the text for 2,000,000 followed by " ریال".
                report.Dictionary.Variables["PriceToWord"].Value = NumberToWordsLib.HumanReadableInteger.NumberToText(articles.Sum(a => a.Price), NumberToWordsLib.Language.Arabic) + " ریال";
                report.Dictionary.Variables["Des"].Value = obj.Payment.Desc;


                // For an article that reuses a received cheque, the bank, number and date come
                // from the fetched cheque, with its Gregorian receipt date converted to Shamsi.
                // Any other article uses its own Bank, ChequeNumber and ChqueDate values.
                report.RegBusinessObject("Items", articles.Select(a => new PaymentArticleDto { PaymentArticle = a }).Select(a => new
                {
                    BankName = a.PaymentArticle.ReceivedChequeId.HasValue ? fromReceiveCheques.FirstOrDefault(x => x.Id == a.PaymentArticle.ReceivedChequeId)?.BankName : a.Bank,
                    ChequeNumber = a.PaymentArticle.ReceivedChequeId.HasValue ? fromReceiveCheques.FirstOrDefault(x => x.Id == a.PaymentArticle.ReceivedChequeId)?.Number : a.ChequeNumber,
                    Summ = a.PaymentArticle.Price.ToString(),
                    OperationDate = !a.PaymentArticle.ReceivedChequeId.HasValue ? a.ChqueDate : fromReceiveCheques.FirstOrDefault(x => x.Id == a.PaymentArticle.ReceivedChequeId)?.ReceiptDate.ConvertMiladiToShamsi(),
                    Trans =a.PaymentType,
                    BankAccountNumber=a.PaymentArticle.Bank?.AcountNumber,
                   
                }));

                reports.Add(report);
            }


            // The container report only gathers the per-person reports as sub-reports and is then
            // rendered and shown in the WPF viewer.
            var mainReport = new StiReport();
            foreach (var rp in reports)
                mainReport.SubReports.Add(rp);
            mainReport.RenderWithWpf();
            mainReport.ShowWithWpf();

        }





        /// <summary>
        /// Returns the linked cheque's bank name only for cheque-type articles, and an empty string
        /// for any other payment type.
        /// </summary>
        private string GetBankName(PaymentArticleDto a)
        {
            if (a.PaymentArticle.PaymentType == PaymentTypes.Cheque)
                return a.PaymentArticle.Cheque.BankName;

            return "";
        }



        /// <summary>
        /// Navigates to the same PaymentView that Add uses, but passes the row as "payment" so that
        /// view can load it.
        /// </summary>
        private void Edit(PaymentDto? obj)
        {
            if (obj == null) return;

            var param = new NavigationParameters()
            {
                { "payment", obj }
            };
            regionManager.RequestNavigate("ContentRegion", "PaymentView", param);
        }

        /// <summary>
        /// Loads nothing itself; it only raises a change notification named "RefreshFactors" for
        /// whatever listens on this view model.
        /// </summary>
        private void Refresh()
        {
            RaisePropertyChanged("RefreshFactors");
        }

        public override bool IsRepeat => false;

        /// <summary>
        /// Returning true lets Prism reuse this instance whenever PaymentListView is requested
        /// again, so the current filter survives navigation.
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
        /// Reads the same filterRequest as GetPayments, including any Skip and Take values that the
        /// last page request left on it.
        /// </summary>
        internal int GetPaymentsCount()
        {

            return exchequerService.GetPaymentsCount(filterRequest);
        }

        /// <summary>
        /// Blocks the caller through AsyncHelpers.RunSync while the service call completes, then
        /// copies the result into the shared payments list.
        /// </summary>
        internal IEnumerable<PaymentDto?> GetPayments(int skip, int take)
        {
            var tempPayments = AsyncHelpers.RunSync(async () =>
            {
                if (filterRequest != null)
                {
                    // These lines overwrite paging on the shared filter object, so the filter's
                    // criteria persist across pages while only the window moves.
                    filterRequest.Skip = skip;
                    filterRequest.Take = take;
                    return await exchequerService.GetPayments(filterRequest);
                }
                else
                {
                    // Used when the filter dialog returned no request: it fetches the page without
                    // any criteria.
                    return await exchequerService.GetPayments(new ExFindRequest() { Skip = skip, Take = take });
                }
            });

            payments.Clear();
            payments.AddRange(tempPayments);

            return payments;
        }
    }
}
