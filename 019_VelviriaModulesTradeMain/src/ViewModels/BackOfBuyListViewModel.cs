/*
 * Backs a list screen of back-of-buy records. On first navigation it loads all of them from the
 * buy service on a background thread and fills BuyFactors through the WPF dispatcher. Its commands
 * navigate the "ContentRegion" to the editor view, either empty or carrying a record, or to the
 * accounting document linked to the selected BuyFactor. Removal checks the current user's
 * warehouse access and asks for confirmation before calling the service, and printing fills a
 * Stimulsoft report template from BuyFactor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class BackOfBuyListViewModel : ViewModelBase, INavigationAware
{
	private readonly IBuyService buyService;
	private readonly IRegionManager regionManager;
	private readonly IDialogService dialogService;
	private readonly ISharedAccountService docService;
	/// <summary>
	/// Set once a load has started and cleared only when loading fails, so OnNavigatedTo retries
	/// after an error but does not reload on every return to this view.
	/// </summary>
	private bool isLoaded;
	/// <summary>
	/// The selected record; OpenDoc and Print do nothing while it is null.
	/// </summary>
	private BackOfBuyDto? buyFactor;

	public BackOfBuyDto? BuyFactor
	{
		get => buyFactor;
		set => SetProperty(ref buyFactor, value);
	}

	public DelegateCommand AddFactorCommand { get; set; }

	public DelegateCommand<BackOfBuyDto> EditFactorCommand { get; set; }

	public DelegateCommand<BackOfBuyDto> RemoveFactorCommand { get; set; }

	public DelegateCommand RefreshCommand { get; set; }

	public DelegateCommand OpenDocCommand { get; set; }

	public DelegateCommand PrintCommand { get; set; }

	public ObservableCollection<BackOfBuyDto> BuyFactors { get; set; } = new ObservableCollection<BackOfBuyDto>();

	public BackOfBuyListViewModel(IBuyService buyService, IRegionManager regionManager, IDialogService dialogService, ISharedAccountService docService)
	{
		Title = "لیست برگشت از خرید";
		this.buyService = buyService;
		this.regionManager = regionManager;
		this.dialogService = dialogService;
		this.docService = docService;
		AddFactorCommand = new DelegateCommand(AddFactor);
		RemoveFactorCommand = new DelegateCommand<BackOfBuyDto>(RemoveFactor);
		RefreshCommand = new DelegateCommand(delegate
		{
			GetBuyOrders();
		});
		OpenDocCommand = new DelegateCommand(OpenDoc);
		PrintCommand = new DelegateCommand(Print);
		EditFactorCommand = new DelegateCommand<BackOfBuyDto>(EditFactor);
	}

	private void EditFactor(BackOfBuyDto? obj)
	{
		if (obj == null)
		{
			return;
		}
		// Passes the entity under the key "factor" rather than the DTO that wraps it.
		NavigationParameters par = new NavigationParameters
		{
			{
				"factor",
				obj.BackOfBuy
			}
		};
		regionManager.RequestNavigate("ContentRegion", "BackOfBuysView", par);
	}

	private void Print()
	{
		if (BuyFactor != null)
		{
			string viewAddress = "Reports/BuyFactor.mrt";
			StiReport report = new StiReport();
			report.Load(viewAddress);
			// Falls back to an empty string when the record has no linked document.
			report.Dictionary.Variables["DocUId"].Value = BuyFactor?.BackOfBuy?.DocReference?.Doc?.UId.ToString() ?? "";
			report.Dictionary.Variables["Date"].Value = BuyFactor?.Date;
			report.Dictionary.Variables["UId"].Value = BuyFactor?.BackOfBuy.UId.ToString();
			report.Dictionary.Variables["Person"].Value = BuyFactor?.BackOfBuy.Customer.Name;
			// Discount and Tax are passed as text totals over all articles; for example, article
			// discounts of 10 and 5 give "15".
			report.Dictionary.Variables["Discount"].Value = BuyFactor?.BackOfBuy.Articles.Sum((a) => a.Discount).ToString();
			report.Dictionary.Variables["Tax"].Value = BuyFactor?.BackOfBuy.Articles.Sum((a) => a.Tax).ToString();
			report.Dictionary.Variables["FinalPrice"].Value = BuyFactor?.FinalPrice.ToString();
			report.Dictionary.Variables["Title"].Value = "قبض برگشت از خرید";
			// Registers one row per article as "Items", flattening product and unit names for the
			// report.
			report.RegBusinessObject("Items", BuyFactor?.BackOfBuy.Articles.Select((a) => new
			{
				ProductName = a.Product.Name,
				a.Unit.Name,
				a.Price,
				a.Quantity,
				a.TotalPrice,
				a.Discount,
				a.Tax,
				a.FinalPrice,
				a.Product.UId
			}));
			report.RenderWithWpf(true);
			report.ShowWithWpf();
		}
	}

	private void OpenDoc()
	{
		if (BuyFactor != null)
		{
			// Looks the document up by reference type and the record's Id; a null result shows a
			// message dialog instead of navigating.
			AccDocs? doc = docService.GetDocFromReference(DocReferenceTypes.BackOfBuy, BuyFactor.BackOfBuy.Id);
			if (doc == null)
			{
				dialogService.ShowMessageDialog("هشدار", "سند فاکتور یافت نشد");
				return;
			}
			NavigationParameters par = new NavigationParameters
			{
				{ "isEdit", true },
				{ "docUId", doc.UId }
			};
			regionManager.RequestNavigate("ContentRegion", "AddDocView", par);
		}
	}

	private void RemoveFactor(BackOfBuyDto? obj)
	{
		if (obj == null)
		{
			return;
		}
		// Only warehouses not open to all users are checked. The current user must appear in each
		// one's access list, and the first failing warehouse stops the removal before any
		// confirmation is shown.
		if (obj.BackOfBuy.Articles.Any((TrBackOfBuysArticles a) => !a.Warehouse.HasAccessForAllUsers))
		{
			foreach (var wh in from a in obj.BackOfBuy.Articles
				select a.Warehouse
				into a
				where !a.HasAccessForAllUsers
				select a)
			{
				if (!wh.WarehouseAccesses.Any((a) => a.UserId == ConstValues.User.Id))
				{
					dialogService.ShowMessageDialog("هشدار", "شما دسترسی کار با انبار " + wh.Name + " را ندارید");
					return;
				}
			}
		}
		// Deletion through the service and removal from the list happen only inside the callback
		// when the answer is Yes; any other answer leaves both untouched.
		dialogService.ShowMessageDialog("هشدار", $"آیا از حذف برگشت از خرید {obj.BackOfBuy.UId} اطمینان دارید؟", MessageButtons.YesNo, delegate(IDialogResult r)
		{
			if (r.Result == ButtonResult.Yes)
			{
				buyService.RemoveBackOfBuy(obj.BackOfBuy);
				BuyFactors.Remove(obj);
				dialogService.ShowMessageDialog("پیغام", "برگشت از خرید با موفقیت انجام شد");
			}
		});
	}

	private void AddFactor()
	{
		regionManager.RequestNavigate("ContentRegion", "BackOfBuysView");
	}

	public override bool IsRepeat => false;

	/// <summary>
	/// Returning true lets Prism reuse this instance, which keeps isLoaded and the loaded list
	/// across navigations.
	/// </summary>
	public bool IsNavigationTarget(NavigationContext navigationContext)
	{
		return true;
	}

	public void OnNavigatedFrom(NavigationContext navigationContext)
	{
	}

	public void OnNavigatedTo(NavigationContext navigationContext)
	{
		if (!isLoaded)
		{
			GetBuyOrders();
		}
	}

	private void GetBuyOrders()
	{
		// isLoaded is set right after the thread starts, so a navigation during the fetch does not
		// start another one.
		Thread thread = new Thread(RunBackgroundInitializations);
		thread.Start();
		isLoaded = true;
	}

	/// <summary>
	/// Runs off the UI thread, so the collection update, the isLoaded reset and the dialog all go
	/// through Dispatcher.Invoke.
	/// </summary>
	private void RunBackgroundInitializations()
	{
		List<BackOfBuyDto> buyFactors;
		try
		{
			buyFactors = buyService.GetAllBackOfBuys().ToList();
		}
		catch (System.Exception)
		{
			Application.Current.Dispatcher.Invoke(delegate
			{
				isLoaded = false;
				dialogService.ShowMessageDialog("هشدار", "خطا در بارگذاری لیست برگشت از خرید");
			});
			return;
		}
		// Replaces the whole list; on failure the previous items stay as they were.
		Application.Current.Dispatcher.Invoke(delegate
		{
			BuyFactors.Clear();
			BuyFactors.AddRange(buyFactors);
		});
	}
}
