/*
 * Backs a Prism dialog that lists notifications handed in by the caller and acts on the one the
 * user picks. OnDialogOpened fills the bindable collection, and NotificationActionCommand receives
 * the chosen item. For an update notification, the command launches the updater executable and
 * shuts down this application; a warning message is shown if the updater cannot be found.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Main.Launcher.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Velviria.Main.Launcher.ViewModels
{
    internal class NotificationsDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;

        public DelegateCommand<NotificationDto> NotificationActionCommand { get; set; }

        public ObservableCollection<NotificationDto> Notifications { get; set; } = new();

        public NotificationsDViewModel(IDialogService dialogService)
        {
            NotificationActionCommand=new DelegateCommand<NotificationDto>(NotificationAction);
            this.dialogService = dialogService;
        }

        private void NotificationAction(NotificationDto notif)
        {
            // Only notifications of type Update trigger an action; every other type is ignored.
            if (notif.NotificationType == NotificationType.Update)
            {
                // This is a relative path, so it is resolved against the process's current working
                // directory.
                var path = Path.Combine("Updater", "VelviriaUpdater.exe");

                if (!File.Exists(path))
                {
                    dialogService.ShowMessageDialog("هشدار", "نرم افزار بروزکننده یافت نشد");
                    return;
                }

                // Starts the updater with the argument "true", then shuts this application down.
                Process.Start(path, "true");
                Application.Current.Shutdown();
            }
        }

        public string Title => "لیست اعلان های نرم افزار";
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        { }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // A null or empty list leaves the collection unchanged. Otherwise the items are
            // appended after any that are already listed.
            var notifications = parameters.GetValue<List<NotificationDto>>("notifications");
            if(notifications!=null && notifications.Any())
                Notifications.AddRange(notifications);
        }
    }
}
