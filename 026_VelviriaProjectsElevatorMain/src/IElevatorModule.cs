using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Velviria.Projects.Elevator.Data.Repository;
using Velviria.Projects.Elevator.Data.Service;
using Velviria.Projects.Elevator.Main.ViewModels;
using Velviria.Projects.Elevator.Main.Views;

namespace Velviria.Projects.Elevator.Main;

[Module(ModuleName = "IElevatorModule", OnDemand = true)]
public class IElevatorModule : IModule
{
    List<MainModuleMenus> menuItems;

    public void OnInitialized(IContainerProvider containerProvider)
    {
        var ea = containerProvider.Resolve<IEventAggregator>();
        ea.GetEvent<MenuItemAddedEvent>().Publish(menuItems);
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IElevatorRepo, ElevatorRepo>();
        containerRegistry.Register<IElevatorService, ElevatorService>();
        containerRegistry.RegisterForNavigation<ElCustomerListView>("ElCustomerListView");
        containerRegistry.RegisterForNavigation<ElContractListView>("ElContractListView");
        containerRegistry.RegisterForNavigation<ElServicePlanView>("ElServicePlanView");
        containerRegistry.RegisterForNavigation<ElAddServiceView>("ElAddServiceView");
        containerRegistry.RegisterForNavigation<ElServiceListView>("ElServiceListView");
        containerRegistry.RegisterForNavigation<ElSubmitServiceView>("ElSubmitServiceView");
        containerRegistry.RegisterForNavigation<ElServicemanReportView>("ElServicemanReportView");
        containerRegistry.RegisterForNavigation<ElFailureReportsView>("ElFailureReportsView");
        containerRegistry.RegisterDialog<ElServicemenDView, ElServicemenDViewModel>("ElServicemenDView");
        containerRegistry.RegisterDialog<ElCustomerGroupDView, ElCustomerGroupDViewModel>("ElCustomerGroupDView");
        containerRegistry.RegisterDialog<ElManageCustomerDView, ElManageCustomerDViewModel>("ElManageCustomerDView");
        containerRegistry.RegisterDialog<ElCustomerServicesDView, ElCustomerServicesDViewModel>("ElCustomerServicesDView");
        containerRegistry.RegisterDialog<ElDeviceInsuranceDView, ElDeviceInsuranceDViewModel>("ElDeviceInsuranceDView");
        containerRegistry.RegisterDialog<ElServiceItemDetailsView, ElServiceItemDetailsViewModel>("ElServiceItemDetailsView");
        containerRegistry.RegisterDialog<ElFailureReportsDView, ElFailureReportsDViewModel>("ElFailureReportsDView");
    }

    public IElevatorModule()
    {
        menuItems = new()
        {
            new MainModuleMenus
            {
                IsRoot = true,
                Name = "آسانسور",
                Children = new List<MainModuleMenus>
                {
                    new MainModuleMenus
                    {
                        Name = "مشتریان",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus { Name = "مدیریت مشتریان", ActionView = "ElCustomerListView" },
                            new MainModuleMenus { Name = "گزارش قراردادها", ActionView = "ElContractListView" },
                        }
                    },
                    new MainModuleMenus
                    {
                        Name = "سرویس ها",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus { Name = "برنامه ریزی سرویس ها", ActionView = "ElServicePlanView" },
                            new MainModuleMenus { Name = "ثبت سرویس جدید", ActionView = "ElAddServiceView" },
                            new MainModuleMenus { Name = "لیست سرویس ها", ActionView = "ElServiceListView" },
                            new MainModuleMenus { Name = "مدیریت سرویس کارها", ActionView = "ElServicemenDView" },
                            new MainModuleMenus { Name = "گزارش عملکرد", ActionView = "ElServicemanReportView" },
                        }
                    },
                    new MainModuleMenus
                    {
                        Name = "خرابی ها",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus { Name = "لیست گزارشات خرابی آسانسور", ActionView = "ElFailureReportsView" },
                        }
                    },
                }
            }
        };
    }
}
