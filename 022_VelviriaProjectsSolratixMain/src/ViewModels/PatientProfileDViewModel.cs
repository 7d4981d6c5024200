using System.Collections.ObjectModel;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels;

/// <summary>
/// A patient's record with the patient's turns, surgeries and attachments. Opened with "patient"
/// (a PatientDto, from the patient list) or "patientId"; saving closes with Yes.
/// </summary>
internal class PatientProfileDViewModel : BindableBase, IDialogAware
{
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private AkPatients patient;
    private string patientName;
    private string patientLastName;
    private string patientMobile;
    private string patientTell;
    private string patientNationalCode;
    private string patientDesc;
    private bool isBlocked;
    private AddTurnDViewModel.GenderModel gender;

    public PatientProfileDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    public string Title => "پروفایل بهجو";
    public event Action<IDialogResult> RequestClose;

    public List<AddTurnDViewModel.GenderModel> Genders { get; } =
        Enum.GetValues<Genders>().Select(a => new AddTurnDViewModel.GenderModel(a.GetDescription(), a)).ToList();
    public ObservableCollection<TurnDto> Turns { get; } = new();
    public ObservableCollection<SurgeryDto> Surgeries { get; } = new();
    public ObservableCollection<AttachmentDto> Attachments { get; } = new();
    public DelegateCommand SubmitCommand { get; }

    public string PatientName { get => patientName; set => SetProperty(ref patientName, value); }
    public string PatientLastName { get => patientLastName; set => SetProperty(ref patientLastName, value); }
    public string PatientMobile { get => patientMobile; set => SetProperty(ref patientMobile, value); }
    public string PatientTell { get => patientTell; set => SetProperty(ref patientTell, value); }
    public string PatientNationalCode { get => patientNationalCode; set => SetProperty(ref patientNationalCode, value); }
    public string PatientDesc { get => patientDesc; set => SetProperty(ref patientDesc, value); }
    public bool IsBlocked { get => isBlocked; set => SetProperty(ref isBlocked, value); }
    public AddTurnDViewModel.GenderModel Gender { get => gender; set => SetProperty(ref gender, value); }

    private async void Submit()
    {
        if (string.IsNullOrWhiteSpace(PatientName) || string.IsNullOrWhiteSpace(PatientLastName) || string.IsNullOrWhiteSpace(PatientMobile))
        {
            dialogService.ShowMessageDialog("هشدار", "نام، نام خانوادگی و موبایل بهجو را وارد کنید");
            return;
        }
        // Another patient may not hold the same mobile.
        var sameMobile = await repo.GetPatientByMobile(PatientMobile);
        if (sameMobile != null && sameMobile.Patient.Id != patient.Id)
        {
            dialogService.ShowMessageDialog("هشدار", "این شماره موبایل برای بهجوی دیگری ثبت شده است");
            return;
        }
        patient.Name = PatientName;
        patient.LastName = PatientLastName;
        patient.Mobile = PatientMobile;
        patient.Phone = PatientTell;
        patient.NationalCode = PatientNationalCode;
        patient.Desc = PatientDesc;
        patient.IsBlocked = IsBlocked;
        if (Gender != null)
            patient.Gender = Gender.Gender;
        await repo.UpdatePatient(patient);
        RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed() { }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        if (!PermissionChecker.HasPermission(typeof(PatientProfileDView)))
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            await Application.Current.Dispatcher.BeginInvoke(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
            return;
        }
        var patientId = parameters.ContainsKey("patient")
            ? parameters.GetValue<PatientDto>("patient").Patient.Id
            : parameters.GetValue<int>("patientId");
        var dto = await repo.GetPatient(patientId);
        patient = dto.Patient;
        PatientName = patient.Name;
        PatientLastName = patient.LastName;
        PatientMobile = patient.Mobile;
        PatientTell = patient.Phone;
        PatientNationalCode = patient.NationalCode;
        PatientDesc = patient.Desc;
        IsBlocked = patient.IsBlocked;
        Gender = Genders.FirstOrDefault(a => a.Gender == patient.Gender);
        Attachments.AddRange(patient.Attachments?.Select((a, i) => new AttachmentDto { Row = i + 1, Attachment = a }) ?? Enumerable.Empty<AttachmentDto>());
        Turns.AddRange(await repo.GetPatientTurns(patientId));
        Surgeries.AddRange(await repo.GetPatientSurgeries(patientId));
    }
}
