/*
 * Defines an on-demand Prism module that adds a trade menu tree, registers the trade services,
 * navigable views and dialogs with the container, and for some users opens a modal window as soon
 * as the module initializes. Prism calls RegisterTypes before OnInitialized, so everything
 * registered here can be resolved by the time the menu is published. OnInitialized hands the
 * menuItems tree to subscribers of MenuItemAddedEvent. Leaf ActionView strings in that tree match
 * names passed to RegisterForNavigation or RegisterDialog. Flags on ConstValues.User then decide
 * whether a cashier window or a breaking-report window is shown, and that window blocks
 * initialization until it closes. RegisterTypesB lets another part of this partial class add more
 * registrations.
 */
using System;
using System.Collections.Generic;
using Velviria.Core.Events;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Velviria.Models.Entities;
using System.Windows;
using Velviria.Modules.Trade.Main.Views;
using Stimulsoft.Base;
using Velviria.Libs.Data;
using Velviria.Models.Enums;
using Velviria.Modules.Trade.Data.Repository;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Main.ViewModels;
using Velviria.Modules.Trade.Main.Views.Sells;

namespace Velviria.Modules.Trade.Main;

[Module(ModuleName = "ITradeModule", OnDemand = true)]
public partial class ITradeModule : IModule
{
    /// <summary>
    /// Menu tree that OnInitialized publishes: one root entry whose Children form nested groups,
    /// and leaves that carry an ActionView name with no Children. Groups nest down to three levels
    /// below the root, for example root, then the reports group, then the stock subgroup, then the
    /// MojudiTedadiView leaf. Several entries share the same UID value (15, 111 and 11 each occur
    /// more than once), and many entries set neither UID nor IsRoot, so a UID does not single out
    /// one entry of this list.
    /// </summary>
    private List<MainModuleMenus> menuItems = new List<MainModuleMenus>()
    {
        new MainModuleMenus(){
            // Only this top entry sets IsRoot = true; every nested entry either sets it to false
            // or leaves it unset.
            UID = 1,IsRoot = true,Name="خرید و فروش",
            Children=new List<MainModuleMenus>(){
            new MainModuleMenus(){
                // Base-data group; of its leaves, WarehousesView, FPMojudiView and MarketersView
                // use the same strings that RegisterTypes passes to RegisterForNavigation.
                UID=11, IsRoot = false, Name = "اطلاعات پایه" ,
                Children = new List<MainModuleMenus>(){
                    new MainModuleMenus(){
                        // ActionView equals the name given to
                        // RegisterForNavigation<WarehousesView> in RegisterTypes, so keep the two
                        // strings identical when renaming either one.
                        UID = 111, IsRoot = false, Name = "انبارها" , ActionView="WarehousesView"
                    },
                    new MainModuleMenus(){
                        UID = 15, IsRoot = false, Name = "لیست کالا" , ActionView="ProductsView"
                    },
                    new MainModuleMenus(){
                        UID = 15, IsRoot = false, Name = "موجودی اول دوره" , ActionView="FPMojudiView"
                    },
                    new MainModuleMenus(){
                        UID = 15, IsRoot = false, Name = "واحد کالاها" , ActionView="UnitsView"
                    },
                    new MainModuleMenus(){
                        UID = 15, IsRoot = false, Name = "بازاریاب ها" , ActionView="MarketersView"
                    },
                    new MainModuleMenus(){
                        Name = "خدمات" , ActionView="ServicesListView"
                    }
                }
            },
            new MainModuleMenus(){
                UID=11, IsRoot = false, Name = "خرید",
                Children = new List<MainModuleMenus>(){
                    new MainModuleMenus(){
                        // Purchase leaves BuyOrderView, BuyOrderListView, BuyRequestsView and
                        // BuyHavaleConfirmListView each match a navigation name registered in
                        // RegisterTypes.
                        UID = 111, IsRoot = false, Name = "قبض خرید",ActionView="BuyOrderView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "لیست قبض خرید",ActionView="BuyOrderListView"
                    },
                    new MainModuleMenus(){
                        UID = 15, IsRoot = false, Name = "درخواست های خرید",ActionView="BuyRequestsView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "حواله های خرید",ActionView="BuyHavaleConfirmListView"
                    },
                    new MainModuleMenus(){
                        Name = "برگشت از خرید",
                        Children = new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                // This leaf has the same display Name as its parent group; only
                                // its ActionView, and its lack of Children, set it apart from the
                                // parent.
                                UID = 15, IsRoot = false, Name = "برگشت از خرید",ActionView="BackOfBuysView"
                            },
                            new MainModuleMenus(){
                                Name = "لیست برگشت از خرید",ActionView="BackOfBuyListView"
                            },
                        }
                    },
                }
            },
            new MainModuleMenus(){
                Name="انبار", IsRoot = false, Children = new List<MainModuleMenus>(){
                    new MainModuleMenus(){
                        // An entry with Children and no ActionView acts as a folder; this one
                        // holds two leaves, three levels below the root.
                        UID=111, IsRoot = false, Name = "حواله انبار",Children = new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                UID = 111, IsRoot = false, Name = "ثبت حواله انبار" , ActionView = "WarehouseFactorView"
                            },
                            new MainModuleMenus(){
                                UID = 111, IsRoot = false, Name = "لیست حواله انبار", ActionView = "WarehouseFactorListView"
                            }
                        }
                    },
                    new MainModuleMenus(){
                        UID=111, IsRoot = false, Name = "انتقال انبار",
                        Children = new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                UID = 111, IsRoot = false, Name = "ثبت انتقال انبار" , ActionView = "WarehouseTransferView"
                            },
                            new MainModuleMenus(){
                                UID = 111, IsRoot = false, Name = "لیست انتقال انبار", ActionView = "WarehouseTransferListView"
                            },
                        }
                    },
                    new MainModuleMenus(){
                        UID=111, IsRoot = false, Name = "حواله فروش",
                        Children = new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                // This leaf sets only Name and ActionView, so UID and IsRoot keep
                                // whatever values MainModuleMenus gives them by default.
                                Name = "ثبت حواله فروش" , ActionView = "SellHavaleView"
                            },
                            new MainModuleMenus(){
                                Name = "لیست حواله فروش", ActionView = "SellHavaleListView"
                            }
                        }
                    },
                    new MainModuleMenus(){
                        UID=111, IsRoot = false, Name = "حواله خرید",
                        Children = new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                Name = "ثبت حواله خرید" , ActionView = "BuyHavaleView"
                            },
                            new MainModuleMenus(){
                                Name = "لیست حواله خرید", ActionView = "BuyHavaleListView"
                            }
                        }
                    },
                    new MainModuleMenus(){
                        Name = "کنترل موجودی", ActionView = "MojudiControlView"
                    },
                    new MainModuleMenus(){
                        Name = "فروش اینترنتی" , ActionView = "SubmitWarehouseFactorsView"
                    },
                }
            },
            new MainModuleMenus(){
                UID=11, IsRoot = false, Name = "فروش",
                Children = new List<MainModuleMenus>(){
                    new MainModuleMenus(){
                        // Sales group; HavaleConfirmListView here is one of the names registered
                        // for navigation in RegisterTypes.
                        UID = 111, IsRoot = false, Name = "فاکتور فروش", ActionView = "SellOrderView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "لیست فاکتور", ActionView = "SellOrderListView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "فاکتور خدمات", ActionView = "ServiceOrderView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "لیست فاکتور خدمات", ActionView = "ServiceFactorListView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "پیش فاکتور",ActionView = "SellPreOrdersView"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "حواله فروش" , ActionView = "HavaleConfirmListView"
                    },
                    new MainModuleMenus(){
                        Name = "برگشت از فروش",
                        Children = new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                // Both return-of-sale leaves, BackOfSellsView and
                                // BackOfSellListView, are registered for navigation in
                                // RegisterTypes.
                                UID = 111, IsRoot = false, Name = "برگشت از فروش", ActionView="BackOfSellsView"
                            },
                            new MainModuleMenus(){
                                Name = "لیست برگشت از فروش" , ActionView="BackOfSellListView"
                            },
                        }
                    },
                }
            },
            new MainModuleMenus(){
                UID=11, IsRoot = false, Name = "گزارشات",
                Children = new List<MainModuleMenus>(){
                    new MainModuleMenus(){
                        // Reports group; its stock subgroup holds MojudiTedadiView and
                        // MojudiRialiView, and both are registered for navigation in
                        // RegisterTypes.
                        UID=11, IsRoot = false, Name = "موجودی کالا",
                        Children=new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                UID = 111, IsRoot = false, Name = "موجودی تعدادی" , ActionView = "MojudiTedadiView"
                            },
                            new MainModuleMenus(){
                                UID = 111,IsRoot = false, Name = "موجودی ریالی" , ActionView = "MojudiRialiView"
                            }
                        },

                    },
                    new MainModuleMenus(){

                        Name = "گزارشات سود و زیان",
                        Children=new List<MainModuleMenus>(){
                            new MainModuleMenus(){
                                // A subgroup can hold a single leaf; it still needs its own
                                // Children list.
                                Name = "سود و زیان کالا" , ActionView = "PLProductsView"
                            },
                           
                        }

                    },
                    new MainModuleMenus(){
                         UID = 111, IsRoot = false, Name = "تفکیک کالا" , ActionView = "BreakingReportView"
                    },
                    new MainModuleMenus(){
                         UID = 111, IsRoot = false, Name = "گزارش فروش شخص" , ActionView = "PersonSellReport"
                    },
                    new MainModuleMenus(){
                        UID = 111, IsRoot = false, Name = "گزارش فروش خالص" , ActionView = "PoorSellReportView"
                    },
                    new MainModuleMenus(){
                        UID = 100, IsRoot = false, Name = "گزارش روزانه صندوق" , ActionView = "CashierDailyReportView"
                    },
                    new MainModuleMenus(){
                        Name = "گزارش فروش به مشتری", ActionView = "CustomerSellReportView"
                    },
                    new MainModuleMenus(){
                        Name = "بررسی فروش کالا" , ActionView = "ReviewSellReportView"
                    },
                   
                }
            },
            new MainModuleMenus(){
                Name = "امکانات پیشرفته",
                Children=new List<MainModuleMenus>(){
                    new MainModuleMenus(){
                        // Advanced-tools group, where every entry sets only Name and ActionView.
                        // AnbargardaniView is registered in RegisterTypes as a navigation target,
                        // while PosDevicesDView matches the name registered there as a dialog.
                        Name = "سفارشات تکمیل نشده" , ActionView = "UncompleteOrdersView"
                    },  new MainModuleMenus(){
                        Name = "اصلاح بهای تمام شده" , ActionView = "AvgPriceCorrectionView"
                    },  
                     new MainModuleMenus(){
                        Name = "اتصال کالاها" , ActionView = "ProductRelationsView"
                    } , new MainModuleMenus(){
                        Name = "انبارگردانی" , ActionView = "AnbargardaniView"
                    }, new MainModuleMenus(){
                        Name = "اختتامیه خرید و فروش" , ActionView = "TradeClosingDView"
                    }, 
                     new MainModuleMenus(){
                        Name = "سامانه مودیان" , ActionView = "TaxManagementView"
                    },
                    new MainModuleMenus(){
                        Name = "سامانه جامع تجارت", ActionView = "PubManagementView"
                    },
                    new MainModuleMenus(){
                        Name = "دستگاه های پوز" , ActionView = "PosDevicesDView"
                    },

                },
            },
           
        }
        }
        
    };

    /// <summary>
    /// Prism runs this after RegisterTypes. Because the attribute sets OnDemand = true, that
    /// happens only when loading of this module is requested, not at application start.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        // IModule gets no constructor injection here, so the aggregator is resolved from the
        // container provider passed in.
        var eventAggregator = containerProvider.Resolve<IEventAggregator>();
        // Publishes the menuItems list itself. Subscribers receive a reference to the same objects
        // this module holds, not a copy.
        eventAggregator.GetEvent<MenuItemAddedEvent>().Publish(menuItems);

        // Sets the global Stimulsoft report license before either window below opens, so report
        // code run from those windows finds it already set.
        StiLicense.Key = "YOUR_STIMULSOFT_LICENSE_KEY";

        // The flags are tested in order. A user flagged as cashier gets the cashier window even if
        // IsJustBreakingReport is also set, and a user with neither flag gets no window from this
        // method.
        if (ConstValues.User.IsCashier)
        {
            // The view is constructed outside the try block, so an exception thrown by its
            // constructor is not caught here.
            SimpleModernCashView view = new();
            try
            {
                // ShowDialog blocks until the window closes, so OnInitialized, and the module load
                // that called it, does not return while the cashier window is open.
                view.ShowDialog();
            }
            catch(Exception ex)
            {
                // An exception escaping the dialog is shown only as its Message text.
                // Initialization then finishes normally, and the menu has already been published.
                MessageBox.Show("exception: " + ex.Message);
            }

        }
        else if(ConstValues.User.IsJustBreakingReport)
        {
            // Shown to users limited to the breaking report.
            BreakingReportWindowView window = new();
            // Unlike the cashier branch, this call has no try/catch, so an exception from the
            // window propagates out of OnInitialized.
            window.ShowDialog();
        }

    }
    /// <summary>
    /// Registers services, navigation targets and dialogs. Prism calls this before OnInitialized,
    /// so these types are resolvable once the module is initialized.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Register without a lifetime suffix is a transient registration in Prism: each resolve
        // creates a new instance.
        containerRegistry.Register<ITradeRepository, TradeRepository>();
        // AvgPriceService is registered both behind IAvgPriceService and as its own type, so a
        // constructor can ask for either one. Because both registrations are transient, the two
        // resolve to separate instances.
        containerRegistry.Register<IAvgPriceService, AvgPriceService>();
        containerRegistry.Register<AvgPriceService>();
        containerRegistry.Register<IProductService, ProductService>();
        // The buy, sell, stock, warehouse, report, tax, POS and PubTrade services follow the same
        // interface-to-class transient pattern.
        containerRegistry.Register<IBuyService, BuyService>();
        containerRegistry.Register<ISellService, SellService>();
        containerRegistry.Register<IMojudiService, MojudiService>();
        containerRegistry.Register<IWarehouseService, WarehouseService>();
        containerRegistry.Register<ITradeReportService, TradeReportService>();
        containerRegistry.Register<ITaxService, TaxService>();
        containerRegistry.Register<IPosService, PosService>();
        containerRegistry.Register<IPubTradeService, PubTradeService>();

        // Each view is registered under a name equal to its class name. These strings are the ones
        // that matching ActionView values in menuItems use, for example "AnbargardaniView" in the
        // advanced-tools group.
        containerRegistry.RegisterForNavigation<AnbargardaniView>("AnbargardaniView");
        containerRegistry.RegisterForNavigation<BackOfBuyListView>("BackOfBuyListView");
        containerRegistry.RegisterForNavigation<BackOfBuysView>("BackOfBuysView");
        containerRegistry.RegisterForNavigation<BackOfSellListView>("BackOfSellListView");
        containerRegistry.RegisterForNavigation<BackOfSellsView>("BackOfSellsView");
        containerRegistry.RegisterForNavigation<BreakingReportView>("BreakingReportView");
        containerRegistry.RegisterForNavigation<BuyHavaleConfirmListView>("BuyHavaleConfirmListView");
        containerRegistry.RegisterForNavigation<BuyHavaleListView>("BuyHavaleListView");
        containerRegistry.RegisterForNavigation<BuyHavaleView>("BuyHavaleView");
        containerRegistry.RegisterForNavigation<BuyOrderListView>("BuyOrderListView");
        containerRegistry.RegisterForNavigation<BuyOrderView>("BuyOrderView");
        containerRegistry.RegisterForNavigation<BuyRequestsView>("BuyRequestsView");
        containerRegistry.RegisterForNavigation<CashierDailyReportView>("CashierDailyReportView");
        containerRegistry.RegisterForNavigation<CustomerSellReportView>("CustomerSellReportView");
        containerRegistry.RegisterForNavigation<FPMojudiView>("FPMojudiView");
        containerRegistry.RegisterForNavigation<HavaleConfirmListView>("HavaleConfirmListView");
        containerRegistry.RegisterForNavigation<MarketersView>("MarketersView");
        containerRegistry.RegisterForNavigation<MojudiControlView>("MojudiControlView");
        containerRegistry.RegisterForNavigation<MojudiRialiView>("MojudiRialiView");
        containerRegistry.RegisterForNavigation<MojudiTedadiView>("MojudiTedadiView");
        // AddBuyRequestView and AddPreOrderView are navigation targets that do not appear as an
        // ActionView anywhere in menuItems.
        containerRegistry.RegisterForNavigation<AddBuyRequestView>("AddBuyRequestView");
        containerRegistry.RegisterForNavigation<AddPreOrderView>("AddPreOrderView");
        containerRegistry.RegisterForNavigation<WarehousesView>("WarehousesView");

        // RegisterDialog pairs each dialog view with an explicit view model type. It registers the
        // dialog under a name equal to the view's class name, and dialog-service calls pass that
        // name to open it.
        containerRegistry.RegisterDialog<AddBackOfSellDView, AddBackOfSellDViewModel>("AddBackOfSellDView");
        // The code-behind of AddFactorArticleDView casts its DataContext to
        // AddFactorArticleDViewModel, the same type paired here.
        containerRegistry.RegisterDialog<AddFactorArticleDView, AddFactorArticleDViewModel>("AddFactorArticleDView");
        containerRegistry.RegisterDialog<AddMarketerDView, AddMarketerDViewModel>("AddMarketerDView");
        containerRegistry.RegisterDialog<AddMarketerGroupDView, AddMarketerGroupDViewModel>("AddMarketerGroupDView");
        containerRegistry.RegisterDialog<AddProductCatDView, AddProductCatDViewModel>("AddProductCatDView");
        containerRegistry.RegisterDialog<AddProductDView, AddProductDViewModel>("AddProductDView");
        containerRegistry.RegisterDialog<AddServiceArticleDView, AddServiceArticleDViewModel>("AddServiceArticleDView");
        containerRegistry.RegisterDialog<AddServiceDView, AddServiceDViewModel>("AddServiceDView");
        containerRegistry.RegisterDialog<AddTankhahCostDView, AddTankhahCostDViewModel>("AddTankhahCostDView");
        containerRegistry.RegisterDialog<AddWarehouseDView, AddWarehouseDViewModel>("AddWarehouseDView");
        containerRegistry.RegisterDialog<AnbargardaniListDView, AnbargardaniListDViewModel>("AnbargardaniListDView");
        containerRegistry.RegisterDialog<BarcodePrintDView, BarcodePrintDViewModel>("BarcodePrintDView");
        containerRegistry.RegisterDialog<BuyRequestItemsDView, BuyRequestItemsDViewModel>("BuyRequestItemsDView");
        containerRegistry.RegisterDialog<CashAccessoryDView, CashAccessoryDViewModel>("CashAccessoryDView");
        containerRegistry.RegisterDialog<CashierDailyReportDView, CashierDailyReportDViewModel>("CashierDailyReportDView");
        containerRegistry.RegisterDialog<CashierDeskDView, CashierDeskDViewModel>("CashierDeskDView");
        containerRegistry.RegisterDialog<CashierFactorListDView, CashierFactorListDViewModel>("CashierFactorListDView");
        containerRegistry.RegisterDialog<CashierPosSettingsDView, CashierPosSettingsDViewModel>("CashierPosSettingsDView");
        containerRegistry.RegisterDialog<CashierSelectPosDView, CashierSelectPosDViewModel>("CashierSelectPosDView");
        containerRegistry.RegisterDialog<CompleteOrdersDView, CompleteOrdersDViewModel>("CompleteOrdersDView");
        containerRegistry.RegisterDialog<ExternalFactorsDView, ExternalFactorsDViewModel>("ExternalFactorsDView");
        containerRegistry.RegisterDialog<FactorFilterDView, FactorFilterDViewModel>("FactorFilterDView");
        containerRegistry.RegisterDialog<FactorTransferDView, FactorTransferDViewModel>("FactorTransferDView");
        containerRegistry.RegisterDialog<SelectDateDView, SelectDateDViewModel>("SelectDateDView");
        // Only the view type is given, with no paired view model. The fully qualified name picks
        // the class from the UserControls.Sell.ContractSalesman namespace. Its registered name,
        // PosDevicesDView, is also an ActionView in menuItems.
        containerRegistry.RegisterDialog<Velviria.Modules.Trade.Main.UserControls.Sell.ContractSalesman.PosDevicesDView>("PosDevicesDView");

        // Runs after every registration above, so an implementation of RegisterTypesB in another
        // part of this partial class can add further types.
        RegisterTypesB(containerRegistry);
    }

    /// <summary>
    /// Under C# partial method rules, if no part of the class gives this method a body, the call in
    /// RegisterTypes has no effect.
    /// </summary>
    partial void RegisterTypesB(IContainerRegistry containerRegistry);
}
