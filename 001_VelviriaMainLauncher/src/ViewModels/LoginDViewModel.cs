/*
 * Drives a login dialog. When it opens, it loads sale periods and users, picks the period covering
 * today, and may lock the user choice. That lock applies when a cashier id is stored under the
 * current user's registry and the LockCashierUser setting is on; the stored user is then
 * preselected and user choice is disabled. It then starts a background check that compares
 * installed launcher and module versions with the latest ones and sets hasNewVersion. Submit
 * checks the password and sale period, loads settings into a shared static list, may store the
 * cashier id, and closes the dialog with the user, period and update flag.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Main.Updater.Data.Service;
using Velviria.Models.Entities;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Main.Launcher.ViewModels
{
    internal class LoginDViewModel : ViewModelBase, IDialogAware
    {
        private readonly ISharedUserRepository userRepo;
        private readonly IUpdaterService updaterService;
        private readonly IDialogService dialogService;

        /// <summary>
        /// True unless OnDialogOpened finds a stored cashier id and the lock setting is on; when
        /// false, Submit does not rewrite the stored id.
        /// </summary>
        public bool IsUserEnabled { get => isUserEnabled; set => SetProperty(ref isUserEnabled, value); }

        public ObservableCollection<MainUsers> Users { get; set; } = new ObservableCollection<MainUsers>();

        private MainUsers user;
        /// <summary>
        /// CanExecute depends on User, so the submit button is re-evaluated on every change.
        /// </summary>
        public MainUsers User { get => user; set { SetProperty(ref user, value); SubmitCommand.RaiseCanExecuteChanged(); } }

        public MainSaleMali SaleMali { get; set; }

        public ObservableCollection<MainSaleMali> SaleMalis { get; set; } = new ObservableCollection<MainSaleMali>();

        private string status;
        public string Status { get => status; set => SetProperty(ref status, value); }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        private int password;
        /// <summary>
        /// Compared as an integer with the chosen user's Password; zero or a negative value keeps
        /// SubmitCommand disabled.
        /// </summary>
        public int Password { get => password; set { SetProperty(ref password, value); SubmitCommand.RaiseCanExecuteChanged(); } }

        public DelegateCommand SubmitCommand { get; set; }

        public override bool IsRepeat => true;

        /// <summary>
        /// Opens the subkey for writing, or creates it when absent. A failed write is swallowed,
        /// and the key is closed either way.
        /// </summary>
        private void SaveUserKey(int userId)
        {
            string directoryName = @"SOFTWARE\DaCashSettings";
            RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(directoryName, true);
            if (rootKey == null)
                rootKey = Registry.CurrentUser.CreateSubKey(directoryName);

            try
            {
                rootKey.SetValue("CashUserId", userId);
            }
            catch (Exception)
            {
                // ignored
            }

            rootKey.Close();
        }

        public LoginDViewModel(
            ISharedUserRepository userRepo, 
            IUpdaterService updaterService,
            IDialogService dialogService)
        {
            this.userRepo = userRepo;
            this.updaterService = updaterService;
            this.dialogService = dialogService;

            SubmitCommand = new DelegateCommand(Submit, CanExecute);
        }

        bool CanExecute()
        {
            return User != null && Password > 0;
        }

        async void Submit()
        {
            Status = string.Empty;
            // All three failures show the same status message, so a wrong password and a missing
            // sale period look alike to the user.
            if (User == null
                || User.Password != Password
                || SaleMali == null)
            {
                Status = "نام کاربری یا رمز عبور صحیح نمی باشد.";
                return;
            }

            // Carries hasNewVersion as it stands at this moment; it stays false until the
            // background check finds a newer version.
            var dialogParameters = new DialogParameters
            {
                {"user", User},
                {"saleMali", SaleMali},
                {"hasNewVersion", hasNewVersion},
            };

            // Settings are fetched again and stored in a static list before the dialog closes, so
            // later code can read them without the repository.
            Velviria.Libs.Data.ConstValues.Settings = (await userRepo.GetSettings()).ToList();

            // Only cashiers are remembered, and not when the user was locked from the registry, so
            // a locked id is not rewritten here.
            if (User.IsCashier && IsUserEnabled)
            {
                SaveUserKey(User.Id);
            }

            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, dialogParameters));
        }


        public void OnDialogClosed()
        {

        }

        bool hasNewVersion;
        private bool isUserEnabled = true;

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            SaleMalis.AddRange(userRepo.GetSaleMalis());
            // Both ends are inclusive and compared by date only: a period from day 1 to day 10
            // matches on day 10. If no period matches, SaleMali stays null and Submit rejects
            // every login.
            SaleMali = SaleMalis.FirstOrDefault(a => a.From.Value.Date <= DateTime.Now.Date
                                                                            && a.Until.Value.Date >= DateTime.Now.Date);

            Users.AddRange(userRepo.GetUsers());

            var settings = await userRepo.GetSettings();

            if (CheckUser(out var userId))
            {

                // A missing setting counts as unlocked.
                var isLocked = settings.FirstOrDefault(a => a.Key == "LockCashierUser")?.BoolValue ?? false;
                if (isLocked)
                {
                    IsUserEnabled = false;
                    // Single throws if the stored id matches no loaded user or more than one.
                    User = Users.Single(a => a.Id == userId);
                }
            }
            
            var currentDirectory = Directory.GetCurrentDirectory();
            // If the launcher version cannot be read, a warning is shown and no background update
            // check starts.
            var (licenseVersion, currentLauncher) = await updaterService.GetCurrentLauncherVersion(currentDirectory);
            if (currentLauncher == null)
            {
                dialogService.ShowMessageDialog("هشدار", "مشکل در بررسی بروزرسانی نرم افزار");
                return;
            }

            // The version comparison runs on a worker thread; the completed handler does nothing.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += Worker_DoWork;
            backgroundWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// Being async void, the handler returns to the worker at its first await, so the worker
        /// counts as finished early. The result reaches the view model only through the
        /// hasNewVersion field. Any exception, such as an unparsable version string, is swallowed.
        /// </summary>
        private async void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
            var currentDirectory = Directory.GetCurrentDirectory();

            var (licenseVersion, currentLauncher) = await updaterService.GetCurrentLauncherVersion(currentDirectory);
            if (currentLauncher == null)
            {
                return;
            }

            var latestLauncherVersion = await updaterService.GetLatestVersion();

            // Version compares component by component: latest 2.1.0 against current 2.0.9 gives a
            // positive result, so an update is flagged and modules are not checked.
            var isLauncherHasNewVersion =
                new Version(latestLauncherVersion.Version).CompareTo(new Version(currentLauncher.Version)) > 0;

            if (isLauncherHasNewVersion)
            {
                hasNewVersion = true;
                return;
            }

            var moduleVersions = updaterService.GetModuleVersions(currentDirectory);

            // Only installed modules are queried; modules absent from the reply are skipped, and
            // the first newer one ends the check.
            var latestModuleVersions = await updaterService.GetLatestModuleVersions(moduleVersions.Keys.ToList());

            foreach (var moduleVersion in moduleVersions)
            {
                if (latestModuleVersions.ContainsKey(moduleVersion.Key))
                {
                    var latestModule = latestModuleVersions[moduleVersion.Key];
                    var currentVersion = moduleVersion.Value;
                    var latestVersion = new Version(latestModule.Version);
                    if (latestVersion.CompareTo(currentVersion) > 0)
                    {
                        hasNewVersion = true;
                        return;
                    }
                }

            }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns false with userId 0 when the subkey or value is missing or does not parse as an
        /// integer.
        /// </summary>
        private bool CheckUser(out int userId)
        {
            var directory = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DaCashSettings");
            if (directory == null ||
                !int.TryParse(directory.GetValue("CashUserId")?.ToString(), out userId))
            {
                userId = 0;
                return false;
            }

            return true;
        }
    }
}
