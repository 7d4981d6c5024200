/*
 * A dialog that polls the tax service for the status of invoices and writes each step as a line in
 * Logs. The caller passes a map under "references" and an ITaxApis under "taxApi", and
 * OnDialogOpened stores both before polling starts. Each round waits, fetches statuses for all
 * reference numbers with retries, and matches every entry to its result by ReferenceNumber. It
 * logs a missing result, an IN_PROGRESS state, or a final status with error messages parsed from
 * the result's JSON Data. If any entry was IN_PROGRESS, the whole round runs again for every
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Text.Json;
using TaxCollectData.Library.Abstraction;
using TaxCollectData.Library.Dto.Content;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class TaxCheckStatusDViewModel : BindableBase, IDialogAware
    {
        private readonly ITaxService taxService;
        /// <summary>
        /// Supplied through dialog parameters rather than the constructor, so it is null until
        /// OnDialogOpened.
        /// </summary>
        private ITaxApis taxApi;

        public ObservableCollection<LogModel> Logs { get; set; } = [];
        public record LogModel(string Message);

        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public TaxCheckStatusDViewModel(ITaxService taxService)
        {
            this.taxService = taxService;
        }

        public string Title => "بررسی وضعیت صورتحساب";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The key is the identifier shown in log lines. The value is the reference number sent to
        /// the service and compared with ReferenceNumber.
        /// </summary>
        private Dictionary<int, string> referenceIds = new Dictionary<int, string>();

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Both parameters must be read before polling starts, because GetResult uses them on every
        /// attempt.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            referenceIds = parameters.GetValue<Dictionary<int, string>>("references");
            taxApi = parameters.GetValue<ITaxApis>("taxApi");
            await StartGetStatusProcess();
        }

        private async Task StartGetStatusProcess()
        {
            IsBusy = true;
            Logs.Add(new LogModel("شروع فرایند دریافت وضعیت"));
            var result = new List<InquiryResultModel>();
            result = await GetResult();
            Logs.Add(new LogModel("وضعیت فاکتور ها با موفقیت دریافت شد"));

            var isAnyInProgress = false;

            foreach (var reference in referenceIds)
            {
                Logs.Add(new LogModel($"دریافت وضعیت فاکتور {reference.Key} "));
                // If several results share a reference number, the first one is used. No match is
                // logged as an error, and the loop moves on.
                var current = result.FirstOrDefault(a => a.ReferenceNumber == reference.Value);
                if (current == null)
                {
                    Logs.Add(new LogModel("خطا در دریافت وضعیت فاکتور"));
                    continue;
                }

                if (current.Status == "IN_PROGRESS")
                {
                    Logs.Add(new LogModel("فاکتور در وضعیت انتظار قرار دارد."));
                    isAnyInProgress = true;
                    continue;
                }

                // The options are case-insensitive, so the lowercase record parameters match the
                // JSON property names whatever their casing.
                var jsonMessage = current.Data.ToString();
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                };
                var response = JsonSerializer.Deserialize<InternalInquiryResultModel>(jsonMessage, options);
                if (response == null)
                {
                    return;
                }

                var messages = "\n";
                // Error messages are joined with newlines. A null error list gives an empty
                // string, and warnings and success are not logged.
                var errorMessages = string.Join(messages, response.error?.Select(x => x.message) ?? Enumerable.Empty<string>());

                Logs.Add(new LogModel("وضعیت فاکتور: "+ current.Status+ " "+ errorMessages));
            }

            // The nested call queries every reference again, logs its own completion line and
            // clears IsBusy. For example, one in-progress round followed by a finished round logs
            // the completion line twice.
            if (isAnyInProgress)
            {
                await StartGetStatusProcess();
            }

            Logs.Add(new LogModel("عملیات با موفقیت به اتمام رسید"));
            IsBusy = false;
        }

        /// <summary>
        /// Waits 10 seconds, then makes up to three attempts. An exception adds a one-second pause,
        /// while a null or empty response retries at once.
        /// </summary>
        private async Task<List<InquiryResultModel>> GetResult()
        {
            Logs.Add(new LogModel("در حال ایجاد تاخیر 10 ثانیه"));
            await Task.Delay(TimeSpan.FromSeconds(10));
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    var response = await taxService.GetInvoiceStatus(referenceIds.Values.ToList(), taxApi);
                    if (response != null && response.Any())
                        return response;
                }
                catch
                {
                    await Task.Delay(1000);
                }
            }

            // After three failed attempts an empty list comes back, so every reference is logged
            // as an error.
            return Enumerable.Empty<InquiryResultModel>().ToList();
        }

        /// <summary>
        /// These records mirror the JSON in InquiryResultModel.Data for finished invoices.
        /// </summary>
        private record InternalInquiryResultModel(
            List<InternalMessageModel> error,
            List<InternalMessageModel> warning,
            bool success
        );

        private record InternalMessageModel(string code, string message);
    }
}
