/*
 * Dialog that lists the platform's payments beside the articles of one accounting payment.
 * OnDialogOpened reads the "payment" parameter and fetches platform payments for
 * payment.Payment.Date. It appends those payments, ordered by Serial, to ArgonPayments. It then
 * loads every referenced person in one repository call and adds one entry per article, ordered by
 * PeygiriNum, to VelviriaPayments.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    class PaymentCompareDViewModel : BindableBase, Prism.Services.Dialogs.IDialogAware
    {

        public System.Collections.ObjectModel.ObservableCollection<ArgonTransactionData> ArgonPayments { get; set; } = new();
        public System.Collections.ObjectModel.ObservableCollection<ArgonTransactionData> VelviriaPayments { get; set; } = new();

        private readonly IArgonService argonService;
        private readonly Prism.Services.Dialogs.IDialogService dialogService;
        private readonly IArgonRepo repo;

        public PaymentCompareDViewModel(IArgonService argonService, Prism.Services.Dialogs.IDialogService dialogService, IArgonRepo repo)
        {
            this.argonService = argonService;
            this.dialogService = dialogService;
            this.repo = repo;
        }

        public string Title => $"مقایسه تراکنش پلتفرم و نرم افزار حسابداری";

        public event Action<Prism.Services.Dialogs.IDialogResult> RequestClose;

        private Models.Dtos.Exchequer.PaymentDto payment;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public async void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            payment = parameters.GetValue<Models.Dtos.Exchequer.PaymentDto>("payment");

            // The platform is queried by the payment date alone, not per article.
            var response = await argonService.GetPayments(payment.Payment.Date);

            // A null response and a non-success status are handled separately; only the second
            // shows the platform's message.
            if (response == null)
            {
                dialogService.ShowMessageDialog("هشدار", "خطا در دریافت اطلاعات از پلتفرم");
                return;
            }

            if (response.Status != Models.Dtos.Common.Response.ResponseStatus.Success)
            {
                dialogService.ShowMessageDialog("هشدار", "خطا: " + response.Message);
                return;
            }

            // Platform rows are sorted by Serial while local rows are sorted by PeygiriNum.
            ArgonPayments.AddRange(response.Payload.OrderBy(a => a.Serial));

            // Articles without a PersonId are filtered out first, so the "?? throw" only unwraps
            // the nullable id and does not fire.
            var persons = await repo.GetPersons(payment.Articles.Where(a => a.PaymentArticle.PersonId != null).Select(a => a.PaymentArticle.PersonId ?? throw new()));

            foreach (var article in payment.Articles.OrderBy(a => a.PaymentArticle.PeygiriNum))
            {
                // An article with no PersonId, or whose person was not returned, gets a null
                // person, and its person fields become empty strings.
                var person = persons.FirstOrDefault(a => a.FloatItemId == article.PaymentArticle.PersonId);

                // The amount uses N0 formatting, so it shows as a rounded, digit-grouped whole
                // number.
                var datas = new List<ArgonTransactionField>()
                    {
                        new("تاریخ", payment.Date),
                        new("کد ملی شخص", person?.NationalCode ?? ""),
                        new("نام شخص", person?.FloatItem?.Name ?? ""),
                        new("مبلغ", string.Format("{0:N0}", article.PaymentArticle.Price)),
                        new("شماره موبایل شخص", person?.Mobile ?? ""),
                    };

                // Each entry carries the article's PeygiriNum alongside its fields.
                VelviriaPayments.Add(new(datas, article.PaymentArticle.PeygiriNum));
            }
        }

        string FormatValue(ArgonTransactionField a)
        {
            return a.Key.Contains("قیمت")
                ? string.Format("{0:N0}", a.Value)
                : a.Value;
        }
    }
}
