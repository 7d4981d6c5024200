/*
 * Runs a dialog that lists one device's insurance records and lets the user add a new record or
 * edit an existing one through a single set of form fields. When the dialog opens, the device and
 * customer come in as dialog parameters and the device's records are loaded into Insurances. The
 * edit command copies a record into the fields and switches on edit mode. The add command then
 * validates the fields, rejects date ranges that overlap other records, and either updates the
 * record in place or inserts a new one. It clears the form afterwards in both cases.
 */
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Elevator;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Service;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.ComponentModel;

namespace Velviria.Projects.Elevator.Main.ViewModels;

class ElDeviceInsuranceDViewModel : BindableBase, IDialogAware
{

    #region Props

    /// <summary>
    /// Set from the Item of the "customer" parameter when the dialog opens; nothing else in this
    /// class reads it.
    /// </summary>
    private Models.Entities.FloatPersons customer; 
    
    /// <summary>
    /// Serves both adding and saving an edit; AddInsurance picks the path from isEdit.
    /// </summary>
    public DelegateCommand AddInsuranceCommand { get; set; }
    /// <summary>
    /// Receives the list row to edit and loads its entity into the form fields.
    /// </summary>
    public DelegateCommand<InsuranceDto> EditInsuranceCommand { get; set; }

    public string Number
    {
        get { return number; }
        set { SetProperty(ref number, value); }
    }

    public string? Description
    {
        get { return description; }
        set { SetProperty(ref description, value); }
    }

    public EnumModel<ElInsuranceTypes> InsuranceType
    {
        get { return insuranceType; }
        set { SetProperty(ref insuranceType, value); }
    }

    public EnumModel<ElInsuranceCompanies> InsuranceCompany
    {
        get { return insuranceCompany; }
        set { SetProperty(ref insuranceCompany, value); }
    }

    public DateTime? StartDate
    {
        get { return startDate; }
        set { SetProperty(ref startDate, value); }
    }

    public DateTime? EndDate
    {
        get { return endDate; }
        set { SetProperty(ref endDate, value); }
    }

    public decimal BuyPrice
    {
        get { return buyPrice; }
        set { SetProperty(ref buyPrice, value); }
    }

    public decimal SellPrice
    {
        get { return sellPrice; }
        set { SetProperty(ref sellPrice, value); }
    }

    public DeviceDto Device
    {
        get { return device; }
        set { SetProperty(ref device, value); }
    }

    public FloatPersons Customer
    {
        get { return customer; }
        set { SetProperty(ref customer, value); }
    }
    public ObservableCollection<InsuranceDto> Insurances
    {
        get; set;
    } = new ObservableCollection<InsuranceDto>();
    /// <summary>
    /// EditInsurance selects from these lists by Value, so the selected type and company are always
    /// instances taken from the lists themselves.
    /// </summary>
    public List<EnumModel<ElInsuranceTypes>> InsuranceTypes
    {
        get; set;
    } = EnumModel<ElInsuranceTypes>.Items;
    public List<EnumModel<ElInsuranceCompanies>> InsuranceCompanies
    {
        get; set;
    } = EnumModel<ElInsuranceCompanies>.Items;

    #region Private Props
    /// <summary>
    /// Both dates start at the current time and are set back to it after every save.
    /// </summary>
    private DateTime? startDate = DateTime.Now;
    private DateTime? endDate = DateTime.Now; 
    #endregion

    #endregion

    #region Constructor

