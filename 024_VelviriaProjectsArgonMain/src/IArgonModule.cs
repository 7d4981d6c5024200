/*
 * Plugs the exchange screens into the host shell as a Prism module that is loaded only on demand.
 * The constructor builds a fixed menu tree, and the leaves of that tree carry ActionView strings.
 * Prism calls RegisterTypes before OnInitialized. RegisterTypes registers the mapper, the client,
 * the repositories and the services, and binds each of those strings to a navigation view or to a
 * dialog view and view model. OnInitialized then publishes the tree through the event aggregator
 * so a subscriber can add the entries to its menu. The ActionView strings and the registration
 * names match only as text, so renaming one side alone leaves a menu entry whose name no longer
 * matches any registration.
 */
using System.Collections.Generic;
using Velviria.Core;
using Velviria.Core.Events;
using Velviria.Models.Entities;
using Mapster;
using MapsterMapper;
using Velviria.Projects.Argon.Data;
using Velviria.Projects.Argon.Data.Repository;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Repository.Helpers;
using Velviria.Projects.Argon.Data.Services;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Velviria.Projects.Argon.Main.ViewModels;
using Velviria.Projects.Argon.Main.Views;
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
        /// The menu tree published on initialization. It is built once per module instance in the
        /// constructor, and the shown code only reads it after that.
        /// </summary>
        private List<MainModuleMenus> menuItems;

        /// <summary>
        /// Builds a three-level tree of one root, four groups and sixteen leaves. Only leaves set
        /// ActionView; group nodes carry just a Name and Children. The groups hold one, seven,
        /// seven and one leaves in that order. The nine leaves outside the monitoring group name
        /// navigation views, and the seven inside it name dialogs.
        /// </summary>
        public IArgonModule()
        {
            menuItems = new List<MainModuleMenus>
            {
                new MainModuleMenus
                {
                    // The single root node; everything this module adds to the menu sits below it.
                    Name = "پلتفرم معاملاتی brivitia",
                    Children = new List<MainModuleMenus>
                    {
                        new MainModuleMenus
                        {
                            // The group holding the one settings leaf.
                            Name = "اطلاعات اولیه",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    // Must equal the name passed to RegisterForNavigation for
                                    // ArgonSettingView in RegisterTypes.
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
                                    // Each of the seven leaves in this group matches one
                                    // RegisterForNavigation name in RegisterTypes, one per list
                                    // view.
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
                                new MainModuleMenus
                                {
                                    Name = "لیست اسناد",
                                    ActionView = "ArgonDocListView"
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
                                    // From here to the end of this group, the ActionView values
                                    // match RegisterDialog names rather than navigation names, so
                                    // these entries refer to dialogs.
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
                                    // The last leaf; its name matches the ArgonWeightBalanceView
                                    // navigation registration.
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
        /// Runs after RegisterTypes, so by this point the container can resolve the event
        /// aggregator.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Publishes the same list object the constructor built, so a subscriber receives that
            // reference, not a copy.
            containerProvider.Resolve<IEventAggregator>().GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }

        /// <summary>
        /// The registrations fall into three kinds. Mapper and client are shared single instances.
        /// Repositories and services are created afresh on each resolve. Views and dialogs are
        /// registered under names that the menu strings point at.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The exchange's mapping rules on the global config, and a mapper over it.
            TypeAdapterConfig.GlobalSettings.Apply(new ArgonMappings());
            // One mapper instance is shared by every consumer. A parameterless Mapster Mapper maps
            // with the global config, so it sees the mappings applied on the line above.
            containerRegistry.RegisterInstance<IMapper>(new Mapper());
            // A single ArgonClient is built on first resolve and then reused for the container's
            // lifetime.
            containerRegistry.RegisterSingleton<ArgonClient>();
            // Register without a lifetime is transient in Prism. Each resolve of a contract gets a
            // new repository, so per-instance state is not shared between consumers.
            containerRegistry.Register<IArgonRepo, ArgonRepo>();
            containerRegistry.Register<IBuyRepo, BuyRepo>();
            containerRegistry.Register<ISellRepo, SellRepo>();
            containerRegistry.Register<ICommissionRepo, CommissionRepo>();
            containerRegistry.Register<IOffsetRepo, OffsetRepo>();
            containerRegistry.Register<IPersonRepository, PersonRepository>();
            // The services follow the same transient rule as the repositories above.
            containerRegistry.Register<IArgonService, ArgonService>();
            containerRegistry.Register<ICommissionService, CommissionService>();
            containerRegistry.Register<IOffsetService, OffsetService>();
            containerRegistry.Register<IPersonService, PersonService>();
            containerRegistry.Register<IBalanceService, BalanceService>();
            // The screens the menu names.
            containerRegistry.RegisterForNavigation<ArgonSettingView>("ArgonSettingView");
            containerRegistry.RegisterForNavigation<ArgonBuyListView>("ArgonBuyListView");
            containerRegistry.RegisterForNavigation<ArgonSellFactorListView>("ArgonSellFactorListView");
            containerRegistry.RegisterForNavigation<ArgonReceiveListView>("ArgonReceiveListView");
            containerRegistry.RegisterForNavigation<ArgonPaymentListView>("ArgonPaymentListView");
            containerRegistry.RegisterForNavigation<ArgonCommissionListView>("ArgonCommissionListView");
            containerRegistry.RegisterForNavigation<ArgonOffsetListView>("ArgonOffsetListView");
            containerRegistry.RegisterForNavigation<ArgonDocListView>("ArgonDocListView");
            containerRegistry.RegisterForNavigation<ArgonWeightBalanceView>("ArgonWeightBalanceView");
            // The monitor dialogs the menu names and the compare dialogs the lists open by name.
            containerRegistry.RegisterDialog<BuyMonitorDView, BuyMonitorDViewModel>("BuyMonitorDView");
            containerRegistry.RegisterDialog<SellMonitorDView, SellMonitorDViewModel>("SellMonitorDView");
            containerRegistry.RegisterDialog<ReceiveMonitorDView, ReceiveMonitorDViewModel>("ReceiveMonitorDView");
            containerRegistry.RegisterDialog<PaymentMonitorDView, PaymentMonitorDViewModel>("PaymentMonitorDView");
            containerRegistry.RegisterDialog<ArgonOffsetMonitorDView, ArgonOffsetMonitorDViewModel>("ArgonOffsetMonitorDView");
            containerRegistry.RegisterDialog<ArgonLogMonitorDView, ArgonLogMonitorDViewModel>("ArgonLogMonitorDView");
            containerRegistry.RegisterDialog<ArgonCollectiveDiscrepancyDView, ArgonCollectiveDiscrepancyDViewModel>("ArgonCollectiveDiscrepancyDView");
            // These five keys have no menu entry; only code that requests a dialog by these exact
            // names can reach them.
            containerRegistry.RegisterDialog<BuyFactorCompareDView, BuyFactorCompareDViewModel>("BuyFactorCompareDView");
            containerRegistry.RegisterDialog<SellFactorCompareDView, SellFactorCompareDViewModel>("SellFactorCompareDView");
            containerRegistry.RegisterDialog<DocCompareDView, DocCompareDViewModel>("DocCompareDView");
            containerRegistry.RegisterDialog<PaymentCompareDView, PaymentCompareDViewModel>("PaymentCompareDView");
            containerRegistry.RegisterDialog<ReceiveCompareDView, ReceiveCompareDViewModel>("ReceiveCompareDView");
        }
    }
}
