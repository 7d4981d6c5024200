/*
 * Records a cost against a selected AccTankhah item as an automatic two-article accounting
 * document. OnDialogOpened fills the TankhahItems and PaymentMethods lists from the account
 * service, and the view binds the selection, date, amount and description to them. SubmitCommand
 * then validates those values, builds the document and passes it to the doc service. Checks run in
 * a fixed order (date format, then payment method, then the remaining fields), and the first
 * failure shows a warning dialog and stops. On success the dialog closes with a default
 * DialogResult.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    class TankhahCostDViewModel : BindableBase, IDialogAware
    {
        private readonly IAccountService accountService;
        private readonly IDialogService dialogService;
        private readonly IDocService docService;

        private string desc;
        private TankhahPaymentMethodDto paymentMethod;
        public TankhahPaymentMethodDto PaymentMethod { get => paymentMethod; set => SetProperty(ref paymentMethod, value); }
        /// <summary>
        /// The default is the current date as a culture-dependent short date string. Submit parses
        /// this text with PersianDateTime.Parse, so it must be in a form that parser accepts.
        /// </summary>
        private string date = DateTime.Now.ToShortDateString();
        public string Date { get => date; set => SetProperty(ref date, value); }
        /// <summary>
        /// Unlike the other inputs, Cost is a plain auto-property, so setting it raises no
        /// PropertyChanged. Submit reads it directly and rejects zero or negative values.
        /// </summary>
        public decimal Cost { get; set; }
        public string Desc { get => desc; set => SetProperty(ref desc, value); }
        private AccTankhah tankhahItem;
        private AccAccounts account;
        public AccTankhah TankhahItem { get => tankhahItem; set => SetProperty(ref tankhahItem, value); }
        public DelegateCommand SubmitCommand { get; set; }

        public ObservableCollection<AccTankhah> TankhahItems { get; set; } = new ObservableCollection<AccTankhah>();
        public ObservableCollection<DocArticleDto> Costs { get; set; } = new ObservableCollection<DocArticleDto>();
        public ObservableCollection<TankhahPaymentMethodDto> PaymentMethods { get; set; } = new ObservableCollection<TankhahPaymentMethodDto>();
        public TankhahCostDViewModel(IAccountService accountService, IDialogService dialogService, IDocService docService)
        {
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.docService = docService;
            this.SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            // This local hides the date field; the parsed DateTime becomes the document's DocDate.
            DateTime date;
            try
            {
                var dt = PersianToolkit.PersianDateTime.Parse(Date);
                date = dt.ToDateTime();
            }
            catch (Exception)
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            if (PaymentMethod == null)
            {
                dialogService.ShowMessageDialog("هشدار", "روش پرداخت انتخاب نشده است");
                return;
            }

            if (TankhahItem == null || string.IsNullOrEmpty(Desc) || Cost <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }
            var articles = new List<AccDocArticles>();
            // Row 1 posts the full Cost to the selected item's account with Type Bestankar.
            var article1 = new AccDocArticles
            {
                AccountId = TankhahItem.AccountId,
                Amount = Cost,
                CreatedAt = DateTime.Now,
                Desc = Desc,
                Row = 1,
                Type = ArticleNature.Bestankar,
                UserId = ConstValues.User.Id

            };
            var floatDocArticles = new List<FloatDocArticles>();
            // Float entries are copied from the payment method's Floats onto the second article
            // only. A null or empty Floats leaves an empty list.
            if (PaymentMethod.PaymentMethod.Floats != null && PaymentMethod.PaymentMethod.Floats.Any())
                floatDocArticles.AddRange(PaymentMethod.PaymentMethod.Floats.Select(a => new FloatDocArticles
                {
                    FloatItemId = a.FloatItemId,
                    FloatGroupId = a.FloatGroupId
                }));
            // Row 2 posts the same amount to the payment method's account with Type Bedehkar, so
            // the two rows balance. For example, Cost 500 puts 500 on each row.
            var article2 = new AccDocArticles
            {
                AccountId = PaymentMethod.PaymentMethod.AccountId,
                FloatDocArticles = floatDocArticles,
                Amount = Cost,
                CreatedAt = DateTime.Now,
                Desc = Desc,
                Row = 2,
                Type = ArticleNature.Bedehkar,
                UserId = ConstValues.User.Id
            };
            articles.Add(article1);
            articles.Add(article2);
            // The document is flagged IsAuto and gets the temporary status shown, plus the current
            // user and SaleMali ids.
            var doc = new AccDocs
            {
                UserId = ConstValues.User.Id,
                Cat = DocCats.دفترروزنامه,
                Children = articles,
                CreatedAt = DateTime.Now,
                Desc = Desc,
                DocDate = date,
                IsAuto = true,
                SaleMaliId = ConstValues.SaleMali.Id,
                UId = docService.GetLatestDocUId() + 1,
                Status = DocStatus.ثبت_موقت,
                Subject = "تنخواه"
            };

            docService.AddDoc(doc);

            // The result carries no parameters and the default ButtonResult.
            RequestClose(new DialogResult());
        }

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Items load first, then payment methods, one after the other. Lists are appended to only
        /// when the service returns rows and are not cleared first.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            var tankhahes = await accountService.GetTankhahItems();
            if (tankhahes.Any()) TankhahItems.AddRange(tankhahes);
            var paymentMethods = await accountService.GetTankhahPaymentMethods();
            if (paymentMethods.Any()) PaymentMethods.AddRange(paymentMethods);
        }
    }
}
