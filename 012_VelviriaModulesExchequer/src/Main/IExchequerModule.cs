using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;

namespace Velviria.Modules.Exchequer.Main
{
    /// <summary>
    /// Loaded on demand. When initialized, it hands the whole treasury menu tree to the shell
    /// through MenuItemAddedEvent.
    /// </summary>
    [Module(ModuleName = "IExchequerModule", OnDemand = true)]
    public class IExchequerModule : IModule
    {
        /// <summary>
        /// Built in the constructor, so it is ready before OnInitialized publishes it.
        /// </summary>
        List<MainModuleMenus> menuItems;
        #region Properties
        public string Thumbnail => "";


        #endregion

        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<IEventAggregator>().GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }
        public IExchequerModule()
        {
            var ms = new List<MainModuleMenus>();
            // Only the root carries a UID and IsRoot. Leaf entries carry an ActionView with a view
            // name, and grouping entries have none.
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
                        // Base data group: banks and opening-period cheques.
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
                                // Receipts group: new receipt, receipt list and cheque management
                                // (ManagerChequesView).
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
                                // Payments group: also holds its own cheque management entry
                                // (PaidChequesView) and the bank-to-bank transfer dialog view.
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
                                // A single report covers both receipts and payments.
                                Name = "گزارش دریافت/پرداخت",
                                ActionView = "ExReportsView"
                            },
                        }
                    },

                }
            });

            menuItems = ms;
        }
    }

}
