/*
 * Shows payments from the repository in an observable list and opens a comparison dialog for a
 * chosen payment. Refresh reloads the whole list, and PlatformCompare passes the payment to the
 * dialog under the key payment.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Exchequer;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels;

[NavPage("ArgonPayment", "لیست پرداخت ها","لیست پرداخت ها","sales")]

internal class ArgonPaymentListViewModel : ViewModelBase, INavigationAware
{
    #region Prop

    private PaymentDto payment;
    public PaymentDto Payment
    {
        get => payment;
        set => SetProperty(ref payment, value);
    }

    #endregion

    #region Field

    private readonly IArgonRepo argonRepo;
    private readonly IDialogService dialogService;

    #endregion

    #region command
    public DelegateCommand RefreshCommand { get; set; }

    /// <summary>
    /// Filled only by Refresh, which replaces its contents on each call.
    /// </summary>
    public ObservableCollection<PaymentDto> Payments { get; set; } = new();

    public DelegateCommand<PaymentDto> PlatformCompareCommand { get; set; }

    #endregion

    public ArgonPaymentListViewModel(IArgonRepo argonRepo, IDialogService dialogService)
    {
        RefreshCommand = new DelegateCommand(Refresh);
        Title = "لیست پرداخت ها";
        this.argonRepo = argonRepo;
        this.dialogService = dialogService;

        PlatformCompareCommand = new DelegateCommand<PaymentDto>(PlatformCompare);
    }

    private void PlatformCompare(PaymentDto payment)
    {
        // A null payment opens no dialog.
        if (payment == null) return;

        var dialogParameters = new DialogParameters()
        {
            {"payment", payment}
        };

        dialogService.ShowDialog("PaymentCompareDView", dialogParameters, null);
    }

    /// <summary>
    /// The list is cleared before the repository is awaited, so it stays empty while the request
    /// runs. The request's properties keep their default values.
    /// </summary>
    private async void Refresh()
    {
        Payments.Clear();
        Payments.AddRange(await argonRepo.GetPayments(new FindRequest()));

    }

    #region INavigation

    public override bool IsRepeat => false;
    /// <summary>
    /// Returning true lets Prism reuse this instance whenever its view is navigated to again.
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

    #endregion

}
