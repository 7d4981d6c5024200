/*
 * Navigation-aware view model with no state or behaviour of its own: a parameterless constructor
 * and empty navigation hooks.
 */
using Syncfusion.SfDataGrid;
using Syncfusion.Windows.Shared;
using PersianToolkit;
using NumberToWordsLib;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers;
using Velviria.Libs.Data.Extensions;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class PubSellFactorsViewModel : ViewModelBase,INavigationAware
{
    public PubSellFactorsViewModel()
    {
        
    }

    /// <summary>
    /// Returning true lets Prism reuse the existing instance for every navigation request to this
    /// view instead of creating a new one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
