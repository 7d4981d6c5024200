/*
 * Dialog view model that asks which review to open next and closes itself with a Yes result whose
 * parameters carry the choice. The caller opens it with "account", "fromDate" and "untilDate", and
 * those values are kept in fields. Choosing the ledger returns only a "ledger" flag. Choosing a
 * float returns a "floats" flag, the mapped float type and the received date range unchanged.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class ReviewFloatsDViewModel : BindableBase, IDialogAware
    {
        #region Params
        private AccAccounts? account;
        /// <summary>
        /// The dates are held from OnDialogOpened so that FloatSelect can hand them back to the
        /// caller.
        /// </summary>
        private DateTime? from, until;
        #endregion

        #region Properties     
        public DelegateCommand<object> FloatSelectCommand { get; set; }
        public DelegateCommand GolLedgerCommand { get; set; }
        #endregion


        public ReviewFloatsDViewModel()
        {
            FloatSelectCommand = new DelegateCommand<object>(FloatSelect);
            GolLedgerCommand = new DelegateCommand(GoLedger);
        }

        private void GoLedger()
        {
            var dialogParams = new DialogParameters
            {
                { "ledger", true }
            };
            // The caller tells this outcome apart from a float choice by the "ledger" key, since
            // both close with ButtonResult.Yes.
            RequestClose.Invoke(new DialogResult(ButtonResult.Yes, dialogParams));
        }

        private void FloatSelect(object obj)
        {
            // The command parameter is matched as a string, so "costCenter" gives CostCenters, and
            // any unrecognised text falls back to Persons.
            FloatTypes? type = obj.ToString() switch
            {
                "persons" => FloatTypes.Persons,
                "costCenter" => FloatTypes.CostCenters,
                "project" => FloatTypes.Projects,
                _ => FloatTypes.Persons,
            };
            var dialogParams = new DialogParameters()
            {
                { "floats", true },
                { "floatType", type },
                { "fromDate",from },
                { "untilDate",until }
            };

            RequestClose.Invoke(new DialogResult(ButtonResult.Yes, dialogParams));
        }

        public string Title { get => ""; }
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            account = parameters.GetValue<AccAccounts>("account");
            from = parameters.GetValue<DateTime?>("fromDate");
            until = parameters.GetValue<DateTime?>("untilDate");
        }


    }



}
