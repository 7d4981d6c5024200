using Velviria.Modules.Salary.Data.Service.Contracts;
using Prism.Commands;
using Prism.Services.Dialogs;
using Velviria.Modules.Salary.Models.Dtos;

namespace Velviria.Modules.Salary.ViewModels;

// The constructor of the monthly pay slip list: the services, the commands and the twelve months.
internal partial class PaySlipViewModel
{
    public PaySlipViewModel(IDialogService dialogService, ISalaryService salaryService)
    {
        Title = "لیست حقوق و دستمزد";
        this.dialogService = (DialogService)dialogService;
        this.salaryService = salaryService;
        PaySlips = new();
        Months = new[] { "فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند" }
            .Select((a, i) => new MonthRecord(a, i + 1)).ToList();
        SubmitCommand = new DelegateCommand(Submit);
        SelectPaySlipCommand = new DelegateCommand<PaySlipDto>(SelectPaySlip);
        FinalSubmitCommand = new DelegateCommand(FinalSubmit);
    }
}
