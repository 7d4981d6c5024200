using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;

namespace Velviria.Modules.Production.Main
{
    /// <summary>
    /// OnDemand means Prism loads this module only when it is requested, so this menu is published
    /// after that load, not at startup.
    /// </summary>
    [Module(ModuleName = "IProductionModule", OnDemand = true)]
    public class IProductionModule : IModule
    {
        #region ---[ Private ]---

        private List<MainModuleMenus> menuItems;

        #endregion ---[ Private ]---

        #region ---[ Public ]---

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Hands the menu tree built in the constructor to subscribers of MenuItemAddedEvent.
            containerProvider.Resolve<IEventAggregator>().GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }
        #endregion ---[ Public ]---

        public IProductionModule()
        {
            // Group entries carry Children, and only leaf entries set ActionView.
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
