using Prism.Mvvm;

namespace Velviria.Libs.Core.Helpers
{
    // Base of the screens' and dialogs' view models: a title for the tab or dialog window, whether a
    // second copy of the screen may open (IsRepeat), and the signals the list views listen for.
    public abstract class ViewModelBase : BindableBase
    {
        private string title;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public virtual bool IsRepeat => false;

        // Signals raised as property names: the view reloads its pager, exports its grid to Excel,
        // or takes the columns the user chose.
        public void RefreshFactors() => RaisePropertyChanged(nameof(RefreshFactors));
        public void ExportGrid() => RaisePropertyChanged(nameof(ExportGrid));
        public void ActiveColumnsChanged() => RaisePropertyChanged(nameof(ActiveColumnsChanged));
    }
}
