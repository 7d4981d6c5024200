/*
 * Runs the launcher's main window: the constructor checks the licence values in the registry,
 * shows the company dialog, registers the data services for the chosen database, and then shows
 * the login dialog. Logging in fills the shared ConstValues state (financial year, user,
 * permissions) and loads every module that has not started. Those modules publish their menus
 * through MenuItemAddedEvent, and GenerateMenuItems keeps them in two lists: the flat menuItems
 * list and the root-only MainMenuItems. Picking a main menu fills SubMenuItems from that root's
 * children. Picking a sub item goes through the SubMenuItem setter, which checks HasPermission and
 * then opens a dialog, publishes an event or navigates the content region.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Main.Launcher.Events;
using Velviria.Main.Launcher.Models;
using Velviria.Main.Launcher.Views;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Shared.Data.Repository.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using PersianToolkit;
using Prism.Commands;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Security.Policy;
using System.Text;
using System.Windows;

namespace Velviria.Main.Launcher.ViewModels
{
    /// <summary>
    /// View model bound by the main window; it drives the startup dialogs, the menus and the header
    /// text.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private readonly IDialogService dialogService;
        private readonly IContainerProvider containerProvider;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IModuleManager moduleManager;
        private bool isCollapsed;
        private MainModuleMenus selectedMainMenu;
        private MainModuleMenus subMenuItem;
        private bool treeViewButtonVisible;
        private bool isSuperAdmin;
        private string generalInfo;
        private string companyName;
        /// <summary>
        /// Holds 1 until CheckVersion overwrites it through its out parameter; it is later passed
        /// to the data service registration.
        /// </summary>
        private int numVM = 1;
        private readonly ILoggerFactory _loggerFactory;
        /// <summary>
        /// Flat list of every menu item added so far, children included, with renumbered Ids;
        /// MainMenuClick looks roots up here to get their Children, while MainMenuItems holds only
        /// the roots.
        /// </summary>
        private List<MainModuleMenus> menuItems = new();

        private bool hasNotification;

        public bool HasNotification
        {
            get { return hasNotification; }
            set { SetProperty(ref hasNotification, value); }
        }

        /// <summary>
        /// Set by CloseActiveTab just before it raises its notification, so a listener can read
        /// which view to close.
        /// </summary>
        public string ActiveViewName { get; set; }

        public bool IsSuperAdmin
        {
            get { return isSuperAdmin; }
            set { SetProperty(ref isSuperAdmin, value); }
        }

        /// <summary>
        /// Setting this runs the chosen menu action. Setting it to an item whose ActionView is null
        /// or empty only stores the value and does nothing else.
        /// </summary>
        public MainModuleMenus SubMenuItem
        {
            get { return subMenuItem; }
            set
            {
                SetProperty(ref subMenuItem, value);
                var menu = value;
                if (menu != null && !string.IsNullOrEmpty(menu.ActionView))
                {
                    if (HasPermission(menu.ActionView))
                    {
                        // The ActionView suffix picks the route: "DView" opens a dialog,
                        // "WindowView" publishes MenuItemClicked, "DashboardWindow" publishes
                        // OpenDashboardRequestEvent, and any other name navigates ContentRegion.
                        if (menu.ActionView.EndsWith("DView"))
                            dialogService.ShowDialog(menu.ActionView);
                        else if (menu.ActionView.EndsWith("WindowView"))
                            eventAggregator.GetEvent<MenuItemClicked>().Publish(menu.ActionView);
                        else if (menu.ActionView.EndsWith("DashboardWindow"))
                        {
                            eventAggregator.GetEvent<OpenDashboardRequestEvent>().Subscribe(a => { });
                            eventAggregator.GetEvent<OpenDashboardRequestEvent>().Publish(menu.ActionView);
                        }
                        else
                        {
                            // The target view receives the menu's display name under the key
                            // "menuName".
                            var p = new NavigationParameters();
                            p.Add("menuName", menu.Name);

                            try
                            {
                                regionManager.RequestNavigate("ContentRegion", menu.ActionView, p);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Clearing the selection re-enters this setter with null, which skips the
                        // action block. SetProperty raises a change only when the value differs,
                        // so without this reset a second click on the same item would not run its
                        // action again.
                        SubMenuItem = null;
                    }
                    else
                    {
                        // A user without the permission gets a message dialog, and the selection
                        // is kept.
                        dialogService.ShowMessageDialog("هشدار", "شما مجوز لازم برای دسترسی به این بخش را ندارید");
                    }
                }
            }
        }

        /// <summary>
        /// Maps a view name to the PermissionEnums value it needs and checks it against
        /// ConstValues.Permissions, the list filled at login. ServicesListView and any name not
        /// listed always pass, so a new view stays open to everyone until it gets a case here.
        /// </summary>
        bool HasPermission(string actionView)
        {
            switch (actionView)
            {
                case "CodingView":
                    return ConstValues.Permissions.Contains(PermissionEnums.DefineAccounts);
                case "CostCentersView":
                    return ConstValues.Permissions.Contains(PermissionEnums.DefineCostCenter);
                case "ProjectsView":
                    return ConstValues.Permissions.Contains(PermissionEnums.DefineProject);
                case "PersonsView":
                    return ConstValues.Permissions.Contains(PermissionEnums.DefinePerson);
                case "SelectCodingView":
                    return ConstValues.Permissions.Contains(PermissionEnums.ListAccounts);
                case "DocListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.ListDocs);
                case "LedgerView":
                    return ConstValues.Permissions.Contains(PermissionEnums.DetailedAccounts);
                case "AccReviewView":
                    return ConstValues.Permissions.Contains(PermissionEnums.AccMovement);
                case "FloatsReviewView":
                    return ConstValues.Permissions.Contains(PermissionEnums.FloatAccounts);
                case "AccPLView":
                    return ConstValues.Permissions.Contains(PermissionEnums.MainPLReport);
                case "MatrixReportView":
                    return ConstValues.Permissions.Contains(PermissionEnums.CMatrixReport);
                case "KolLedgerView":
                    return ConstValues.Permissions.Contains(PermissionEnums.GLedgerReport);
                case "ProductsView":
                    return ConstValues.Permissions.Contains(PermissionEnums.DefineProduct);
                case "BuyOrderListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.BOrderList);
                case "BuyRequestsView":
                    return ConstValues.Permissions.Contains(PermissionEnums.BOrderRequests);
                case "WarehouseFactorListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.WFactorList);
                case "WarehouseTransferListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.WTransferList);
                case "SellHavaleListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.HOList);
                case "SellHavaleView":
                    return ConstValues.Permissions.Contains(PermissionEnums.HODefine);
                case "BuyHavaleListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.HBList);
                case "BuyHavaleView":
                    return ConstValues.Permissions.Contains(PermissionEnums.HBDefine);
                case "SellOrderListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.SOList);
                case "ServiceFactorListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.ODefine);
                case "TaxManagementView":
                    return ConstValues.Permissions.Contains(PermissionEnums.TaxManager);
                case "AvgPriceCorrectionView":
                    return ConstValues.Permissions.Contains(PermissionEnums.AvgPriceCorrecting);
                case "CustomerSellReportView":
                    return ConstValues.Permissions.Contains(PermissionEnums.CustomerSaleReport);
                case "PoorSellReportView":
                    return ConstValues.Permissions.Contains(PermissionEnums.PoorSaleReport);
                case "PersonSellReport":
                    return ConstValues.Permissions.Contains(PermissionEnums.PersonSaleReport);
                case "BreakingReportView":
                    return ConstValues.Permissions.Contains(PermissionEnums.BreakingReport);
                case "MojudiRialiView":
                    return ConstValues.Permissions.Contains(PermissionEnums.MojudyReport);
                case "MojudiTedadiView":
                    return ConstValues.Permissions.Contains(PermissionEnums.TedadyReport);
                case "BackOfSellListView":
                    return ConstValues.Permissions.Contains(PermissionEnums.SBackList);
                case "BackOfSellsView":
                    return ConstValues.Permissions.Contains(PermissionEnums.SBackSell);
                case "ServicesListView":
                    return true;
                case "UnitsView":
                    return ConstValues.Permissions.Contains(PermissionEnums.UnitManager);
                case "WarehousesView":
                    return ConstValues.Permissions.Contains(PermissionEnums.WStoreDefine);
                default:
                    return true;
            }
        }

        public string GeneralInfo
        {
            get { return generalInfo; }
            set { SetProperty(ref generalInfo, value); }
        }

        public bool TreeViewButtonVisible
        {
            get { return treeViewButtonVisible; }
            set { SetProperty(ref treeViewButtonVisible, value); }
        }

        public MainModuleMenus SelectedMainMenu
        {
            get { return selectedMainMenu; }
            set { SetProperty(ref selectedMainMenu, value); }
        }

        /// <summary>
        /// MainMenuItems holds only root items, and SubMenuItems holds the children of the root
        /// picked last; both are filled in place so bound lists update.
        /// </summary>
        public ObservableCollection<MainModuleMenus> MainMenuItems { get; set; } = new ObservableCollection<MainModuleMenus>();
        public ObservableCollection<MainModuleMenus> SubMenuItems { get; set; } = new ObservableCollection<MainModuleMenus>();

        public DelegateCommand<object> MainMenuClickCommand { get; set; }
        public DelegateCommand CollapseCommand { get; set; }
        public DelegateCommand<object> LeftClickCommand { get; set; }
        public DelegateCommand ChangeSaleMaliCommand { get; set; }
        public DelegateCommand SettingsCommand { get; set; }
        public DelegateCommand AddPersonCommand { get; set; }
        public DelegateCommand FloatsReportCommand { get; set; }
        public DelegateCommand DownloadToLocalCommand { get; set; }
        public DelegateCommand ShowNotificationsCommand { get; set; }
        public DelegateCommand ShowEventsCommand { get; set; }

        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set { SetProperty(ref isCollapsed, value); }
        }

        /// <summary>
        /// containerExtension is used only inside the company dialog callback, where it resolves
        /// the organisation repository and registers the settings dialog.
        /// </summary>
        public MainWindowViewModel(IDialogService dialogService, IContainerProvider containerProvider,
            IContainerExtension containerExtension,
            IRegionManager regionManager, IModuleCatalog moduleCatalog, IEventAggregator eventAggregator, IModuleManager moduleManager)
        {
            this.dialogService = dialogService;
            this.containerProvider = containerProvider;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.moduleManager = moduleManager;

            // These subscriptions are made before any dialog opens, so events published during
            // login or module loading already reach this instance.
            eventAggregator.GetEvent<SaleMaliEvent>().Subscribe(HandleChangeSaleMali);
            eventAggregator.GetEvent<MenuItemAddedEvent>().Subscribe(HandleMenuItemAdded);
            eventAggregator.GetEvent<CloseActiveTabEvent>().Subscribe(CloseActiveTab);
            moduleManager.ModuleDownloadProgressChanged += ModuleManager_ModuleDownloadProgressChanged;
            moduleManager.LoadModuleCompleted += ModuleManager_LoadModuleCompleted;


            ShowEventsCommand = new DelegateCommand(ShowEvents);
            SettingsCommand = new DelegateCommand(Settings);
            MainMenuClickCommand = new DelegateCommand<object>(MainMenuClick);
            CollapseCommand = new DelegateCommand(Collapse);
            LeftClickCommand = new DelegateCommand<object>(LeftClick);
            ChangeSaleMaliCommand = new DelegateCommand(ChangeSaleMali);
            AddPersonCommand = new DelegateCommand(AddPerson);
            FloatsReportCommand = new DelegateCommand(FloatsReport);
            DownloadToLocalCommand = new DelegateCommand(DownloadToLocal);
            ShowNotificationsCommand = new DelegateCommand(ShowNotifications);

            // When the licence check fails, the authorisation dialog is shown once. The check then
            // runs again in its callback, and the application shuts down if it still fails; numVM
            // takes the value from the last successful check.
            if (!CheckVersion(out numVM))
            {
                dialogService.ShowDialog("AuthDView", r =>
                {
                    if (!CheckVersion(out numVM))
                        App.Current.Shutdown();
                });
            }

            // A Yes result selects the company and continues startup; any other result shuts the
            // application down.
            dialogService.ShowDialog("CompanyDView", null, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    ConstValues.DbName = r.Parameters.GetValue<string>("dbName");
                    ConstValues.CompanyName = r.Parameters.GetValue<string>("companyName");
                    var org = r.Parameters.GetValue<Velviria.Models.Org.Entities.Organizations>("company");

                    var orgRepo = containerExtension.Resolve<IOrgRepository>();
                    // The database name is looked up again by organisation Id through the
                    // repository and run synchronously; First throws if no organisation has that
                    // Id.
                    string databaseName = AsyncHelpers.RunSync(async () => (await orgRepo.GetOrganizations()).First(a => a.Id == org.Id).DbName);

                    // The data services must be registered with the app settings, numVM and this
                    // database name before DbInitializer is resolved below, because it depends on
                    // them.
                    PrismContainerExtension.Current.RegisterServices(s =>
                    {
                        Velviria.Libs.Data.DI.RegsiterData(s, System.Configuration.ConfigurationManager.AppSettings, numVM, databaseName);
                        Velviria.Libs.Data.Shared.DI.RegsiterData(s);
                    });

                    PrismContainerExtension.Current.RegisterServices(s =>
                    {
                    });

                    // Initialize runs before SeedData so the data is seeded into a database that
                    // is already prepared.
                    var dbInit = containerProvider.Resolve<DbInitializer>();
                    dbInit.Initialize();
                    dbInit.SeedData();

                    // The settings dialog is registered only after the data services exist, and
                    // Settings opens it by this name.
                    containerExtension.RegisterDialog<SettingsDView, SettingsDViewModel>();

                    // The company dialog's parameters are passed on, so the login dialog gets the
                    // same dbName, companyName and company values.
                    ShowLoginDialog(r.Parameters);
                }
                else
                    App.Current.Shutdown();
            });
            // The menuItems field is passed here; the modules add their menu items through
            // MenuItemAddedEvent, which calls the same method.
            GenerateMenuItems(menuItems);
        }

        private void ShowEvents()
        {
            dialogService.ShowDialog("VelviriaEventsDView");
        }

        /// <summary>
        /// Builds the list for the notifications dialog: it holds one version-update entry when
        /// login reported a new version, and is empty otherwise.
        /// </summary>
        private void ShowNotifications()
        {
            var notifications = new List<NotificationDto>();
            if (hasNotification)
            {
                notifications.Add(new(NotificationTypes.VersionUpdate, "بروزرسانی جدیدی از نرم افزار شما موجود است", "آغاز بروزرسانی"));
            }
            var p = new DialogParameters();
            p.Add("notifications", notifications);

            dialogService.ShowDialog("NotificationsDView", p);
        }

        private void ModuleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
        {
        }

        private void ModuleManager_ModuleDownloadProgressChanged(object sender, ModuleDownloadProgressChangedEventArgs e)
        {
        }

        private void ConnectToPos()
        {
        }

        /// <summary>
        /// Reads a Base64 value from the current user's registry key and returns its UTF-8 text. It
        /// returns an empty string when the key is missing or the value is absent or empty.
        /// </summary>
        private string GetPrivateKey()
        {
            string sUbKey = "SOFTWARE\\DaAccSettings";

            RegistryKey val = Registry.CurrentUser.OpenSubKey(sUbKey);
            if (val == null)
            {
                return string.Empty;
            }
            string encryptedKey = ((val.GetValue("TaxPK") != null) ? val.GetValue("TaxPK").ToString() : string.Empty);
            if (string.IsNullOrEmpty(encryptedKey))
            {
                return string.Empty;
            }
            // Convert.FromBase64String throws a FormatException if the stored text is not valid
            // Base64.
            byte[] decbuff = Convert.FromBase64String(encryptedKey);
            return Encoding.UTF8.GetString(decbuff);
        }

        /// <summary>
        /// Returns one of two fixed server strings: the first when numVM is 2, and the second for
        /// any other value.
        /// </summary>
        private object GetServerName(int numVM)
        {
            if (numVM == 2)
                return "tcp:203.0.113.10,1433";
            return "tcp:203.0.113.20,1434\\SQLEXPRESS01";
        }

        private void DownloadToLocal()
        {
        }

        /// <summary>
        /// Reads licence values from the current user's registry key. It returns false with VM set
        /// to 0 when the key is missing, the approval flag is false, or a demo licence has expired.
        /// Otherwise it returns true, with VM read from SysNumVM, or 1 when that value is absent.
        /// </summary>
        private bool CheckVersion(out int VM)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DaAccSettings");

            if (key == null || !bool.Parse(key.GetValue("SysAcAp").ToString()))
            {
                VM = 0;
                return false;
            }
            else
            {
                // The expiry date is parsed for every approved licence, but it is compared only
                // when the demo flag is true.
                DateTime UnTill = DateTime.Parse(key.GetValue("SysAcUn").ToString());

                // Only dates are compared, so the licence still works on its expiry day: with
                // SysAcUn set to yesterday and SysAcDe true, the check fails, but with SysAcUn set
                // to today it passes.
                if (bool.Parse(key.GetValue("SysAcDe").ToString()))
                {
                    if (UnTill.Date < DateTime.Now.Date)
                    {
                        dialogService.ShowMessageDialog("هشدار", "فرصت اکانت دمو شما به پایان رسیده است");
                        VM = 0;
                        return false;
                    }
                }

                if (key.GetValueNames().Any(a => a == "SysNumVM"))
                    VM = int.Parse(key.GetValue("SysNumVM").ToString());
                else
                    VM = 1;
            }

            return true;
        }

        /// <summary>
        /// Raises PropertyChanged with the name "CloseActiveTab", which no property of this class
        /// has, so it acts as a signal to whatever listens for that name.
        /// </summary>
        private void CloseActiveTab(string viewName)
        {
            ActiveViewName = viewName;
            RaisePropertyChanged("CloseActiveTab");
        }

        private void FloatsReport()
        {
            regionManager.RequestNavigate("ContentRegion", "FloatsReviewView");
        }

        private void AddPerson()
        {
            dialogService.ShowDialog("AddPersonDView");
        }

        private void Settings()
        {
            dialogService.ShowDialog("SettingsDView");
        }

        private void HandleMenuItemAdded(IEnumerable<MainModuleMenus> obj)
        {
            GenerateMenuItems(obj);
        }

        /// <summary>
        /// The event's argument is ignored; the header is rebuilt from ConstValues, so those values
        /// must already hold the new financial year when the event is published.
        /// </summary>
        private void HandleChangeSaleMali(MainSaleMali obj)
        {
            GeneralInfo = $"شرکت {ConstValues.CompanyName} - سال مالی {ConstValues.SaleMali.Desc} - کاربر {ConstValues.User.Name} - نسخه نرم افزار: {GetCurrentVersion()}";
            // A second notification under the name "SaleMaliChanged" lets the view react to the
            // year change, apart from the GeneralInfo update.
            RaisePropertyChanged("SaleMaliChanged");
        }

        private void ChangeSaleMali()
        {
            dialogService.ShowDialog("SaleMaliDView");
        }

        /// <summary>
        /// Routes a sub-menu click through the SubMenuItem setter. Anything that is not a
        /// MainModuleMenus becomes null, and the setter ignores null.
        /// </summary>
        private void LeftClick(object o)
        {
            var menu = o as MainModuleMenus;
            SubMenuItem = menu;
        }

        private void Collapse()
        {
            IsCollapsed = !IsCollapsed;
        }

        /// <summary>
        /// Shows the children of the clicked root and expands the panel. The argument must be a
        /// MainModuleMenus that is already in menuItems; a null argument or an unknown Id makes the
        /// lookup throw.
        /// </summary>
        private void MainMenuClick(object obj)
        {
            SubMenuItems.Clear();

            var menu = obj as MainModuleMenus;
            SelectedMainMenu = menu;

            // Children come from the matching entry in the flat menuItems list, found by the
            // renumbered Id.
            SubMenuItems.AddRange(menuItems.First(a => a.Id == SelectedMainMenu.Id).Children);
            IsCollapsed = false;
        }

        /// <summary>
        /// Adds a batch of menu items and gives each one a fresh Id. The batch's root items
        /// (ParentId null) are shown as main menus.
        /// </summary>
        void GenerateMenuItems(IEnumerable<MainModuleMenus> menuItems)
        {
            // A null or empty batch changes nothing.
            if (menuItems == null || !menuItems.Any()) return;

            // A batch is skipped when a root already shown has the same Name as the batch's first
            // root item; only that first root is compared.
            if (MainMenuItems.Any(x => x.IsRoot && x.Name == (menuItems.FirstOrDefault(a => a.IsRoot)?.Name)))
                return;

            var items = menuItems.ToList();
            // Ids continue after the highest Id among the shown roots. For example, if the highest
            // shown Id is 4 and the batch has three items, they get 5, 6 and 7; with no roots
            // shown yet, they start at 1.
            var lastMenu = MainMenuItems.OrderByDescending(a => a.Id).FirstOrDefault();
            int nextId = lastMenu == null ? 1 : lastMenu.Id + 1;
            for (int i = 0; i < menuItems.Count(); i++)
            {
                items[i].Id = nextId;
                nextId++;
            }

            // The whole batch goes into the flat list, but only its roots go into MainMenuItems.
            this.menuItems.AddRange(items);
            MainMenuItems.AddRange(items.Where(a => a.ParentId == null));
        }

        /// <summary>
        /// On Yes, it stores the login result in ConstValues, updates the header and starts every
        /// module still NotStarted. Any other result shuts the application down and exits the
        /// process.
        /// </summary>
        private void ShowLoginDialog(IDialogParameters parameters)
        {
            dialogService.ShowDialog("LoginDView", parameters, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var sm = r.Parameters.GetValue<MainSaleMali>("saleMali");
                    var user = r.Parameters.GetValue<MainUsers>("user");
                    var hasNewVersion = r.Parameters.GetValue<bool>("hasNewVersion");
                    // The flag is only ever set to true here, so ShowNotifications then includes
                    // the update entry.
                    if (hasNewVersion) HasNotification = true;
                    ConstValues.SaleMali = sm;
                    ConstValues.User = user;
                    // Each role permission becomes its PermissionEnum value. A user without a role
                    // or role permissions gets an empty list, so HasPermission then refuses every
                    // view it lists except ServicesListView.
                    ConstValues.Permissions = user.Role?.RolePermissions?.Select(a => a.Permission).Select(a => a.PermissionEnum).ToList() ?? new();
                    IsSuperAdmin = user.IsSuperAdmin;
                    GeneralInfo = $"شرکت {ConstValues.CompanyName} - سال مالی {ConstValues.SaleMali.Desc} - کاربر {ConstValues.User.Name} - نسخه نرم افزار: {GetCurrentVersion()}";
                    // Modules load only after login, so they already see ConstValues filled in
                    // when they publish their menus.
                    foreach (var mi in moduleManager.Modules)
                    {
                        if (mi.State == ModuleState.NotStarted)
                            moduleManager.LoadModule(mi.ModuleName);
                    }
                }
                else
                {
                    // Environment.Exit(0) ends the process right away, after the shutdown request.
                    Application.Current.Shutdown();
                    System.Environment.Exit(0);
                }
            });
        }

        /// <summary>
        /// Reports the entry assembly's version, which is shown in the header text built at login
        /// and on a financial year change.
        /// </summary>
        public static Version GetCurrentVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version;
        }
    }
}
