/*
 * Dialog that lists one platform transaction beside the matching accounting document.
 * OnDialogOpened reads the "doc" parameter and picks Hedging or Arbitrage from the document
 * subject. It fetches the platform transaction by the Serial parsed as a Guid and appends its
 * fields to ArgonTransactionFields. It then builds the local side from the document and from the
 * person tied to its first float article, appending that to FactorTransactionFields.
 */
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Mapster;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    class DocCompareDViewModel : BindableBase, IDialogAware
    {

        /// <summary>
        /// Platform-side key/value pairs, appended once the transaction is fetched.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ArgonTransactionField> ArgonTransactionFields { get; set; } = new ();

        public System.Collections.ObjectModel.ObservableCollection<ArgonTransactionField> FactorTransactionFields { get; set; } = new ();

        private readonly IArgonService argonService;
        private readonly IDialogService dialogService;
        private readonly IArgonRepo repo;

        public DocCompareDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo repo)
        {
            this.argonService = argonService;
            this.dialogService = dialogService;
            this.repo = repo;
        }

        public string Title => $"مقایسه تراکنش پلتفرم و نرم افزار حسابداری";

        public event Action<IDialogResult> RequestClose;

        private DocDto doc;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        /// <summary>
        /// Guid.Parse throws if Serial is not a Guid, and nothing here catches it.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            doc = parameters.GetValue<DocDto>("doc");
            // Only an exact match of that subject text selects Hedging; any other subject maps to
            // Arbitrage.
            var txType = doc.Doc.Subject == "هجینگ" ? TxTypes.Hedging : TxTypes.Arbitrage;     
            var response = await argonService.GetTransaction(Guid.Parse(doc.Doc.Serial), txType);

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

            ArgonTransactionFields.AddRange(response.Payload.Data);

            // Takes the first child holding float articles and the FloatItemId of its first
            // article; First throws if no child has any.
            var floatItemId = doc.Doc.Children.Where(a => a.FloatDocArticles.Any()).Select(a => a.FloatDocArticles.First().FloatItemId).First();
            var floatPerson = await repo.GetPerson(floatItemId);

            // floatPerson may be null, so each person field falls back to an empty string; the
            // commission uses N0, e.g. 1234567.8 shows as 1,234,568 under an en-US culture.
            var factorDatas = new List<ArgonTransactionField>()
            {
                new("شناسه تراکنش", doc.Doc.Serial),
                new("تاریخ", doc.PersianDocDate),
                new("مبلغ کمیسیون", string.Format("{0:N0}", doc.TotalAmount)),

                new("شماره موبایل فرد", floatPerson?.Mobile ?? string.Empty),
                new("کد ملی فرد", floatPerson?.NationalCode ?? string.Empty),
                new("نام فرد", floatPerson?.FloatItem?.Name ?? string.Empty),
            };

            FactorTransactionFields.AddRange(factorDatas);
        }

        string FormatValue(ArgonTransactionField a)
        {
            return a.Key.Contains("قیمت")
                ? string.Format("{0:N0}", a.Value)
                : a.Value;
        }

    }
}
