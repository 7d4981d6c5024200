using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Org.Entities;
using Velviria.Modules.Shared.Data.Repository.Contracts;

namespace Velviria.Main.Launcher.ViewModels
{
    // The company dialog of the start: lists the organizations and hands the chosen one to the shell
    // (Yes with "dbName", "companyName", "company"); anything else ends the program.
    internal class CompanyDViewModel : BindableBase, IDialogAware
    {
        private readonly IOrgRepository orgRepo;
        private Organizations company;

        public ObservableCollection<Organizations> Companies { get; } = new();

        public Organizations Company
        {
            get => company;
            set { SetProperty(ref company, value); SubmitCommand.RaiseCanExecuteChanged(); }
        }

        public DelegateCommand SubmitCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public string Title => "انتخاب شرکت";

        public event Action<IDialogResult> RequestClose;

        public CompanyDViewModel(IOrgRepository orgRepo)
        {
            this.orgRepo = orgRepo;
            SubmitCommand = new DelegateCommand(Submit, () => Company != null);
            CancelCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.No)));
        }

        private void Submit()
        {
            var parameters = new DialogParameters
            {
                { "dbName", Company.DbName },
                { "companyName", Company.Name },
                { "company", Company },
            };
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, parameters));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Companies.AddRange(AsyncHelpers.RunSync(() => orgRepo.GetOrganizations()));
            Company = Companies.FirstOrDefault();
        }
    }
}
