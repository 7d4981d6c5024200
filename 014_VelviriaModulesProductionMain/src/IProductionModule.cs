/*
 * Connects the production features to the Prism shell: the constructor builds a menu tree,
 * RegisterTypes wires up the repository, service, navigable views and dialogs, and OnInitialized
 * announces the menu through the event aggregator. Prism calls RegisterTypes before OnInitialized,
 * so by the time the menu is published its ActionView targets are already registered for
 * navigation.
 */
using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;
using Velviria.Modules.Production.Data.Repository;
using Velviria.Modules.Production.Data.Repository.Contracts;
using Velviria.Modules.Production.Data.Service;
using Velviria.Modules.Production.Data.Service.Contracts;
using Velviria.Modules.Production.Main.ViewModels;
using Velviria.Modules.Production.Main.Views;

namespace Velviria.Modules.Production.Main
{
    /// <summary>
    /// OnDemand = true keeps Prism from loading this module at startup; it is loaded only when
    /// requested by the name "IProductionModule".
    /// </summary>
    [Module(ModuleName = "IProductionModule", OnDemand = true)]
    public class IProductionModule : IModule
    {
        #region ---[ Private ]---

        /// <summary>
        /// Set once in the constructor and only read in OnInitialized, where it becomes the payload
        /// of the menu event.
        /// </summary>
        private List<MainModuleMenus> menuItems;

        #endregion ---[ Private ]---

        #region ---[ Public ]---

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The whole tree is published as one payload, so subscribers receive this same list
            // instance rather than separate items.
            containerProvider.Resolve<IEventAggregator>().GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IProductionRepository, ProductionRepository>();
            containerRegistry.Register<IProductionService, ProductionService>();
            // These navigation keys must stay identical to the ActionView strings on the leaf menu
            // entries, or selecting those menu items would find no registered view.
            containerRegistry.RegisterForNavigation<ProductFormulasView>("ProductFormulasView");
            containerRegistry.RegisterForNavigation<ProductionsListView>("ProductionsListView");
            containerRegistry.RegisterDialog<AddProductFormulaDView, AddProductFormulaDViewModel>("AddProductFormulaDView");
            containerRegistry.RegisterDialog<AddProductionDView, AddProductionDViewModel>("AddProductionDView");
            containerRegistry.RegisterDialog<ProductionFilterDView, ProductionFilterDViewModel>("ProductionFilterDView");
        }
        #endregion ---[ Public ]---

        public IProductionModule()
        {
            // One root entry with two branches, each holding a single leaf; only the leaves carry
            // an ActionView.
            var root = new List<MainModuleMenus>
            {
                new MainModuleMenus { UID = 1, IsRoot = true, Name = "تولید",
                    Children = new MainModuleMenus[]
                    {
                        new MainModuleMenus { UID = 11, IsRoot = false,  Name = "اطلاعات پایه",
                            Children = new MainModuleMenus[]
                            {
                                new MainModuleMenus { UID = 111, IsRoot = false, Name = "فرمول ساخت", ActionView ="ProductFormulasView" },
                            }
                        },
                        new MainModuleMenus { UID = 11, IsRoot = false,  Name = "تولیدات",
                            Children = new MainModuleMenus[]
                            {
                                new MainModuleMenus { UID = 111, IsRoot = false, Name = "لیست تولید", ActionView ="ProductionsListView" },
                            }
                        },
                    }
                }
            };

            this.menuItems = root;
        }

    }
}
