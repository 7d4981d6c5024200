using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Shared.Main.ViewModels
{
    // Lets the user choose which of a grid's columns are shown. Takes "title", "allColumns" and
    // "activeColumns" (Columns); on Yes returns "activeColumns": a new Columns holding the checked
    // columns in their original order. "allColumns" itself is left as it is.
    public class GridColumnSelectorDViewModel : BindableBase, IDialogAware
    {
        public class ColumnItem : BindableBase
        {
            private bool isSelected;

            public ColumnItem(GridColumn column, bool isSelected)
            {
                Column = column;
                this.isSelected = isSelected;
            }

            public GridColumn Column { get; }
            public string Header => Column.HeaderText;

            public bool IsSelected
            {
                get => isSelected;
                set => SetProperty(ref isSelected, value);
            }
        }

        private string title;

        public GridColumnSelectorDViewModel()
        {
            SubmitCommand = new DelegateCommand(Submit);
            CancelCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
            SelectAllCommand = new DelegateCommand(() => SetAll(true));
            ClearAllCommand = new DelegateCommand(() => SetAll(false));
        }

        public event Action<IDialogResult> RequestClose;

        public string Title
        {
            get => title;
            private set => SetProperty(ref title, value);
        }

        public ObservableCollection<ColumnItem> Columns { get; } = new();
        public DelegateCommand SubmitCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand SelectAllCommand { get; }
        public DelegateCommand ClearAllCommand { get; }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("title");
            var all = parameters.GetValue<Columns>("allColumns");
            var active = parameters.GetValue<Columns>("activeColumns");
            Columns.Clear();
            if (all == null) return;
            foreach (var column in all)
                Columns.Add(new ColumnItem(column, active == null || active.Contains(column)));
        }

        private void SetAll(bool selected)
        {
            foreach (var item in Columns)
                item.IsSelected = selected;
        }

        private void Submit()
        {
            var active = new Columns();
            foreach (var item in Columns.Where(a => a.IsSelected))
                active.Add(item.Column);
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, new DialogParameters { { "activeColumns", active } }));
        }
    }
}
