/*
 * Drives a Prism screen that reports the stock quantity and money value of products, either as
 * rows for one product or as totals per product for chosen categories. When the view is shown, it
 * loads warehouses, categories, products and persons on a background thread. Choosing categories
 * narrows the product list from the cached full lists. Filter turns the form's fields into a
 * MojudiFindRequest and fills ProductResults or GroupResults from mojudiService. The grid asks for
 * footer totals through the two summary commands, and Print passes the same result collections to
 * a Stimulsoft report template.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using FloatTypes = Velviria.Models.Enums.Entities.FloatTypes;

namespace Velviria.Modules.Trade.Main.ViewModels
{

	/// <summary>
	/// Because IsNavigationTarget returns true, Prism reuses this instance, so OnNavigatedTo runs
	/// again and reloads the lists each time the view is shown.
	/// </summary>
	internal class MojudiRialiViewModel : ViewModelBase, INavigationAware
	{
		#region Properties

		/// <summary>
		/// From and Until hold Shamsi date text that the query methods parse with
		/// PersianDateTime.Parse; an empty or null string leaves that end of the range open.
		/// </summary>
		public string From { get; set; }
		public string Until { get; set; }
		/// <summary>
		/// Index 0 means no transaction-type filter, index 7 becomes StockOpening, and any other
		/// positive index is cast directly, so index 3 becomes (TransactionTypes)3.
		/// </summary>
		public int TransactionTypeIndex
		{
			get
			{
				return transactionTypeIndex;
			}
			set
			{
				SetProperty(ref transactionTypeIndex, value);
			}
		}
		public TrWarehouses Warehouse { get; set; }
		public FloatItems Person
		{
			get
			{
				return person;
			}
			set
			{
				SetProperty(ref person, value);
			}
		}
		public TrCats SubCat
		{
			get
			{
				return subCat;
			}
			set
			{
				SetProperty(ref subCat, value);
				// Setting null leaves Products untouched. Id 0 shows every product; any other Id
				// shows products of the chosen category and of its child categories.
				if (value != null)
				{
					Products.Clear();
					if (value.Id == 0)
					{
						Products.AddRange(allProducts);
					}
					else
					{
						// The child-category test reads a.Cat.ParentCatId, so every product in
						// allProducts needs its Cat loaded.
						Products.AddRange(allProducts.Where(a => a.CatId == value.Id || a.Cat.ParentCatId == value.Id));
					}
				}
			}
		}
		public TrCats MainCat
		{
			get
			{
				return mainCat;
			}
			set
			{
				SetProperty(ref mainCat, value);
				if (mainCat != null)
				{
					Products.Clear();
					// Id -1 is the "all" entry that OnNavigatedTo puts first in MainCats; clearing
					// SubCats here leaves nothing to narrow under it.
					if (mainCat.Id == 0 || mainCat.Id == -1)
					{
						Products.AddRange(allProducts);
						SubCats.Clear();
					}
					else
					{
						// Matches products in this category or in its direct children, so a
						// grandchild category's products are left out.
						Products.AddRange(allProducts.Where(a => a.CatId == value?.Id || a.Cat.ParentCatId == value?.Id));
						SubCats.Clear();
						SubCats.AddRange(allCats.Where(a => a.ParentCatId == value?.Id));
					}
				}
			}
		}
		public TrProducts Product { get; set; }
		public ObservableCollection<FloatItems> Persons { get; set; }
		public ObservableCollection<TrWarehouses> Warehouses { get; set; }
		public ObservableCollection<TrCats> MainCats { get; set; }
		public ObservableCollection<TrCats> SubCats { get; set; }
		public ObservableCollection<TrProducts> Products { get; set; }
		public ObservableCollection<InventoryMoneyDto> ProductResults { get; set; }
		public ObservableCollection<GroupMojudiDto> GroupResults { get; set; }
		/// <summary>
		/// Both selection lists hold plain objects from a multi-select control and are cast to
		/// TrCats in the handlers; the constructor subscribes to their CollectionChanged events.
		/// </summary>
		public ObservableCollection<object> SelectedMainCats { get; set; } = new ObservableCollection<object>();
		public ObservableCollection<object> SelectedSubCats { get; set; } = new ObservableCollection<object>();

		public bool IsProductReport
		{
			get
			{
				return isProductReport;
			}
			set
			{
				SetProperty(ref isProductReport, value);
			}
		}
		public bool IsFactorIndex
		{
			get
			{
				return isFactorIndex;
			}
			set
			{
				SetProperty(ref isFactorIndex, value);
			}
		}
		public DelegateCommand FilterCommand { get; set; }
		public DelegateCommand PrintCommand { get; set; }
		public DelegateCommand<object> SetGroupSummariesCommand { get; set; }
		public DelegateCommand<object> SetProductSummariesCommand { get; set; }
		#endregion

		/// <summary>
		/// Fills the grid's unbound summary row. Each recognised column mapping gets the total over
		/// ProductResults, formatted with "n2" (two decimals plus group separators under the
		/// current culture, for example 1234.5 as 1,234.50). Handled is then set; other columns
		/// keep the grid's own value.
		/// </summary>
		private void SetProductSummaries(object obj)
		{
			var e = (GridUnBoundRowEventsArgs)obj;
			if (e.Column.MappingName == "FriendlyInput")
			{
				e.Value = $"{ProductResults.Sum(a => a.Input):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "TotalInputPrice")
			{
				e.Value = $"{ProductResults.Sum(a => a.TotalInputPrice):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "FriendlyOutput")
			{
				e.Value = $"{ProductResults.Sum(a => a.Output):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "TotalOutputPrice")
			{
				e.Value = $"{ProductResults.Sum(a => a.TotalOutputPrice):n2}";
				e.Handled = true;
			}
		}
		/// <summary>
		/// Works like SetProductSummaries but totals GroupResults, and also covers the quantity
		/// columns and GroupRialiMojudi.
		/// </summary>
		private void SetGroupSummaries(object obj)
		{
			var e = (GridUnBoundRowEventsArgs)obj;
			if (e.Column.MappingName == "FriendlyInputQuantity")
			{
				e.Value = $"{GroupResults.Sum(a => a.InputQuantity):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "FriendlyOutputQuantity")
			{
				e.Value = $"{GroupResults.Sum(a => a.OutputQuantity):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "TotalInputPrice")
			{
				e.Value = $"{GroupResults.Sum(a => a.TotalInputPrice):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "TotalOutputPrice")
			{
				e.Value = $"{GroupResults.Sum(a => a.TotalOutputPrice):n2}";
				e.Handled = true;
			}
			if (e.Column.MappingName == "GroupRialiMojudi")
			{
				e.Value = $"{GroupResults.Sum(a => a.GroupRialiMojudi):n2}";
				e.Handled = true;
			}

		}

		/// <summary>
		/// Rebuilds Products on every change to the sub-category selection. An empty selection
		/// leaves Products empty. Selecting the -1 entry shows every product; otherwise only
		/// products whose own CatId is selected are kept.
		/// </summary>
		private void SelectedSubCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Products.Clear();
			if (SelectedSubCats.Count > 0)
			{
				if (SelectedSubCats.Cast<TrCats>().Any(a => a.Id == -1))
				{
					Products.AddRange(allProducts);
				}
				else
				{
					var cats = SelectedSubCats.Cast<TrCats>().ToList();
					Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
				}
			}
		}
		/// <summary>
		/// Setting SubCat to null goes through its setter, which leaves Products alone. With a
		/// selection, SubCats is replaced by the children of the selected categories; for example,
		/// selecting ids 2 and 5 shows products with CatId 2 or 5 and sub-categories whose parent
		/// is 2 or 5. An empty selection keeps the old SubCats.
		/// </summary>
		private void SelectedCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Products.Clear();
			SubCat = null;
			if (SelectedMainCats.Count > 0)
			{
				SubCats.Clear();
				if (SelectedMainCats.Cast<TrCats>().Any(a => a.Id == -1))
				{
					Products.AddRange(allProducts);
				}
				else
				{
					var cats = SelectedMainCats.Cast<TrCats>().ToList();
					Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
					SubCats.AddRange(allCats.Where(a => cats.Any(x => a.ParentCatId == x.Id)));
				}
			}
		}

		private async void Print()
		{
			// Product mode loads the single-product template and passes each ProductResults row as
			// "Items"; otherwise the group template gets one aggregated row per GroupResults
			// entry.
			if (IsProductReport)
			{
				string reportPath = "Reports/RialiSingleReport.mrt";
				StiReport report = new();
				report.Load(reportPath);

				report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
				report.Dictionary.Variables["ReportDate"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
				report.Dictionary.Variables["User"].Value = ConstValues.User.Name;

				report.Dictionary.Variables["ProductName"].Value = this.Product?.Name;
				report.Dictionary.Variables["Cat"].Value = this.Product?.Cat?.Name;
				report.Dictionary.Variables["Warehouse"].Value = this.Warehouse?.Name;
				report.Dictionary.Variables["TransactionType"].Value = "";
				report.Dictionary.Variables["FromDate"].Value = this.From;
				report.Dictionary.Variables["UntilDate"].Value = this.Until;
				report.Dictionary.Variables["TarafHesab"].Value = this.Person?.Name;

				report.RegBusinessObject("Items",
					ProductResults.Select(a => new
					{
						a.WarehouseName,
						a.Date,
						a.FloatName,
						a.TransactionType,
						a.UId,
						a.FPQuantity,
						a.Input,
						a.Output,
						a.Remain,
						a.AvgPrice,
						a.TotalInputPrice,
						a.TotalOutputPrice,
						a.InputPrice,
						a.OutputPrice
					}));

				report.RenderWithWpf();
				report.ShowWithWpf();
			}
			else
			{
				string reportPath = "Reports/RialiGroupMojudiReport.mrt";
				StiReport report = new();
				report.Load(reportPath);

				// Rows from the system person's float item, or of type StockOpening, count as
				// opening stock; all other rows count as transactions with persons.
				var systemFloatItemId = floatService.GetSystemPerson().FloatItemId;

				report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
				report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
				report.Dictionary.Variables["Warehouse"].Value = this.Warehouse?.Name;
				report.Dictionary.Variables["TxType"].Value = "";
				report.Dictionary.Variables["FromDate"].Value = this.From;
				report.Dictionary.Variables["UntilDate"].Value = this.Until;
				report.Dictionary.Variables["Person"].Value = this.Person?.Name;

				// For each product group, input quantity and price are split into opening stock
				// and person transactions, and output is summed only over person rows. Quantity
				// and average price come from the last item, or null when Items is empty.
				// GroupMojudiPrice floors the input minus output price at zero: inputs of 500 and
				// outputs of 700 give 0.
				var data = this.GroupResults.Select(a => new
				{
					Product = a.ProductName,
					InputQuantity = a.Items.Where(x => x.MojudiItem.FloatItemId == systemFloatItemId || x.MojudiItem.TransactionType == TransactionTypes.StockOpening).Sum(c => c.Input),
					TotalInputPrice = a.Items.Where(x => x.MojudiItem.FloatItemId == systemFloatItemId || x.MojudiItem.TransactionType == TransactionTypes.StockOpening).Sum(d => d.TotalInputPrice),
					PersonInputQuantity = a.Items.Where(x => x.MojudiItem.FloatItemId != systemFloatItemId && x.MojudiItem.TransactionType != TransactionTypes.StockOpening).Sum(e => e.Input),
					PersonTotalInputPrice = a.Items.Where(x => x.MojudiItem.FloatItemId != systemFloatItemId && x.MojudiItem.TransactionType != TransactionTypes.StockOpening).Sum(g => g.TotalInputPrice),
					PersonOutputQuantity = a.Items.Where(x => x.MojudiItem.FloatItemId != systemFloatItemId && x.MojudiItem.TransactionType != TransactionTypes.StockOpening).Sum(i => i.Output),
					PersonTotalOutputPrice = a.Items.Where(x => x.MojudiItem.FloatItemId != systemFloatItemId && x.MojudiItem.TransactionType != TransactionTypes.StockOpening).Sum(r => r.TotalOutputPrice),
					GroupMojudiQuantity = a.Items.LastOrDefault()?.Mojudi,
					GroupMojudiPrice = Math.Max(0, +a.Items.Sum(s => s.TotalInputPrice - s.TotalOutputPrice)),
					AvgPrice = a.Items.LastOrDefault()?.AvgPrice
				}).ToList();

				report.RegBusinessObject("Items", data);

				report.RenderWithWpf();
				report.ShowWithWpf();
			}
		}
		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the product-mode check reads: no product, or
		/// no main and no sub category selected, or no warehouse.
		/// </summary>
		private void Filter()
		{
			if (IsProductReport)
			{
				if (Product == null || SelectedMainCats.Count == 0 && SelectedSubCats.Count == 0 || Warehouse == null)
				{
					dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
				}
				GetProductReport(Product);
			}
			else
			{
				if (Warehouse == null || SelectedMainCats.Count == 0 && SelectedSubCats.Count == 0)
				{
					dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
				}
				GetGroupResults();
			}
		}
		/// <summary>
		/// Clears GroupResults before the await, so the grid is empty while the service call runs.
		/// </summary>
		private async void GetGroupResults()
		{
			GroupResults.Clear();
			TransactionTypes? transactionType = null;
			if (TransactionTypeIndex > 0)
			{
				if (TransactionTypeIndex == 7)
				{
					transactionType = TransactionTypes.StockOpening;
				}
				else
				{
					transactionType = (TransactionTypes)TransactionTypeIndex;
				}
			}
			List<TrCats> cats = SelectedMainCats.Cast<TrCats>().ToList();
			// A selection that includes the -1 "all" entry becomes null, so CatIds is null and no
			// category filter is sent.
			if (cats.Any(a => a.Id == -1)) cats = null;

			// Any sub-category selection replaces the main list: main {2} with sub {7, 8} sends
			// CatIds [7, 8].
			if (SelectedSubCats.Any())
			{
				cats = SelectedSubCats.Cast<TrCats>().ToList();
			}

			// The "all warehouses" entry keeps the default Id 0, which becomes a null WarehouseId,
			// meaning no warehouse filter.
			MojudiFindRequest find = new()
			{
				FromDate = string.IsNullOrEmpty(From) ? null : PersianDateTime.Parse(From).ToDateTime(),
				UntilDate = string.IsNullOrEmpty(Until) ? null : PersianDateTime.Parse(Until).ToDateTime(),
				WarehouseId = Warehouse?.Id == 0 ? null : Warehouse?.Id,
				FloatItemId = Person?.Id,
				TransactionType = transactionType,
				CatIds = cats?.Select(a => a.Id).ToList(),
				IsFactorIndex = IsFactorIndex,
			};
			// ToList hands the service new lists holding the current warehouses and persons,
			// including the "all" entry.
			List<GroupMojudiDto> results = await mojudiService.GetGroupProductRialiMojudi(find, Warehouses.ToList(), Persons.ToList());

			// Sorted by ProductUId before being added, so rows appear in product-code order.
			results = results.OrderBy(a => a.ProductUId).ToList();
			GroupResults.AddRange(results);
			GroupResults.Refresh();
		}
		/// <summary>
		/// Uses the same transaction-type mapping as GetGroupResults but filters by the product's
		/// Id and sends no category ids.
		/// </summary>
		private async void GetProductReport(TrProducts product)
		{
			TransactionTypes? transactionType = null;
			if (TransactionTypeIndex > 0)
			{
				if (TransactionTypeIndex == 7)
				{
					transactionType = TransactionTypes.StockOpening;
				}
				else
				{
					transactionType = (TransactionTypes)TransactionTypeIndex;
				}
			}

			MojudiFindRequest find = new()
			{
				FromDate = string.IsNullOrEmpty(From) ? null : PersianDateTime.Parse(From).ToDateTime(),
				UntilDate = string.IsNullOrEmpty(Until) ? null : PersianDateTime.Parse(Until).ToDateTime(),
				ProductId = product?.Id,
				WarehouseId = Warehouse?.Id == 0 ? null : Warehouse?.Id,
				FloatItemId = Person?.Id,
				TransactionType = transactionType,
				IsFactorIndex = IsFactorIndex
			};
			List<InventoryMoneyDto> results = await mojudiService.GetProductRialiMojudiDto(find, Warehouses.ToList(), Persons.ToList());

			// Cleared only after the service returns, so the previous rows stay visible while the
			// query runs.
			ProductResults.Clear();
			ProductResults.AddRange(results);
			ProductResults.Refresh();
		}
		public override bool IsRepeat => false;
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			// Loading runs on a background thread so the screen stays responsive. The bound
			// Persons, Warehouses and MainCats are filled through the dispatcher; allCats and
			// allProducts are filled on this thread.
			Thread thread = new(() =>
			{
				// Blocks on .Result, which is acceptable only because this runs on the worker
				// thread, never the UI thread.
				var warehouses = warehouseService.GetWarehouses().Result.Payload;
				this.allCats = productService.GetCats().ToList();
				allProducts.Clear();
				allProducts.AddRange(productService.GetProducts().Result);
				var persons = floatService.GetFloatItems(FloatTypes.Person).ToList();
				Application.Current.Dispatcher.Invoke(() =>
				{
					Persons.Clear();
					Persons.AddRange(persons);
					Warehouses.Clear();
					// This entry's Id is left at its default of 0, which the query methods turn
					// into no warehouse filter.
					Warehouses.Add(new() { Name = "همه انبارها" });
					Warehouses.AddRange(warehouses);

					MainCats.Clear();
					// Id -1 marks "all categories" for the MainCat setter, both selection handlers
					// and GetGroupResults. Top-level categories (ParentCatId null) follow in name
					// order.
					MainCats.Add(new() { Name = "همه گروه ها", Id = -1 });
					MainCats.AddRange(allCats.Where(a => a.ParentCatId == null).OrderBy(a => a.Name));

				});
			});
			thread.Start();
		}
		/// <summary>
		/// The bound collections are created before the selection handlers are attached, because
		/// those handlers clear and fill Products and SubCats.
		/// </summary>
		public MojudiRialiViewModel(IDialogService dialogService, IWarehouseService warehouseService, IProductService productService, IMojudiService mojudiService, ISharedFloatService floatService)
		{
			this.dialogService = dialogService;
			this.warehouseService = warehouseService;
			this.productService = productService;
			this.mojudiService = mojudiService;
			this.floatService = floatService;
			Products = new();
			Persons = new();
			Warehouses = new();
			MainCats = new();
			SubCats = new();
			ProductResults = new();
			GroupResults = new();
			SelectedMainCats.CollectionChanged += SelectedCats_CollectionChanged;
			SelectedSubCats.CollectionChanged += SelectedSubCats_CollectionChanged;
			FilterCommand = new DelegateCommand(Filter);
			PrintCommand = new DelegateCommand(Print);
			SetProductSummariesCommand = new DelegateCommand<object>(SetProductSummaries);
			SetGroupSummariesCommand = new DelegateCommand<object>(SetGroupSummaries);
		}

		private bool isProductReport;
		private readonly IDialogService dialogService;
		private readonly IWarehouseService warehouseService;
		private readonly IProductService productService;
		private readonly IMojudiService mojudiService;
		private readonly ISharedFloatService floatService;
		private TrCats mainCat;
		private TrCats subCat;
		/// <summary>
		/// allProducts and allCats cache the full lists from OnNavigatedTo; every category filter
		/// draws from them, so filtering before the load finishes finds nothing.
		/// </summary>
		private List<TrProducts> allProducts = new();
		private FloatItems person;
		private int transactionTypeIndex;
		private List<TrCats> allCats = new();
		private bool isFactorIndex;
	}
}
