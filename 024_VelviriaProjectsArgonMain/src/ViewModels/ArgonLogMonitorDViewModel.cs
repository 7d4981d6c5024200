/*
 * A dialog for browsing log files. Filter loads a range of log file names into MainLogs. Selecting
 * a file loads its lines into TxLogs, each wrapped in a LogModel stamped with the time it was
 * loaded. Both lists are cleared before each reload, so old entries never mix with new ones.
 */
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Projects.Argon.Main.ViewModels
{
    internal partial class ArgonLogMonitorDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Date is the clock time at construction in 24-hour HH:mm:ss form, not a time read from
        /// the log line.
        /// </summary>
        public class LogModel
        {
            public LogModel(string text)
            {
                Text = text;
                Date = DateTime.Now.ToString("HH:mm:ss");
            }

            public string Text { get; set; }
            public string Date { get; set; }
        }
        /// <summary>
        /// FromNumber and UntilNumber set the file range for Filter, and neither raises a change
        /// notification.
        /// </summary>
        public int FromNumber { get; set; }
        public int UntilNumber { get; set; }
        private string txLogSubject;
        public string TxLogSubject
        {
            get { return txLogSubject; }
            set { SetProperty(ref txLogSubject, value); }
        }

        public string FromDate { get; set; }
        public string UntilDate { get; set; }
        public ObservableCollection<LogDto> MainLogs { get; set; }
        public ObservableCollection<LogModel> TxLogs { get; set; }
        private IEnumerable<Velviria.Models.Entities.ArgOffsets> offsets;
        private IEnumerable<InvoiceDto> invoices;
        private readonly IArgonService argonService;
        private readonly IDialogService dialogService;
        public DelegateCommand FilterCommand { get; set; }
        public DelegateCommand<LogDto> LogFileSelectedCommand { get; set; }

        private async void LogFileSelected(LogDto log)
        {
            // Cleared before the null check, so deselecting a file also empties the line view.
            TxLogs.Clear();
            if (log is null)
                return;
            var res = await argonService.GetLogContent(log.LogFile.FileName);
            TxLogs.AddRange(res.Payload.Select(a => new LogModel(a)));
        }

        private async void Filter()
        {
            MainLogs.Clear();
            TxLogs.Clear();
            // Passes the span and then the starting number. For example, FromNumber 10 and
            // UntilNumber 30 send 20 and 10.
            var files = await argonService.GetLogFileNames(UntilNumber - FromNumber, FromNumber);
            MainLogs.AddRange(files.Payload);
        }

        public string Title => "فرایند بررسی لاگ های پلتفرم و داریک";
        public event Action<IDialogResult> RequestClose;
        public bool CanCloseDialog() => true;
        public void OnDialogClosed() { }
        public void OnDialogOpened(IDialogParameters parameters) { }
    }
}
