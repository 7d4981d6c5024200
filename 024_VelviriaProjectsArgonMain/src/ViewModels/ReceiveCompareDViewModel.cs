/*
 * Shows one accounting receive beside the platform's receives for the same date, so the two can be
 * compared by eye. When the dialog opens, it takes the ReceiveDto passed under "receive" and
 * fetches the platform list for that receive's Date. It then loads every person its articles
 * reference in a single repository call and builds one row per article. Each row holds the date,
 * national code, name, price with group separators and mobile, and is tagged with the article's
 * PeygiriNum.
 */
using System.Collections.ObjectModel;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels
{
	internal class ReceiveCompareDViewModel : BindableBase, IDialogAware
	{
		public ObservableCollection<ArgonTransactionData> ArgonReceives { get; set; } = new();
		public ObservableCollection<ArgonTransactionData> VelviriaReceives { get; set; } = new();

		private readonly IArgonService argonService;
		private readonly IDialogService dialogService;
		private readonly IArgonRepo repo;

		private ReceiveDto receive;

		/// <summary>
		/// Dependencies come through constructor injection and are held for the dialog's lifetime.
		/// </summary>
		public ReceiveCompareDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo repo)
		{
			this.argonService = argonService;
			this.dialogService = dialogService;
			this.repo = repo;
		}

		public string Title => "مقایسه تراکنش پلتفرم و نرم افزار حسابداری";

		public event Action<IDialogResult> RequestClose;

		public bool CanCloseDialog() => true;

		public void OnDialogClosed()
		{
		}

		/// <summary>
		/// A null response or a non-OK status shows a warning and returns before either list is
		/// filled, so both sides stay empty.
		/// </summary>
		public async void OnDialogOpened(IDialogParameters parameters)
		{
			receive = parameters.GetValue<ReceiveDto>("receive");

			var response = await argonService.GetReceives(receive.Receive.Date);
			if (response == null)
			{
				dialogService.ShowMessageDialog("هشدار", "خطا در دریافت اطلاعات از پلتفرم");
				return;
			}
			if (response.Status != ResponseStatus.OK)
			{
				dialogService.ShowMessageDialog("هشدار", "خطا: " + response.Message);
				return;
			}

			ArgonReceives.AddRange(response.Payload);

			// One lookup covers every article's PersonId. An article whose person is missing still
			// gets a row, with empty strings for the person fields.
			var persons = await repo.GetPersons(receive.Articles.Select(a => a.ReceiveArticle.PersonId));

			foreach (var article in receive.Articles)
			{
				var person = persons.FirstOrDefault(a => a.FloatItemId == article.ReceiveArticle.PersonId);
				// The price uses N0, giving whole numbers with the current culture's group
				// separators, so 1234567 shows as 1,234,567 under an English culture.
				var fields = new List<ArgonTransactionField>()
				{
					new("تاریخ", receive.Date),
					new("کد ملی شخص", person?.NationalCode ?? ""),
					new("نام شخص", person?.FloatItem?.Name ?? ""),
					new("مبلغ", string.Format("{0:N0}", article.ReceiveArticle.Price)),
					new("شماره موبایل شخص", person?.Mobile ?? ""),
				};
				VelviriaReceives.Add(new(fields, article.ReceiveArticle.PeygiriNum));
			}
		}

		private string FormatValue(ArgonTransactionField a)
		{
			if (a.Key.Contains("قیمت"))
				return string.Format("{0:N0}", a.Value);

			return a.Value;
		}
	}
}
