/*
 * Backs a Prism dialog that creates or edits a product category (TrCats). When opened, it loads
 * leaf accounts and categories below level 3 into its bindable lists. If an "isEdit" key is
 * present, it copies the category passed as "cat" into its properties; otherwise it starts a new
 * category with a UId from the product service. Submit either writes the bound properties onto
 * that existing category and calls UpdateCat, or builds a new TrCats and calls InsertCat with the
 * full category list loaded at open. On success the dialog closes with OK and returns the saved
 * category under "cat"; on failure the service message is shown in Status.
 */
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Helpers;
using Velviria.Models.Enums;
using Syncfusion.XlsIO.Implementation.PivotAnalysis;
using System.Transactions;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Repository.Contracts;


namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AddProductCatDViewModel : BindableBase, IDialogAware
    {
        private readonly ISharedAccountService accountService;
        private readonly IProductService productService;
        public AddProductCatDViewModel(ISharedAccountService accountService, IProductService productService)
        {
            this.accountService = accountService;
            this.productService = productService;
            SubmitCommand = new DelegateCommand(Submit);
        }
        private bool isNew;
        private bool isRoot;
        /// <summary>
        /// Category being edited, taken from the dialog parameters; it is only set in edit mode and
        /// only read by the update branch of Submit.
        /// </summary>
        private TrCats preCat;
        private TrCats parentCat;
        private string subject;
        private string name;
        private AccountDto account;

        private int uId;
        private bool isEdit;
        private bool includeInCashier;
        private bool isAccessory;
        private bool isExtra;
        /// <summary>
        /// Full, unfiltered result of GetCats, kept so InsertCat receives every category, while
        /// Cats shows only those with Level below 3.
        /// </summary>
        private IEnumerable<TrCats> allCats;


        public bool IsExtra
        {
            get { return isExtra; }
            set { SetProperty(ref isExtra, value); }
        }
        public bool IsAccessory
        {
            get { return isAccessory; }
            set { SetProperty(ref isAccessory, value); }
        }
        public bool IncludeInCashier
        {
            get { return includeInCashier; }
            set { SetProperty(ref includeInCashier, value); }
        }
        public bool IsEdit
        {
            get { return isEdit; }
            set { SetProperty(ref isEdit, value); }
        }
        public int UId
        {
            get { return uId; }
            set { SetProperty(ref uId, value); }
        }
        /// <summary>
        /// Setting this also sets IsEdit to the opposite value, so the two flags stay in step
        /// without being set separately.
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                SetProperty(ref isNew, value);
                IsEdit = !value;
            }
        }
        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }

        private string status;
        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }
        public bool IsRoot
        {
            get { return isRoot; }
            set { SetProperty(ref isRoot, value); }
        }
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public AccountDto Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }
        public TrCats ParentCat
        {
            get { return parentCat; }
            set { SetProperty(ref parentCat, value); }
        }
        public DelegateCommand SubmitCommand { get; set; }
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<TrCats> Cats { get; set; } = new ObservableCollection<TrCats>();

        private void Submit()
        {
            // Clears an error left by a previous failed attempt before calling the service again.
            Status = "";
            Response<TrCats> response;
            if (!IsNew)
            {
                preCat.Name = Name;
                preCat.IsRoot = IsRoot;
                // A null ParentCat or Account yields a null id here, leaving the category without
                // a parent or related account.
                preCat.ParentCatId = ParentCat?.Id;
                preCat.RelatedAccountId = Account?.Account?.Id;
                preCat.ParentCat = ParentCat;
                preCat.UId = UId;
                preCat.IncludeInCashier = IncludeInCashier;
                preCat.IsAccessory = IsAccessory;
                preCat.IsExtra = IsExtra;
                response = productService.UpdateCat(preCat);
            }
            else
            {
                var cat = new TrCats
                {
                    Name = Name,
                    IsRoot = IsRoot,
                    ParentCatId = ParentCat?.Id,
                    RelatedAccountId = Account?.Account?.Id,
                    ParentCat = ParentCat,
                    UId = UId,
                    IncludeInCashier = IncludeInCashier,
                    IsAccessory = IsAccessory,
                    IsExtra = IsExtra,
                };

                // Unlike the update path, insertion also receives allCats, which is only filled
                // once OnDialogOpened has run.
                response = productService.InsertCat(cat, allCats);
            }
            // On failure the method returns without raising RequestClose, so the dialog stays open
            // with the message shown and the user can change the input and submit again.
            if (response.Status != ResponseStatus.Success)
            {
                Status = response.Message;
                return;
            }
            // The saved category from the response payload, not the local object, is handed back
            // to the caller under the "cat" key.
            var param = new DialogParameters();
            param.Add("cat", response.Payload);
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, param));
        }
        public string Title => "تعریف دسته بندی جدید";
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
            var response = await accountService.GetRawAccountsWithParent(true);
            // Only accounts whose Children is null or empty are offered for linking, so a category
            // can only be tied to a leaf account.
            Accounts.AddRange(response.Result.Where(a => a.Children == null || a.Children.Count() == 0));
            allCats = productService.GetCats();
            Cats.AddRange(allCats.Where(a => a.Level < 3));
            // Only the presence of the key selects edit mode; its value is never read.
            if (parameters.ContainsKey("isEdit"))
            {
                IsNew = false;
                preCat = parameters.GetValue<TrCats>("cat");
                IsAccessory = preCat.IsAccessory;
                Name = preCat.Name;
                ParentCat = preCat.ParentCat;
                IsRoot = preCat.IsRoot;
                UId = preCat.UId;
                IsExtra = preCat.IsExtra;
                if (preCat.RelatedAccount != null)
                {
                    // Picks the first list entry whose Account compares equal to RelatedAccount
                    // with ==; if none matches, Account stays null and a later save writes a null
                    // RelatedAccountId.
                    Account = Accounts.FirstOrDefault(a => a.Account == preCat.RelatedAccount);
                }
                Subject = "ویرایش گروه کالا";
                IncludeInCashier = preCat.IncludeInCashier;

            }
            else
            {
                IsNew = true;
                Subject = "تعریف گروه کالای جدید";
                // A new category takes its starting UId from GetLatestCatUId, while in edit mode
                // the existing category's UId is kept.
                UId = productService.GetLatestCatUId();
            }
        }
    }
}
