/*
 * A stock-quantity report screen that filters by category, product, warehouse, counterparty,
 * Persian-calendar dates, transaction type and product variable values, then runs one of two
 * report modes. When IsProductReport is set, Filter fills ProductResults with one product's
 * transactions and a running balance; otherwise it fills GroupResults with per-product totals.
 * OnNavigatedTo must run first, because it loads the cached products, categories, variables,
 * persons and warehouses that every selection handler and request builder reads. Changing
 * ShowPackage converts the loaded quantities between base units and packages, and Print passes the
 * current results to Stimulsoft report templates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Trade.Main.ViewModels
{
  class MojudiTedadiViewModel : ViewModelBase, INavigationAware
  {
    /// <summary>
    /// Cache of variable definitions, filled in OnNavigatedTo; VarInput entries are built by
    /// looking up each product variable's VarId here with First, so every referenced VarId must be
    /// present.
    /// </summary>
    private List<TrVariables> allVars;
    public bool RemoveZeroRemains
    {
      get => removeZeroRemains;
      set => SetProperty(ref removeZeroRemains, value);
    }
    /// <summary>
    /// Each assignment calls ChangeUnit, even when the value does not change, so setting true
    /// divides the loaded quantities by package size and setting false multiplies them back.
    /// </summary>
    public bool ShowPackage
    {
      get => showPackage;
      set
      {
        SetProperty(ref showPackage, value);
        ChangeUnit(value);
      }
    }
    public bool HasVariables
    {
      get => hasVariables;
      set => SetProperty(ref hasVariables, value);
    }
    public int TransactionTypeIndex
    {
      get => transactionTypeIndex;
      set => SetProperty(ref transactionTypeIndex, value);
    }
    public FloatItems Person
    {
      get => person;
      set => SetProperty(ref person, value);
    }

    public bool IsProductReport
    {
      get => isProductReport;
      set => SetProperty(ref isProductReport, value);
    }

    public string From { get; set; }

    public string Until { get; set; }
    public TrWarehouses Warehouse { get; set; }

    /// <summary>
    /// A category with Id 0 shows every product; any other category shows products that sit
    /// directly in it or in one of its child categories.
    /// </summary>
    public TrCats SubCat
    {
      get => subCat;
      set
      {
        SetProperty(ref subCat, value);
        if (value != null)
        {
          Products.Clear();
          if (value.Id == 0)
          {
            Products.AddRange(allProducts);
            return;
          }
          
          Products.AddRange(allProducts.Where(a => a.CatId == value.Id || a.Cat.ParentCatId == value.Id));
        }
      }
    }

    /// <summary>
    /// Id 0 or the -1 "all groups" entry shows every product and empties SubCats; a real category
    /// filters products like SubCat and reloads SubCats with that category's direct children.
    /// </summary>
    public TrCats MainCat
    {
      get => mainCat;
      set
      {
        SetProperty(ref mainCat, value);
        if (mainCat != null)
        {
          Products.Clear();
          if (mainCat.Id == 0 || mainCat.Id == -1)
          {
            Products.AddRange(allProducts);
            SubCats.Clear();
            return;
          }
          Products.AddRange(allProducts.Where(a => a.CatId == value.Id || a.Cat.ParentCatId == value.Id));
          SubCats.Clear();
          SubCats.AddRange(allCats.Where(a => a.ParentCatId == value.Id));
        }
      }
    }

    /// <summary>
    /// Rebuilds the variable inputs from the chosen product's ProductVars; a null product or one
    /// without variables leaves Variables empty and HasVariables false.
    /// </summary>
    public TrProducts Product
    {
      get => product;
      set
      {
        SetProperty(ref product, value);
        Variables.Clear();
        HasVariables = value?.ProductVars?.Any() ?? false;
        if (value != null && HasVariables)
          Variables.AddRange(value.ProductVars.Select(a => new VarInput(allVars.First(x => x.Id == a.VarId))));
      }
    }
    public ObservableCollection<VarInput> Variables { get; set; }

    public ObservableCollection<FloatItems> Persons { get; set; }

    public ObservableCollection<TrWarehouses> Warehouses { get; set; }

    public ObservableCollection<TrCats> MainCats { get; set; }
    public ObservableCollection<TrCats> SubCats { get; set; }
    public ObservableCollection<TrProducts> Products { get; set; }
    public ObservableCollection<ProductItemMojudiDto> ProductResults { get; set; }
    public ObservableCollection<GroupMojudiDto> GroupResults { get; set; }
    /// <summary>
    /// Multi-selection lists bound to the view; their CollectionChanged handlers rebuild Products,
    /// SubCats and Variables on every change.
    /// </summary>
    public ObservableCollection<object> SelectedMainCats { get; set; }
    public ObservableCollection<object> SelectedSubCats { get; set; }

    public DelegateCommand FilterCommand { get; set; }
    public DelegateCommand<object> SetProductSummariesCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }

    private readonly IDialogService dialogService;
    private readonly IWarehouseService warehouseService;
    private readonly IProductService productService;
    private readonly IMojudiService mojudiService;
    private readonly ISharedFloatService floatService;
    private TrCats mainCat;
    private TrCats subCat;
    /// <summary>
    /// Full product and category lists loaded once per navigation; the visible Products and SubCats
    /// collections are always filtered copies of these.
    /// </summary>
    private List<TrProducts> allProducts;
    private List<TrCats> allCats;
    private FloatItems person;
    private int transactionTypeIndex;
    private bool hasVariables;
    private TrProducts product;
    private bool showPackage;
    private bool removeZeroRemains;
    private bool isProductReport;

    public MojudiTedadiViewModel(IDialogService dialogService, IWarehouseService warehouseService, IProductService productService, IMojudiService mojudiService, ISharedFloatService floatService)
    {
      this.dialogService = dialogService;
      this.warehouseService = warehouseService;
      this.productService = productService;
      this.mojudiService = mojudiService;
      this.floatService = floatService;
      allProducts = new();
      allVars = new();
      Variables = new();
      Persons = new();
      Warehouses = new();
      MainCats = new();
      SubCats = new();
      Products = new();
      ProductResults = new();
      GroupResults = new();
      SelectedMainCats = new();
      SelectedSubCats = new();
      // Handlers are attached here, so selection changes made by the view drive the product and
      // variable lists without any command call.
      SelectedMainCats.CollectionChanged += SelectedCats_CollectionChanged;
      SelectedSubCats.CollectionChanged += SelectedSubCats_CollectionChanged;
      FilterCommand = new DelegateCommand(Filter);
      PrintCommand = new DelegateCommand(Print);
      SetProductSummariesCommand = new DelegateCommand<object>(SetProductSummaries);
    }

    /// <summary>
    /// Converts quantities in place and does not keep the original values. In pack mode each
    /// quantity is divided by its package size, for example 24 with a package of 12 becomes 2; the
    /// other mode multiplies it back.
    /// </summary>
    private void ChangeUnit(bool pack)
    {
      if (GroupResults != null && GroupResults.Any())
      {
        GroupResults.ToList().ForEach(a =>
        {
          // A group is converted only when every item in it has a positive package size; if one
          // item has package 0, the whole group stays in base units.
          if (pack)
          {
            if (a.Items.All(x => x.ProductPackage > 0))
              a.Items.ForEach(x => x.MojudiItem.Quantity = x.MojudiItem.Quantity / x.ProductPackage);
          }

          else
          {
            if (a.Items.All(x => x.ProductPackage > 0))
              a.Items.ForEach(x => x.MojudiItem.Quantity = x.MojudiItem.Quantity * x.ProductPackage);
          }
        });

        GroupResults.Refresh();
      }

      if (ProductResults != null && ProductResults.Any())
      {
        // The running balance is recomputed in the new unit as rows are walked in order: inputs
        // add and outputs subtract, so an input of 10 followed by an output of 4 gives balances 10
        // and 6.
        double preMojudi = (double) 0;
        ProductResults.ToList().ForEach(a =>
        {
          if (pack)
          {
            if (a.ProductPackage > 0)
              a.MojudiItem.Quantity = a.MojudiItem.Quantity / a.ProductPackage;
          }

          else
          {
            if (a.ProductPackage > 0)
              a.MojudiItem.Quantity = a.MojudiItem.Quantity * a.ProductPackage;
          }

          if (a.IsInput)
            preMojudi += a.MojudiItem.Quantity;
          else
            preMojudi -= a.MojudiItem.Quantity;

          a.Mojudi = preMojudi;
        });
      }
      
      ProductResults.Refresh();
    }

    /// <summary>
    /// Any change to the sub-category selection rebuilds Products and Variables from scratch; when
    /// the selection becomes empty, both stay cleared.
    /// </summary>
    private void SelectedSubCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      Products.Clear();
      Variables.Clear();
      if (SelectedSubCats.Count > 0)
      {
        // if cats contains -1 load all products
        if (SelectedSubCats.Cast<TrCats>().Any(a => a.Id == -1))
        {
          Products.AddRange(allProducts);
        }
        // else load products for each cat
        else
        {
          var cats = SelectedSubCats.Cast<TrCats>().ToList();

          // Unlike the SubCat property, this matches only products whose own CatId is selected,
          // not products in child categories.
          Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
        }

        // Variables is the union of all variables used by the listed products, deduplicated by
        // VarId, so one input appears per variable even when many products share it.
        HasVariables = Products.Any(x => x.ProductVars?.Any() == true);
        if (HasVariables)
        {
          Variables.AddRange(Products.SelectMany(x => x.ProductVars).DistinctBy(a => a.VarId)
            .Select(a => new VarInput(allVars.First(x => x.Id == a.VarId))));
        }
      }
    }
    private void SelectedCats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      Products.Clear();
      Variables.Clear();
      if (SelectedMainCats.Count > 0)
      {
        // SubCats is refilled only when at least one main category is selected; with the -1 entry
        // it stays empty, so "all groups" leaves no sub-category choice.
        SubCats.Clear();
        // if cats contains -1 load all products
        if (SelectedMainCats.Cast<TrCats>().Any(a => a.Id == -1))
        {
          Products.AddRange(allProducts);
        }
        // else load products for each cat
        else
        {
          var cats = SelectedMainCats.Cast<TrCats>().ToList();
          Products.AddRange(allProducts.Where(a => cats.Any(x => x.Id == a.CatId)));
          SubCats.AddRange(allCats.Where(a => cats.Any(x => x.Id == a.ParentCatId)));
        }



        HasVariables = Products.Any(x => x.ProductVars?.Any() == true);
        if (HasVariables)
        {
          Variables.AddRange(Products.SelectMany(x => x.ProductVars).DistinctBy(a => a.VarId)
            .Select(a => new VarInput(allVars.First(x => x.Id == a.VarId))));
        }
      }
    }
    /// <summary>
    /// Report files are loaded by relative path, and dictionary variables are set by name, so these
    /// names must match the variables defined in the .mrt templates.
    /// </summary>
    private void Print()
    {
      
      if (IsProductReport)
      {
        string reportPath = "Reports/TedadiSingleReport.mrt";

        StiReport report = new StiReport();
        report.Load(reportPath);
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        report.Dictionary.Variables["ReportDate"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
        report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
        report.Dictionary.Variables["ProductName"].Value = Product?.Name;
        report.Dictionary.Variables["Cat"].Value = Product?.Cat?.Name;
        report.Dictionary.Variables["Warehouse"].Value = Warehouse?.Name;
        report.Dictionary.Variables["TransactionType"].Value = "";
        report.Dictionary.Variables["FromDate"].Value = From;
        report.Dictionary.Variables["UntilDate"].Value = Until;
        report.Dictionary.Variables["TarafHesab"].Value = Person?.Name;

        // Only the listed fields of each result row are exposed to the template, under the
        // business object name "Items".
        report.RegBusinessObject("Items", ProductResults.Select(a => new
        {
          Warehouse = a.MojudiItem.WarehouseName,
          Date = a.Date,
          Person = a.MojudiItem.FloatName,
          TransactionType = a.TransactionType,
          LaterNumber = a.MojudiItem.UId,
          FirstPeriodQuantity = a.FirstPeriodQuantity,
          Input = a.Input,
          Output = a.Output,
          Mojudi = a.Mojudi,
          
        }));

        report.RenderWithWpf();
        report.ShowWithWpf();
      }
      else
      {
        string reportPath = "Reports/TedadiGroupReport.mrt";
        StiReport report = new StiReport();
        report.Load(reportPath);
        // The numeric totals are converted from double to decimal and formatted as strings before
        // they reach the template, so the report receives text, not numbers.
        var source = GroupResults.Select(a => new
        {
          ProductName = a.ProductName,
          CatName = a.CatName,
          FirstPeriodMojudi = Convert.ToDecimal(a.PrePeriodMojudi).ConvertDecimalToString(),
          FPMojudi = Convert.ToDecimal(a.FPMojudi).ConvertDecimalToString(),
          Inputs = Convert.ToDecimal(a.Inputs).ConvertDecimalToString(),
          Outputs = Convert.ToDecimal(a.Outputs).ConvertDecimalToString(),
          GroupMojudi = Convert.ToDecimal(a.GroupMojudi).ConvertDecimalToString(),
        });
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        report.Dictionary.Variables["ReportDate"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
        report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
        report.Dictionary.Variables["Cat"].Value = Product?.Cat?.Name;
        report.Dictionary.Variables["Warehouse"].Value = Warehouse?.Name;
        report.Dictionary.Variables["TransactionType"].Value = "";
        report.Dictionary.Variables["FromDate"].Value = From;
        report.Dictionary.Variables["UntilDate"].Value = Until;
        report.Dictionary.Variables["TarafHesab"].Value = Person?.Name;
        report.Dictionary.Variables["TotalInput"].Value = Convert.ToDecimal(GroupResults.Sum(a => a.Inputs)).ConvertDecimalToString();
        report.Dictionary.Variables["TotalOutput"].Value = Convert.ToDecimal(GroupResults.Sum(a => a.Outputs)).ConvertDecimalToString();
        report.RegBusinessObject("Items", source);
        report.RenderWithWpf();
        report.ShowWithWpf();
      }
    }
    /// <summary>
    /// Handles the grid's unbound summary row: the Input and Output column cells get the sums over
    /// ProductResults, formatted with two decimals and group separators in the current culture, for
    /// example 1234.5 as 1,234.50.
    /// </summary>
    private void SetProductSummaries(object obj)
    {
      GridUnBoundRowEventsArgs e = (GridUnBoundRowEventsArgs)obj;
      if (e.Column.MappingName == "FriendlyInput")
      {
        e.Value = string.Format("{0:n2}", ProductResults.Sum(a => a.Input));
        e.Handled = true;
      }

      if (e.Column.MappingName == "FriendlyOutput")
      {
        e.Value = string.Format("{0:n2}", ProductResults.Sum(a => a.Output));
        e.Handled = true;
      }
    }
    /// <summary>
    /// Package mode is switched off before querying, which converts the current results back to
    /// base units, and switched on again afterwards so the freshly loaded results are divided by
    /// package size. If validation fails and the method returns early, package mode stays off.
    /// </summary>
    private async void Filter()
    {
      var isPack = ShowPackage;
      if (isPack)
      {
        ShowPackage = false;
      }

      if (IsProductReport)
      {
        // A product report needs a product, at least one main or sub category selection, and a
        // warehouse; otherwise a warning dialog is shown and nothing is queried.
        if (Product == null || (SelectedMainCats.Count == 0 && SelectedSubCats.Count == 0) || Warehouse == null)
        {
          dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
          return;
        }
        await GetProductReport(Product);
        
      }
      else
      {
        if (Warehouse == null || (SelectedMainCats.Count == 0 && SelectedSubCats.Count == 0))
        {
          dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
          return;
        }
        await GetGroupResults();
      }

      if (isPack)
      {
        ShowPackage = true;
      }
    }

    /// <summary>
    /// Category filter precedence: the -1 "all groups" entry removes the category filter (null
    /// CatIds), and any sub-category selection replaces the main-category selection entirely.
    /// </summary>
    private async Task GetGroupResults()
    {
      GroupResults.Clear();
      List<TrCats> cats = SelectedMainCats.Cast<TrCats>().ToList();
      // if cats contains -1 load all products
      if (cats.Any(a => a.Id == -1))
      {
        cats = null;
      }

      if (SelectedSubCats.Any())
      {
        cats = SelectedSubCats.Cast<TrCats>().ToList();
      }

      // Empty date strings send no date bound, and non-empty ones are parsed as Persian dates. The
      // "all warehouses" entry is created in OnNavigatedTo without an Id, and an Id of 0 here
      // sends no warehouse filter. TransactionTypeIndex 0 means every type, and any other index is
      // cast directly to TransactionTypes.
      MojudiFindRequest request = new MojudiFindRequest
      {
        FromDate = string.IsNullOrEmpty(From) ? null : PersianDateTime.Parse(From).ToDateTime(),
        UntilDate = string.IsNullOrEmpty(Until) ? null :PersianDateTime.Parse(Until).ToDateTime(),
        WarehouseId = Warehouse?.Id == 0 ? null : Warehouse?.Id,
        FloatItemId = this.Person?.Id,
        TransactionType = TransactionTypeIndex > 0 ?(TransactionTypes) TransactionTypeIndex : null,
        CatIds = cats?.Select(a=> a.Id).ToList()
      };

      // Only one variable may have more than one selected value. If a second one does, a warning
      // is shown and the method returns with GroupResults already cleared.
      if (Variables.Any(a => a.SelectedValues.Any()))
      {
        if (Variables.Where(a => a.SelectedValues.Count > 1).Count() > 1)
        {
          dialogService.ShowMessageDialog("هشدار", "فقط یک متغیر می تواند چندین انتخاب داشته باشد");
          return;
        }
        request.Variables = GetVariables(Variables);
      }

      var result = await mojudiService.GetGroupProductMojudi(request,
        Warehouses.ToList(), Persons.ToList());

      // Rows whose ProductId is not found in allProducts get empty names.
      result.ForEach(a => { a.ProductName = a.ProductId > 0 ? allProducts.FirstOrDefault(x => x.Id == a.ProductId)?.Name ?? "" : "";  a.CatName = allCats.FirstOrDefault(x => x.Id == allProducts.FirstOrDefault(z => z.Id == a.ProductId)?.CatId)?.Name??""; });
      // Rows are named from the cached lists, optionally stripped of zero final balances, and
      // sorted by ProductUId before they are shown.
      if (RemoveZeroRemains)
      {
        result = result.Where(a => a.GroupMojudi != 0).ToList();
      }

      result = result.OrderBy(a => a.ProductUId).ToList();

      GroupResults.AddRange(result);
    }

    /// <summary>
    /// Unlike GetGroupResults, this builds no category filter; the product id narrows the query.
    /// ProductResults is cleared only after the service returns, so an early return on the variable
    /// check keeps the previous rows.
    /// </summary>
    private async Task GetProductReport(TrProducts product)
    {
      MojudiFindRequest request = new MojudiFindRequest
      {
        FromDate = string.IsNullOrEmpty(From) ? null :PersianDateTime.Parse(From).ToDateTime(),
        UntilDate = string.IsNullOrEmpty(Until) ? null :PersianDateTime.Parse(Until).ToDateTime(),
        ProductId = product?.Id,
        WarehouseId = Warehouse?.Id == 0 ? null : Warehouse?.Id,
        FloatItemId = this.Person?.Id,
        TransactionType = TransactionTypeIndex > 0 ? (TransactionTypes) TransactionTypeIndex : null,
      };
      if (Variables.Any(a => a.SelectedValues.Any()))
      {
        if (Variables.Where(a => a.SelectedValues.Count > 1).Count() > 1)
        {
          dialogService.ShowMessageDialog("هشدار", "فقط یک متغیر می تواند چندین انتخاب داشته باشد");
          return;
        }
        request.Variables = GetVariables(Variables);
      }

      var result = await mojudiService.GetSimpleProductMojudi(request,
        Warehouses.ToList(), Persons.ToList());
      ProductResults.Clear();
      ProductResults.AddRange(result);
    }

    /// <summary>
    /// Builds the variable-value combinations for the request. Variables are ordered by selection
    /// count so the one with several values comes first. Each of its values starts a list, and the
    /// single chosen values of the other variables are appended. Example: A = {5, 6} and B = {9}
    /// give [[5, 9], [6, 9]].
    /// </summary>
    private List<List<int>> GetVariables(ObservableCollection<VarInput> variables)
    {
      var toReturn = new List<List<int>>();
      // From most values
      var vals = variables.OrderByDescending(x => x.SelectedValues.Count()).SelectMany(a => a.SelectedValues)
        .Cast<TrVariableValues>()
        .GroupBy(a => a.VarId)
        .Select(x => x.ToList()).ToList();
      // Callers reach this only when some variable has a selection, so the first group exists;
      // variables with no selection contribute nothing.
      foreach (var val in vals.First())
      {
        List<int> dd = new() { val.Id };
        
        foreach (var item in vals.Skip(1))
        {
          foreach (var v in item)
          {
            dd.Add(v.Id);
          }
        }
        
        toReturn.Add(dd);
      }
      
      return toReturn;
    }

    public override bool IsRepeat=> false;

    /// <summary>
    /// Returning true makes Prism reuse this instance for every navigation request to this view.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
      return true;

    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Reloads all cached lookups on each visit. Warehouses and MainCats are rebuilt on the UI
    /// dispatcher with a leading "all" entry; the main-category one carries Id -1, which the
    /// selection handlers and GetGroupResults treat as no category filter.
    /// </summary>
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
      var warehouses = (await warehouseService.GetWarehouses()).Payload;

      allCats = productService.GetCats().ToList();
      // These lists are emptied and refilled.
      allProducts.Clear();
      allProducts.AddRange(await productService.GetProducts());
      Persons.Clear();
      // Persons holds only Tafzil-type float items, and the full list is also passed to the mojudi
      // service along with Warehouses.
      Persons.AddRange(floatService.GetFloatItems(FloatTypes.Tafzil));
      allVars.Clear();
      allVars.AddRange(await productService.GetVars());
      Application.Current.Dispatcher.Invoke(() =>
      {
        Warehouses.Clear();
        MainCats.Clear();
        Warehouses.Add(new TrWarehouses(){Name = "همه انبارها"});
        Warehouses.AddRange(warehouses);
        MainCats.Add(new TrCats(){Name = "همه گروه ها",Id = -1});
        MainCats.AddRange(allCats.Where(a=> a.ParentCatId == null).OrderBy(a=>a.Name));
      });
    }

    /// <summary>
    /// Pairs one variable definition with the values picked for it in the view; SelectedValues
    /// holds objects that GetVariables casts to TrVariableValues.
    /// </summary>
    public class VarInput
    {
      public TrVariables Var { get; set; }
      public ObservableCollection<object> SelectedValues { get; set; } = new();

      public VarInput(TrVariables var)
      {
        Var = var;
      }
    }
  }
}
