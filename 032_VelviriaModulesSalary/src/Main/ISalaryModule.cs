/*
 * Registers the salary module's repository, service, navigation views and dialogs with the Prism
 * container, and hands the module's menu tree to the host. The constructor builds the tree once
 * into menuItems. Prism then calls RegisterTypes and afterwards OnInitialized, which publishes
 * that same list through MenuItemAddedEvent. Each leaf's ActionView string must equal a name
 * passed to RegisterForNavigation or RegisterDialog below, because that string is the key the view
 * is looked up by. Some leaves point at navigation views and others at dialogs.
 */
using Velviria.Core.Events;
using Velviria.Models.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Velviria.Modules.Salary.Data.Repository;
using Velviria.Modules.Salary.Data.Repository.Contracts;
using Velviria.Modules.Salary.Data.Service;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Velviria.Modules.Salary.Main.ViewModels;
using Velviria.Modules.Salary.Main.Views;
using Velviria.Modules.Salary.ViewModels;
using Velviria.Modules.Salary.Views;

namespace Velviria.Modules.Salary.Main;

/// <summary>
/// OnDemand makes Prism load this module only when it is requested, not at startup, so its menu is
/// published only after that load.
/// </summary>
[Module(ModuleName = "ISalaryModule", OnDemand = true)]
public class ISalaryModule : IModule
{
    /// <summary>
    /// Set by the constructor and read once in OnInitialized; nothing here changes it after
    /// construction.
    /// </summary>
    List<MainModuleMenus> menuItems;

    public void OnInitialized(IContainerProvider containerProvider)
    {
        var ea = containerProvider.Resolve<IEventAggregator>();
        // The whole tree goes out in one event, so a new entry only has to be added to the
        // constructor's list to be published with the rest.
        ea.GetEvent<MenuItemAddedEvent>().Publish(menuItems);
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Register, unlike RegisterSingleton, gives a new repository and service instance on each
        // resolve, so view models do not share state through them.
        containerRegistry.Register<ISalaryRepository, SalaryRepository>();
        containerRegistry.Register<ISalaryService, SalaryService>();
        // The string is the navigation key, and menu leaves refer to these views by the same text,
        // so both sides must be renamed together.
        containerRegistry.RegisterForNavigation<RulingsListView>("RulingsListView");
        containerRegistry.RegisterForNavigation<ShiftListView>("ShiftListView");
        containerRegistry.RegisterForNavigation<PaySlipView>("PaySlipView");
        containerRegistry.RegisterForNavigation<PersonelListView>("PersonelListView");
        // Each dialog is paired with its view model, which Prism creates and sets as the view's
        // data context when the dialog is shown by this name. AddWorkshopDView, AddTaxRuleDView
        // and PersonelTerafficDView are also opened directly from menu leaves.
        containerRegistry.RegisterDialog<AddWorkshopDView, AddWorkshopDViewModel>("AddWorkshopDView");
        containerRegistry.RegisterDialog<AddTaxRuleDView, AddTaxRuleDViewModel>("AddTaxRuleDView");
        containerRegistry.RegisterDialog<PersonelTerafficDView, PersonelTerafficDViewModel>("PersonelTerafficDView");
        containerRegistry.RegisterDialog<EditPersonelDView, EditPersonelDViewModel>("EditPersonelDView");
        containerRegistry.RegisterDialog<PersonelContractDView, PersonelContractDViewModel>("PersonelContractDView");
        containerRegistry.RegisterDialog<AddRulingDView, AddRulingDViewModel>("AddRulingDView");
        containerRegistry.RegisterDialog<AddShiftDView, AddShiftDViewModel>("AddShiftDView");
        containerRegistry.RegisterDialog<PersonelPaySlipDView, PersonelPaySlipDViewModel>("PersonelPaySlipDView");
    }

    /// <summary>
    /// Builds the menu tree once per module instance, before Prism calls RegisterTypes or
    /// OnInitialized.
    /// </summary>
    public ISalaryModule()
    {

        menuItems = new()
        {
            new MainModuleMenus
            {
                // Only this top node sets IsRoot; the tree has three levels: this root, the groups
                // under it, and the leaves under each group.
                IsRoot = true,
                Name = "حقوق و دستمزد",
                Children = new List<MainModuleMenus>
                {
                    new MainModuleMenus
                    {
                        // Group nodes carry Children and no ActionView; only leaves name a view to
                        // open.
                        Name = "اطلاعات پایه",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus
                            {
                                // This leaf and the next one open navigation views; the last two
                                // leaves of this group open dialogs instead.
                                Name = "تنظیم حقوق و دستمزد",
                                ActionView = "RulingsListView"
                            },
                            new MainModuleMenus
                            {
                                Name = "شیفت های کاری",
                                ActionView = "ShiftListView"
                                
                            },
                            new MainModuleMenus
                            {
                                Name = "مدیریت کارگاهها",
                                ActionView = "AddWorkshopDView"

                            },
                            new MainModuleMenus
                            {
                                Name = "قواعد مالیاتی حقوق و دستمزد",
                                ActionView = "AddTaxRuleDView"
                            }
                        }
                    },                    
                    new MainModuleMenus
                    {
                        Name = "محاسبه حقوق و دستمزد",
                         Children = new List<MainModuleMenus>
                         {
                             new MainModuleMenus
                            {
                                Name = "لیست حقوق و دستمزد",
                                ActionView = "PaySlipView"
                            },
                         }
                    },
                    new MainModuleMenus
                    {
                        Name = "مدیریت پرسنل",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus
                            {
                                Name = "لیست پرسنل",
                                ActionView = "PersonelListView"
                            },
                        }
                    },                 
                    new MainModuleMenus
                    {
                        Name = "مدیریت ترددها",
                        Children = new List<MainModuleMenus>
                        {
                            new MainModuleMenus
                            {
                                // Opens a dialog rather than navigating, since
                                // PersonelTerafficDView is registered only with RegisterDialog.
                                Name = "ثبت تردد پرسنل",
                                ActionView = "PersonelTerafficDView"
                            },
                        }
                    },
                }
            }            
        };

    }
}
