/*
 * Backs a product list screen that shows a category tree and the products of the selected
 * category. A background thread loads every category and product from the product service, then
 * hands the results to the UI thread to fill the bound collections. The full lists stay in memory,
 * and each filter change, category selection or dialog result rebuilds or patches the shown lists
 * from them rather than querying again. Category and product dialogs, a price-changer dialog and a
 * barcode dialog are opened through the dialog service, and their OK results are merged back into
 * both the full lists and the shown lists.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Main.Views;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class ProductsViewModel : ViewModelBase, INavigationAware
    {
        #region filter internal
        /// <summary>
        /// Chooses which products the grid shows for the current category; the order matters
        /// because SetFilterType casts the parsed integer straight to this enum.
        /// </summary>
        enum FilterTypes
        {
            /// <summary>
            /// همه کالاها
            /// </summary>
            All,
            /// <summary>
            /// فقط در گروه انتخاب شده
            /// </summary>
            Selected,
            /// <summary>
            /// گروه های انتخاب شده و زیر مجموعه ها
            /// </summary>
            SelectedWithSub
        }
        #endregion
        #region props
        /// <summary>
        /// Set on the first navigation so that later navigations back to this view do not start
        /// another load.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Starts at All, so selecting a category shows every product until another filter is
        /// chosen.
        /// </summary>
        FilterTypes filterType;
        private readonly IDialogService dialogService;
        private readonly IProductService productService;
        TrCats cat;
        /// <summary>
        /// گروه فعال جاری
        /// </summary>
        public TrCats Cat
        {
            get => cat;
            set
            {
                // Changing the category re-runs the current filter, so the grid follows the
                // selection at once.
                SetProperty(ref cat, value);
                FilterProducts(filterType);
            }
        }
        ProductDto product;
        public ProductDto Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }
        public DelegateCommand CreateCatCommand { get; set; }
        public DelegateCommand<TrCats> AddProductCommand { get; set; }
        public DelegateCommand<TrCats> EditCatCommand { get; set; }
        public DelegateCommand<TrCats> RemoveCatCommand { get; set; }
        public DelegateCommand<object> SetFilterTypeCommand { get; set; }
        public DelegateCommand<ProductDto> EditProductCommand { get; set; }
        public DelegateCommand<ProductDto> RemoveProductCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand<ProductDto> PrintBarcodeCommand { get; set; }
        public DelegateCommand PriceChangerCommand { get; set; }
        /// <summary>
        /// Every product from the last load, kept so filtering and the remove checks need no
        /// service call; Products is always rebuilt from this list.
        /// </summary>
        List<TrProducts> allProducts = new();
        /// <summary>
        /// Every category from the last load, flat, while Cats holds only the roots and reaches
        /// subgroups through each Children list.
        /// </summary>
        List<TrCats> allCats = new();
        public ObservableCollection<TrCats> Cats { get; set; } = new();
        public SmartCollection<ProductDto> Products { get; set; } = new();
        #endregion
        #region Constructor
        /// <summary>
        /// Wires each command to its handler; nothing is loaded here, because loading waits for
        /// OnNavigatedTo.
        /// </summary>
        public ProductsViewModel(IDialogService dialogService,IProductService productService)
        {
            Title = "لیست کالا";
            CreateCatCommand = new DelegateCommand(CreateCat);
            AddProductCommand = new DelegateCommand<TrCats>(AddProduct);
            SetFilterTypeCommand = new DelegateCommand<object>(SetFilterType);
            EditCatCommand = new DelegateCommand<TrCats>(EditCat);
            EditProductCommand = new DelegateCommand<ProductDto>(EditProduct);
            RemoveProductCommand = new DelegateCommand<ProductDto>(RemoveProduct);
            RefreshCommand = new DelegateCommand(Refresh);
            RemoveCatCommand = new DelegateCommand<TrCats>(RemoveCat);
            this.dialogService = dialogService;
            this.productService = productService;
            PrintCommand = new DelegateCommand(Print);
            PrintBarcodeCommand = new DelegateCommand<ProductDto>(PrintBarcode);
            PriceChangerCommand = new DelegateCommand(PriceChanger);
        }

        #region commands

        /// <summary>
        /// Reloads everything after an OK result, since the dialog may have changed the prices of
        /// many products.
        /// </summary>
        void PriceChanger()
        {
            dialogService.ShowDialog(nameof(PriceChangerDView),
                r =>
                {
                    if (r.Result == ButtonResult.OK)
                    {
                        Refresh();
                    }
                });
        }

        void PrintBarcode(ProductDto obj)
        {
            if (obj == null) return;
            var p = new DialogParameters
            {
                { "product",obj}
            };
            dialogService.ShowDialog(nameof(BarcodePrintDView), p, null);
        }
        /// <summary>
        /// Prints only the products now shown, so the report follows the active filter and
        /// category.
        /// </summary>
        void Print()
        {
            string reportPath = $"Reports/ProductListReport.mrt";
            StiReport report = new();
            report.Load(reportPath);
            (report.Dictionary.Variables["Date"] as StiVariable).Value = $"{DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd")}";
            report.RegBusinessObject("Items",
                Products.Select(a => new
                {
                    Code = a.Product.UId,
                    a.Product.Name,
                    Cat = a.Product.Cat?.Name,
                    ParentCat = a.Product.Cat?.ParentCat?.Name,
                    BaseUnit = a.Product.BaseUnit?.Name,
                    Price1 = a.SellPrices.FirstOrDefault()?.Price,
                    Price2 = a.SellPrices.Skip(1).FirstOrDefault()?.Price,
                    BuyPrice = a.BuyPrices.FirstOrDefault()?.Price,
                    Barcode = a.Product.Barcode
                }));
            // The report is rendered before it is shown in the WPF viewer.
            report.RenderWithWpf();
            report.ShowWithWpf();
        }
        void RemoveCat(TrCats obj)
        {
            if (obj == null) return;
            // The confirmation comes first; the subgroup and product checks run only after the
            // user answers Yes.
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این گروه اطمینان دارید؟", MessageBoxDButton.YesNo, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // A group is removed only when it has no subgroups and no product in
                    // allProducts points to it directly.
                    if (obj.Children != null && obj.Children.Count > 0)
                    {
                        dialogService.ShowMessageDialog("هشدار", "گروهی که دارای گروه فرعی باشد، نمی تواند حذف شود");
                        return;
                    }
                    if (allProducts.Any(a => a.CatId == obj.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "گروه دارای محصول است و امکان حذف آن وجود ندارد");
                        return;
                    }
                    await productService.RemoveCat(obj);
                    // A ParentCatId above zero marks a subgroup; otherwise the group is a root and
                    // sits directly in Cats.
                    if (obj.ParentCatId > 0)
                    {
                        // Removes the group from its parent's children, whether the parent is a
                        // root group or a subgroup.
                        obj.ParentCat.Children.Remove(obj);
                        // If the parent is a root shown in Cats, only that item is updated; a
                        // deeper parent is not in Cats, so the root list is rebuilt from allCats.
                        if (Cats.Contains(obj.ParentCat))
                            Cats.NotifyItemUpdated(obj.ParentCat);
                        else
                        {
                            Cats.Clear();
                            Cats.AddRange(allCats.Where(x => x.ParentCatId == null));
                        }
                    }
                    else
                    {
                        Cats.Remove(obj);
                    }                   
                    allCats.Remove(obj);
                    dialogService.ShowMessageDialog("پیغام", "گروه با موفقیت حذف شد");
                }
            });
        }

        /// <summary>
        /// Clears both shown lists at once and reloads on a new thread, so the screen stays empty
        /// until InitializeCats fills it again.
        /// </summary>
        void Refresh()
        {
            Cats.Clear();
            Products.Clear();
            Thread thread = new Thread(InitializeCats);
            thread.Start();
        }
        async void RemoveProduct(ProductDto obj)
        {
            if (obj == null) return;
            // The service decides first whether the product may be removed; the confirmation is
            // shown only when it allows it.
            var result = await productService.CanRemoveProduct(obj.Product.Id);
            if (result)
            {
                dialogService.ShowMessageDialog("هشدار", "آیا از حذف این محصول اطمینان دارید؟", MessageBoxDButton.YesNo, r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        // RemoveProduct waits for the save, so the product leaves the local lists
                        // only after it is stored; a failed save throws before they change.
                        productService.RemoveProduct(obj);
                        allProducts.Remove(obj.Product);
                        Products.Remove(obj);
                    }
                });
            }
            else
            {
                dialogService.ShowMessageDialog("هشدار", "امکان حذف این کالا وجود ندارد.");
            }
            
        }

       
        void EditProduct(ProductDto obj)
        {
            if (obj == null) return;
            // The full product list goes along as ProductDto wrappers, beside the edited product
            // and its category.
            var p = new DialogParameters
            {
                {"isEdit",true },
                {"product",obj },
                {"cat",obj.Product.Cat },
                {"products", allProducts.Select(a=>new ProductDto
                {
                    Product = a
                }).ToList() }
            };
            dialogService.ShowDialog(nameof(AddProductDView), p,
                r =>
                {
                    if (r.Result == ButtonResult.OK)
                    {
                        var product = r.Parameters.GetValue<TrProducts>("product");
                        // Copies the shown list, replaces the edited entry in place and reloads
                        // it, so the product keeps its position in the grid.
                        var products = Products.ToArray();
                        Products.Clear();
                        // Single throws if no entry, or more than one, has the edited product's
                        // Id.
                        products[products.IndexOf(products.Single(a => a.Product.Id == product.Id))] = new ProductDto
                        {
                            Product = product
                        };
                        Products.AddRange(products);
                        // The same in-place replacement keeps allProducts in step, so a later
                        // filter shows the edited data.
                        var allproducts = allProducts.ToArray();
                        allProducts.Clear();
                        allproducts[allproducts.IndexOf(allproducts.Single(a => a.Id == product.Id))] = product;
                        allProducts.AddRange(allproducts);
                    }
                });
        }
        void EditCat(TrCats obj)
        {
            if (obj == null) return;
            DialogParameters p = new()
            {
                {"isEdit",true },
                {"cat",obj }
            };
            dialogService.ShowDialog(nameof(AddProductCatDView), p, 
                async r =>
                {
                    if(r.Result== ButtonResult.OK)
                    {
                        r.Parameters.GetValue<TrCats>("cat");
                        // Rather than patching the tree, all categories are read again from the
                        // service and the root list is rebuilt.
                        var cats = productService.GetCats();
                        allCats = cats.ToList();
                        Cats.Clear();
                        Cats.AddRange(allCats.Where(a => !a.ParentCatId.HasValue));
                    }
                });
        }

        void SetFilterType(object obj)
        {
            if (obj == null)
                return;
            // The parameter is the enum's number as text: "0" gives All, "1" Selected and "2"
            // SelectedWithSub; a non-number makes int.Parse throw, and a number such as "5"
            // matches no case below, which leaves the grid empty.
            filterType = (FilterTypes)int.Parse(obj?.ToString() ?? "1");
            FilterProducts(filterType);
        }

        void FilterProducts(FilterTypes filterType)
        {
            // Each filter starts from an empty grid and wraps matching entries of allProducts in
            // new ProductDto objects.
            Products.Clear();
            switch (filterType)
            {
                case FilterTypes.All:
                    Products.AddRange(allProducts.Select(a => new ProductDto
                    {
                        Product = a
                    }));
                    break;
                case FilterTypes.Selected:
                    // Only products whose CatId equals the selected category's Id; subgroups are
                    // left out.
                    Products.AddRange(allProducts.Where(a => a.CatId == Cat?.Id).Select(a => new ProductDto
                    {
                        Product = a
                    }));
                    break;
                case FilterTypes.SelectedWithSub:
                    Products.AddRange(GetProductsInCatsAndSubs(Cat).Select(a => new ProductDto
                    {
                        Product = a
                    }));
                    break;
            }
        }
        /// <summary>
        /// Collects the products of a category and, recursively, of all its subgroups, parent
        /// first: with A holding p1, its child B holding p2 and B's child C holding p3, the result
        /// is p1, p2, p3; a null category gives an empty list.
        /// </summary>
        IEnumerable<TrProducts> GetProductsInCatsAndSubs(TrCats cat)
        {
            List<TrProducts> result = new();
            if (cat == null)
                return result;
            result.AddRange(allProducts.Where(a => a.CatId == cat.Id));
            if (cat.Children != null)
            {
                foreach (var item in cat.Children)
                {
                    result.AddRange(GetProductsInCatsAndSubs(item));
                }
            }
            return result;
        }

        void AddProduct(TrCats obj)
        {
            if (obj == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ دسته بندی ای انتخاب نشده است");
                return;
            }
            // Products are refused in a root category, so they can only be placed in subgroups.
            if(obj.IsRoot)
            {
                dialogService.ShowMessageDialog("هشدار", "امکان تعریف کالا در دسته بندی اصلی کالا وجود ندارد.");
                return;
            }
            var p = new DialogParameters
            {
                { "cat" , obj},
                {"products", allProducts.Select(a=>new ProductDto
                {
                    Product = a
                }).ToList() }
            };
            dialogService.ShowDialog(nameof(AddProductDView), p,
                r =>
                {
                    if (r.Result == ButtonResult.OK)
                    {
                        var product = r.Parameters.GetValue<TrProducts>("product");
                        // The new product is added to the grid whatever filter is active, and to
                        // allProducts so that later filters include it.
                        Products.Add(new ProductDto
                        {
                            Product = product
                        });
                        allProducts.Add(product);
                    }

                });
        }

        /// <summary>
        /// ایجاد گروه کالا
        /// </summary>
        void CreateCat()
        {
            // Opened with no parameters; the dialog returns the new category under "cat".
            dialogService.ShowDialog(nameof(AddProductCatDView),
                r =>
                {
                    if (r.Result == ButtonResult.OK)
                    {
                        var g = r.Parameters.GetValue<TrCats>("cat");
                        // A root category goes straight into both lists, since Cats holds only
                        // roots.
                        if (g.IsRoot)
                        {
                            allCats.Add(g);
                            Cats.Add(g);
                        }
                        else
                        {
                            // A subgroup is attached to its parent's Children so the tree shows
                            // it; Single throws if the parent is not in allCats.
                            var parent = allCats.Single(a => a.Id == g.ParentCatId);
                            parent.Children.Add(g);
                            var catsClone = allCats.ToList();
                            catsClone[catsClone.IndexOf(catsClone.Single(x => x.Id == parent.Id))] = parent;
                            allCats.Add(g);
                            Cats.Clear();
                            // Cats is rebuilt from the roots, which now reach the new subgroup
                            // through the parent.
                            Cats.AddRange(catsClone.Where(x => x.ParentCatId == null));
                        }

                    }
                });
        }
        #endregion Command       
        #endregion



        #region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance, so the loaded lists and the isLoaded
            // flag persist between visits.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!isLoaded)
            {
                // Loading runs on a new thread so the service calls do not block the UI.
                Thread thread = new Thread(InitializeCats);
                thread.Start();
                isLoaded = true;
            }
        }
        void InitializeCats()
        {
            try
            {
                // Categories are read before products; if either call throws, the error message is
                // shown and the shown lists stay as they were.
                var cats = productService.GetCats();
                allCats = cats.ToList();
                // Result blocks this background thread until the products task finishes.
                allProducts = productService.GetProducts().Result.ToList();
            }
            catch (Exception)
            {
                Application.Current.Dispatcher.Invoke(() => dialogService.ShowMessageDialog("هشدار", "خطا در بارگذاری کالاها"));
                return;
            }
            // The bound collections are changed only through the dispatcher, because WPF
            // collections bound to the view must be updated on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Cats.AddRange(allCats.Where(a => !a.ParentCatId.HasValue));
                var productDtos = allProducts.Select(a => new ProductDto
                {
                    Product = a
                });
                Products.AddRange(productDtos);
            });


        }

        #endregion
    }
}
