/*
 * Dialog view model listing surgeries for a checklist view. On opening, it appends the
 * List<SurgeryDto> passed under the "surgeries" parameter to Surgeries, and it allows closing at
 * any time.
 */
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using Velviria.Projects.Solratix.Data.Dtos;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Solratix.Main.ViewModels;

class ShowCheckListDViewModel : BindableBase, IDialogAware
{
    #region Collections
    public ObservableCollection<SurgeryDto> Surgeries { get; set; } = new();
    #endregion

    #region Constructor
    public ShowCheckListDViewModel()
    {
    }
    #endregion

    #region Dialog
    public string Title => "لیست چک لیست جراحی ها";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    public void OnDialogOpened(IDialogParameters parameters)
    {
        Surgeries.AddRange(parameters.GetValue<List<SurgeryDto>>("surgeries"));
    }
    #endregion
}
