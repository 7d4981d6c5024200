/*
 * Declares an on-demand Prism module that adds the Caldalin screens to the host. RegisterTypes
 * maps the repository and service contracts to their implementations. It also registers two
 * navigation views and one dialog under string keys. The constructor builds a three-level menu
 * tree, and each leaf's ActionView names one of those keys. OnInitialized runs after
 * RegisterTypes; it resolves the event aggregator and publishes the tree through
 * MenuItemAddedEvent for subscribers elsewhere. Each ActionView string must stay equal to the key
 * it names.
 */
using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;
using Velviria.Projects.Caldalin.Main.ViewModels;
using Velviria.Projects.Caldalin.Main.Views;
using Velviria.Projects.Caldalin.Models.Repository;
using Velviria.Projects.Caldalin.Models.Repository.Contracts;
using Velviria.Projects.Caldalin.Models.Service;
using Velviria.Projects.Caldalin.Models.Service.Contracts;

namespace Velviria.Projects.Caldalin.Main
{
    /// <summary>
    /// OnDemand keeps the module catalog from loading this module at startup; it loads only when
    /// requested by the name given in ModuleName.
    /// </summary>
    [Module(ModuleName = "ICaldalinModule", OnDemand = true)]
    public class ICaldalinModule : IModule
    {
        /// <summary>
        /// Built once in the constructor, so the tree is complete before OnInitialized publishes
        /// it.
        /// </summary>
        List<MainModuleMenus> menuItems;

        public string Thumbnail => "pack://application:,,,/AccountantModule;component/Assets/acc_module_thumb.png";

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var eventAggregator = containerProvider.Resolve<Prism.Events.IEventAggregator>();
            // Publishes the same list instance held in menuItems, so subscribers receive the tree
            // built in the constructor.
            eventAggregator.GetEvent<MenuItemAddedEvent>().Publish(menuItems);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register gives a new instance on each resolve, so every consumer gets its own
            // repository and service.
            containerRegistry.Register<ICaldalinRepository, CaldalinRepository>();
            containerRegistry.Register<ICaldalinService, CaldalinService>();
            containerRegistry.RegisterForNavigation<CaldalinPersonsListView>("CaldalinPersonsListView");
            containerRegistry.RegisterForNavigation<CaldalinChargeListView>("CaldalinChargeListView");
            // This key is opened through the dialog service, unlike the two keys above, which are
            // region navigation targets.
            containerRegistry.RegisterDialog<CaldalinChargeDView, CaldalinChargeDViewModel>("CaldalinChargeDView");
        }

        public ICaldalinModule()
        {
            menuItems = new List<MainModuleMenus>
            {
                new MainModuleMenus
                {
                    Name = "مجتمع نمونه",
                    Children = new List<MainModuleMenus>
                    {
                        new MainModuleMenus
                        {
                            Name = "اطلاعات اولیه",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    // Each ActionView value is one of the keys registered in
                                    // RegisterTypes; entries that have Children and no ActionView
                                    // only group other entries.
                                    ActionView = "CaldalinPersonsListView",
                                    Name = "اشخاص و واحدها",
                                }
                            }
                        },

                        new MainModuleMenus
                        {
                            Name = "عملیات",
                            Children = new List<MainModuleMenus>
                            {
                                new MainModuleMenus
                                {
                                    ActionView = "CaldalinChargeDView",
                                    Name = "شارژ واحدها",
                                },

                                new MainModuleMenus
                                {
                                    ActionView = "CaldalinChargeListView",
                                    Name = "لیست شارژها",
                                }
                            }
                        },
                    }
                }
            };
        }
    }
}
