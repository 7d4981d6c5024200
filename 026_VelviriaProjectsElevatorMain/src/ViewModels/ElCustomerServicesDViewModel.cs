/*
 * Shows a customer's service articles and reserved service plans in a dialog. OnDialogOpened
 * requires a "customer" parameter and loads both lists by that customer's id. Articles are wrapped
 * with a running number, while plans are added as returned. Nothing in the class raises
 * RequestClose.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Elevator.Main.ViewModels;

internal class ElCustomerServicesDViewModel : BindableBase, IDialogAware
{
    private CustomerDto customer;
    private readonly IElevatorService service;

    public CustomerDto Customer
    {
        get { return customer; }
        set { SetProperty(ref customer, value); }
    }

    public ObservableCollection<CustomerServiceArticleDto> ServiceArticles { get; set; } =
        new ObservableCollection<CustomerServiceArticleDto>();

    public ObservableCollection<ServicePlanDto> ReservedServices { get; set; } = new ObservableCollection<ServicePlanDto>();

    public ElCustomerServicesDViewModel(IElevatorService service)
    {
        this.service = service;
    }

    public string Title => "لیست سرویس های مشتری";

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
        // A missing "customer" parameter leaves Customer null, and the Item access on the next
        // line then throws.
        this.Customer = parameters.GetValue<CustomerDto>("customer");
        var serviceArticles = await this.service.GetCustomerServiceArticles(this.Customer.Item.Id);
        if (serviceArticles != null && serviceArticles.Any())
            this.ServiceArticles.AddRange(serviceArticles.Select((a, i) => new CustomerServiceArticleDto(a, i + 1)));

        var plans = await service.GetReservedPlans(Customer.Item.Id);
        if (plans.Any())
            this.ReservedServices.AddRange(plans);
    }
}
