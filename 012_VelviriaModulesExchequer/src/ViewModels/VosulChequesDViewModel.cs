/*
 * A dialog view model that lists cheques from a set the opener passes under "cheques", filtered by
 * status. IsVosul switches the list between collected cheques (وصول_شده) and cheques in collection
 * (در_جریان_وصول). Opening the dialog sets IsVosul to true, so collected cheques show first.
 * RemoveChequeStatus asks for confirmation, then removes the cheque's latest status through the
 * service and drops the cheque from the visible list.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Exchequer.ViewModels
{
    class VosulChequesDViewModel : BindableBase, IDialogAware
    {
        ChequeDto vosulCheque;
        private readonly IExchequerService exchequerService;
        readonly IDialogService dialogService;
        bool isVosul;
        /// <summary>
        /// Set only in OnDialogOpened. The IsVosul setter filters it, so IsVosul must not be set
        /// before the dialog opens, or Where gets null. Removals do not change this set.
        /// </summary>
        IEnumerable<ChequeDto> allCheques;
        public bool IsVosul
        {
            get => isVosul;
            set
            {
                // The list is rebuilt even when the value is unchanged, because the setter ignores
                // SetProperty's result.
                SetProperty(ref isVosul, value);
                VosulCheques.Clear();
                if (value)
                {
                    VosulCheques.AddRange(allCheques.Where(a => a.ChequeStatus == ChequeStatuses.وصول_شده));
                }
                else
                {
                    VosulCheques.AddRange(allCheques.Where(a => a.ChequeStatus == ChequeStatuses.در_جریان_وصول));
                }
            }
        }
        public ChequeDto VosulCheque
        {
            get
            {
                return vosulCheque;
            }
            set
            {
                SetProperty(ref vosulCheque, value);

            }
        }
        #region DelegateCommand
        public DelegateCommand<ChequeDto> RemoveChequeStatusCommand { get; set; }
        #endregion
        #region ObservableCollection
        public ObservableCollection<ChequeDto> VosulCheques { get; set; } = new ObservableCollection<ChequeDto>();
        #endregion


        public VosulChequesDViewModel(IExchequerService exchequerService, IDialogService dialogService)
        {

            RemoveChequeStatusCommand = new DelegateCommand<ChequeDto>(RemoveChequeStatus);

            this.exchequerService = exchequerService;
            this.dialogService = dialogService;
        }

        void RemoveChequeStatus(ChequeDto obj)
        {
            if (obj == null)
                return;

            // The removal runs only when the confirmation returns Yes.
            dialogService.ShowMessageDialog("هشدار", "آیا از بازگشت این چک وصول شده به لیست چک های تعیین تکلیف نشده اطمینان دارید؟", 1, async (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // Picks the status with the highest Row as the latest one. First throws if the
                    // cheque has no statuses.
                    await exchequerService.RemoveLatestChequeStatus(obj.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).First());
                    // Removed from the visible list only after the service call completes.
                    // Toggling IsVosul refills the list from allCheques.
                    VosulCheques.Remove(obj);
                }
            });
        }
        #region IDialogAware
        public string Title => "چک های وصول شده";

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
            // The opener must pass the cheques under the key "cheques".
            allCheques = parameters.GetValue<IEnumerable<ChequeDto>>("cheques");
            // Assigning the property runs the setter, which fills VosulCheques with the collected
            // cheques.
            IsVosul = true;
        }
        #endregion
    }
}
