/*
 * Merges several accounting documents registered on the same day into one new document for that
 * day, run from a dialog. Refresh parses the date range and fetches the documents in it. It keeps
 * only those not already merged and not themselves merge results, groups them by calendar day into
 * docsToMerge, and writes a summary into MergeReport. Submit depends on that state: for every day
 * holding more than one document it creates a new auto document with the next UId and hands it,
 * with that day's documents, to the repository. The date range is set by typing, by a preset
 * through SelectDate, or by picking a Month, which the view model's own PropertyChanged handler
 * converts into Shamsi date strings.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using PersianDateTime;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PrismCommands = Prism.Commands;

namespace Velviria.Modules.Accountant.Main.ViewModels;

internal class MergeDocsDViewModel : BindableBase, IDialogAware
{
	#region var / prop
	private readonly IDialogService dialogService;
    private readonly IDocService docService;
    private readonly IAccountRepository accountRepository;
    public ObservableCollection<MonthModel> Months { get; set; } = new ObservableCollection<MonthModel>();
    public ObservableCollection<DocDto> Docs { get; set; } = new ObservableCollection<DocDto>();
    private MonthModel? month;
    public MonthModel? Month
    {
        get { return month; }
        set { SetProperty(ref month, value); }
    }
    private DocDto? doc;
    private bool isBusy;
    private string? mergeReport;
	/// <summary>
	/// The keys are dates with the time dropped. The field stays null until Refresh finds unmerged
	/// documents and is reset to null when Refresh finds none.
	/// </summary>
	private Dictionary<DateTime, List<AccDocs>>? docsToMerge;

	public string? MergeReport
    {
        get { return mergeReport; }
        set { SetProperty(ref mergeReport, value); }
    }

    public bool IsBusy
    {
        get { return isBusy; }
        set { SetProperty(ref isBusy, value); }
    }

    public DocDto? Doc
    {
        get { return doc; }
        set { SetProperty(ref doc, value); }
    }

    private string fromDate = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
    public string FromDate { 
        get { return fromDate; } 
        set { SetProperty(ref fromDate, value); } 
    }

    private string untilDate = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
	public string UntilDate { 
        get { return untilDate; } 
        set { SetProperty(ref untilDate, value); } 
    }
	public PrismCommands.DelegateCommand<object> SelectDateCommand { get; set; }
	public PrismCommands.DelegateCommand RefreshCommand { get; set; }
    public PrismCommands.DelegateCommand SubmitCommand { get; set; }
	#endregion

	public MergeDocsDViewModel(IDialogService dialogService, IDocService docService, IAccountRepository accountRepository)
    {
        // The month list is filled once per dialog instance.
        Months.AddRange(MonthModel.GetMonths());
        SelectDateCommand = new PrismCommands.DelegateCommand<object>(SelectDate);
        RefreshCommand = new PrismCommands.DelegateCommand(Refresh);
        SubmitCommand = new PrismCommands.DelegateCommand(Submit);
        // Listening to its own notifications is how a Month selection rewrites FromDate and
        // UntilDate.
        PropertyChanged += MergeDocsDViewModel_PropertyChanged;
        
        this.dialogService = dialogService;
        this.docService = docService;
        this.accountRepository = accountRepository;
    }

    private async void Submit()
	{
		// The guard stops the merge when Refresh has not run or found nothing, or when no day has
		// a second document to merge.
		if (docsToMerge == null || !docsToMerge.Any(a => a.Value.Count > 1))
		{
			dialogService.ShowMessageDialog(title: "هشدار", message: "هیچ سندی برای ادغام یافت نشد");
			return;
		}
		// New UIds come from pre-incrementing the latest one. If the latest is 40 and three days
		// qualify, the new documents get 41, 42 and 43.
		var latestDocUId = docService.GetLatestDocUId();
		IsBusy = true;
		foreach (var dateWithDoc in docsToMerge!.Where(a => a.Value.Count > 1))
		{
			// The new document carries the day's date and the current financial year and user, and
			// IsCreateFromMerge marks it so that later Refresh calls exclude it.
			var doc = new AccDocs
			{
				IsCreateFromMerge = true,
				IsAuto = true,
				SaleMaliId = ConstValues.SaleMali.Id,
				UserId = ConstValues.User.Id,
				UId = ++latestDocUId,
				Cat = DocCats.NotSet,
				Desc = "بابت ادغام اسناد تاریخ " + dateWithDoc.Key.ConvertMiladiToShamsi(),
				IsActiveReport = true,
				Status = DocStatus.NotSet,
				DocDate = dateWithDoc.Key
			};
			// Days are merged one after another, each awaited before the next, and every source
			// document is wrapped in a DocDto as the repository call expects.
			await accountRepository.MergeDocs(doc, dateWithDoc.Value.Select(a => new DocDto { Doc = a }).ToList());
		}
		dialogService.ShowMessageDialog(title: "پیغام", message: "عملیات ادغام با موفقیت انجام شد");
		// Clearing the list and the groups means that a second Submit reports nothing to merge
		// until Refresh runs again.
		Docs.Clear();	
		docsToMerge.Clear();
		IsBusy = false;
		MergeReport = string.Empty;
	}

    private async void Refresh()
    {
        MergeReport = string.Empty;
        DateTime from, until;
        try
        {
            from = PersianDateTime.Parse(FromDate).ToDateTime();
            until = PersianDateTime.Parse(UntilDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog(title: "هشدار", message: "فرمت تاریخ صحیح نمی باشد");
            return;
        }
        // The request carries only the date range, so documents are filtered here rather than by
        // the service.
        var request = new DocFindRequest { From = from, Until = until };
        IsBusy = true;
        var docs = await docService.GetDocs(request);
        Docs.Clear();
        // A document is excluded when it already points to a merge document through MergingDocId,
        // or when it was itself created by a merge.
        var docsToDistinct = docs.Select(a => a.Doc).Where(a => !a.MergingDocId.HasValue && !a.IsCreateFromMerge).ToList();
        // When every document found is already merged or is itself a merge result, nothing is
        // listed and the earlier groups are dropped.
        if (docsToDistinct.Count == 0)
        {
            docsToMerge = null;
            IsBusy = false;
            dialogService.ShowMessageDialog(title: "هشدار", message: "در بازه زمانی مشخص شده هیچ سند ادغام نشده ای یافت نشد");
            return;
        }
        // Docs shows every fetched document, including excluded ones, while only the filtered ones
        // are grouped.
        Docs.AddRange(docs);
        // Grouping on DocDate.Date puts documents at 09:00 and 16:30 on one day under the same
        // key. With two on day A and one on day B, only A yields a merge.
        docsToMerge = docsToDistinct.GroupBy(a => a.DocDate.Date).ToDictionary(a => a.Key, a => a.ToList());
        // The first number counts all fetched documents, excluded ones included, while the day
        // counts come from the filtered groups.
        MergeReport = $"مجموعا {docs.Count()} سند یافت شد که در {docsToMerge.Count()} روز ثبت شده اند. از این تعداد، {docsToMerge.Where(a => a.Value.Count > 1).Count()} روز دارای بیش از یک سند می باشند. در نتیجه {docsToMerge.Where(a => a.Value.Count > 1).Count()} سند ادغام جدید برای هر روز ایجاد خواهد شد";
        
        IsBusy = false;
    }

    private void MergeDocsDViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Month" && Month != null)
        {
            // The month bounds are converted to Shamsi strings because Refresh parses these fields
            // with PersianDateTime.
            FromDate = Month.StartDate.ConvertMiladiToShamsi();
            UntilDate = Month.EndDate.ConvertMiladiToShamsi();
        }
    }

    private void SelectDate(object obj)
    {
        if (obj == null)
            return;

        // Parameters that match none of the four keys leave both dates unchanged.
        switch (obj.ToString())
        {
            case "Today":
                // ToShortDateString formats with the current culture's short date pattern, and
                // Refresh later parses that text with PersianDateTime.
                FromDate = DateTime.Now.ToShortDateString();
                UntilDate = DateTime.Now.ToShortDateString();
                break;
            case "Yesterday":
                FromDate = DateTime.Now.AddDays(-1).ToShortDateString();
                UntilDate = DateTime.Now.AddDays(-1).ToShortDateString();
                break;
            case "LastWeek":
                // LastWeek runs from seven days before now up to today.
                FromDate = DateTime.Now.AddDays(-7).ToShortDateString();
                UntilDate = DateTime.Now.ToShortDateString();
                break;
            case "LastMonth":
                FromDate = DateTime.Now.AddMonths(-1).ToShortDateString();
                UntilDate = DateTime.Now.ToShortDateString();
                break;
        }
    }

    #region idialog
    public string Title => "ادغام گروهی اسناد";

	public event Action<IDialogResult>? RequestClose;

	/// <summary>
	/// The dialog can always be closed, even while a merge is still running.
	/// </summary>
	public bool CanCloseDialog() => true;

	public void OnDialogClosed(){}

	public void OnDialogOpened(IDialogParameters parameters){}
    #endregion idialog
}
