/*
 * Dialog for choosing which users may access a warehouse. On opening, it reads the warehouse from
 * the "warehouse" parameter and wraps every user in a UserItem. IsSelected is true for users who
 * already have an access record. Submit turns the selected items into access records, saves the
 * warehouse, and closes the dialog with Yes.
 */
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class WarehouseAccessDViewModel : BindableBase, IDialogAware
    {
        private TrWarehouses warehouse;
        private readonly ISharedUserService userService;
        private readonly IWarehouseService warehouseService;

        public TrWarehouses Warehouse
        {
            get => warehouse;
            set => SetProperty(ref warehouse, value);
        }

        public DelegateCommand SubmitCommand { get; set; }

        public ObservableCollection<UserItem> Users { get; set; } = new ObservableCollection<UserItem>();
        public WarehouseAccessDViewModel(ISharedUserService userService, IWarehouseService warehouseService)
        {
            this.userService = userService;
            this.warehouseService = warehouseService;
            this.SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            // The access list is replaced, not merged; each new record carries only the UserId of
            // a selected user.
            Warehouse.WarehouseAccesses = Users
                .Where(a => a.IsSelected)
                .Select(a => new TrWarehouseAccess() {UserId = a.User.Id }).ToList();
            // When the warehouse is open to all users, no per-user records are saved, even if some
            // users are ticked.
            if (this.Warehouse.HasAccessForAllUsers)
                Warehouse.WarehouseAccesses.Clear();
            Warehouse = warehouseService.UpdateWarehouse(Warehouse).Payload;
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
        }

        public string Title => "مدیریت دسترسی به انبار";
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Warehouse = parameters.GetValue<TrWarehouses>("warehouse");
             var accessedUsers = await warehouseService.GetAccessedUsers(Warehouse.Id);
            // A user starts as selected when any of the warehouse's access records has that user's
            // Id.
            this.Users.AddRange(userService.GetUsers().Result.Select(a => new UserItem(accessedUsers.Any(x=>x.UserId==a.Id),a)));
        }

        /// <summary>
        /// Pairs a user with whether it is ticked for access to the warehouse.
        /// </summary>
        public record UserItem(bool IsSelected, MainUsers User);
    }
}
