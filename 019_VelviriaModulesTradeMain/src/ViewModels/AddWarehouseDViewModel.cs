/*
 * Drives a dialog that either creates a new warehouse or edits one passed in by the caller, and
 * chooses the mode when the dialog opens. OnDialogOpened first fills Accounts with leaf accounts.
 * If the parameters hold an "isEdit" key, it copies the given warehouse into the bound properties;
 * otherwise it asks the warehouse service for a UId. Submit validates the input, then either
 * updates the kept warehouse or inserts a new one. On success it closes the dialog with
 * ButtonResult.Yes and the saved warehouse under the "warehouse" key; a failed service response
 * leaves the dialog open and shows the service message in Status.
 */
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AddWarehouseDViewModel : BindableBase, IDialogAware
    {
        #region Fields

        private int uId;
        private readonly IWarehouseService warehouseService;
        private readonly ISharedAccountService sharedAccountService;
        private string status;
        private string name;
        private string address;
        private string phone;
        private string subject;
        private bool isEdit;
        /// <summary>
        /// Warehouse received in edit mode. Submit changes this same instance and sends it to
        /// UpdateWarehouse, so its UId and WarehouseType keep the values they were loaded with.
        /// </summary>
        private TrWarehouses preWarehouse;
        private AccountDto account;
        /// <summary>
        /// Starts true, so a new warehouse defaults to the GENERAL type; Submit maps false to
        /// INCOMPLETE.
        /// </summary>
        private bool isNormalWarehouse=true;

        #endregion

        #region Properties

        public bool IsNormalWarehouse
        {
            get { return isNormalWarehouse; }
            set { SetProperty(ref isNormalWarehouse, value); }
        }
        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }
        public bool IsEdit
        {
            get { return isEdit; }
            set { SetProperty(ref isEdit, value); }
        }

        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }
        public int UId
        {
            get { return uId; }
            set { SetProperty(ref uId, value); }
        }
        public AccountDto Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        public DelegateCommand SubmitCommand { get; set; }

        /// <summary>
        /// Holds only leaf accounts, added in OnDialogOpened; in edit mode Account is looked up
        /// among these entries.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        #endregion

        #region Ctor

        public AddWarehouseDViewModel(IWarehouseService warehouseService,
            ISharedAccountService sharedAccountService)
        {
            this.warehouseService = warehouseService;
            this.sharedAccountService = sharedAccountService;

            SubmitCommand = new DelegateCommand(Submit);
        }

        #endregion

        #region Methods

        private void Submit()
        {
            // Cleared first so a message from an earlier attempt does not linger after a later
            // submit.
            Status = null;

            // A warehouse that is not normal is rejected while no account is chosen. Normal
            // warehouses may leave Account null, which stores a null AccountId.
            if (!IsNormalWarehouse && Account == null)
            {
                Status = "انبارهای در جریان تولید باید کدینگ متصل داشته باشند";
                return;
            }

            Response<TrWarehouses> response;

            if (IsEdit)
            {
                preWarehouse.Address= Address;
                preWarehouse.Name= Name;
                preWarehouse.Phone= Phone;
                // The null-conditional chain gives a null AccountId when no account is chosen,
                // which removes any earlier link from the edited warehouse.
                preWarehouse.AccountId= Account?.Account?.Id;

                response = warehouseService.UpdateWarehouse(preWarehouse);
            }
            else
            {
                TrWarehouses warehouse = new()
                {
                    UId = UId,
                    Address = Address,
                    Name = Name,
                    Phone = Phone,
                    WarehouseType = IsNormalWarehouse? WarehouseTypes.GENERAL: WarehouseTypes.INCOMPLETE,
                    AccountId = Account?.Account?.Id,
                };

                response = warehouseService.InsertWarehouse(warehouse);
            }

            // Any status other than Success keeps the dialog open and shows the message the
            // service returned.
            if (response.Status != ResponseStatus.Success)
            {
                Status = response.Message;
                return;
            }

            // The caller reads the saved entity, as returned by the service, from the "warehouse"
            // key.
            IDialogParameters pdialogParameters = new DialogParameters()
            {
                { "warehouse",response.Payload }
            };

            RequestClose(new DialogResult(ButtonResult.Yes, pdialogParameters));
        }

        #endregion

        #region Implimentations

        public string Title => "";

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
            // Accounts load before the edit branch because the Account lookup below searches this
            // collection.
            var result = await sharedAccountService.GetRawAccountsWithParent(true);

            // Keeps only accounts whose Children is null or empty, so only leaf entries can be
            // linked to a warehouse.
            Accounts.AddRange(result.Result.Where(a => a.Children == null || a.Children.Count() == 0));

            // Only the presence of the key is checked, not its value. In that case the "warehouse"
            // parameter must hold a TrWarehouses.
            if (parameters.ContainsKey("isEdit"))
            {
                IsEdit = true;

                preWarehouse = parameters.GetValue<TrWarehouses>("warehouse");
                Subject = "ویرایش انبار";

                UId = preWarehouse.UId;
                Name = preWarehouse.Name;
                Address = preWarehouse.Address;
                Phone = preWarehouse.Phone;
                IsNormalWarehouse = preWarehouse.WarehouseType == WarehouseTypes.GENERAL;
                // Matches on the linked account id. If the warehouse has no AccountId, or its
                // account is not among the leaf Accounts, Account stays null.
                Account = Accounts.FirstOrDefault(a => a.Account.Id == preWarehouse.AccountId);
            }
            else
            {
                Subject = "تعریف انبار جدید";
                // A new warehouse takes its UId from the service Payload, and Submit copies that
                // UId into the inserted entity.
                UId = warehouseService.GetLatestWarehouseUId().Payload;
            }
        }

        #endregion
    }
}
