/*
 * Lists the sell orders and warehouse factors that are not yet complete, lets the user pick one
 * category, and passes that category's entities to the CompleteOrdersDView dialog. SetFilterType
 * stores the category in commandType, and StartOperation reads it twice: once to build the dialog
 * parameters and again in the dialog callback to clear the matching list. StartOperation asks for
 * confirmation first. The lists are filled once, on the first navigation to the view.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using Velviria.Libs.Core.Events;
using Prism.Events;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    class UncompleteOrdersViewModel: ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Set only after both loads in OnNavigatedTo finish, so navigating back to this view
        /// reuses the lists instead of appending the same orders again.
        /// </summary>
        private bool isLoaded;
        private readonly ISellService sellService;
        private readonly ISharedProductionService productionService;
        private readonly IDialogService dialogService;
        public DelegateCommand<string> SetFilterTypeCommand { get; set; }
        public DelegateCommand StartOperationCommand { get; set; }
        public SmartCollection<SellFactorDto> SellFactors { get; set; } = new SmartCollection<SellFactorDto>();
        public SmartCollection<WarehouseFactorDto> WarehouseFactors { get; set; } = new SmartCollection<WarehouseFactorDto>();
        public SmartCollection<ProductionDto> Productions { get; set; } = new SmartCollection<ProductionDto>();
        /// <summary>
        /// Shared by SetFilterType and StartOperation; it starts as SellOrders because that member
        /// is the enum's zero value.
        /// </summary>
        private CommandTypes commandType;
        public UncompleteOrdersViewModel(ISellService sellService, ISharedProductionService productionService,IDialogService dialogService)
        {
            this.sellService = sellService;
            this.productionService = productionService;
            this.dialogService = dialogService;
            SetFilterTypeCommand=new DelegateCommand<string>(SetFilterType);
            StartOperationCommand=new DelegateCommand(StartOperation);
            this.Title = "فرایند های تکمیل نشده";
        }

        private void StartOperation()
        {
            // The Select queries are lazy, so the dialog sees the list contents at the time it
            // enumerates them, not a snapshot taken here.
            var keys = new DialogParameters();
            // Besides commandType, only the key for the current category is added, so the dialog
            // must check commandType to know which list key exists.
            keys.Add("commandType", commandType);
            if (commandType == CommandTypes.SellOrders)
                keys.Add("sellFactors", this.SellFactors.Select(a=>a.SellFactor).AsEnumerable());
            if (commandType == CommandTypes.Productions)
                keys.Add("productions", this.Productions.Select(a=>a.Production).AsEnumerable());
            if (commandType == CommandTypes.WarehouseFactors)
                keys.Add("warehouseFactors", this.WarehouseFactors.Select(a=>a.WarehouseFactor).AsEnumerable());
            dialogService.ShowMessageDialog("هشدار", "آیا از انجام عملیات مطمئن هستید؟", ButtonResult.OK, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The callback ignores the dialog's result: on any close, the list for the
                    // category in commandType at that moment is cleared.
                    dialogService.ShowDialog("CompleteOrdersDView", keys, result =>
                    {
                        switch (commandType)
                        {
                            case CommandTypes.SellOrders:
                                this.SellFactors.Clear();
                                break;
                            case CommandTypes.Productions:
                                this.Productions.Clear();
                                break;
                            case CommandTypes.WarehouseFactors:
                                this.WarehouseFactors.Clear();
                                break;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Maps the parameter "0", "1" or "2" to the three categories. Null counts as "0", any
        /// other number leaves commandType unchanged, and a non-numeric string makes Int32.Parse
        /// throw.
        /// </summary>
        private void SetFilterType(string obj)
        {
            switch (Int32.Parse(obj ?? "0"))
            {
                case 0:
                    this.commandType = CommandTypes.SellOrders;
                    break;
                case 1:
                    this.commandType = CommandTypes.Productions;
                    break;
                case 2:
                    this.commandType = CommandTypes.WarehouseFactors;
                    break;
            }
        }


        public override bool IsRepeat => false;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The guard is checked before the awaits and set after them.
            if (!isLoaded)
            {
                SellFactors.AddRange(await sellService.GetUncompleteOrders());
                WarehouseFactors.AddRange(await sellService.GetUncompleteWarehouseFactors());
                isLoaded = true;
            }
        }

        /// <summary>
        /// The numeric values match the integers that SetFilterType parses from its command
        /// parameter.
        /// </summary>
        enum CommandTypes
        {
            SellOrders=0,Productions=1,WarehouseFactors=2
        }
    }
}
