/*
 * Runs a clinic page whose one form both creates new clinics and edits a selected one.
 * OnNavigatedTo loads once for super-admins: it builds a checkbox entry for each WorkingDays
 * value, fills the grid and fetches a UId for the next clinic. EditGroup copies the selected row
 * into the form and sets IsEdit. Submit then inserts or updates based on IsEdit, reloads the grid
 * and resets the form. Cancel resets the form without saving. Ticked days are mapped back to
 * WorkingDays by description text and combined into one flags value.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using static Velviria.Projects.Solratix.Main.ViewModels.AddDoctorDViewModel;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class ClinicListViewModel : Libs.Core.Helpers.ViewModelBase, INavigationAware
{
    /// <summary>
    /// Every WorkingDays value, filled in OnNavigatedTo; Submit picks from it the values whose
    /// description matches a ticked day's Name.
    /// </summary>
    private List<WorkingDays> enumList;

    /// <summary>
    /// One entry per WorkingDays value; EditGroup sets IsSelected from a clinic's flags, and Submit
    /// and Cancel clear it.
    /// </summary>
    public ObservableCollection<WeekDayModel> WeekDays { get; set; }
        = new();
    /// <summary>
    /// Grid rows, rebuilt by InitClinics with 1-based Row numbers in repository order.
    /// </summary>
    public ObservableCollection<Data.Dtos.ClinicDto> Clinics { get; set; }
        = new();

    /// <summary>
    /// For a new clinic this comes from GetLatestClinicUId; in edit mode it holds the edited
    /// clinic's UId, and the update path doesn't write it back.
    /// </summary>
    private int uid;
    public int UId
    {
        get { return uid; }
        set { SetProperty(ref uid, value); }
    }

    private decimal initialPrice;
    public decimal InitialPrice
    {
        get { return initialPrice; }
        set { SetProperty(ref initialPrice, value); }
    }

    private Data.Dtos.ClinicDto clinic;
    public Data.Dtos.ClinicDto Clinic
    {
        get { return clinic; }
        set { SetProperty(ref clinic, value); }
    }

    /// <summary>
    /// Chooses Submit's branch: false inserts a new AkClinics, true updates editingClinic.
    /// </summary>
    private bool isEdit;
    public bool IsEdit
    {
        get { return isEdit; }
        set { SetProperty(ref isEdit, value); }
    }

    private string name;
    public string Name
    {
        get { return name; }
        set { SetProperty(ref name, value); }
    }

    private string subject = "تعریف کلینیک جدید";
    public string Subject
    {
        get { return subject; }
        set { SetProperty(ref subject, value); }
    }


    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand EditGroupCommand { get; set; }
    public DelegateCommand CancelCommand { get; set; }

    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;
    private bool isLoaded;
    /// <summary>
    /// Row captured by EditGroup, kept apart from Clinic so changing the grid selection after
    /// pressing edit doesn't change which clinic Submit updates.
    /// </summary>
    private Data.Dtos.ClinicDto editingClinic;

    public ClinicListViewModel(ISolratixRepo repo, 
        IDialogService dialogService,
        IEventAggregator eventAggregator)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        SubmitCommand = new(Submit);
        CancelCommand = new(Cancel);
        EditGroupCommand = new(EditGroup);
        Title = "مدیریت کلینیک ها";
    }

    /// <summary>
    /// Cancel resets the text fields, UId and the weekday ticks.
    /// </summary>
    private async void Cancel()
    {
        Name = null;
        Subject = "تعریف کلینیک جدید";
        InitialPrice = decimal.Zero;
        // Refetched rather than kept, since after EditGroup it holds the edited clinic's UId.
        UId = await repo.GetLatestClinicUId();
        WeekDays.ForEach(a => a.IsSelected = false);
        WeekDays.Refresh();
        IsEdit = false;
    }

    private void EditGroup()
    {
        if (Clinic == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ کلینیکی انتخاب نشده است");
            return;
        }

        Name = Clinic.Clinic.Name;
        InitialPrice = Clinic.Clinic.InitialPrice;
        UId = Clinic.Clinic.UId;
        editingClinic = Clinic;

        // Ticks each day to match the clinic's flags.
        foreach (WeekDayModel day in WeekDays)
        {
            day.IsSelected = Clinic.Clinic.WorkingDays.HasFlag(day.WorkingDay);
        }
        WeekDays.Refresh();

        Subject = "ویرایش کلینیک";
        IsEdit = true;
    }

    private async void Submit()
    {
        // Only the name is required; price may stay zero and no day need be ticked, which gives an
        // empty day list.
        if (string.IsNullOrEmpty(Name))
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات مورد نظر را وارد کنید");
            return;
        }

        // If two enum values share a description, ticking that day picks both.
        var days = enumList.Where(a => WeekDays.Where(x => x.IsSelected)
            .Select(x => x.Name).Contains(a.GetDescription())).ToList();


        if (!IsEdit)
        {
            var insertClinic = new AkClinics
            {
                Name = Name,
                UId = UId,
                InitialPrice = InitialPrice,
                WorkingDays = days.ConvertListToFlaggedEnum()
            };

            // The grid isn't updated from the returned entity; InitClinics below reloads and
            // renumbers every row.
            insertClinic = await repo.InsertClinic(insertClinic);
        }
        else
        {
            // Edits the clinic taken by EditGroup in place before saving, so its grid row shows the
            // new values even if the update call throws.
            editingClinic.Clinic.Name = Name;
            editingClinic.Clinic.InitialPrice = InitialPrice;
            editingClinic.Clinic.WorkingDays = days.ConvertListToFlaggedEnum();
            await repo.UpdateClinic(editingClinic.Clinic);
        }

        // Both paths end in new-clinic mode with an empty form and a freshly fetched UId.
        Name = null;
        InitialPrice = decimal.Zero;
        await InitClinics();
        UId = await repo.GetLatestClinicUId();
        Subject = "تعریف کلینیک جدید";
        WeekDays.ForEach(a => a.IsSelected = false);
        WeekDays.Refresh();

        IsEdit = false;
    }

    public override bool IsRepeat => false;


    /// <summary>
    /// Returning true makes Prism reuse this instance on each navigation, which is why
    /// OnNavigatedTo guards with isLoaded.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
        => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // isLoaded is set only after a full load, so a refused user is checked again on the next
        // navigation.
        if (isLoaded)
            return;

        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            // Publishes this view's name so its tab is closed; the weekday list and grid stay
            // empty.
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("ClinicListView");
            return;
        }

        enumList = Enum.GetValues(typeof(WorkingDays)).Cast<WorkingDays>().ToList();
        WeekDays.AddRange(enumList.Select(a =>
            new WeekDayModel { Name = a.GetDescription(), IsSelected = false, WorkingDay = a }));

        await InitClinics();
        UId = await repo.GetLatestClinicUId();

        isLoaded = true;
    }

    private async Task InitClinics()
    {
        // Cleared before the await, so the grid is empty while GetClinics runs; the third clinic
        // returned gets Row 3.
        Clinics.Clear();
        var clinics = await repo.GetClinics();
        Clinics.AddRange(clinics.Select((a,i) => 
            new Data.Dtos.ClinicDto{ Clinic = a, Row = i+1 }));
    }
}
