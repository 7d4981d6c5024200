/*
 * Lists doctors for super-admins and lets them add, edit and remove them. OnNavigatedTo loads the
 * list once. Adding and editing both open the AddDoctorDView dialog and read the saved doctor from
 * its "doctor" result parameter; editing also passes the selected doctor and an isEdit flag.
 * Removal asks the repository whether the doctor has been used and refuses if so. Otherwise it
 * asks for confirmation, then deletes the doctor and drops the row.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class DoctorListViewModel : Libs.Core.Helpers.ViewModelBase, INavigationAware
{
    private readonly IDialogService dialogService;
    private readonly ISolratixRepo repo;
    private readonly IEventAggregator eventAggregator;
    private bool isLoaded;

    public ObservableCollection<DoctorDto> Doctors { get; set; }
        = new();

    /// <summary>
    /// Selected row that EditDoctor and RemoveDoctor act on.
    /// </summary>
    private DoctorDto doctor;
    public DoctorDto Doctor
    {
        get { return doctor; }
        set { SetProperty(ref doctor, value); }
    }

    public DelegateCommand EditDoctorCommand { get; set; }
    public DelegateCommand AddDoctorCommand { get; set; }
    public DelegateCommand RemoveDoctorCommand { get; set; }


    public DoctorListViewModel(IDialogService dialogService,
        ISolratixRepo repo,
        IEventAggregator eventAggregator)
    {
        Title = "مدیریت پزشکان";
        AddDoctorCommand = new(AddDoctor);
        EditDoctorCommand = new(EditDoctor);
        RemoveDoctorCommand = new(RemoveDoctor);
        this.dialogService = dialogService;
        this.repo = repo;
        this.eventAggregator = eventAggregator;
    }

    private async void RemoveDoctor()
    {
        if (Doctor == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ پزشکی انتخاب نشده است");
            return;
        }

        // Checked before the confirmation, so a used doctor is refused without showing the yes/no
        // prompt.
        var hasUsed = await repo.HasDoctorUsed(Doctor.Doctor.Id);
        if (hasUsed)
        {
            dialogService.ShowMessageDialog("هشدار", "امکان حذف پزشکانی که قبلا استفاده شده اند وجود ندارد");
            return;
        }

        // The callback reads Doctor when the user answers. On Yes it awaits the repository delete
        // and only then removes that row from the list.
        dialogService.ShowMessageDialog("هشدار", "آیا از حذف  پزشک اطمینان دارید؟", MessageDialogButtonType.YesNo, async r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                await repo.RemoveDoctor(Doctor.Doctor);
                Doctors.Remove(Doctor);
            }
        });
    }

    private void EditDoctor()
    {
        if (Doctor == null)
        {
            dialogService.ShowMessageDialog("هشدار", "پزشک انتخاب نشده است");
            return;
        }

        var p = new DialogParameters
        {
            { "doctor", Doctor.Doctor },
            { "isEdit", true }
        };

        // Only an OK result touches the list; any other result leaves the selected row unchanged.
        dialogService.ShowDialog("AddDoctorDView", p, r =>
        {
            if (r.Result == ButtonResult.OK)
            {
                var doctor = r.Parameters.GetValue<Models.Entities.AkDoctors>("doctor");
                DoctorDto d = new DoctorDto { Doctor = doctor };
                // The doctor returned by the dialog is wrapped in a new DoctorDto and handed with
                // the selected row to NotifyItemUpdated.
                Doctors.NotifyItemUpdated(Doctor, d);
                Doctors.Refresh();
            }
        });
    }

    private void AddDoctor()
    {
        // Opens without parameters, so the dialog gets no doctor and no isEdit flag; on OK the new
        // doctor is appended without reloading the list.
        dialogService.ShowDialog("AddDoctorDView", r =>
        {
            if (r.Result == ButtonResult.OK)
            {
                var doctor = r.Parameters.GetValue<Models.Entities.AkDoctors>("doctor");
                Doctors.Add(new DoctorDto() { Doctor = doctor });
            }
        });
    }


    public bool IsNavigationTarget(NavigationContext navigationContext)
        => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Prism reuses this instance because IsNavigationTarget returns true. isLoaded is set only
        // after a successful load, so a refused user is checked again each time.
        if (isLoaded)
            return;

        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("DoctorListView");
            return;
        }

        // GetFullDoctors already returns DoctorDto items, which are added as they are.
        Doctors.AddRange(await repo.GetFullDoctors());
        isLoaded = true;
    }
}
