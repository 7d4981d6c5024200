using System;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Exchequer.Main.ViewModels
{
    // The filter of the receipt and payment lists: returns "request" (ExFindRequest) with OK.
    // Empty fields leave their criterion out.
    class ExFilterDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private bool isPayment;

        public string FromDate { get; set; }
        public string UntilDate { get; set; }
        public int? FromNum { get; set; }
        public int? UntilNum { get; set; }
        public string ChequeNumber { get; set; }
        public string TxDesc { get; set; }
        public string ArticleDesc { get; set; }
        public DelegateCommand SubmitCommand { get; }

        public ExFilterDViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            DateTime? from, until;
            try
            {
                from = string.IsNullOrWhiteSpace(FromDate) ? null : PersianDateTime.Parse(FromDate).ToDateTime();
                until = string.IsNullOrWhiteSpace(UntilDate) ? null : PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }
            var request = new ExFindRequest
            {
                FromDate = from, UntilDate = until, FromNum = FromNum, UntilNum = UntilNum,
                ChequeNumber = string.IsNullOrWhiteSpace(ChequeNumber) ? null : ChequeNumber.Trim(),
                TxDesc = string.IsNullOrWhiteSpace(TxDesc) ? null : TxDesc,
                ArticleDesc = string.IsNullOrWhiteSpace(ArticleDesc) ? null : ArticleDesc
            };
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, new DialogParameters { { "request", request } }));
        }

        public string Title => isPayment ? "فیلتر پرداخت ها" : "فیلتر دریافت ها";
        public event Action<IDialogResult> RequestClose;
        public bool CanCloseDialog() => true;
        public void OnDialogClosed() { }
        public void OnDialogOpened(IDialogParameters parameters) => isPayment = parameters.ContainsKey("isPayment");
    }
}
