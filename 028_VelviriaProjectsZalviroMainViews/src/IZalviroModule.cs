using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Velviria.Projects.Zalviro.Data.Repository;
using Velviria.Projects.Zalviro.Data.Service;
using Velviria.Projects.Zalviro.Main.ViewModels;
using Velviria.Projects.Zalviro.Main.Views;

namespace Velviria.Projects.Zalviro.Main;

[Module(ModuleName = "IZalviroModule", OnDemand = true)]
public class IZalviroModule : IModule
{
    List<MainModuleMenus> menuItems;

    public void OnInitialized(IContainerProvider containerProvider)
    {
        var ea = containerProvider.Resolve<IEventAggregator>();
        ea.GetEvent<MenuItemAddedEvent>().Publish(menuItems);
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IZalviroRepo, ZalviroRepo>();
        containerRegistry.Register<IZalviroService, ZalviroService>();
        containerRegistry.RegisterDialog<ImportSellFactorsDView, ImportSellFactorsDViewModel>("ImportSellFactorsDView");
    }

    public IZalviroModule()
    {
        menuItems = new()
        {
            new MainModuleMenus
            {
                IsRoot = true,
                Name = "زالویرو",
                Children = new List<MainModuleMenus>
                {
                    new MainModuleMenus
                    {
                        Name = "عملیات",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus { Name = "ورود فاکتورهای فروش از اکسل", ActionView = "ImportSellFactorsDView" },
                        }
                    },
                }
            }
        };
    }
}
