/*
 * Reconciles the accounting side's payments against the platform's withdrawals for a date range
 * typed as Persian calendar strings. Filter clears both logs, parses the dates, loads payments
 * from argonRepo and withdrawals from argonService, then pairs them by tracking number, where an
 * article's PeygiriNum must equal the text of a withdrawal's Id. Ids found on only one side go to
 * TxLogs, and matched pairs are checked field by field through GetDifferents. MainLogs records
 * each step, and TxLogSubject shows the article being checked.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Exchequer;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Argon.Main.ViewModels
{
	internal partial class PaymentMonitorDViewModel : BindableBase, IDialogAware
	{
		private string txLogSubject;

		/// <summary>
		/// Results of the latest Filter run, overwritten on each run. withdraws holds a deferred
		/// Where query, so every Count or FirstOrDefault on it runs the date filter over the
		/// payload again.
		/// </summary>
		private IEnumerable<PaymentDto> payments;
		private IEnumerable<DepositDto> withdraws;

		private readonly IArgonService argonService;
		private readonly IDialogService dialogService;
		private readonly IArgonRepo argonRepo;

		/// <summary>
		/// SetProperty raises change notification, so the view can show progress while the loop
		/// runs.
		/// </summary>
		public string TxLogSubject
		{
			get => txLogSubject;
			set => SetProperty(ref txLogSubject, value);
		}

		/// <summary>
		/// Bound as plain text and parsed only when Filter runs, so bad input surfaces only then.
		/// </summary>
		public string FromDate { get; set; }
		public string UntilDate { get; set; }

		public ObservableCollection<BuyMonitorDViewModel.LogModel> MainLogs { get; set; }
		public ObservableCollection<BuyMonitorDViewModel.LogModel> TxLogs { get; set; }

		public DelegateCommand FilterCommand { get; set; }
		private async void Filter()
		{
			// Clearing first means a rejected date leaves the logs empty instead of showing an
			// earlier run.
			MainLogs.Clear();
			TxLogs.Clear();

			DateTime from;
			DateTime until;
			try
			{
				// Both strings must parse. An exception from either one aborts the run with a
				// warning dialog before any data is fetched.
				from = PersianDateTime.Parse(FromDate).ToDateTime();
				until = PersianDateTime.Parse(UntilDate).ToDateTime();
			}
			catch
			{
				dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
				return;
			}

			MainLogs.Add(new("آغاز فرایند"));

			MainLogs.Add(new("در حال دریافت پرداختهای نرم افزار"));
			payments = await argonRepo.GetPayments(new()
			{
				From = from,
				Until = until
			});
			// Counts articles across all payments rather than payment documents: two payments with
			// 3 and 2 articles log 5.
			MainLogs.Add(new($"تعداد {payments.SelectMany(a => a.Articles).Count()} پرداخت در نرم افزار یافت شد"));

			MainLogs.Add(new("در حال دریافت پرداختهای پلتفرم"));
			var response = await argonService.GetWithdraws(from, until);
			if (response.Status != ResponseStatus.OK)
			{
				MainLogs.Add(new("خطا در دریافت پرداختهای پلتفرم"));
				return;
			}
			// The platform result is narrowed again by calendar day, inclusive at both ends. Only
			// the Date parts are compared, so a withdrawal late on the until day still counts.
			withdraws = response.Payload.Where(a => a.CreatedAt.Date >= from.Date && a.CreatedAt.Date <= until.Date);
			MainLogs.Add(new($"تعداد {withdraws.Count()} پرداخت در پلتفرم یافت شد"));


			MainLogs.Add(new("بررسی شناسه های پرداختهای دو سامانه"));
			// Ids are turned into strings so they can be set-compared with the ERP tracking
			// numbers.
			var idsFromPlateform = withdraws.Select(a => a.Id.ToString()).ToList();
			var idsFromErp = payments.Select(a => a.Payment).SelectMany(a => a.PaymentArticles).Select(a => a.PeygiriNum).ToList();

			// Except returns distinct values, so duplicates on one side collapse. With platform
			// {1,2,3} and ERP {2,3,4}, the two differences are {1} and {4}, and the union is
			// {1,4}.
			var idsInPlatformButNotErp = idsFromPlateform.Except(idsFromErp).ToList();
			var idsInErpButNotPlatform = idsFromErp.Except(idsFromPlateform).ToList();
			var notInBothIds = idsInPlatformButNotErp.Union(idsInErpButNotPlatform).ToList();

			if (notInBothIds != null && notInBothIds.Any())
			{
				foreach (var id in notInBothIds)
				{
					// Every id in the union comes from one of the two differences, so an id that
					// is not platform-only is ERP-only.
					if (idsInPlatformButNotErp.Contains(id))
						TxLogs.Add(new("شناسه پرداخت " + id + " در پلتفرم وجود دارد اما در نرم افزار مالی وجود ندارد"));
					else
						TxLogs.Add(new("شناسه پرداخت " + id + " در نرم افزار مالی وجود دارد اما در پلتفرم وجود ندارد"));
				}
				MainLogs.Add(new($"تعداد {notInBothIds.Count} پرداخت وجود دارد که در یکی از سامانه ها ثبت نشده اند"));
			}
			else
			{
				MainLogs.Add(new("تمامی شناسه ها در هر دو سامانه وجود دارند و مشترک هستند"));
			}

			MainLogs.Add(new("در حال مقایسه تمام پرداختها در دو سامانه"));
			// Counts individual field mismatches, not payments. One article that differs in both
			// amount and date adds 2.
			int count = 0;
			foreach (var item in payments)
			{
				foreach (var article in item.Articles)
				{
					TxLogSubject = "در حال بررسی پرداخت با شناسه " + article.PaymentArticle.PeygiriNum + " ...";
					// Articles with no matching withdrawal are skipped here, because the id check
					// above already reported them.
					var withdraw = withdraws.FirstOrDefault(a => a.Id.ToString() == article.PaymentArticle.PeygiriNum);
					if (withdraw != null)
					{
						var differents = GetDifferents(article.PaymentArticle, withdraw);
						if (differents.Any())
						{
							foreach (var diff in differents)
							{
								count++;
								TxLogs.Add(new($"پرداخت با شناسه {article.PaymentArticle.PeygiriNum}: {diff.Key} -> مقدار پلتفرم: {diff.Value.Item1}, مقدار داریک: {diff.Value.Item2}"));
							}
						}
					}
				}
			}

			if (count > 0)
				MainLogs.Add(new($"تعداد {count} تناقض در پرداخت های دریافتی یافت شد"));
			else
				MainLogs.Add(new("هیچ تناقضی بین پلتفرم و نرم افزار یافت نشد"));

			TxLogSubject = string.Empty;
			MainLogs.Add(new("پایان فرایند بررسی پرداختها در دو سامانه"));
		}

		/// <summary>
		/// Returns a map from field label to a (platform, ERP) pair; an empty map means the pair
		/// agrees. The platform amount is scaled by 10 before both sides are rounded: Amount 1250
		/// gives 12500, which matches Price 12500, and 1250.04 gives 12500.4, which rounds to 12500
		/// and still matches. The logged values are the unscaled originals. Dates are compared as
		/// yyyy/MM/dd strings, so only the day matters.
		/// </summary>
		private Dictionary<string, (string, string)> GetDifferents(Models.Entities.ExPaymentArticles article, DepositDto deposit)
		{
			var difs = new Dictionary<string, (string fromPlatform, string fromVelviria)>();
			if (Math.Round(deposit.Amount * 10) != Math.Round(article.Price))
			{
				difs.Add("مقدار", (deposit.Amount.ToString(), article.Price.ToString()));
			}
			if (deposit.CreatedAt.ToString("yyyy/MM/dd") != article.Payment.Date.ToString("yyyy/MM/dd"))
			{
				difs.Add("تاریخ", (deposit.CreatedAt.ToString("yyyy/MM/dd"), article.Payment.Date.ToString("yyyy/MM/dd")));
			}

			return difs;
		}

		public string Title => "فرایند بررسی پرداخت های پلتفرم و داریک";

		public event Action<IDialogResult> RequestClose;

		/// <summary>
		/// The dialog may always be closed.
		/// </summary>
		public bool CanCloseDialog() => true;

		public void OnDialogClosed()
		{
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
		}
	}
}
