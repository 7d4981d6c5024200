/*
 * A Prism module, loaded on demand, that wires up the exchequer screens and announces their menu
 * tree. The constructor builds the menu tree once and keeps it in menuItems. RegisterTypes
 * registers the repository, the service, the navigation views and the dialogs under string names.
 * Prism calls RegisterTypes before OnInitialized, and OnInitialized then publishes the stored tree
 * through MenuItemAddedEvent. Every leaf's ActionView string must match one of the names
 * registered here, or that menu entry has nothing to open.
 */
using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;
using Velviria.Modules.Exchequer.Data.Repository;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Velviria.Modules.Exchequer.Data.Service;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Modules.Exchequer.Main.Views;
using Velviria.Modules.Exchequer.Views;

namespace Velviria.Modules.Exchequer.Main
{
    /// <summary>
    /// OnDemand = true keeps Prism from loading this module at startup; it is loaded only when
    /// something requests it by the module name "IExchequerModule".
    /// </summary>
    [Module(ModuleName = "IExchequerModule", OnDemand = true)]
    public class IExchequerModule : IModule
    {
        /// <summary>
        /// Holds the same list instance from construction until OnInitialized publishes it; it has
        /// exactly one root entry.
        /// </summary>
        List<MainModuleMenus> menuItems;
        #region Properties
        public string Thumbnail => "";


        #endregion

        /// <summary>
        /// Runs after RegisterTypes, so the views and dialogs the published menu names are already
        /// registered. Subscribers receive this field's list itself, not a copy.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<IEventAggregator>().GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient in Prism, so each resolve of the repository or service creates
            // a new instance.
            containerRegistry.Register<IExchequerRepository, ExchequerRepository>();
            containerRegistry.Register<IExchequerService, ExchequerService>();
            // The screens the menu names and the screens the lists open by name.
            containerRegistry.RegisterForNavigation<BanksView>("BanksView");
            containerRegistry.RegisterForNavigation<FPChequesView>("FPChequesView");
            containerRegistry.RegisterForNavigation<ReceiveView>("ReceiveView");
            containerRegistry.RegisterForNavigation<ReceiveListView>("ReceiveListView");
            containerRegistry.RegisterForNavigation<ManagerChequesView>("ManagerChequesView");
            containerRegistry.RegisterForNavigation<PaymentView>("PaymentView");
            containerRegistry.RegisterForNavigation<PaymentListView>("PaymentListView");
            containerRegistry.RegisterForNavigation<PaidChequesView>("PaidChequesView");
            containerRegistry.RegisterForNavigation<ExReportsView>("ExReportsView");
            // The dialogs the menu and the view models open by name; each view finds its view
            // model by the Views -> ViewModels naming.
            containerRegistry.RegisterDialog<BankToBankDView>("BankToBankDView");
            containerRegistry.RegisterDialog<ExFilterDView>("ExFilterDView");
            containerRegistry.RegisterDialog<CheckPrintDView>("CheckPrintDView");
            containerRegistry.RegisterDialog<CheckPreviewDView>("CheckPreviewDView");
            containerRegistry.RegisterDialog<AddBankDView>("AddBankDView");
            containerRegistry.RegisterDialog<AddReceiveDView>("AddReceiveDView");
            containerRegistry.RegisterDialog<AddPaymentDView>("AddPaymentDView");
            containerRegistry.RegisterDialog<ReceiveFactorDView>("ReceiveFactorDView");
            containerRegistry.RegisterDialog<ManageChequeDView>("ManageChequeDView");
            containerRegistry.RegisterDialog<SelectPersonDView>("SelectPersonDView");
            containerRegistry.RegisterDialog<ChequeHistoryDView>("ChequeHistoryDView");
            containerRegistry.RegisterDialog<VosulChequesDView>("VosulChequesDView");
            containerRegistry.RegisterDialog<PaidChequesVosulDView>("PaidChequesVosulDView");
            containerRegistry.RegisterDialog<OwdatChequeDView>("OwdatChequeDView");
            containerRegistry.RegisterDialog<OwdatChequesDView>("OwdatChequesDView");
        }
        /// <summary>
        /// Builds a single root node with four group nodes under it. Group nodes carry only Name
        /// and Children, and leaves carry Name and ActionView.
        /// </summary>
        public IExchequerModule()
        {
            var ms = new List<MainModuleMenus>();
            // Only the root sets UID, IsRoot and Icon; every child leaves them at their defaults.
            ms.Add(new MainModuleMenus()
            {
                UID = 1,
                IsRoot = true,

                Name = "خزانه",

                Icon = "pack://application:,,,/AccountantModule;component/Assets/income.png",
                Children = new List<MainModuleMenus>()
                {
                    new MainModuleMenus
                    {
                        // A group has no ActionView, so it only groups its leaves.
                        Name = "اطلاعات اولیه",
                        Children = new List<MainModuleMenus>()
                        {
                            new MainModuleMenus
                            {
                                Name = "بانک ها",
                                ActionView = "BanksView"
                            },
                             new MainModuleMenus
                            {
                                Name = "چک های اول دوره",
                                ActionView = "FPChequesView"
                            },
                        },
                    },

                    new MainModuleMenus
                    {
                        Name = "دریافت",
                        Children = new List<MainModuleMenus>()
                        {
                            new MainModuleMenus
                            {
                                // In the receive group, the leaf named "مدیریت چک ها" opens
                                // ManagerChequesView. The payment group reuses that same display
                                // name for PaidChequesView.
                                Name = "دریافت جدید",
                                ActionView = "ReceiveView"
                            },
                             new MainModuleMenus
                            {
                                Name = "لیست دریافت ها",
                                ActionView = "ReceiveListView"
                            },
                             new MainModuleMenus
                            {
                                Name = "مدیریت چک ها",
                                ActionView = "ManagerChequesView"
                            },

                        },

                    },
                    new MainModuleMenus
                    {
                        Name = "پرداخت",
                        Children = new List<MainModuleMenus>()
                        {
                            new MainModuleMenus
                            {
                                // Every payment-group leaf names a RegisterForNavigation entry
                                // except the one with ActionView "BankToBankDView", which matches
                                // a RegisterDialog name.
                                Name = "پرداخت جدید",
                                ActionView = "PaymentView"
                            },
                             new MainModuleMenus
                            {
                                Name = "لیست پرداخت ها",
                                ActionView = "PaymentListView"
                            },
                             new MainModuleMenus
                            {
                                Name = "مدیریت چک ها",
                                ActionView = "PaidChequesView"
                            },
                             new MainModuleMenus
                            {
                                Name = "انتقال بین بانکی",
                                ActionView = "BankToBankDView"
                            },

                        },

                    },
                    new MainModuleMenus
                    {
                        Name = "گزارش ها",
                        Children = new List<MainModuleMenus>()
                        {
                            new MainModuleMenus
                            {
                                Name = "گزارش دریافت/پرداخت",
                                ActionView = "ExReportsView"
                            },
                        }
                    },

                }
            });

            // Assigned last, so the field only ever sees the finished tree.
            menuItems = ms;
        }
    }

}
