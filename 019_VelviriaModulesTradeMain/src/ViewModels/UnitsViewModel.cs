/*
 * Drives a single form that both creates and edits units of measure, each with an optional parent
 * unit and a conversion rate to it. EditUnit copies the selected Unit into the form fields and
 * enters edit mode through isEdit and editedUnit. Submit then either writes the fields back to
 * editedUnit and updates it through the service, or builds a new TrUnits and inserts it. Selecting
 * another Unit while editing drops the edit and clears the form. RemoveUnit asks for confirmation
 * and asks the service whether the unit is in use before deleting it. The Units list is reloaded
 * from the service on every navigation and after each removal.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class UnitsViewModel: ViewModelBase, INavigationAware
    {
        public string Subject
        {
            get => subject;
            set => SetProperty(ref subject, value);
        }
        /// <summary>
        /// Changing the selection while in edit mode abandons the edit. The form fields are reset
        /// and editedUnit is dropped, so the next Submit inserts a new unit rather than updating
        /// the old one.
        /// </summary>
        public TrUnits Unit
        {
            get => unit;
            set
            {
                SetProperty(ref unit, value);
                if (isEdit)
                {
                    isEdit = false;
                    editedUnit = null;
                    Name = String.Empty;
                    TaxCode=String.Empty;
                    DecimalDigits = 0;
                    ParentUnit = null;
                    // Rate raises change notification, so resetting it also refreshes a bound
                    // control.
                    Rate = 0;
                }
            }
        }

        public string TaxCode
        {
            get => taxCode;
            set => SetProperty(ref taxCode, value);
        }
        public ObservableCollection<TrUnits> Units { get; set; } = new ObservableCollection<TrUnits>();
        /// <summary>
        /// Conversion rate to ParentUnit; it raises change notification, so the view sees a new
        /// value as soon as it is set.
        /// </summary>
        public decimal Rate
        {
            get => rate;
            set => SetProperty(ref rate, value);
        }

        public bool HasParentUnit
        {
            get => hasParentUnit;
            set => SetProperty(ref hasParentUnit, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public int DecimalDigits
        {
            get => decimalDigits;
            set => SetProperty(ref decimalDigits, value);
        }

        /// <summary>
        /// Keeps HasParentUnit in step: it becomes true when a parent is chosen and false when the
        /// parent is set to null.
        /// </summary>
        public TrUnits ParentUnit
        {
            get => parentUnit;
            set
            {
                SetProperty(ref parentUnit, value);
                HasParentUnit = value != null;
            }
        }
        /// <summary>
        /// Form heading for insert mode; EditUnit switches it to the edit heading and Submit
        /// restores it after an update.
        /// </summary>
        private string subject = "ثبت واحد جدید";
        private string name;
        private string taxCode;
        private int decimalDigits;
        private decimal rate;
        private TrUnits parentUnit;
        private readonly IProductService productService;
        private readonly IDialogService dialogService;
        private bool hasParentUnit;
        private TrUnits unit;
        /// <summary>
        /// Submit takes the update path only while isEdit is true and editedUnit is non-null.
        /// </summary>
        private bool isEdit;
        private TrUnits editedUnit;
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand RemoveUnitCommand { get; set; }
        public DelegateCommand EditUnitCommand { get; set; }
        public UnitsViewModel(IProductService productService,IDialogService dialogService)
        {
            this.SubmitCommand = new DelegateCommand(Submit);
            RemoveUnitCommand = new DelegateCommand(RemoveUnit);
            this.EditUnitCommand = new DelegateCommand(EditUnit);
            this.productService = productService;
            this.dialogService = dialogService;
            this.Title = "واحدها";
        }

        /// <summary>
        /// Requires a selected unit and warns otherwise. It loads the unit's values into the form
        /// without saving anything.
        /// </summary>
        private void EditUnit()
        {
            if (Unit == null)
            {
                dialogService.ShowMessageDialog("هشدار","هیچ واحدی انتخاب نشده است");
                return;
            }

            isEdit = true;
            // editedUnit is the same instance as the list item, so Submit changes that item in
            // place before calling UpdateUnit.
            editedUnit = this.Unit;
            this.Subject = "ویرایش واحد";
            this.Name = this.editedUnit.Name;
            this.TaxCode = this.editedUnit.TaxCode;
            this.DecimalDigits = this.editedUnit.DecimalDigits;
            // The parent is looked up in Units so the selected item is the same instance the list
            // shows; it is matched by ParentUnitId, so editedUnit.ParentUnit need not be loaded.
            this.ParentUnit = this.editedUnit.ParentUnitId.HasValue ? this.Units.FirstOrDefault(a=>a.Id==this.editedUnit.ParentUnitId.Value) : null;
            this.Rate = this.editedUnit.ConvertRatio;
        }

        /// <summary>
        /// Warns when nothing is selected, then asks for confirmation. After a Yes, it asks the
        /// service whether the unit can be removed, and only then deletes it and reloads the list.
        /// </summary>
        private async void RemoveUnit()
        {
            if (Unit == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ واحدی انتخاب نشده است");
                return;
            }

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این واحد اطمینان دارید؟", ButtonResult.OK, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The in-use check runs after the user confirms, so a refusal message appears
                    // only once the user has agreed to delete.
                    if (!await productService.IsUnitAllowToRemove(Unit.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "امکان حذف این واحد به علت استفاده در نرم افزار وجود ندارد");
                        return;
                    }
                    await productService.RemoveUnit(unit.Id);
                    dialogService.ShowMessageDialog("پیغام","حذف واحد با موفقیت انجام شد");
                    // The whole list is refetched rather than the item being removed locally, so
                    // the list reflects what the service now holds.
                    this.Units.Clear();
                    var units = await productService.GetUnits();
                    this.Units.AddRange(units.Payload);
                }
            });
        }

        /// <summary>
        /// Takes the update path when an edit is in progress and the insert path otherwise. Both
        /// paths then clear part of the form.
        /// </summary>
        private async void Submit()
        {
            if (isEdit && editedUnit != null)
            {
                editedUnit.Name = this.Name;
                editedUnit.DecimalDigits = this.DecimalDigits;
                editedUnit.ConvertRatio = this.Rate;
                editedUnit.ParentUnitId = this.ParentUnit?.Id;
                editedUnit.TaxCode = this.TaxCode;
                // UpdateUnit's returned unit replaces editedUnit. The list slot with the same Id
                // then receives that returned instance, and First throws if Units holds no item
                // with that Id.
                editedUnit = await productService.UpdateUnit(editedUnit);
                this.Units[this.Units.IndexOf(this.Units.First(a => a.Id == this.editedUnit.Id))] =
                    this.editedUnit;
                this.Units.Refresh();
                isEdit = false;
                editedUnit = null;
                this.Subject = "ثبت واحد جدید";
            }
            else
            {
                var insert = new TrUnits()
                {
                    Name=this.Name,
                    DecimalDigits=this.DecimalDigits,
                    ConvertRatio=this.Rate,
                    ParentUnitId=this.ParentUnit?.Id,
                    TaxCode=this.TaxCode
                };
                // On a non-success status, the service message is shown and the form keeps its
                // values, so the user can correct and resubmit.
                var response = this.productService.InsertUnit(insert);
                if (response.Status != Models.Dtos.Common.Response.ResponseStatus.Success)
                {
                    dialogService.ShowMessageDialog("هشدار",response.Message);
                    return;
                }
                // The list gets the local insert object itself, and no reload follows.
                Units.Add(insert);
            }

            // Only Name, Rate and ParentUnit are cleared, and clearing ParentUnit also resets
            // HasParentUnit. TaxCode and DecimalDigits keep their values for the next entry.
            this.Name = String.Empty;
            this.Rate = 0;
            this.ParentUnit = null;
        }

        public override bool IsRepeat { get=>true; }



        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Cleared and refilled on each navigation, so the list never holds duplicates from earlier
        /// visits.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            Units.Clear();
            var unitList = await productService.GetUnits();
            this.Units.AddRange(unitList.Payload);
        }
    }
}
