/*
 * Dialog view model for browsing the status history of one cheque. When the dialog opens it
 * fetches every cheque and lists their numbers. Setting Number selects the matching cheque, Load
 * fetches that cheque's statuses, and a selected status can then be reprinted through a Stimulsoft
 * report or have its linked document opened in the content region. Choosing a different cheque
 * clears the loaded statuses and the selected status, so Load has to run again after each new
 * pick. Number and the report's previous-status label both depend on data loaded earlier: cheques
 * from OnDialogOpened and Statuses from Load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
// ReSharper disable StringLiteralTypo
// ReSharper disable IdentifierTypo

namespace Velviria.Modules.Exchequer.ViewModels
{
    internal class ChequeHistoryDViewModel : BindableBase,IDialogAware
    {
        #region Properties

        /*--------------------Properties----------------------*/
        
        private IEnumerable<ChequeDto> cheques;
        
        private ChequeDto cheque;

        public ChequeDto Cheque
        {
            get => cheque;
            set
            {
                // A different cheque drops the history and selection loaded for the previous one.
                if (SetProperty(ref cheque, value))
                {
                    Statuses.Clear();
                    Status = null;
                }
            }
        }

        public ChequeStatusDto Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        public ObservableCollection<string> Numbers { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<ChequeStatusDto> Statuses { get; set; } = new ObservableCollection<ChequeStatusDto>();

        /*--------------------Commands----------------------*/

        public DelegateCommand LoadCommand { get; set; }
        public DelegateCommand RePrintCommand { get; set; }
        public DelegateCommand OpenDocCommand { get; set; }
        
        /*---------------------Fields-------------------------*/

        private string number;
        private readonly IExchequerService exchequerService;
        private readonly ISharedAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IRegionManager regionManager;
        private ChequeStatusDto status;

        public string Number
        {
            get => number;
            set
            {
                SetProperty(ref number, value);
                if (string.IsNullOrEmpty(value))
                    return;
                // Requires cheques to have been filled by OnDialogOpened. A number with no match
                // leaves the previous Cheque selected, and when several cheques share a number the
                // first one wins.
                if (cheques.Any(a => a.Cheque.Number == value))
                    Cheque = cheques.First(a => a.Cheque.Number == value);
            }
        }
        #endregion

        public ChequeHistoryDViewModel(IExchequerService exchequerService,ISharedAccountService accountService,IDialogService dialogService,IRegionManager regionManager)
        {
            this.exchequerService = exchequerService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.regionManager = regionManager;
            LoadCommand = new DelegateCommand(Load);
            RePrintCommand = new DelegateCommand(RePrint);
            OpenDocCommand = new DelegateCommand(OpenDoc);
        }

        private void OpenDoc()
        {
            if (Status == null)
                return;
            // Finds the document tied to this status through the ChequeStatus reference type and
            // the status record's Id; null means no document exists.
            var doc=accountService.GetDocFromReference(DocReferenceTypes.ChequeStatus, Status.ChequeStatus.Id);
            if (doc == null)
            {
                dialogService.ShowMessageDialog("هشدار", "سند یافت نشد");
                return;
            }
            // The document's UId and an isEdit flag go to AddDocView as navigation parameters.
            var navParam = new NavigationParameters
            {
                {"isEdit",true },
                {"docUId",doc.UId }
            };
            regionManager.RequestNavigate("ContentRegion", "AddDocView", navParam);
        }

        public void RePrint()
        {
            if (Status == null)
                return;
            // Packs the current cheque and the selected status into the tuple that PrintStatus
            // takes.
            PrintStatus((Cheque,Status));
        }
        private void PrintStatus((ChequeDto Cheque, ChequeStatusDto Status) printItems)
        {
            // The template path is relative, so it is resolved against the process's current
            // directory.
            var resFilePath = "Reports/TransferChequeReport.mrt";

            var reports = new List<StiReport>();

            var report1 = new StiReport();
            report1.Load(resFilePath);
            var (cheque, status) = printItems;
            // A Transfer status label appends the receiving person's name; any other status uses
            // its text, or an empty string when that text is null.
            report1.Dictionary.Variables["StatusName"].Value = status.ChequeStatus.ChequeStatus == ChequeStatuses.Transfer ? $"{status.Status} به {status.ChequeStatus.Person.Name}" : status.Status ?? "";
            report1.Dictionary.Variables["Date"].Value = status.Date;
            report1.Dictionary.Variables["ChequeUId"].Value = cheque.Cheque.UId.ToString();
            report1.Dictionary.Variables["ChequeNumber"].Value = cheque.Cheque.Number.ToString();
            report1.Dictionary.Variables["ChequeBankName"].Value = cheque.Cheque.BankName;
            report1.Dictionary.Variables["ChequePrice"].Value = cheque.Cheque.Price.ToString();
            // Uses the label of the step before this one in the cheque's history.
            report1.Dictionary.Variables["ChequeFromStatus"].Value = GetPrevoiusStatus(status.ChequeStatus.Row);
            reports.Add(report1);

            // The filled report is added as a subreport of an empty container report, which is
            // then rendered and shown in WPF.
            var report = new StiReport();

            foreach (var rep in reports)
                report.SubReports.Add(rep);
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }
        /// <summary>
        /// Row 2 maps to a fixed label instead of a lookup. For any other row it takes the loaded
        /// status whose Row is one less; for example, row 5 uses the status with Row 4. First
        /// throws InvalidOperationException when Statuses holds no such row.
        /// </summary>
        private string GetPrevoiusStatus(int row)
        {
            if (row == 2)
                return "دریافت شده";
            return Statuses.First(a => a.ChequeStatus.Row == (row - 1)).Status;
        }
        public async void Load()
        {
            // The first clear empties the list at once, including when no cheque is selected.
            Statuses.Clear();
            if (Cheque == null)
                return;
            var statuses = await exchequerService.GetChequeStatuses(Cheque.Cheque.Id);
            // Cleared again after the await, so the fetched statuses replace whatever the list
            // held when the fetch completed.
            Statuses.Clear();
            Statuses.AddRange(statuses);
        }

        public string Title => "تاریخچه چک";
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Runs on each opening: it reloads cheques and appends their numbers to Numbers.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            cheques=await exchequerService.GetSimpleCheques();
            Numbers.AddRange(cheques.Select(a=>a.Cheque.Number));
        }
    }
}
