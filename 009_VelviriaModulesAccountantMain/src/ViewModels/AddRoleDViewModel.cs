/*
 * Dialog view model for adding salary roles. When the dialog opens, it loads the existing roles
 * from the salary service into Roles. The Add command then checks the typed Name against that
 * list, inserts the new role and appends the result. The duplicate check is only meaningful once
 * OnDialogOpened has filled Roles.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services.Salary.Contracts;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;



namespace Velviria.Modules.Accountant.Main.ViewModels
{
    class AddRoleDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly ISharedSalaryService salaryService;

        public string Name { get; set; }
        /// <summary>
        /// Filled when the dialog opens and extended by Add; it is the only list the duplicate
        /// check looks at.
        /// </summary>
        public ObservableCollection<SalRoles> Roles { get; set; } = new ObservableCollection<SalRoles>();
        public DelegateCommand AddCommand { get; set; }
        public AddRoleDViewModel(IDialogService dialogService, ISharedSalaryService salaryService)
        {
            AddCommand = new DelegateCommand(Add);
            this.dialogService = dialogService;
            this.salaryService = salaryService;
        }

        /// <summary>
        /// The checks run in order: empty name first, then duplicate. Each shows a warning and
        /// returns before the service is called. Names are compared with exact, case-sensitive
        /// equality, so "Clerk" and "clerk" both pass.
        /// </summary>
        private async void Add()
        {
            if (string.IsNullOrEmpty(Name))
            {
                dialogService.ShowMessageDialog("هشدار", "نام نقش انتخاب نشده است");
                return;
            }
            if (Roles.Any(a => a.Name == Name))
            {
                dialogService.ShowMessageDialog("هشدار", "این نقش از قبل انتخاب شده است");
                return;
            }
            var role = new SalRoles
            {
                Name = Name,
            };
            // The local object is replaced by what InsertRole returns, so Roles holds the
            // service's instance rather than the unsaved one.
            role = await salaryService.InsertRole(role);
            dialogService.ShowMessageDialog("پیغام", "نقش جدید با موفقیت افزوده شد");
            Roles.Add(role);
        }

        public string Title => "افزودن سمت شغلی جدید";
#pragma warning disable 0067 

        public event Action<IDialogResult> RequestClose;
#pragma warning restore 0067

        public bool CanCloseDialog() => true;
        public void OnDialogClosed()
        {

        }
        public async void OnDialogOpened(IDialogParameters parameters)
        {

            // AddRange appends the roles to Roles without clearing it first.
            Roles.AddRange(await salaryService.GetRoles());
        }
    }
}
