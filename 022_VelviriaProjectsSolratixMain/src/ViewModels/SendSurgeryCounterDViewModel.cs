/*
 * Backs a dialog that finds pre-surgery tasks for a chosen task type and Persian date, shows their
 * payment totals in a grid, then saves them as one surgery counter and/or prints them. Search
 * fills PreSurgeryTasks from the repository and records the searched type. Submit and Print both
 * work from that collection, so Search must run first. OnDialogOpened closes the dialog at once
 * when the user lacks permission for the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Velviria.Projects.Solratix.Main.Views;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using PersianDateTime;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;

namespace Velviria.Projects.Solratix.Main.ViewModels;

internal class SendSurgeryCounterDViewModel : BindableBase, IDialogAware
{
	public record PreTaskModel(string Name, PreSurgeryTaskTypes TaskType);

	private PreTaskModel counterType;

	/// <summary>
	/// Copied from CounterType only after a search succeeds, so Submit stores the type the listed
	/// tasks were fetched with, even if the selector changes later.
	/// </summary>
	private PreSurgeryTaskTypes searchedTaskType;

	private readonly ISolratixRepo repo;
	private readonly IDialogService dialogService;

	public PreTaskModel CounterType
	{
		get => counterType;
		set => SetProperty(ref counterType, value);
	}

	private string date = DateTime.Now.ToShortDateString();

	public string Date
	{
		get => date;
		set => SetProperty(ref date, value);
	}

	public DelegateCommand SearchCommand { get; set; }

	public DelegateCommand<object?> SetSummariesCommand { get; set; }

	public DelegateCommand SubmitCommand { get; set; }

	public DelegateCommand SubmitAndPrintCommand { get; set; }

	public DelegateCommand PrintCommand { get; set; }

	/// <summary>
	/// Holds one entry per PreSurgeryTaskTypes value, labelled by its description.
	/// </summary>
	public List<PreTaskModel> CounterTypes { get; set; } = new List<PreSurgeryTaskTypes>((PreSurgeryTaskTypes[])Enum.GetValues(typeof(PreSurgeryTaskTypes)))
			.Select(a => new PreTaskModel(a.GetDescription(), a)).ToList();

	public ObservableCollection<PreSurgeryTaskDto> PreSurgeryTasks { get; set; }
		= new ObservableCollection<PreSurgeryTaskDto>();

	public SendSurgeryCounterDViewModel(ISolratixRepo repo, IDialogService dialogService)
	{
		SearchCommand = new DelegateCommand(Search);
		this.repo = repo;
		this.dialogService = dialogService;
		SetSummariesCommand = new DelegateCommand<object?>(SetSummaries);
		SubmitCommand = new DelegateCommand(Submit);
		SubmitAndPrintCommand = new DelegateCommand(SubmitAndPrint);
		PrintCommand = new DelegateCommand(Print);
	}

	/// <summary>
	/// Print runs to completion before Submit starts. Submit is async void, so this method returns
	/// before the insert finishes and the dialog closes.
	/// </summary>
	private void SubmitAndPrint()
	{
		PrintCommand.Execute();
		SubmitCommand.Execute();
	}

	private void Print()
	{
		const string path = "Reports/SolratixCounterReport.mrt";

		var report = new Stimulsoft.Report.StiReport();
		report.Load(path);
		// The null-forgiving indexers require the report file to define both the Cashier and
		// SendDate variables.
		report.Dictionary.Variables["Cashier"]!.Value = ConstValues.User.Name;
		report.Dictionary.Variables["SendDate"]!.Value = DateTime.Now.ConvertMiladiToShamsi();

		// Receive is the row total, e.g. CardToCard 100 + Pos 50 + Cash 25 gives 175.
		report.RegBusinessObject("Items", PreSurgeryTasks.Select(a => new
		{
			a.Date,
			a.PatientFullName,
			CardToCard = a.CardToCard,
			Cash = a.Cash,
			a.PreSurgeryTask.Surgery.Doctor.Name,
			Pos = a.Pos,
			Title = "خدمات قبل از جراحی",
			a.TaskType,
			Receive = a.CardToCard + a.Pos + a.Cash,
			Description = a.PaymentDescription
		}));

		report.RenderWithWpf(true);
		report.ShowWithWpf();
	}

	private async void Submit()
	{
		if (!PreSurgeryTasks.Any())
		{
			dialogService.ShowMessageDialog("هشدار", "هیچ کانتری انتخاب نشده است");
			return;
		}

		var items = PreSurgeryTasks.Select(a => new AkSurgeryCounterItems
		{
			PreSurgeryTaskId = a.PreSurgeryTask.Id,
		}).ToList();

		// The counter date is the first task's PaymentDate, or default(DateTime) when that is
		// null. The counter person is loaded for the current user.
		var counter = new AkSurgeryCounters
		{
			CounterType = searchedTaskType,
			Counter = await repo.GetPersonel(ConstValues.User.Id),
			CounterStatus = AkReportStatuses.None,
			Date = PreSurgeryTasks.First().PreSurgeryTask.PaymentDate.GetValueOrDefault(),
			Time = DateTime.Now.TimeOfDay,
			CounterItems = items
		};


		counter = await repo.InsertSurgeryCounter(counter);


		// Closes the dialog with Yes only after the insert has been awaited.
		RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
	}

	private void SetSummaries(object? obj)
	{
		if (obj == null)
			return;
		// Expects the grid's unbound-row event args, and the cast throws for any other type. Only
		// the three payment columns are filled; other columns stay unhandled.
		var result = (GridUnBoundRowEventsArgs)obj;
		if (result.Column.MappingName == "CardToCard")
		{
			// n0 formats the sum with group separators and no decimals, e.g. 1234567 becomes
			// 1,234,567 under a culture that uses commas.
			result.Value = string.Format("{0:n0}", PreSurgeryTasks.Sum(a => a.CardToCard));
			result.Handled = true;
		}
		else if (result.Column.MappingName == "Cash")
		{
			result.Value = string.Format("{0:n0}", PreSurgeryTasks.Sum(a => a.Cash));
			result.Handled = true;
		}
		else if (result.Column.MappingName == "Pos")
		{
			result.Value = string.Format("{0:n0}", PreSurgeryTasks.Sum(a => a.Pos));
			result.Handled = true;
		}
	}

	private async void Search()
	{
		// Clearing before validation means a failed search leaves the grid empty rather than
		// showing stale rows.
		PreSurgeryTasks.Clear();

		if (CounterType == null)
		{
			dialogService.ShowMessageDialog("هشدار", "نوع کانتر انتخاب نشده است");
			return;
		}

		DateTime? date = null;

		try
		{
			// Date is read as a Persian calendar date, and any parse failure shows a warning and
			// stops the search.
			date = PersianDateTime.Parse(Date).ToDateTime(); ;
		}
		catch
		{
			dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
			return;
		}

		searchedTaskType = CounterType.TaskType;
		var findRequest = new PreSurgeryFindRequest
		{
			Date = date,
			TaskType = CounterType.TaskType,
		};
		var surgeryTasks = await repo.GetPreSurgeryTasks(findRequest);

		PreSurgeryTasks.AddRange(surgeryTasks);

		PreSurgeryTasks.Refresh();
	}

	public string Title => "ارسال کانتر جراحی";

	public event Action<IDialogResult> RequestClose;

	public bool CanCloseDialog()
	{
		return true;
	}

	public void OnDialogClosed()
	{
	}

	/// <summary>
	/// Without permission a warning is shown and the close is queued on the dispatcher rather than
	/// raised inline, so it runs after this open call has returned.
	/// </summary>
	public async void OnDialogOpened(IDialogParameters parameters)
	{
		if (!PermissionChecker.HasPermission(typeof(SendSurgeryCounterDView)))
		{
			dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
			await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				RequestClose?.Invoke(new DialogResult(ButtonResult.No));
			}));
		}
	}
}
