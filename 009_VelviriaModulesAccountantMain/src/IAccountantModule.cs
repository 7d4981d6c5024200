/*
 * A Prism module that the shell loads on demand. When loaded, it registers the accountant
 * repositories, services, navigation views and dialogs with the container. It then publishes its
 * menu tree to the shell and listens for requests to open the dashboard. Prism calls RegisterTypes
 * before OnInitialized. The menu tree is built in the constructor, so it is ready by the time
 * OnInitialized publishes it. Most menu ActionView strings reuse the navigation and dialog keys
 * registered here. The one exception is "AccountantDashboardWindow", which is matched by the
 * subscription in OnInitialized instead.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Events;
using Velviria.Models.Entities;
using Velviria.Modules.Accountant.Data.Repository;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Modules.Accountant.Data.Services;
using Velviria.Modules.Accountant.Main.ViewModels;
using Velviria.Modules.Accountant.Main.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.Generic;

namespace Velviria.Modules.Accountant.Main;

/// <summary>
/// OnDemand = true means Prism does not load this module at startup. It is loaded only when the
/// module manager is asked for it by ModuleName, which is the class name.
/// </summary>
[Module(ModuleName = nameof(IAccountantModule), OnDemand = true)]
public class IAccountantModule : IModule
{

    /// <summary>
    /// The menu tree is built once in the constructor and published as a single list in
    /// OnInitialized.
    /// </summary>
    private List<MainModuleMenus> menuItems;
    /// <summary>
    /// The pack URI points into the AccountantModule assembly's Assets folder, so the image must be
    /// compiled into that assembly as a resource.
    /// </summary>
    public string Thumbnail
    {
        get { return "pack://application:,,,/AccountantModule;component/Assets/acc_module_thumb.png"; }
    }

    /// <summary>
    /// Runs after RegisterTypes, so the views and dialogs named in the menu are already resolvable
    /// when the menu reaches the shell.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        #region New Menu Title via new Menu item  

        var _eventAggregator = containerProvider.Resolve<IEventAggregator>();
        // The payload is the list reference itself, so subscribers receive the same tree that the
        // constructor built.
        _eventAggregator.GetEvent<MenuItemAddedEvent>().Publish(menuItems);

        // The event carries a plain string. Only the exact value "AccountantDashboardWindow",
        // which is the ActionView of the dashboard menu entry, opens anything here, so other
        // values pass through untouched.
        _eventAggregator.GetEvent<OpenDashboardRequestEvent>().Subscribe((s) =>
        {
            if (s == "AccountantDashboardWindow")
            {
                // A new window is created on every matching request. ShowDialog is modal and
                // blocks the subscriber until the user closes the window.
                new AccountantDashboardWindow().ShowDialog();
            }
        });

        #endregion
    }

    /// <summary>
    /// Each key given to RegisterForNavigation or RegisterDialog must match the ActionView string
    /// of a menu entry for that entry to have a registered target.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // AccountRepository is registered both under its interface and as its own concrete type,
        // so it can be resolved either way. Register is transient, so each resolve creates a new
        // instance.
        containerRegistry.Register<IAccountRepository, AccountRepository>();
        containerRegistry.Register<AccountRepository>();
        containerRegistry.Register<IAccountService, AccountService>();
        containerRegistry.Register<IDocService, DocService>();
        containerRegistry.Register<IFloatService, FloatService>();

        // These views are navigation targets. Several appear more than once in the menu, for
        // example AccReviewView, which appears four times.
        containerRegistry.RegisterForNavigation<CodingView>("CodingView");
        containerRegistry.RegisterForNavigation<PersonsView>("PersonsView");
        containerRegistry.RegisterForNavigation<CostCentersView>("CostCentersView");
        containerRegistry.RegisterForNavigation<ProjectsView>("ProjectsView");
        containerRegistry.RegisterForNavigation<SelectCodingView>("SelectCodingView");
        containerRegistry.RegisterForNavigation<TankhahView>("TankhahView");
        containerRegistry.RegisterForNavigation<AddDocView>("AddDocView");
        containerRegistry.RegisterForNavigation<DocListView>("DocListView");
        containerRegistry.RegisterForNavigation<LedgerView>("LedgerView");
        containerRegistry.RegisterForNavigation<AccTarazView>("AccTarazView");
        containerRegistry.RegisterForNavigation<FloatsReviewView>("FloatsReviewView");
        containerRegistry.RegisterForNavigation<AccPLView>("AccPLView");
        containerRegistry.RegisterForNavigation<MatrixReportView>("MatrixReportView");
        containerRegistry.RegisterForNavigation<KolLedgerView>("KolLedgerView");
        containerRegistry.RegisterForNavigation<AccReviewView>("AccReviewView");

        // Dialogs are registered as view and view-model pairs under their own names. Six of them
        // are also used as menu ActionViews: TankhahCostDView, MergeDocsDView, ClosingDView,
        // TransferDocsDView, TotalBalanceDView and DailyReportDView.
        containerRegistry.RegisterDialog<TankhahCostDView, TankhahCostDViewModel>("TankhahCostDView");
        containerRegistry.RegisterDialog<MergeDocsDView, MergeDocsDViewModel>("MergeDocsDView");
        containerRegistry.RegisterDialog<ClosingDView, ClosingDViewModel>("ClosingDView");
        containerRegistry.RegisterDialog<TransferDocsDView, TransferDocsDViewModel>("TransferDocsDView");
        containerRegistry.RegisterDialog<TotalBalanceDView, TotalBalanceDViewModel>("TotalBalanceDView");
        containerRegistry.RegisterDialog<DailyReportDView, DailyReportDViewModel>("DailyReportDView");
        containerRegistry.RegisterDialog<AddCostCenterDView, AddCostCenterDViewModel>("AddCostCenterDView");
        containerRegistry.RegisterDialog<AddPersonGroupDView, AddPersonGroupDViewModel>("AddPersonGroupDView");
        containerRegistry.RegisterDialog<AddProjectDView, AddProjectDViewModel>("AddProjectDView");
        containerRegistry.RegisterDialog<AddTankhahDView, AddTankhahDViewModel>("AddTankhahDView");
        containerRegistry.RegisterDialog<AddRoleDView, AddRoleDViewModel>("AddRoleDView");
        containerRegistry.RegisterDialog<AutoDocDescDView, AutoDocDescDViewModel>("AutoDocDescDView");
        containerRegistry.RegisterDialog<CodingEditDView, CodingEditDViewModel>("CodingEditDView");
        containerRegistry.RegisterDialog<CodingTreeDView, CodingTreeDViewModel>("CodingTreeDView");
        containerRegistry.RegisterDialog<DocFilterDView, DocFilterDViewModel>("DocFilterDView");
        containerRegistry.RegisterDialog<DocMergeDView, DocMergeDViewModel>("DocMergeDView");
        containerRegistry.RegisterDialog<EditArticleDView, EditArticleDViewModel>("EditArticleDView");
        containerRegistry.RegisterDialog<FilterReviewDView, FilterReviewDViewModel>("FilterReviewDView");
        containerRegistry.RegisterDialog<ReviewDView, ReviewDViewModel>("ReviewDView");
        containerRegistry.RegisterDialog<ReviewFloatsDView, ReviewFloatsDViewModel>("ReviewFloatsDView");
        containerRegistry.RegisterDialog<AddPersonDView, AddPersonDViewModel>("AddPersonDView");
    }

    /// <summary>
    /// Builds the menu tree: one root node with five group children. Leaf entries carry an
    /// ActionView, while grouping entries carry Children instead. The "دفاتر قانونی" entry adds a
    /// third level beneath its group.
    /// </summary>
    public IAccountantModule()
    {
        // The three balance entries "تراز کل", "تراز معین" and "تراز تفصیلی" all have ActionView
        // AccReviewView and no other field that tells them apart. Entries without a UID or IsRoot
        // keep whatever defaults MainModuleMenus gives them.
        menuItems = new List<MainModuleMenus>()
        {
            new MainModuleMenus { UID = 1, IsRoot = true, Name = "حسابداری",Icon= "pack://application:,,,/AccountantModule;component/Assets/income.png" ,Children=new List<MainModuleMenus>()
            {
                new MainModuleMenus { UID = 11, IsRoot = false, Name = "اطلاعات پایه",Icon= "pack://application:,,,/AccountantModule;component/Assets/file.png" ,Children=new List<MainModuleMenus>()
                {
                    new MainModuleMenus { UID = 111, IsRoot = false, Name = "کدینگ حسابداری", ActionView = "CodingView"},
                    new MainModuleMenus { UID = 15, IsRoot = false, Name = "اشخاص", ActionView = "PersonsView"},
                    new MainModuleMenus { UID = 16, IsRoot = false, Name = "مراکز هزینه", ActionView = "CostCentersView"},
                    new MainModuleMenus { UID = 17, IsRoot = false, Name = "پروژه ها", ActionView = "ProjectsView"},
                    new MainModuleMenus { UID = 18, IsRoot = false, Name = "کدینگ های منتخب", ActionView = "SelectCodingView"},
                    new MainModuleMenus { UID = 18, IsRoot = false, Name = "مدیریت تنخواهها", ActionView = "TankhahView"}
                }},

                new MainModuleMenus { UID = 12, IsRoot = false, Name = "سند حسابداری",Icon= "pack://application:,,,/AccountantModule;component/Assets/stamp.png" ,Children=new List<MainModuleMenus>()
                {
                    new MainModuleMenus { UID = 112, IsRoot = false, Name = "ثبت سند جدید", ActionView = "AddDocView"},
                    new MainModuleMenus { UID = 113, IsRoot = false, Name = "لیست اسناد", ActionView = "DocListView"},
                    new MainModuleMenus { UID = 13, IsRoot = false, Name = "دفاتر", ActionView = "LedgerView"},
                    new MainModuleMenus { Name = "ثبت هزینه تنخواه", ActionView = "TankhahCostDView"},
                    new MainModuleMenus { Name = "ادغام گروهی اسناد", ActionView = "MergeDocsDView"}
                }},

                new MainModuleMenus { UID = 12, IsRoot = false, Name = "گزارش ترازها",Icon= "pack://application:,,,/AccountantModule;component/Assets/stamp.png" ,Children=new List<MainModuleMenus>()
                {
                    new MainModuleMenus { UID = 112, IsRoot = false, Name = "تراز کل", ActionView = "AccReviewView"},
                    new MainModuleMenus { UID = 113, IsRoot = false, Name = "تراز معین", ActionView = "AccReviewView"},
                    new MainModuleMenus { UID = 13, IsRoot = false, Name = "تراز تفصیلی", ActionView = "AccReviewView"},
                    new MainModuleMenus { UID = 13, IsRoot = false, Name = "تراز در کلیه سطوح", ActionView = "AccTarazView"}

                }},

                new MainModuleMenus { UID = 2, IsRoot = true, Name = "گزارش شناورها",Icon= "pack://application:,,,/AccountantModule;component/Assets/stamp.png" ,Children=new List<MainModuleMenus>()
                {
                    new MainModuleMenus { UID = 2111, Name = "صورتحساب شناورها", ActionView = "FloatsReviewView"},
                }},

                new MainModuleMenus { UID = 2, IsRoot = true, Name = "امکانات ویژه",Icon= "pack://application:,,,/AccountantModule;component/Assets/stamp.png" ,Children=new List<MainModuleMenus>()
                {
                    new MainModuleMenus { UID = 2111, Name = "مرور حساب", ActionView = "AccReviewView"},
                    new MainModuleMenus { UID = 22, Name = "صورت سود و زیان", ActionView = "AccPLView"},
                    new MainModuleMenus { UID = 17, IsRoot = false, Name = "اختتامیه", ActionView = "ClosingDView"},
                    new MainModuleMenus { Name = "گزارش ماتریسی اسناد", ActionView = "MatrixReportView"},
                    new MainModuleMenus { Name = "انتقال اسناد", ActionView = "TransferDocsDView"},
                    new MainModuleMenus { Name = "دفاتر قانونی", Children = new List<MainModuleMenus>
                    {
                        new MainModuleMenus { Name = "دفتر کل", ActionView = "KolLedgerView" },
                        new MainModuleMenus { Name = "گزارش سرجمع", ActionView = "TotalBalanceDView" },
                        new MainModuleMenus { Name = "دفتر روزنامه", ActionView = "DailyReportDView" }
                    }},
                    new MainModuleMenus { Name = "داشبورد مدیریتی", ActionView = "AccountantDashboardWindow"}
                }},

            }}
        };
    }

} 
