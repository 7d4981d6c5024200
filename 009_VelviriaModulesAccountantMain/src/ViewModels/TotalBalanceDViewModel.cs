/*
 * Builds and shows a total balance report. Submit turns MonthIndex into the three flags
 * hasOpenning, hasPL and hasClosing and fetches balance rows from the account service. The rows
 * are ordered so that those with debit totals (TotalBed) come first, then those with credit totals
 * (TotalBes), each group by account code. A Stimulsoft report is then shown with company name,
 * date, a report index and the TotalBed sum written in Persian words.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Dtos.Accountant;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    class TotalBalanceDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly IAccountService accountService;

        private int monthIndex;
        private string reportIndex;
        public string ReportIndex { get => reportIndex; set => SetProperty(ref reportIndex, value); }
        public int MonthIndex { get => monthIndex; set => SetProperty(ref monthIndex, value); }
        public DelegateCommand SubmitCommand { get; set; }
        public TotalBalanceDViewModel(IDialogService dialogService, IAccountService accountService)
        {
            this.dialogService = dialogService;
            this.accountService = accountService;
            this.SubmitCommand = new DelegateCommand(Submit);
        }
        /// <summary>
        /// At most one flag is true: MonthIndex 0 sets hasOpenning, 13 sets hasPL and 14 sets
        /// hasClosing. Any other value, e.g. 5, passes all three as false.
        /// </summary>
        bool hasOpenning, hasPL, hasClosing;
        async void Submit()
        {
            hasOpenning = MonthIndex == 0;
            hasClosing = MonthIndex == 14;
            hasPL = MonthIndex == 13;
            var balance = await accountService.GetTotalBalance(MonthIndex, hasOpenning, hasPL, hasClosing);



            // A row with both TotalBed and TotalBes above zero lands in both lists, so it appears
            // twice in the report.
            var bedRows = balance
                   .Where(a => a.TotalBed > 0)
                   .OrderBy(a => a.AccountCode)
                   .ToList();
            var besRows = balance
                .Where(a => a.TotalBes > 0)
                   .OrderBy(a => a.AccountCode)
                   .ToList();

            var tol = new List<TotalBalanceDto>();
            tol.AddRange(bedRows);
            tol.AddRange(besRows);
            // Rows whose totals are both at most 1 are dropped. For example, TotalBed 0.5 with
            // TotalBes 0 passes the first filter but is removed here.
            tol = tol.Where(a => a.TotalBed > 1 || a.TotalBes > 1).ToList();

            StiReport report = new StiReport();
            // The sum runs over every row returned by the service, not over the filtered list, so
            // rows dropped above still count toward the total.
            var remain = balance.Sum(a => a.TotalBed);
            var remainPersian = HumanReadableInteger.NumberToText(remain, Language.Persian);
            report.Load("Reports/TotalBalanceReport.mrt");
            // The index shown is ReportIndex followed by the one-based month number, e.g.
            // ReportIndex "A" with MonthIndex 0 gives "A - 1".
            report.Dictionary.Variables["ReportIndex"].Value = string.Format("{0} - {1}", ReportIndex, MonthIndex + 1);
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi();
            report.Dictionary.Variables["RemainPersianValue"].Value = remainPersian;
            // The filtered, ordered list is the report's data source under the name "Items".
            report.RegBusinessObject("Items", tol);
            report.ShowWithWpf();
        }

        public string Title => "گزارش سرجمع";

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
