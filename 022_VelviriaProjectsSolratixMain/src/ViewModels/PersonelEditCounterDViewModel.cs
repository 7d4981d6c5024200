/*
 * Drives a dialog for sending corrected counter entries to a manager. OnDialogOpened must run
 * first: it checks permission, takes the counter from the dialog parameters and copies its items
 * into Turns for display. SubmitAsync marks the counter's report as Sent, attaches the report
 * items, stores the report through the repository and closes the dialog with Yes. SubmitAndPrint
 * builds a Stimulsoft report from Turns, shows it, and then runs the same submit.
 */
namespace Velviria.Projects.Solratix.Main.ViewModels;

using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

using Stimulsoft.Report;

using Syncfusion.UI.Xaml.Grid;

using System;
using System.Collections.ObjectModel;
using System.Linq;

internal class PersonelEditCounterDViewModel : BindableBase, IDialogAware
{
	public ObservableCollection<PersonelCounterItemDto> Turns { get; set; } = new ObservableCollection<PersonelCounterItemDto>();

	public DelegateCommand SubmitCommand { get; set; }
	public string Title => "ارسال اصلاحیه کانتر به مدیر";
	public DelegateCommand SubmitAndPrintCommand { get; set; }
	public DelegateCommand<object> SetSummariesCommand { get; set; }

	private readonly ISolratixRepo repo;
	private readonly IDialogService dialogService;
	private readonly IEventAggregator eventAggregator;
	/// <summary>
	/// Set only in OnDialogOpened and left null when permission is denied, which turns SubmitAsync
	/// into a no-op.
	/// </summary>
	private PersonelCounterDto counter;

	public PersonelEditCounterDViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
	{
		this.repo = repo;
		this.dialogService = dialogService;
		this.eventAggregator = eventAggregator;

		SubmitCommand = new DelegateCommand(SubmitAsync);
		SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
		SubmitAndPrintCommand = new DelegateCommand(SubmitAndPrint);
	}

	private void SubmitAndPrint()
	{
		var path = "Reports/SolratixCounterResponseReport.mrt";
		var report = new StiReport();
		report.Load(path);
		// The variables are looked up by name in the loaded .mrt template, so these names must
		// match the ones the template defines.
		report.Dictionary.Variables["Cashier"].Value = ConstValues.User.Name;
		report.Dictionary.Variables["SendDate"].Value = DateTime.Now.ConvertMiladiToShamsi();

		// Each turn becomes one report row. A null Service only leaves BasePrice, SectionName and
		// Description null, but the ReportItem.Turn chain has no null guard.
		var items = Turns.Select(a => new
		{
			a.Service?.BasePrice,
			Date = a.ReportItem.Turn.Date.ConvertMiladiToShamsi(),
			ManagerName = a.ReportItem.ManagerDesc,
			DoctorName = a.ReportItem.Turn.Doctor.Name,
			Name = a.ReportItem.Turn.Patient.Name,
			LastName = a.ReportItem.Turn.Patient.LastName,
			a.Price,
			SectionName = a.Service?.Section?.Name,
			Description = a.Service?.Name
		});

		report.RegBusinessObject("Items", items);

		report.RenderWithWpf();
		report.ShowWithWpf();
		// Submission starts only after the report has been rendered and shown.
		SubmitCommand.Execute();
	}

	private void SetSummaries(object obj)
	{
		if (obj is null)
		{
			return;
		}
		var data = (GridUnBoundRowEventsArgs)obj;
	}

	private async void SubmitAsync()
	{
		if (counter is null)
		{
			return;
		}
		// Status and items are set on the local report before it is sent. The items come from
		// counter.Items, not from Turns.
		counter.Report.ReportStatus = AkReportStatuses.Sent;
		counter.Report.ReportItems = counter.Items.Select(a => a.ReportItem).ToList();
		// The report returned by the repository replaces the local one before the dialog closes
		// with Yes.
		counter.Report = await repo.UpdateCounter(counter.Report);
		RequestClose.Invoke(new DialogResult(ButtonResult.Yes));

	}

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
		// The permission check runs before the parameters are read, so a denied user never loads a
		// counter. The tab of this view is closed by publishing its name.
		if (!PermissionChecker.HasPermission(typeof(PersonelEditCounterDView)))
		{
			dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
			eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(PersonelEditCounterDView));
			return;
		}
		counter = parameters.GetValue<PersonelCounterDto>("counter");
		Turns.AddRange(counter.Items);
		Turns.Refresh();
	}
}
