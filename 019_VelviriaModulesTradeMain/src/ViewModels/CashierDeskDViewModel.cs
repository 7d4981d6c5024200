/*
 * Shows the chairs of one warehouse in a dialog and lets the user reserve, edit, fill, move or
 * remove the selected chair. OnDialogOpened reads the warehouse from the dialog parameters and
 * loads its chairs sorted by Num, each wrapped in a ChairDto. Every later action depends on
 * Warehouse and that list being set first. Picking a chair goes through ChairSelectedCommand,
 * which marks it and sets SelectedChair, and that setter switches which actions are shown.
 * Reserve, edit and fill close the dialog with ButtonResult.Yes and a parameter set for the
 * caller, while move and remove save through IWarehouseService and reload the list in place.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class CashierDeskDViewModel : BindableBase, IDialogAware
    {
        private TrWarehouses warehouse;
        private readonly IWarehouseService warehouseService;
        private readonly IDialogService dialogService;
        private ChairDto selectedChair;

        public ObservableCollection<ChairDto> Chairs { get; set; } = new ObservableCollection<ChairDto>();
        private bool showReserve;
        private bool showEdit;

        public bool ShowReserve
        {
            get { return showReserve; }
            set { SetProperty(ref showReserve , value); }
        }

        public bool ShowEdit
        {
            get { return showEdit; }
            set { SetProperty(ref showEdit , value); }
        }
        private string reserverName;



        /// <summary>
        /// Setting the selection also decides which actions apply: a free chair shows the reserve
        /// option and a busy one the edit option. Null hides both, so at most one flag is true.
        /// </summary>
        public ChairDto SelectedChair
        {
            get { return selectedChair; }
            set
            { 
                SetProperty(ref selectedChair , value);
                ShowReserve = value != null && !value.Chair.IsBusy;
                ShowEdit = value != null && value.Chair.IsBusy;
            }
        }

        public string ReserverName
        {
            get { return reserverName; }
            set { SetProperty(ref reserverName , value); }
        }

        /// <summary>
        /// Target of a move; within this class only MoveChair reads it, and it stays set after a
        /// move.
        /// </summary>
        private ChairDto selectedChairToMove;
        
        public ChairDto SelectedChairToMove
        {
            get { return selectedChairToMove; }
            set { SetProperty(ref selectedChairToMove , value); }
        }

        
        public TrWarehouses Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }
        
        
        public string Title => "میزکار";
        public event Action<IDialogResult> RequestClose;

        public DelegateCommand<ChairDto> ChairSelectedCommand { get; set; }
        public DelegateCommand ReserveChairCommand { get; set; }
        public DelegateCommand EditChairCommand { get; set; }
        public DelegateCommand FillChairCommand { get; set; }
        public DelegateCommand RemoveChairCommand { get; set; }
        public DelegateCommand MoveChairCommand { get; set; }

        public CashierDeskDViewModel(IWarehouseService warehouseService , IDialogService dialogService)
        {
            this.warehouseService = warehouseService;
            this.dialogService = dialogService;
            ChairSelectedCommand = new DelegateCommand<ChairDto>(ChairSelected);
            ReserveChairCommand = new DelegateCommand(ReserveChair);
            EditChairCommand = new DelegateCommand(EditChair);
            FillChairCommand = new DelegateCommand(FillChair);
            RemoveChairCommand = new DelegateCommand(RemoveChair);
            MoveChairCommand = new DelegateCommand(MoveChair);
        }

        /// <summary>
        /// Moves the reservation of the busy SelectedChair to the free SelectedChairToMove. Each
        /// failed check shows a warning dialog and stops before anything is saved.
        /// </summary>
        private async void MoveChair()
        {
            if(SelectedChair == null)
            {
                dialogService.ShowMessageDialog("هشدار" , "هیچ میزی انتخاب نشده است");
                return;
            }

            if(!SelectedChair.Chair.IsBusy)
            {
                dialogService.ShowMessageDialog("هشدار" , "میز مبدا رزرو نشده است");
                return;
            }
            
            if(SelectedChairToMove == null)
            {
                dialogService.ShowMessageDialog("هشدار" , "میز مقصد انتخاب نشده است");
                return;
            }
            
            if(SelectedChairToMove.Chair.IsBusy)
            {
                dialogService.ShowMessageDialog("هشدار" , "میز مقصد آزاد نیست");
                return;
            }

            // Articles are reassigned by chair id first. Then the target takes over the reserver
            // name and busy state, the source's local article list is emptied, the target is saved
            // under the current warehouse and the source is freed.
            await warehouseService.UpdateChairArticleChairs(SelectedChair.Chair.Id, SelectedChairToMove.Chair.Id);

            SelectedChairToMove.Chair.ReserverName = SelectedChair.Chair.ReserverName;
            SelectedChairToMove.Chair.IsBusy = true;
            SelectedChair.Chair.Articles.Clear();
            SelectedChairToMove.Chair.WarehouseId = Warehouse.Id;
            await warehouseService.UpdateChair(SelectedChairToMove.Chair);
            await warehouseService.FreeChair(SelectedChair.Chair);
            // The list is rebuilt from the service with new ChairDto objects, so the old selection
            // is dropped and every IsSelected flag starts false again.
            var wChairs = await warehouseService.GetWarehouseChairs(Warehouse.Id);
            SelectedChair = null;
            Chairs.Clear();
            Chairs.AddRange(wChairs.OrderBy(a => a.Num).Select(a => new ChairDto {Chair = a}));
        }

        /// <summary>
        /// Only a busy chair can be removed; any other case returns without a message. The list is
        /// then reloaded in Num order.
        /// </summary>
        private async void RemoveChair()
        {
            if(SelectedChair == null || !SelectedChair.Chair.IsBusy)
                return;
            await warehouseService.RemoveChair(SelectedChair.Chair);
            SelectedChair = null;
            Chairs.Clear();
            var wChairs = await warehouseService.GetWarehouseChairs(Warehouse.Id);
            Chairs.AddRange(wChairs.OrderBy(a => a.Num).Select(a => new ChairDto {Chair = a}));
        }

        /// <summary>
        /// Hands the busy chair back to the caller with type normal and transaction fill. ToList
        /// passes a separate list, so the caller can add or remove entries without changing
        /// Chair.Articles itself.
        /// </summary>
        private void FillChair()
        {
            if(SelectedChair == null || !SelectedChair.Chair.IsBusy)
                return;
            
            var parameters = new DialogParameters()
            {
                {"type", "normal"},
                {"chair", SelectedChair.Chair},
                {"articles", SelectedChair.Chair.Articles.ToList()},
                {"transaction", "fill"}
            };
            
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes , parameters));
        }

        /// <summary>
        /// Same hand-off as FillChair, but with type chair and transaction edit.
        /// </summary>
        private void EditChair()
        {
            if(SelectedChair == null || !SelectedChair.Chair.IsBusy)
                return; 

            var parameters = new DialogParameters()
            {
                {"type", "chair"},
                {"chair", SelectedChair.Chair},
                {"articles", SelectedChair.Chair.Articles.ToList()},
                {"transaction", "edit"}
            };
            
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes , parameters));
        }

        /// <summary>
        /// Only a free chair can be reserved. The typed ReserverName is written onto the chair
        /// entity before it is passed out with an empty article list and transaction edit. The
        /// chair is not marked busy here.
        /// </summary>
        private void ReserveChair()
        {
            if (SelectedChair == null || SelectedChair.Chair.IsBusy) 
                return;
            var parameters = new DialogParameters();
            SelectedChair.Chair.ReserverName = ReserverName;
            parameters.Add("type", "chair");
            parameters.Add("chair", SelectedChair.Chair);
            parameters.Add("articles", new List<TrCashierChairArticles>());
            parameters.Add("transaction" , "edit");
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes , parameters));
        }

        /// <summary>
        /// obj must be an item of Chairs, since IndexOf returns -1 otherwise and the indexer
        /// throws. Every other chair, matched by Chair.Id, is unmarked, and each IsSelected change
        /// recomputes that ChairDto's StatusColor.
        /// </summary>
        private void ChairSelected(ChairDto obj)
        {
            Chairs[Chairs.IndexOf(obj)].IsSelected = true;
            var notSelected = Chairs.Where(a => a.Chair.Id != obj.Chair.Id).ToList();
            notSelected.ForEach(a => a.IsSelected = false);
            Chairs.Refresh();
            SelectedChair = Chairs[Chairs.IndexOf(obj)];
        }
        


        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // The caller must pass a warehouse under the key warehouse; its Id is used here and
            // again by MoveChair and RemoveChair.
            Warehouse = parameters.GetValue<TrWarehouses>("warehouse");
            var chairs = await warehouseService.GetWarehouseChairs(Warehouse.Id);
            Chairs.AddRange(chairs.OrderBy(a => a.Num).Select(a => new ChairDto {Chair = a}));
        }
    }
}
