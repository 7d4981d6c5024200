/*
 * Backs a dialog that lists workshops and adds or edits them through one form bound to Name and
 * AgreementRow. Opening the dialog loads the list from ISalaryService. Edit copies a listed
 * workshop's values into the form and marks that workshop for update. Submit requires a name, then
 * updates or inserts, resets the form to add mode and reloads the list.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Modules.Salary.Data.Models.Dtos;
using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
namespace Velviria.Modules.Salary.Main.ViewModels;

internal class AddWorkshopDViewModel : BindableBase, IDialogAware
{
    private readonly ISalaryService salaryService;
    private readonly IDialogService dialogService;


    #region [Property]
    string subject = "افزودن کارگاه جدید";
    public string Subject
    {
        get => subject;
        set => SetProperty(ref subject, value);
    }

    public ObservableCollection<WorkshopDto> Workshops { get; set; } = new ObservableCollection<WorkshopDto>();

    /// <summary>
    /// When both are set, Submit updates this entity; Edit sets them and every completed Submit
    /// clears them.
    /// </summary>
    private bool isEdit = false;
    private SalWorkshops? editedWorkshop = null;
    public WorkshopDto Workshop
    {
        get => workshop;
        set => SetProperty(ref workshop, value);
    }
    public DelegateCommand<WorkshopDto> EditWorkshopCommand { get; set; }
    public DelegateCommand SubmitCommand { get; set; }

    string name;
    string agreementRow;

    #endregion


    WorkshopDto workshop;

    #region constructor
    public AddWorkshopDViewModel(ISalaryService salaryService, IDialogService dialogService)
    {
        this.salaryService = salaryService;
        this.dialogService = dialogService;
        EditWorkshopCommand = new DelegateCommand<WorkshopDto>(Edit);
        SubmitCommand = new DelegateCommand(Submit);
    }

    #endregion
    public string Name
    {
        get { return name; }
        set { SetProperty(ref name, value); }
    }

    public string AgreementRow
    {
        get { return agreementRow; }
        set { SetProperty(ref agreementRow, value); }
    }

    #region Methods
    private async void Submit()
    {
        // Only a null or empty name is refused; a name made of spaces is accepted, and
        // AgreementRow is not checked at all.
        if (string.IsNullOrEmpty(Name))
        {
            dialogService.ShowMessageDialog("هشدار", "نام کارگاه انتخاب نشده است");
            return;
        }
        if (isEdit && editedWorkshop != null)
        {
            // editedWorkshop is the same object held by the selected list item, so these
            // assignments change that item's entity before the update call.
            editedWorkshop.Name = Name;
            editedWorkshop.AgreementRow = AgreementRow;
            editedWorkshop = await salaryService.UpdateWorkshop(editedWorkshop);
        }
        else
        {
            var newWorkshop = await salaryService.InsertWorkshop
           (
                  new()
                  {
                      Name = Name,
                      AgreementRow = AgreementRow
                  });
        }
        isEdit = false;
        editedWorkshop = null;
        // Assigns the empty string to AgreementRow and then to Name, clearing both bound fields
        // for the next entry.
        Name = AgreementRow = string.Empty;
        Subject = "افزودن کارگاه جدید";

        await RefresWorkshops();
    }

    /// <summary>
    /// Clears and refills the list from the service, so it reflects stored workshops after every
    /// save.
    /// </summary>
    private async Task RefresWorkshops()
    {
        Workshops.Clear();
        Workshops.AddRange(await salaryService.GetWorkshops());
    }

    private void Edit(WorkshopDto workshop)
    {
        if (workshop == null)
        {
            return;
        }
        isEdit = true;
        // Copies the entity's current values into the form, so Submit writes back whatever the
        // user changes there.
        editedWorkshop = workshop.Workshop;
        Name = editedWorkshop.Name;
        AgreementRow = editedWorkshop.AgreementRow;
        Subject = "ویرایش کارگاه انتخاب شده";
    }
    #endregion


    #region [IDialogAware Implementation]
    public string Title => "افزودن/ویرایش کارگاه";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {

    }

    /// <summary>
    /// Reloads on every open, so the list is current each time the dialog is shown.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        await RefresWorkshops();
    }
    #endregion

}
