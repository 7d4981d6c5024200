/*
 * Reconciles the accounting side's receives against the platform's deposits over a Persian
 * calendar date range. Filter parses FromDate and UntilDate, loads receives from argonRepo and
 * deposits from argonService, and matches a receive article's PeygiriNum to the string form of a
 * deposit Id. Unmatched ids are listed in TxLogs with the side they appear on. Matched pairs are
 * compared on amount and day by GetDifferents. MainLogs carries a line per step, and TxLogSubject
 * names the article under check.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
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
	internal partial class ReceiveMonitorDViewModel : BindableBase, IDialogAware
	{
		private string txLogSubject;

		/// <summary>
		/// Both are replaced on each Filter run. deposits keeps a lazy Where over the payload, so
		/// each later enumeration filters it again.
		/// </summary>
		private IEnumerable<ReceiveDto> receives;
		private IEnumerable<DepositDto> deposits;

		private readonly IArgonService argonService;
		private readonly IDialogService dialogService;
		private readonly IArgonRepo argonRepo;

		public string TxLogSubject
		{
			get => txLogSubject;
			set => SetProperty(ref txLogSubject, value);
		}

		/// <summary>
		/// Raw text from the view. It is not validated until Filter parses it.
		/// </summary>
		public string FromDate { get; set; }
		public string UntilDate { get; set; }

		public ObservableCollection<SellMonitorDViewModel.LogModel> MainLogs { get; set; }
		public ObservableCollection<SellMonitorDViewModel.LogModel> TxLogs { get; set; }

		public DelegateCommand FilterCommand { get; set; }
		/// <summary>
		/// Each stage appends a MainLogs line before doing its work. A failed platform call stops
		/// the run after that line, leaving TxLogs empty.
		/// </summary>
		private async void Filter()
		{
			MainLogs.Clear();
			TxLogs.Clear();

			DateTime from;
			DateTime until;
			try
			{
				// If either date fails to parse, the catch shows a warning and nothing is fetched.
				from = PersianDateTime.Parse(FromDate).ToDateTime();
				until = PersianDateTime.Parse(UntilDate).ToDateTime();
			}
			catch
			{
				dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
				return;
			}

			MainLogs.Add(new("آغاز فرایند"));

			MainLogs.Add(new("در حال دریافت دریافتهای نرم افزار"));
			receives = await argonRepo.GetReceives(new()
			{
				From = from,
				Until = until
			});
			// Counts receive articles, not receive documents: three receives with one article each
			// log 3.
			MainLogs.Add(new($"تعداد {receives.SelectMany(a => a.Articles).Count()} دریافت در نرم افزار یافت شد"));

			MainLogs.Add(new("در حال دریافت دریافتهای پلتفرم"));
			var response = await argonService.GetDeposits(from, until);
			if (response.Status != ResponseStatus.OK)
			{
				MainLogs.Add(new("خطا در دریافت دریافتهای پلتفرم"));
				return;
			}
			// Deposits are kept only when their CreatedAt day falls between the two dates,
			// inclusive. The time part is dropped on both sides.
			deposits = response.Payload.Where(a => a.CreatedAt.Date >= from.Date && a.CreatedAt.Date <= until.Date);
			MainLogs.Add(new($"تعداد {deposits.Count()} دریافت در پلتفرم یافت شد"));


			MainLogs.Add(new("بررسی شناسه های دریافتهای دو سامانه"));
			var idsFromPlateform = deposits.Select(a => a.Id.ToString()).ToList();
			// The ERP ids come from each receive's ReceiveArticles, while the comparison loop
			// below walks item.Articles.
			var idsFromErp = receives.Select(a => a.Receive).SelectMany(a => a.ReceiveArticles).Select(a => a.PeygiriNum).ToList();

			// Both differences are distinct sets. Platform {7,8} and ERP {8,9} produce {7}
			// platform-only and {9} ERP-only.
			var idsInPlatformButNotErp = idsFromPlateform.Except(idsFromErp).ToList();
			var idsInErpButNotPlatform = idsFromErp.Except(idsFromPlateform).ToList();
			var notInBothIds = idsInPlatformButNotErp.Union(idsInErpButNotPlatform).ToList();

			if (notInBothIds != null && notInBothIds.Any())
			{
				foreach (var id in notInBothIds)
				{
					// An id missing from the platform-only list must have come from the ERP-only
					// list.
					if (idsInPlatformButNotErp.Contains(id))
						TxLogs.Add(new("شناسه دریافت " + id + " در پلتفرم وجود دارد اما در نرم افزار مالی وجود ندارد"));
					else
						TxLogs.Add(new("شناسه دریافت " + id + " در نرم افزار مالی وجود دارد اما در پلتفرم وجود ندارد"));
				}
				MainLogs.Add(new($"تعداد {notInBothIds.Count} دریافت وجود دارد که در یکی از سامانه ها ثبت نشده اند"));
			}
			else
			{
				MainLogs.Add(new("تمامی شناسه ها در هر دو سامانه وجود دارند و مشترک هستند"));
			}

			MainLogs.Add(new("در حال مقایسه تمام دریافتها در دو سامانه"));
			// Total mismatched fields across all articles. An article off in amount alone adds 1.
			int count = 0;
			foreach (var item in receives)
			{
				foreach (var article in item.Articles)
				{
					TxLogSubject = "در حال بررسی دریافت با شناسه " + article.ReceiveArticle.PeygiriNum + " ...";
					// Linear scan of deposits for each article. Articles with no deposit were
					// already reported by the id check.
					var deposit = deposits.FirstOrDefault(a => a.Id.ToString() == article.ReceiveArticle.PeygiriNum);
					if (deposit != null)
					{
						var differents = GetDifferents(article.ReceiveArticle, deposit);
						if (differents.Any())
						{
							foreach (var diff in differents)
							{
								count++;
								TxLogs.Add(new($"دریافت با شناسه {article.ReceiveArticle.PeygiriNum}: {diff.Key} -> مقدار پلتفرم: {diff.Value.Item1}, مقدار داریک: {diff.Value.Item2}"));
							}
						}
					}
				}
			}

			if (count > 0)
				MainLogs.Add(new($"تعداد {count} تناقض در واریز های دریافتی یافت شد"));
			else
				MainLogs.Add(new("هیچ تناقضی بین پلتفرم و نرم افزار یافت نشد"));

			TxLogSubject = string.Empty;
			MainLogs.Add(new("پایان فرایند بررسی دریافتها در دو سامانه"));
		}

		/// <summary>
		/// Adds an entry for each field that disagrees, keyed by label and holding (platform, ERP)
		/// text. Amount multiplies deposit.Amount by 10 before rounding and compares it with the
		/// rounded Price: Amount 300 becomes 3000, which equals Price 3000. Dates match when their
		/// yyyy/MM/dd strings are equal.
		/// </summary>
		private Dictionary<string, (string, string)> GetDifferents(Models.Entities.ExReceiveArticles article, DepositDto deposit)
		{
			var difs = new Dictionary<string, (string fromPlatform, string fromVelviria)>();
			if (Math.Round(deposit.Amount * 10) != Math.Round(article.Price))
			{
				difs.Add("مقدار", (deposit.Amount.ToString(), article.Price.ToString()));
			}
			if (deposit.CreatedAt.ToString("yyyy/MM/dd") != article.Receive.Date.ToString("yyyy/MM/dd"))
			{
				difs.Add("تاریخ", (deposit.CreatedAt.ToString("yyyy/MM/dd"), article.Receive.Date.ToString("yyyy/MM/dd")));
			}

			return difs;
		}

		public string Title => "فرایند بررسی فروش های پلتفرم و داریک";

		public event Action<IDialogResult> RequestClose;

		/// <summary>
		/// Closing is never blocked.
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
