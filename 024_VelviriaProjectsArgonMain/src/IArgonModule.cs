using System.Collections.Generic;
using Velviria.Core;
using Velviria.Core.Events;
using Velviria.Models.Entities;
using Mapster;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Argon.Main
{
    [Module(ModuleName = "X-ArgonModule", OnDemand = true)]
    public partial class IArgonModule : IModule
    {
        /// <summary>
        /// Built once per module instance; the same list object is published to subscribers, so
        /// later changes to it reach them.
        /// </summary>
        private List<MainModuleMenus> menuItems;

        /// <summary>
        /// Builds the whole menu tree up front so that OnInitialized only has to publish it.
        /// </summary>
        public IArgonModule()
        {
            menuItems = new List<MainModuleMenus>
            {
                new MainModuleMenus
                {
                    // The list has a single root node, and every other entry nests under it.
                    Name = "پلتفرم معاملاتی brivitia",
                    Children = new List<MainModuleMenus>
                    {
                        new MainModuleMenus
                        {
                            // Group nodes carry only Children, and leaf nodes carry only an
                            // ActionView, which is a view name kept as a string, so renaming a
                            // view class does not update it here.
                            Name = "اطلاعات اولیه",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    // The ActionView strings must match the target view names
                                    // exactly, because nothing in this file checks them at compile
                                    // time.
                                    Name = "تنظیمات کلی",
                                    ActionView = "ArgonSettingView"
                                }
                            }
                        },
                        new MainModuleMenus
                        {
                            Name = "گزارشات دریافتی",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    // The order of entries within Children is the order in which
                                    // the menu lists them.
                                    Name = "لیست فاکتورهای خرید",
                                    ActionView = "ArgonBuyListView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "لیست فاکتورهای فروش",
                                    ActionView = "ArgonSellFactorListView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "لیست دریافت ها",
                                    ActionView = "ArgonReceiveListView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "لیست پرداخت ها",
                                    ActionView = "ArgonPaymentListView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "کمیسیون ها",
                                    ActionView = "ArgonCommissionListView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "لیست تهاتر ها",
                                    ActionView = "ArgonOffsetListView"
                                },
                            }
                        },
                        new MainModuleMenus
                        {
                            Name = "مانیتورینگ",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    Name = "مانیتورینگ فاکتورهای خرید",
                                    ActionView = "BuyMonitorDView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "مانیتورینگ فاکتورهای فروش",
                                    ActionView = "SellMonitorDView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "مانیتورینگ دریافت ها",
                                    ActionView = "ReceiveMonitorDView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "مانیتورینگ پرداخت ها",
                                    ActionView = "PaymentMonitorDView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "مانیتورینگ تهاتر ها",
                                    ActionView = "ArgonOffsetMonitorDView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "مانیتور لاگ ها",
                                    ActionView = "ArgonLogMonitorDView"
                                },
                                new MainModuleMenus
                                {
                                    Name = "مغایرت گیری جمعی",
                                    ActionView = "ArgonCollectiveDiscrepancyDView"
                                },
                            }
                        },
                        new MainModuleMenus
                        {
                            Name = "گزارش موجودی",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    Name = "موجودی وزنی کاربران",
                                    ActionView = "ArgonWeightBalanceView"
                                }
                            }
                        },
                    }
                }
            };
        }

        /// <summary>
        /// Because the module is marked OnDemand, this runs only when the module is loaded on
        /// request, so its menu appears only after that.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Publishes the list reference itself, so every subscriber receives the same instance.
            containerProvider.Resolve<IEventAggregator>().GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }
    }
}
