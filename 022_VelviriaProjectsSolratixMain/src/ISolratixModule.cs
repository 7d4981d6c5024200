/*
 * Registers the Solratix screens with Prism and, once the module is loaded, announces its menu and
 * loads the current user's permissions. The constructor builds a fixed menu tree whose leaves
 * carry an ActionView key. RegisterTypes binds each of those keys to a navigation view or to a
 * dialog with its view model, and every ActionView in the tree matches one of those registered
 * strings. OnInitialized publishes the tree through the event aggregator, calls SetExpireTurns on
 * the repository, fetches the personnel record for ConstValues.User.Id and hands it to
 * PermissionChecker, which keeps it in static state for later HasPermission calls.
 */
using Velviria.Core.Events;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.ViewModels;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.Generic;

namespace Velviria.Projects.Solratix.Main
{
    /// <summary>
    /// OnDemand = true means Prism does not initialize this module at startup; it loads only when a
    /// load is requested by this module name, so the "ISolratixModule" string must match that
    /// request.
    /// </summary>
    [Module(ModuleName = "ISolratixModule", OnDemand = true)]
    public class ISolratixModule : IModule
    {
        /// <summary>
        /// Built in the constructor and only read in OnInitialized; it is never null after
        /// construction, which is why the publish call uses the null-forgiving operator.
        /// </summary>
        private List<MainModuleMenus>? menuItems;
        /// <summary>
        /// Prism calls this after RegisterTypes. Because the method is async void, control returns
        /// to Prism at the first await, so the menu has already been published while the repository
        /// calls are still running. PermissionChecker keeps its previous flags, which start at
        /// zero, until GetPersonel returns.
        /// </summary>
        public async void OnInitialized(IContainerProvider containerProvider)
        {
            var eventAgg = containerProvider.Resolve<IEventAggregator>();
            // Published before any repository work, so the menu goes out even when the later calls
            // are slow.
            eventAgg.GetEvent<MenuItemAddedEvent>().Publish(menuItems!);


            // Resolved from the container here, which works because RegisterTypes has already
            // bound ISolratixRepo to SolratixRepo.
            var repo = containerProvider.Resolve<ISolratixRepo>();
            // Awaited before the personnel lookup, so the two repository calls run one after the
            // other on the same resolved instance.
            await repo.SetExpireTurns();
            var person = await repo.GetPersonel(ConstValues.User.Id);
            // A null person is accepted here; PermissionChecker then stores the zero permission
            // value.
            PermissionChecker.SetPermissions(person);
        }
        /// <summary>
        /// Each string key is the name that menu ActionView values and navigation or dialog
        /// requests use. Keys ending in DView are registered as dialogs with an explicit view
        /// model, and the rest are registered as region navigation targets.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is a transient registration, so every Resolve of ISolratixRepo creates a
            // new SolratixRepo.
            containerRegistry.Register<ISolratixRepo, SolratixRepo>();
            containerRegistry.RegisterForNavigation<PermissionGroupsView>("PermissionGroupsView");
            containerRegistry.RegisterForNavigation<ClinicListView>("ClinicListView");
            containerRegistry.RegisterForNavigation<ServicesListView>("ServicesListView");
            containerRegistry.RegisterForNavigation<PersonelListView>("PersonelListView");
            containerRegistry.RegisterForNavigation<DoctorListView>("DoctorListView");
            containerRegistry.RegisterForNavigation<PatientListView>("PatientListView");
            containerRegistry.RegisterForNavigation<TurnListView>("TurnListView");
            containerRegistry.RegisterForNavigation<SurgeryListView>("SurgeryListView");
            containerRegistry.RegisterForNavigation<PostUpListView>("PostUpListView");
            containerRegistry.RegisterForNavigation<PersonelCounterListView>("PersonelCounterListView");
            containerRegistry.RegisterForNavigation<ManagerCounterListView>("ManagerCounterListView");
            containerRegistry.RegisterForNavigation<SurgeryCounterListView>("SurgeryCounterListView");
            containerRegistry.RegisterForNavigation<SurgeryManagerCounterListView>("SurgeryManagerCounterListView");
            containerRegistry.RegisterForNavigation<SkinTurnListView>("SkinTurnListView");
            containerRegistry.RegisterForNavigation<SurgeryReportView>("SurgeryReportView");
            containerRegistry.RegisterForNavigation<DoctorSurgeryReportView>("DoctorSurgeryReportView");
            // HolidaysDView is a dialog but also appears as a menu ActionView, as do AddTurnDView,
            // AddSkinTurnDView, SendCounterDView and SendSurgeryCounterDView, so the menu's keys
            // name dialogs as well as navigation views.
            containerRegistry.RegisterDialog<HolidaysDView, HolidaysDViewModel>("HolidaysDView");
            containerRegistry.RegisterDialog<AddTurnDView, AddTurnDViewModel>("AddTurnDView");
            containerRegistry.RegisterDialog<AddSkinTurnDView, AddSkinTurnDViewModel>("AddSkinTurnDView");
            containerRegistry.RegisterDialog<AddDoctorDView, AddDoctorDViewModel>("AddDoctorDView");
            containerRegistry.RegisterDialog<AddPersonelDView, AddPersonelDViewModel>("AddPersonelDView");
            containerRegistry.RegisterDialog<AddPostUpDView, AddPostUpDViewModel>("AddPostUpDView");
            containerRegistry.RegisterDialog<AddSurgeryDView, AddSurgeryDViewModel>("AddSurgeryDView");
            containerRegistry.RegisterDialog<PatientProfileDView, PatientProfileDViewModel>("PatientProfileDView");
            containerRegistry.RegisterDialog<TurnComingDView, TurnComingDViewModel>("TurnComingDView");
            containerRegistry.RegisterDialog<TurnConfirmDView, TurnConfirmDViewModel>("TurnConfirmDView");
            containerRegistry.RegisterDialog<TurnFollowUpDView, TurnFollowUpDViewModel>("TurnFollowUpDView");
            containerRegistry.RegisterDialog<TurnProfileDView, TurnProfileDViewModel>("TurnProfileDView");
            containerRegistry.RegisterDialog<SkinReceiveDView, SkinReceiveDViewModel>("SkinReceiveDView");
            containerRegistry.RegisterDialog<SkinTurnWarehouseDView, SkinTurnWarehouseDViewModel>("SkinTurnWarehouseDView");
            containerRegistry.RegisterDialog<PreSurgeryDView, PreSurgeryDViewModel>("PreSurgeryDView");
            containerRegistry.RegisterDialog<SurgeryCheckListDView, SurgeryCheckListDViewModel>("SurgeryCheckListDView");
            containerRegistry.RegisterDialog<SurgeryConfirmDView, SurgeryConfirmDViewModel>("SurgeryConfirmDView");
            containerRegistry.RegisterDialog<SurgeryProfileDView, SurgeryProfileDViewModel>("SurgeryProfileDView");
            containerRegistry.RegisterDialog<SurgeryReceiveDView, SurgeryReceiveDViewModel>("SurgeryReceiveDView");
            containerRegistry.RegisterDialog<SurgeryPaymentDetailsDView, SurgeryPaymentDetailsDViewModel>("SurgeryPaymentDetailsDView");
            containerRegistry.RegisterDialog<SurgeryReportDView, SurgeryReportDViewModel>("SurgeryReportDView");
            containerRegistry.RegisterDialog<ShowCheckListDView, ShowCheckListDViewModel>("ShowCheckListDView");
            containerRegistry.RegisterDialog<PostUpCheckListDView, PostUpCheckListDViewModel>("PostUpCheckListDView");
            containerRegistry.RegisterDialog<SendCounterDView, SendCounterDViewModel>("SendCounterDView");
            containerRegistry.RegisterDialog<SendSurgeryCounterDView, SendSurgeryCounterDViewModel>("SendSurgeryCounterDView");
            containerRegistry.RegisterDialog<PersonelEditCounterDView, PersonelEditCounterDViewModel>("PersonelEditCounterDView");
            containerRegistry.RegisterDialog<ManagerCheckCounterDView, ManagerCheckCounterDViewModel>("ManagerCheckCounterDView");
            containerRegistry.RegisterDialog<SurgeryCounterDView, SurgeryCounterDViewModel>("SurgeryCounterDView");
            containerRegistry.RegisterDialog<ManagerSurgeryCounterDView, ManagerSurgeryCounterDViewModel>("ManagerSurgeryCounterDView");
        }
        /// <summary>
        /// Builds the menu once per module instance. Some keys are reused across branches:
        /// SendCounterDView, PersonelCounterListView and ManagerCounterListView appear under both
        /// the surgery and the skin clinic groups with different labels, so the same screen opens
        /// from either place.
        /// </summary>
        public ISolratixModule()
        {
            // The top level holds a single root node whose Children are four groups. Group and
            // subgroup nodes set only Name and Children, while leaf nodes set an ActionView.
            menuItems = new List<MainModuleMenus>
            {
                new ()
                {
                    // Name holds the user-facing Persian label; only ActionView values correspond
                    // to registered keys.
                    Name = "کلینیک دکتر نمونه",
                    Children = new List<MainModuleMenus>
                    {
                        new()
                        {
                            Name="اطلاعات اولیه",
                            Children=new List<MainModuleMenus>
                            {
                                new (){ ActionView="PermissionGroupsView", Name="مدیریت دسترسی ها"},
                                new (){ ActionView="HolidaysDView", Name="روزهای تعطیل"},
                                new (){ ActionView="ClinicListView", Name="مدیریت کلینیک ها"},
                                new (){ ActionView="ServicesListView", Name="مدیریت خدمات"},
                                new (){ ActionView = "PersonelListView", Name = "مدیریت پرسنل" },
                                new (){ ActionView = "DoctorListView", Name = "مدیریت پزشکان" },
                                new (){ ActionView = "PatientListView", Name = "لیست بهجویان" },
                            }
                        },
                        new()
                        {
                            Name="کلینیک جراحی",
                            Children=new List<MainModuleMenus>
                            {
                                new (){ActionView="AddTurnDView", Name="ثبت نوبت"},
                                new (){ActionView="TurnListView", Name="لیست نوبت های ویزیت"},
                                new (){Name="لیست نوبت های جراحی", ActionView="SurgeryListView"},
                                new (){Name="نوبت های ویزیت بعد از جراحی", ActionView="PostUpListView"},
                                new (){ActionView="SendCounterDView", Name="تحویل صندوق ویزیت"},
                                new (){Name="تحویل صندوق جراحی", ActionView="SendSurgeryCounterDView"},
                                new ()
                                {
                                    Name="گزارشات",
                                    Children = new List<MainModuleMenus>
                                    {
                                        new (){ActionView="PersonelCounterListView", Name="کانترهای نوبت ارسال شده"},
                                        new (){ActionView="ManagerCounterListView", Name="کانترهای نوبت دریافت شده"},
                                        new (){ActionView="SurgeryCounterListView", Name="کانترهای جراحی ارسال شده"},
                                        new (){ActionView="SurgeryManagerCounterListView", Name="کانترهای جراحی دریافت شده"},
                                    }
                                },
                            }
                        },
                        new()
                        {
                            Name="کلینیک پوست و مو",
                            Children = new List<MainModuleMenus>
                            {
                                new (){Name="ثبت نوبت", ActionView="AddSkinTurnDView"},
                                new (){ActionView="SkinTurnListView", Name="لیست نوبت ها"},
                                new (){ActionView="SendCounterDView", Name="تحویل صندوق"},
                                new (){ Name = "گزارشات", Children = new List<MainModuleMenus> {
                                    new (){ActionView = "PersonelCounterListView", Name = "کانترهای ارسال شده"},
                                    new (){ActionView = "ManagerCounterListView", Name = "کانترهای دریافت شده"},
                                }},
                            }
                        },
                        new()
                        {
                            Name = "گزارشات", Children=new List<MainModuleMenus>
                            {
                                new (){Name="گزارش دریافت جراحی", ActionView="SurgeryReportView"},
                                new (){Name="گزارش جراحی پزشک", ActionView="DoctorSurgeryReportView"},
                            }
                        }
                    }
                }
            };
        }
    }
}
