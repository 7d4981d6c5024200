/*
 * Lets the user edit three stored settings entries (user name, password and platform password) and
 * save them through the shared user service. OnNavigatedTo loads the full settings list into a
 * field and copies the three values into bindable properties. Submit writes the edited values back
 * into that same list, adding any entry that is missing, and sends the whole list for update. The
 * field is then replaced by what the service returns, so later saves work on the stored copy.
 */
using System;
using System.Linq;
using Syncfusion.Windows.Shared;
using PersianToolkit;
using NumberToWordsLib;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data.Shared.Services;
using Velviria.Models.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using System.Text.Json;
using Prism.Commands;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class PubSettingsViewModel : ViewModelBase, INavigationAware
{
    private string userName;
    public string UserName
    {
        get {return userName;}
        set { SetProperty(ref userName, value); }
    }
    
    private string password;
    public string Password
    {
        get {return password;}
        set { SetProperty(ref password, value); }
    }
    
    
    private string platformPassword;
    public string PlatformPassword
    {
        get {return platformPassword;}
        set { SetProperty(ref platformPassword, value); }
    }
    
    public DelegateCommand SubmitCommand { get; set; }

    private readonly ISharedUserService userService;
    private readonly IDialogService dialogService;
    
    /// <summary>
    /// Holds every settings entry, not only the three edited here. It is null until OnNavigatedTo
    /// finishes loading, and Submit relies on it being filled.
    /// </summary>
    private List<MainSettings> settings;
    
    public PubSettingsViewModel
    (
        ISharedUserService userService
        , IDialogService dialogService
    )
    {
        SubmitCommand = new DelegateCommand(Submit);
        
        this.userService = userService;
        this.dialogService = dialogService;
    }

    private async void Submit()
    {
        // All three fields are required. An empty or null value shows a warning and saves nothing.
        if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PlatformPassword))
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را وارد کنید");
            return;
        }

        // Each key is updated in place when present and appended otherwise. If the loaded list
        // already held duplicates of a key, only the first one is changed.
        if (settings.Any(a => a.Key == "PubUserName"))
        {
            settings.First(a => a.Key == "PubUserName").StringValue = UserName;
        }
        else
        {
            settings.Add(new MainSettings()
            {
                Key = "PubUserName",
                StringValue = UserName
            });
        }
        
        if (settings.Any(a => a.Key == "PubPassword"))
        {
            settings.First(a => a.Key == "PubPassword").StringValue = Password;
        }
        else
        {
            settings.Add(new MainSettings()
            {
                Key = "PubPassword",
                StringValue = Password
            });
        }
        
        if (settings.Any(a => a.Key == "PubPlatformPassword"))
        {
            settings.First(a => a.Key == "PubPlatformPassword").StringValue = PlatformPassword;
        }
        else
        {
            settings.Add(new MainSettings()
            {
                Key = "PubPlatformPassword",
                StringValue = PlatformPassword
            });
        }

        // The returned list replaces the local one, so a second Submit edits the saved entries
        // rather than adding the same keys again.
        settings = (await userService.UpdateSettings(settings)).ToList();
        dialogService.ShowMessageDialog("پیغام", "تغییرات با موفقیت اعمال شد");
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;   
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        settings = (await userService.GetSettings()).ToList();
        
        // A key missing from the loaded list leaves its property null.
        UserName = settings.FirstOrDefault(a => a.Key is "PubUserName")?.StringValue;
        Password = settings.FirstOrDefault(a => a.Key is "PubPassword")?.StringValue;
        PlatformPassword = settings.FirstOrDefault(a => a.Key is "PubPlatformPassword")?.StringValue;
    }
}
