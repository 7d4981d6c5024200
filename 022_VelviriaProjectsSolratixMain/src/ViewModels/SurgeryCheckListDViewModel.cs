/*
 * A dialog for viewing and filling in a surgery's checklist. On opening it first checks access for
 * SurgeryCheckListDView; when access is denied it shows a message and closes with No without
 * loading anything. Otherwise it loads the surgery named by "surgeryId" and copies the patient's
 * details and the checklist fields into bindable properties. Submit writes those properties back
 * onto the checklist entity, creating one if the surgery has none, saves through UpdateSurgery,
 * keeps the returned surgery and closes with Yes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class SurgeryCheckListDViewModel : BindableBase, IDialogAware
{
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    /// <summary>
    /// Set by OnDialogOpened and read and replaced by Submit, so Submit needs a completed,
    /// permitted opening.
    /// </summary>
    private SurgeryDto surgery;
    private string patientName;
    private string patientLastName;
    private string patientNationalCode;
    private string patientMobile;
    private AkPatients patient;
    private string financialWithdrawal;
    private string submittingTestResult;
    private string confirmingTestResult;
    private string cTScan;
    private string sonography;
    private string radiology;
    private string consultantForm;
    private string surgicalConsentForm;
    /// <summary>
    /// The completion flag is stored on the surgery itself, not inside the checklist entity.
    /// </summary>
    private bool isCompleteCheckList;


    public bool IsCompleteCheckList
    {
        get { return isCompleteCheckList; }
        set { SetProperty(ref isCompleteCheckList, value); }
    }

    public string FinancialWithdrawal
    {
        get { return financialWithdrawal; }
        set { SetProperty(ref financialWithdrawal, value); }
    }

    public string SubmittingTestResult
    {
        get { return submittingTestResult; }
        set { SetProperty(ref submittingTestResult, value); }
    }

    public string ConfirmingTestResult
    {
        get { return confirmingTestResult; }
        set { SetProperty(ref confirmingTestResult, value); }
    }

    public string CTScan
    {
        get { return cTScan; }
        set { SetProperty(ref cTScan, value); }
    }

    public string Sonography
    {
        get { return sonography; }
        set { SetProperty(ref sonography, value); }
    }

    public string Radiology
    {
        get { return radiology; }
        set { SetProperty(ref radiology, value); }
    }

    public string ConsultantForm
    {
        get { return consultantForm; }
        set { SetProperty(ref consultantForm, value); }
    }

    public string SurgicalConsentForm
    {
        get { return surgicalConsentForm; }
        set { SetProperty(ref surgicalConsentForm, value); }
    }

    public string PatientName
    {
        get { return patientName; }
        set { SetProperty(ref patientName, value); }
    }

    public string PatientLastName
    {
        get { return patientLastName; }
        set { SetProperty(ref patientLastName, value); }
    }

    public string PatientNationalCode
    {
        get { return patientNationalCode; }
        set { SetProperty(ref patientNationalCode, value); }
    }

    public string PatientMobile
    {
        get { return patientMobile; }
        set { SetProperty(ref patientMobile, value); }
    }

    public DelegateCommand SubmitCommand { get; set; }

    public SurgeryCheckListDViewModel(ISolratixRepo repo,
                                      IDialogService dialogService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        SubmitCommand = new DelegateCommand(Submit);
    }


    private async void Submit()
    {
        // A surgery without a checklist gets a new one, so the first submit has something to write
        // the fields onto.
        if (surgery.Surgery.SurgeryCheckList == null)
            surgery.Surgery.SurgeryCheckList = new AkSurgeryCheckList();
        surgery.Surgery.SurgeryCheckList.FinancialWithdrawal = FinancialWithdrawal;
        surgery.Surgery.SurgeryCheckList.SubmittingTestResult = SubmittingTestResult;
        surgery.Surgery.SurgeryCheckList.ConfirmingTestResult = ConfirmingTestResult;
        surgery.Surgery.SurgeryCheckList.CTScan = CTScan;
        surgery.Surgery.SurgeryCheckList.Sonography = Sonography;
        surgery.Surgery.SurgeryCheckList.Radiology = Radiology;
        surgery.Surgery.SurgeryCheckList.ConsultantForm = ConsultantForm;
        surgery.Surgery.SurgeryCheckList.SurgicalConsentForm = SurgicalConsentForm;
        surgery.Surgery.IsCompleteCheckList = IsCompleteCheckList;
        // The surgery returned by the repository replaces the local copy, so the DTO holds the
        // saved version.
        surgery.Surgery = await repo.UpdateSurgery(surgery.Surgery);
        // Yes marks a saved checklist; the denied-access path closes with No instead.
        RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
    }

    private void SetCheckListValues(AkSurgeryCheckList surgeryCheckList, bool isCompleteCheckList)
    {
        // With no checklist, nothing is copied, including the completion flag, so
        // IsCompleteCheckList keeps its default false even when the surgery's flag is true.
        if (surgeryCheckList == null) return;
        IsCompleteCheckList = isCompleteCheckList;
        FinancialWithdrawal = surgeryCheckList.FinancialWithdrawal;
        SubmittingTestResult = surgeryCheckList.SubmittingTestResult;
        ConfirmingTestResult = surgeryCheckList.ConfirmingTestResult;
        CTScan = surgeryCheckList.CTScan;
        Sonography = surgeryCheckList.Sonography;
        Radiology = surgeryCheckList.Radiology;
        ConsultantForm = surgeryCheckList.ConsultantForm;
        SurgicalConsentForm = surgeryCheckList.SurgicalConsentForm;
    }


    /// <summary>
    /// Reads from patient without a null check, so the loaded surgery must include its Patient.
    /// </summary>
    private void SetPatientValues(AkPatients patient)
    {
        PatientName = patient.Name;
        PatientLastName = patient.LastName;
        PatientNationalCode = patient.NationalCode;
        PatientMobile = patient.Mobile;
    }
    
    public string Title => "چک لیست جراحی";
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
        // Access is checked against the dialog's view type.
        if (!PermissionChecker.HasPermission(typeof(SurgeryCheckListDView)))
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
             
            // The close request goes through the UI dispatcher after the message is shown. The
            // return that follows skips loading, so surgery stays unset.
            await Application.Current.Dispatcher.BeginInvoke(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.No));
            });
            return;
        }
        
        this.surgery = await repo.GetFullSurgery(parameters.GetValue<int>("surgeryId"));
        patient = surgery.Surgery.Patient;
        SetPatientValues(patient);
        // The patient fields are filled first, then the checklist fields together with the
        // surgery's completion flag.
        SetCheckListValues(surgery.Surgery.SurgeryCheckList, surgery.Surgery.IsCompleteCheckList);
    }
}
