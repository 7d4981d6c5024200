/*
 * Dialog view model that lists the accounts passed in under the "accounts" parameter. It wraps
 * each AccAccounts entity in an AccountDto and adds it to an observable collection for the view.
 * Closing is always allowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Helpers;
using Velviria.Models;
using Velviria.Models.Dtos;
using Prism.Events;
using Prism.Services.Dialogs;


namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class CodingTreeDViewModel : ViewModelBase, IDialogAware
    {
        public override bool IsRepeat => true;
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();

        public CodingTreeDViewModel( )
        {

        }
        #region Event Handlers
        public event Action<IDialogResult> RequestClose;
        #endregion


        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Nothing clears Accounts before adding, so each call appends its accounts after any
            // already present.
            Accounts.AddRange(parameters.GetValue<IEnumerable<Velviria.Models.Entities.AccAccounts>>("accounts").Select(a => new AccountDto{ Account = a}));
        }
    }
}