    public ElDeviceInsuranceDViewModel(
        IDialogService dialogService, IElevatorService service)
    {
        AddInsuranceCommand = new DelegateCommand(AddInsurance);
        EditInsuranceCommand = new DelegateCommand<InsuranceDto>(EditInsurance);
        this.dialogService = dialogService;
        this.service = service;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Keeps a reference to the row's entity rather than a copy, so a later save changes the object
    /// that the Insurances list already shows.
    /// </summary>
    private void EditInsurance(InsuranceDto insurance)
    {
        isEdit = true;
        editedInsurance = insurance.Item;
        Number = editedInsurance.Number;
        // First throws if the stored company or type has no matching list entry.
        InsuranceCompany = InsuranceCompanies.First(a => a.Value == editedInsurance.InsuranceCompany);
        InsuranceType = InsuranceTypes.First(a => a.Value == editedInsurance.InsuranceType);
        StartDate = editedInsurance.StartDate;
        EndDate = editedInsurance.EndDate;
        BuyPrice = editedInsurance.BuyPrice;
        SellPrice = editedInsurance.SellPrice;
        Description = editedInsurance.Description;
    }

    private readonly IDialogService dialogService;
    private readonly IElevatorService service;
    /// <summary>
    /// Shows a warning and returns if any required field is missing or the dates overlap another
    /// record. Otherwise it saves and resets every field and the edit state.
    /// </summary>
    private async void AddInsurance()
    {

        if (string.IsNullOrEmpty(Number) || InsuranceCompany == null
            || InsuranceType == null || !StartDate.HasValue
            || !EndDate.HasValue)
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
            return;
        }

        // In edit mode the record being edited is skipped, so it cannot conflict with its own
        // earlier dates.
        if (HasDateConflicts(Insurances.ToList(), StartDate.Value, EndDate.Value))
        {
            dialogService.ShowMessageDialog("هشدار", "تداخل زمانی برای تاریخ های بیمه مجاز نیست");
            return;
        }

        if (isEdit && editedInsurance != null)
        {
            editedInsurance.EndDate = EndDate.Value;
            editedInsurance.StartDate = StartDate.Value;
            editedInsurance.Number = Number;
            editedInsurance.BuyPrice = BuyPrice;
            editedInsurance.SellPrice = SellPrice;
            editedInsurance.Description = Description;
            editedInsurance.InsuranceCompany = InsuranceCompany.Value;
            editedInsurance.InsuranceType = InsuranceType.Value;
            // The fields were written onto the listed entity before this call; Refresh then makes
            // the list show the new values.
            editedInsurance = await service.UpdateInsurance(editedInsurance);
            Insurances.Refresh();
        }
        else
        {
            // DeviceId throws if the dialog was opened without a device, so nothing is inserted in
            // that case.
            var insurance = new ElDeviceInsurance()
            {
                BuyPrice = BuyPrice,
                SellPrice = SellPrice,
                Description = Description,
                DeviceId = Device?.Item?.Id ?? throw new Exception("device is null"),
                EndDate = EndDate.Value,
                InsuranceCompany = InsuranceCompany.Value,
                InsuranceType = InsuranceType.Value,
                Number = Number,
                StartDate = StartDate.Value,
            };

            insurance = await service.InsertInsurance(insurance);
            // The second argument is the row count plus one, so with three rows listed the new row
            // gets 4.
            Insurances.Add(new(insurance, Insurances.Count + 1));
        }

        // Clear Entries
        Number = Description = string.Empty;
        InsuranceType = null;
        InsuranceCompany = null;
        StartDate = DateTime.Now;
        EndDate = DateTime.Now;
        BuyPrice = decimal.Zero;
        SellPrice = decimal.Zero;
        // Leaves edit mode, so the next command inserts a new record.
        isEdit = false;
        editedInsurance = null;
    }

    /// <summary>
    /// Checks whether the range from..until overlaps any listed record other than the one being
    /// edited.
    /// </summary>
    private bool HasDateConflicts(List<InsuranceDto> insurances, DateTime from, DateTime until)
    {
        if (!insurances.Any())
            return false;

        foreach (var i in insurances.Where(a => editedInsurance == null || a.Item.Id != editedInsurance.Id))
        {
            // The comparisons are strict, so ranges that only touch do not conflict: with an
            // existing 1..10, a new 10..20 passes, while 5..12 fails because 5 < 10 and 12 > 1.
            if (from < i.Item.EndDate && until > i.Item.StartDate)
                return true;
        }

        return false;
    }
    #endregion

    public string Title => "مدیریت بیمه دستگاهها";

    #region IDialogAware


    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Expects "customer" as a CustomerDto and "device" as a DeviceDto, and reads Item from both.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        Customer = parameters.GetValue<CustomerDto>("customer").Item;
        Device = parameters.GetValue<DeviceDto>("device");

        // Records load after the method has returned to the dialog host, so the list fills in once
        // the call completes.
        var insurances = await service.GetDeviceInsurances(Device.Item.Id);
        if (insurances.Any())
            Insurances.AddRange(insurances);
    }

    private bool isEdit;
    /// <summary>
    /// The entity being edited, or null when not editing; HasDateConflicts reads it to skip that
    /// record.
    /// </summary>
    private Models.Entities.ElDeviceInsurance? editedInsurance;
    private string? description;
    private DeviceDto? device; 
    private string? number;
    private EnumModel<ElInsuranceTypes>? insuranceType;
    private EnumModel<ElInsuranceCompanies>? insuranceCompany; 
    private decimal buyPrice;

    #endregion
    private decimal sellPrice;
}
