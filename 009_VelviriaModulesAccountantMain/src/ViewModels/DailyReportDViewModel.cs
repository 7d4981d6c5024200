/*
 * Dialog that takes a date range as Persian date strings and shows the daily report for that
 * range. Submit parses both dates, asks the account service for the report data, and opens it in a
 * Stimulsoft viewer. The dialog stays open afterwards, because none of the shown code raises
 * RequestClose.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class DailyReportDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly IAccountService accountService;
        public DelegateCommand SubmitCommand { get; set; }

        /// <summary>
        /// Both bounds default to the fiscal year in ConstValues.SaleMali; a missing bound becomes
        /// default(DateTime) through GetValueOrDefault and is shown as its short date string.
        /// </summary>
        public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string UntilDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();

        public DailyReportDViewModel(
            IDialogService dialogService,
            IAccountService accountService)
        {
            SubmitCommand = new DelegateCommand(Submit);

            this.dialogService = dialogService;
            this.accountService = accountService;
        }

        private async void Submit()
        {
            DateTime from, until;
            try
            {
                // If either string fails to parse, the bare catch shows a warning and no report is
                // requested.
                from = PersianDateTime.Parse(FromDate).ToDateTime();
                until = PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ بدرستی انتخاب نشده است");
                return;
            }

            var result = await accountService.GetDailyReport(from, until);

            var report = new StiReport();
            var path = "Reports/AccDailyReport.mrt";
            report.Load(path);

            ((StiExpression)report.Dictionary.Variables["ReportDate"]).Value = DateTime.Now.ConvertMiladiToShamsi();
            ((StiExpression)report.Dictionary.Variables["CompanyName"]).Value = ConstValues.CompanyName;
            ((StiExpression)report.Dictionary.Variables["FromDate"]).Value = FromDate;
            ((StiExpression)report.Dictionary.Variables["UntilDate"]).Value = UntilDate;
            // The fetched rows are bound as the "Docs" business object that the report template
            // reads.
            report.RegBusinessObject("Docs", result);

            report.ShowWithWpf();
        }

        public string Title => "گزارش روزنامه";
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
