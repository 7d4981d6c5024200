/*
 * Backs a Prism dialog that loads one turn, its patient, any surgery the turn refers to and the
 * turn's stored post-up check list, then saves the edited check list back through the repository.
 * OnDialogOpened has to run before Submit. It checks permission, loads the data, builds every
 * option list from all values of its enum, marks the options found in the stored record, and
 * copies the stored fields into the bound properties. Submit reads those lists and properties
 * back, packs the selected options into single values, upserts the record and closes the dialog
 * with Yes. The turn and preCheckList fields carry state from opening to submitting.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class PostUpCheckListDViewModel : BindableBase, IDialogAware
{
    private readonly ISolratixRepo repo;
    /// <summary>
    /// Holds the stored check list for the current turn, or null when the turn has none yet. Submit
    /// creates a new one in that case and afterwards keeps the instance the repository returns.
    /// </summary>
    private AkPostupCheckList preCheckList;
    private readonly IDialogService dialogService;
    /// <summary>
    /// Set in OnDialogOpened; Submit reads turn.Turn.Id from it, so submitting depends on the
    /// dialog having finished loading.
    /// </summary>
    private TurnDto turn;
    /// <summary>
    /// Stays null when the turn has no RefSurgeryId, and then DoctorName and SurgeryServices are
    /// never set.
    /// </summary>
    private AkSurgery surgery;
    private AkPatients patient;
    private bool isCompleteCheckList;
    private bool hasRisk;
    private bool hasFile;
    private string patientName;
    private string patientLastName;
    private string patientNationalCode;
    private string patientMobile;
    private string surgeryServices;
    private string doctorName;
    /// <summary>
    /// The selected item is one of the PostupTypes instances, found by Value on open; it is null
    /// when no stored type matches.
    /// </summary>
    private EnumValueDto<AkPostupCheckListTypes> postupType;
    private EnumValueDto<AkPostupCheckListSatisfications> patientSatisfication;
    private EnumValueDto<AkPostupCheckListSatisfications> doctorSatisfication;
    /// <summary>
    /// Free-text fields, copied unchanged to and from the check list next to the option selections.
    /// </summary>
    private string customDrug;
    private string customRisk;
    private string customAction;
    private string customSpecial;

    public string CustomDrug
    {
        get => customDrug;
        set => SetProperty(ref customDrug, value);
    }

    public string CustomRisk
    {
        get => customRisk;
        set => SetProperty(ref customRisk, value);
    }

    public string CustomAction
    {
        get => customAction;
        set => SetProperty(ref customAction, value);
    }

    public string CustomSpecial
    {
        get => customSpecial;
        set => SetProperty(ref customSpecial, value);
    }


    public EnumValueDto<AkPostupCheckListSatisfications> PatientSatisfication
    {
        get => patientSatisfication;
        set => SetProperty(ref patientSatisfication, value);
    }

    public EnumValueDto<AkPostupCheckListSatisfications> DoctorSatisfication
    {
        get => doctorSatisfication;
        set => SetProperty(ref doctorSatisfication, value);
    }


    public bool HasRisk
    {
        get => hasRisk;
        set => SetProperty(ref hasRisk, value);
    }

    public bool HasFile
    {
        get => hasFile;
        set => SetProperty(ref hasFile, value);
    }


    public EnumValueDto<AkPostupCheckListTypes> PostupType
    {
        get => postupType;
        set => SetProperty(ref postupType, value);
    }

    public ObservableCollection<EnumValueDto<AkPostupCheckListTypes>> PostupTypes { get; set; } = new();

    /// <summary>
    /// Each entry's IsSelected starts from the matching flag in the stored check list, and Submit
    /// turns the selected entries back into one value for the record.
    /// </summary>
    public ObservableCollection<EnumValueDto<AkPostUpDrugs>> Drugs { get; set; } = new();
    public ObservableCollection<EnumValueDto<AkPostUpRiskDescs>> RiskDescs { get; set; } = new();
    public ObservableCollection<EnumValueDto<AkPostupActions>> PostupActions { get; set; } = new();
    public ObservableCollection<EnumValueDto<AkPostupSpecials>> PostupSpecials { get; set; } = new();

    /// <summary>
    /// Both satisfaction pickers draw on this one list, so the patient and doctor selections are
    /// items from the same set of instances.
    /// </summary>
    public ObservableCollection<EnumValueDto<AkPostupCheckListSatisfications>> PostupSatisfications { get; set; } =
        new();

    public string SurgeryServices
    {
        get => surgeryServices;
        set => SetProperty(ref surgeryServices, value);
    }

    public string DoctorName
    {
        get => doctorName;
        set => SetProperty(ref doctorName, value);
    }

    public bool IsCompleteCheckList
    {
        get => isCompleteCheckList;
        set => SetProperty(ref isCompleteCheckList, value);
    }

    public string PatientName
    {
        get => patientName;
        set => SetProperty(ref patientName, value);
    }

    public string PatientLastName
    {
        get => patientLastName;
        set => SetProperty(ref patientLastName, value);
    }

    public string PatientNationalCode
    {
        get => patientNationalCode;
        set => SetProperty(ref patientNationalCode, value);
    }

    public string PatientMobile
    {
        get => patientMobile;
        set => SetProperty(ref patientMobile, value);
    }

    public DelegateCommand SubmitCommand { get; set; }

    public PostUpCheckListDViewModel(ISolratixRepo repo, IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
    }

    private async void Submit()
    {
        // Reusing the loaded record lets the repository update it rather than add a second one for
        // the same turn.
        preCheckList ??= new AkPostupCheckList();
        // Only checked entries count. If Risks options A and C are checked, their values are
        // collapsed into one value, and on the next open HasFlag(A) and HasFlag(C) pre-check those
        // same entries.
        preCheckList.Risks = RiskDescs.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum();
        preCheckList.Drugs = Drugs.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum();
        preCheckList.Actions =
            PostupActions.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum();
        preCheckList.Specials =
            PostupSpecials.Where(a => a.IsSelected).Select(a => a.Value).ToList().ConvertListToFlaggedEnum();
        // Links the record to the loaded turn; this throws if turn was never loaded.
        preCheckList.TurnId = turn.Turn.Id;
        // With nothing picked, the null-conditional stores null rather than a default enum value.
        preCheckList.CheckListType = PostupType?.Value;
        preCheckList.PatientSatisfication = PatientSatisfication?.Value;
        preCheckList.DoctorSatisfication = DoctorSatisfication?.Value;
        preCheckList.HasBackgroundFile = HasFile;
        preCheckList.HasRisk = HasRisk;
        preCheckList.CustomDrug = CustomDrug;
        preCheckList.CustomRisk = CustomRisk;
        preCheckList.CustomAction = CustomAction;
        preCheckList.CustomSpecial = CustomSpecial;

        // Keeping the returned instance means a later Submit works on the saved record.
        preCheckList = await repo.UpdateOrInsertPostupCheckList(preCheckList);
        // Closing with Yes tells the opener that a save took place.
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
    }

    public string Title => "چک لیست نهایی پست آپ";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Runs each time Prism shows the dialog, and the caller's parameters must contain an int under
    /// "turnId".
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // Access is checked against the dialog's view type. On denial the user sees a warning, the
        // close with No is queued on the application dispatcher and awaited, and the method
        // returns before loading anything.
        if (!PermissionChecker.HasPermission(typeof(PostUpCheckListDView)))
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید", errorButton: ErrorButtons.OK);
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.No));
            });
            return;
        }

        turn = await repo.GetTurn(parameters.GetValue<int>("turnId"));
        patient = turn.Turn.Patient;
        // The surgery is fetched only when the turn refers to one.
        if (turn.Turn.RefSurgeryId != null)
        {
            var refsurgery = await repo.GetSurgery(turn.Turn.RefSurgeryId.Value);
            surgery = refsurgery;
        }

        // May return null for a turn with no check list, which is why every later read uses ?.
        // together with ?? false or a null default.
        preCheckList = await repo.GetPostupCheckList(turn.Turn.Id);

        if (surgery != null) SetSurgeryValues(surgery);
        SetPatientValues(patient);

        // Options come from every defined enum value, so a new enum member appears as a choice
        // without any change here.
        PostupTypes.AddRange(Enum.GetValues(typeof(AkPostupCheckListTypes)).Cast<AkPostupCheckListTypes>()
            .Select(a => new EnumValueDto<AkPostupCheckListTypes>(a)));
        PostupSatisfications.AddRange(Enum.GetValues(typeof(AkPostupCheckListSatisfications))
            .Cast<AkPostupCheckListSatisfications>().Select(a => new EnumValueDto<AkPostupCheckListSatisfications>(a)));
        // Example: if the stored Drugs value holds flags X and Y, only the X and Y entries start
        // checked. If the record or its Drugs value is null, every entry starts unchecked.
        Drugs.AddRange(Enum.GetValues(typeof(AkPostUpDrugs)).Cast<AkPostUpDrugs>().Select(a =>
            new EnumValueDto<AkPostUpDrugs>(a, preCheckList?.Drugs?.HasFlag(a) ?? false)));
        RiskDescs.AddRange(Enum.GetValues(typeof(AkPostUpRiskDescs)).Cast<AkPostUpRiskDescs>().Select(a =>
            new EnumValueDto<AkPostUpRiskDescs>(a, preCheckList?.Risks?.HasFlag(a) ?? false)));
        PostupActions.AddRange(Enum.GetValues(typeof(AkPostupActions)).Cast<AkPostupActions>().Select(a =>
            new EnumValueDto<AkPostupActions>(a, preCheckList?.Actions?.HasFlag(a) ?? false)));
        PostupSpecials.AddRange(Enum.GetValues(typeof(AkPostupSpecials)).Cast<AkPostupSpecials>().Select(a =>
            new EnumValueDto<AkPostupSpecials>(a, preCheckList?.Specials?.HasFlag(a) ?? false)));

        // Matching by Value picks the list instance that the view binds to. With no stored record
        // the comparison is against null, nothing matches and the selection stays null.
        PostupType = PostupTypes.FirstOrDefault(a => a.Value == preCheckList?.CheckListType);
        PatientSatisfication = PostupSatisfications.FirstOrDefault(a => a.Value == preCheckList?.PatientSatisfication);
        DoctorSatisfication = PostupSatisfications.FirstOrDefault(a => a.Value == preCheckList?.DoctorSatisfication);
        // Missing records leave both switches off.
        HasFile = preCheckList?.HasBackgroundFile ?? false;
        HasRisk = preCheckList?.HasRisk ?? false;
        CustomDrug = preCheckList?.CustomDrug;
        CustomRisk = preCheckList?.CustomRisk;
        CustomAction = preCheckList?.CustomAction;
        CustomSpecial = preCheckList?.CustomSpecial;
    }

    private void SetSurgeryValues(AkSurgery surgery)
    {
        DoctorName = surgery.Doctor.Name;
        // Joins the names of the surgery's services, so services named A and B show as "A , B".
        SurgeryServices = string.Join(" , ", surgery.SurgeryServices.Select(a => a.Service).Select(a => a.Name));
    }

    private void SetPatientValues(AkPatients patient)
    {
        // Copies the turn's patient details into the bound properties shown in the dialog.
        PatientName = patient.Name;
        PatientLastName = patient.LastName;
        PatientNationalCode = patient.NationalCode;
        PatientMobile = patient.Mobile;
    }
}
