/*
 * Backs a dialog for listing, adding, editing and removing automatic document descriptions, each
 * pairing a text with a document section. Opening the dialog loads the entries from the account
 * repository. Edit copies the selected entry into the form fields and switches to edit mode.
 * Submit either inserts a new entry or updates the selected one, then resets the form to insert
 * mode. Remove deletes the selected entry from both the repository and the bound list.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class AutoDocDescDViewModel : BindableBase, IDialogAware
{

    #region ===[ BindingProperties > ]=============================================


    private string desc;
    private string submitContent = "ثبت شرح اتوماتیک جدید";
    private readonly IAccountRepository accountRepository;
    private AccDocAutoDescs docAutoDesc;
    private bool isEdit;

    public ObservableCollection<AccDocAutoDescs> DocAutoDescs { get; set; } = new ObservableCollection<AccDocAutoDescs>();

    /// <summary>
    /// Each enum value becomes an anonymous object with a description text and the value. Because
    /// the type is anonymous, the methods below read Value through dynamic.
    /// </summary>
    public IEnumerable<object> DocSections { get; set; } = Enum.GetValues(typeof(DocSections))
            .Cast<DocSections>()
            .Select(a => new
            {
                DisplayName = a.GetDescription(),
                Value = a
            });

    /// <summary>
    /// Holds one of the anonymous objects from DocSections, not the enum value itself.
    /// </summary>
    public object DocSection { get => docSection; set => SetProperty(ref docSection, value); }
    public string SubmitContent { get => submitContent; set => SetProperty(ref submitContent, value); }
    public bool IsEdit { get => isEdit; set => SetProperty(ref isEdit, value); }
    public AccDocAutoDescs DocAutoDesc { get => docAutoDesc; set => SetProperty(ref docAutoDesc, value); }
    public DelegateCommand SubmitCommand { get; set; }
    public DelegateCommand EditCommand { get; set; }
    public DelegateCommand RemoveCommand { get; set; }
    public string Desc { get => desc; set => SetProperty(ref desc, value); }
    private object docSection;
    #endregion

    #region ===[ CTor > ]==========================================================


    public AutoDocDescDViewModel(IAccountRepository accountRepository)
    {
        this.accountRepository = accountRepository;
        SubmitCommand = new DelegateCommand(Submit);
        EditCommand = new DelegateCommand(Edit);
        RemoveCommand = new DelegateCommand(Remove);
    }

    #endregion

    #region ===[ Private Methode > ]===============================================


    void Remove()
    {
        if (DocAutoDesc == null)
            return;
        accountRepository.RemoveDocAutoDesc(DocAutoDesc);
        DocAutoDescs.Remove(DocAutoDesc);
    }

    void Edit()
    {
        // Nothing happens unless both an entry and a section are selected. The section is then
        // replaced with the entry's own section.
        if (DocAutoDesc == null || DocSection == null)
            return;
        IsEdit = true;
        SubmitContent = "ویرایش شرح اتوماتیک";
        this.Desc = DocAutoDesc.Desc;
        // Matches by enum value, so the selected item is the same instance held in DocSections.
        DocSection = DocSections.First(a => (DocSections)((dynamic)a).Value == DocAutoDesc.DocSection);
    }

    void Submit()
    {
        if (string.IsNullOrEmpty(Desc) || DocSection == null)
            return;

        if (!IsEdit)
        {
            var autoDesc = accountRepository.InsertDocAutoDesc(new AccDocAutoDescs
            {
                Desc = Desc,
                DocSection = (DocSections)((dynamic)DocSection).Value
            });
            DocAutoDescs.Add(autoDesc);
        }
        else
        {
            // The selected instance is changed in place before the repository update is called.
            DocAutoDesc.Desc = Desc;
            DocAutoDesc.DocSection = (DocSections)((dynamic)DocSection).Value;
            var autoDesc = accountRepository.UpdateDocAutoDesc(DocAutoDesc);
            // Works on a copy, then clears and refills the collection so bound views receive
            // change notifications. Single throws unless exactly one entry has the returned Id.
            var databindingDocAutoDescs = DocAutoDescs.ToList();
            databindingDocAutoDescs[databindingDocAutoDescs.IndexOf(databindingDocAutoDescs.Single(a => a.Id == autoDesc.Id))].Desc = Desc;
            DocAutoDescs.Clear();
            DocAutoDescs.AddRange(databindingDocAutoDescs);
        }
        // Clears the form and returns the button text to insert mode for the next entry.
        Desc = null;
        IsEdit = false;
        SubmitContent = "ثبت شرح اتوماتیک جدید";
    }
    #endregion


    #region ===[ IDialogAware > ]==================================================

    public string Title => "شرح های سند اتوماتیک";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }

    /// <summary>
    /// Appends to the collection without clearing it first.
    /// </summary>
    public void OnDialogOpened(IDialogParameters parameters)
        => DocAutoDescs.AddRange(accountRepository.GetDocAutoDescs());

    #endregion
}
