/*
 * A dialog that runs a collective discrepancy report between the accounting system and the
 * platform for a date range. Submit replaces Result with the rows the service returns for FromDate
 * to ToDate.
 */
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    internal class ArgonCollectiveDiscrepancyDViewModel : BindableBase, IDialogAware
    {
        private readonly IArgonService argService;
        public DelegateCommand SubmitCommand { get; set; }
        /// <summary>
        /// Both dates default to the moment of construction, time of day included. They raise no
        /// change notification, so setting them in code won't refresh the view.
        /// </summary>
        public DateTime FromDate { get; set; } = DateTime.Now;
        public DateTime ToDate { get; set; } = DateTime.Now;
        public ObservableCollection<ArgCollectiveModel> Result { get; set; } = new ObservableCollection<ArgCollectiveModel>();

        public ArgonCollectiveDiscrepancyDViewModel(IArgonService argService)
        {
            SubmitCommand = new DelegateCommand(Submit);
            this.argService = argService;
        }

        private async void Submit()
        {
            // Cleared first, so a repeated submit never appends to the previous report.
            Result.Clear();
            Result.AddRange(await argService.GetCollectiveReport(FromDate,ToDate));
        }

        public string Title => "بررسی مغایرت جمعی سیستم حسابداری و پلتفرم";
        public event Action<IDialogResult> RequestClose;
        public bool CanCloseDialog() => true;
        public void OnDialogClosed() { }
        public void OnDialogOpened(IDialogParameters parameters) { }
    }
}
