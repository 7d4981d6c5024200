/*
 * A dialog view model that records a transfer between two banks as one accounting document. The
 * banks are loaded when the dialog opens. Any change to the date, the banks or the amount rewrites
 * Desc. Submit checks the input, builds a document with two equal articles, saves it through
 * sharedAccountService.AddDoc, and closes the dialog with OK.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Exchequer.Main.ViewModels
{
    class BankToBankDViewModel : BindableBase, IDialogAware
    {
        readonly IDialogService dialogService;
        private readonly Data.Service.Contracts.IExchequerService exchequerService;
        private readonly ISharedAccountService sharedAccountService;

        /// <summary>
        /// The initial text is today's date in the current culture's short date format. Submit
        /// later reads it with PersianDateTime.Parse.
        /// </summary>
        string date = DateTime.Now.ToShortDateString();
        ExBanks sourceBank;
        ExBanks desBank;
        decimal amount;
        string desc;

        public string Date { get => date; set => SetProperty(ref date, value); }
        public ExBanks SourceBank { get => sourceBank; set => SetProperty(ref sourceBank, value); }
        public ExBanks DesBank { get => desBank; set => SetProperty(ref desBank, value); }
        public decimal Amount { get => amount; set => SetProperty(ref amount, value); }
        public string Desc { get => desc; set => SetProperty(ref desc, value); }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<ExBanks> Banks { get; set; } = new ObservableCollection<ExBanks>();

        public BankToBankDViewModel(IDialogService dialogService,Data.Service.Contracts.IExchequerService exchequerService, ISharedAccountService sharedAccountService)
        {
            this.SubmitCommand = new DelegateCommand(Submit);
            this.dialogService = dialogService;
            this.exchequerService = exchequerService;
            this.sharedAccountService = sharedAccountService;

            // This subscription to its own PropertyChanged is what keeps Desc in step with the
            // other fields.
            this.PropertyChanged += BankToBankDViewModel_PropertyChanged;
        }

        private void BankToBankDViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Skipping "Desc" stops the assignment below from re-entering this handler without
            // end. Any hand edit to Desc is overwritten by the next change to another property.
            if (e.PropertyName != "Desc")
            {
                // A null bank shows as an empty name. For example, Amount 1500000 prints as
                // "1,500,000" under a culture that uses comma group separators.
                this.Desc = $"انتقال مبلغ {Amount:N0} ریال از بانک {SourceBank?.Name} به بانک {DesBank?.Name} در تاریخ {Date}";
            }
        }

        void Submit()
        {
            // check datetime
            DateTime dt;
            // Any parse exception shows the date-format warning and stops before the other checks
            // run.
            try
            {
                dt = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }
            // Zero and negative amounts are rejected the same way as a missing bank.
            if (SourceBank == null || DesBank == null || Amount <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            // generate a doc for this transfer
            var docUid = sharedAccountService.GetLatestDocUId();

            // trans doc container
            var doc = new AccDocs()
            {
                Cat = Models.Enums.Entities.DocCats.انتقال,
                Subject = "بین بانکی",
                Desc = Desc,
                DocDate = dt,
                SaleMaliId = ConstValues.SaleMali.Id,
                UId = docUid + 1,
                UserId = ConstValues.User.Id

            };

            // The document's UId is the latest one plus one, so if GetLatestDocUId returns 57 the
            // new document gets 58. Both articles carry the same Amount, so the document balances:
            // the source bank account is credited in row 2 and the destination is debited in row
            // 1.
            doc.Children = new System.Collections.Generic.List<AccDocArticles>
            {
                // bes bedehkar
                new AccDocArticles()
                {
                    AccountId=SourceBank.BankAccountId,
                    Amount=Amount,
                    Desc="بابت انتقال به بانک "+DesBank.Name,
                    Row=2,
                    Type=Models.Enums.Entities.ArticleNature.بستانکار,
                    UserId=ConstValues.User.Id
                },
                new AccDocArticles()
                {
                    AccountId=DesBank.BankAccountId,
                    Amount=Amount,
                    Desc="بابت انتقال از بانک "+SourceBank.Name,
                    Row=1,
                    Type=Models.Enums.Entities.ArticleNature.بدهکار,
                    UserId=ConstValues.User.Id
                },

            };

            // add doc
            doc = sharedAccountService.AddDoc(doc);

            // Shown only after AddDoc returns.
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
            // Closing with ButtonResult.OK tells the opener that a document was saved.
            RequestClose.Invoke(new DialogResult(ButtonResult.OK));


        }

        #region IDialogAware
        public string Title => "فرایند انتقال پول بین بانکهای تعریف شده";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// async void: the banks are appended to Banks only after GetBanks completes, so the list
        /// can be briefly empty after the dialog opens.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            this.Banks.AddRange(await exchequerService.GetBanks());
        }
        #endregion
    }
}
