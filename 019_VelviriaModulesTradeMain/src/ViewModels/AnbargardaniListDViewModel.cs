/*
 * Backs a dialog that lists saved Anbargardani records, loaded from the warehouse service when the
 * dialog opens. Remove deletes the selected record's items after a yes/no confirmation. Edit
 * closes the dialog with ButtonResult.Yes plus the record's date and warehouse id, so the opener
 * can reload that count.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    internal class AnbargardaniListDViewModel : BindableBase, IDialogAware
    {
        #region Fields
        private readonly IWarehouseService warehouseService;
        private readonly IDialogService dialogService;
        private AnbargardaniDto anbargardani;
        #endregion

        #region Properties

        public AnbargardaniDto Anbargardani
        {
            get => anbargardani;
            set => SetProperty(ref anbargardani, value);
        }

        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand RemoveCommand { get; set; }
        public ObservableCollection<AnbargardaniDto> AnbargardaniList { get; set; } = new();
        #endregion

        #region Ctor

        public AnbargardaniListDViewModel(IWarehouseService warehouseService, IDialogService dialogService)
        {
            this.warehouseService = warehouseService;
            this.dialogService = dialogService;

            EditCommand = new DelegateCommand(Edit);
            RemoveCommand = new DelegateCommand(Remove);
        }

        #endregion

        #region Methods

        private void Remove()
        {
            if (Anbargardani == null)
                return;

            // The deletion runs only inside the callback, after the user answers Yes; any other
            // answer leaves both the data and the list unchanged.
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این انبارگردانی اطمینان دارید؟", DialogButton.YESNO, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // A listed record holds several stored items, and all their Ids are sent so
                    // the whole record is removed in one call.
                    var ids = Anbargardani.Items.Select(a => a.Id).ToList();
                    warehouseService.RemoveAnbargardanis(ids);
                    dialogService.ShowMessageDialog("پیغام", "حذف انبارگردانی با موفقیت انجام شد");
                    // The entry is dropped from the local collection after the service call
                    // instead of reloading the list.
                    AnbargardaniList.Remove(Anbargardani);
                }
            });

        }
        private void Edit()
        {
            if (Anbargardani == null)
                return;

            // AnbargardaniViewModel.ShowList reads these exact keys, "date" as a string and
            // "warehouseId" as an int, so the names and types must stay in step.
            IDialogParameters dialogParameters = new DialogParameters()
            {
                {"date", Anbargardani.Date },
                {"warehouseId", Anbargardani.WarehouseId},
            };

            RequestClose(new DialogResult(ButtonResult.Yes, dialogParameters));
        }

        #endregion

        #region Implimentations

        public string Title => "لیست انبارگردانی";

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
            // Appends to the collection, which starts empty for each new view model instance.
            AnbargardaniList.AddRange(await warehouseService.GetAnbargardanis());
        }

        #endregion
    }
}
