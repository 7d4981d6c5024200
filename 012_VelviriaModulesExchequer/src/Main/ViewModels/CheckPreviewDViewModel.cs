/*
 * A dialog view model for the check print preview. It supplies only a title, reads no parameters,
 * never raises RequestClose, and always lets the dialog close.
 */
using Velviria.Models.Entities;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Velviria.Modules.Exchequer.Main.ViewModels
{
    class CheckPreviewDViewModel : BindableBase, IDialogAware
    {
        public string Title => "بازبینی چاپ چک";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
