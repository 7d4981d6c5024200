using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Modules.Exchequer.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using ReceiveDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ReceiveDto;

namespace Velviria.Modules.Exchequer.ViewModels
{
    // The receipt screen ("ReceiveView"), the receive side of PaymentViewModel: lines come from
    // AddReceiveDView through ReceiveEvent; a "receive" navigation parameter (from the receipt list)
    // opens a saved receipt for editing.
    class ReceiveViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly IExchequerService exService;
        private ReceiveDto preReceive;
        private List<ExCheques> savedCheques = new();
        private bool isLoaded, isBusy;
        private string date = new PersianDateTime(DateTime.Now).ToString();
        private string desc;
        private int uId;
        private ReceiveArticleDto article;

        public ObservableCollection<ReceiveArticleDto> Articles { get; } = new();
        public ReceiveArticleDto Article { get => article; set => SetProperty(ref article, value); }
        public string Date { get => date; set => SetProperty(ref date, value); }
        public string Desc { get => desc; set => SetProperty(ref desc, value); }
        public int UId { get => uId; set => SetProperty(ref uId, value); }
        public DelegateCommand AddArticleCommand { get; }
        public DelegateCommand SubmitCommand { get; }
        public DelegateCommand<ReceiveArticleDto> EditArticleCommand { get; }
        public DelegateCommand<ReceiveArticleDto> RemoveCommand { get; }
        public override bool IsRepeat => false;

        public ReceiveViewModel(IDialogService dialogService, IEventAggregator eventAggregator, IExchequerService exService)
        {
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            this.exService = exService;
            AddArticleCommand = new DelegateCommand(AddArticle);
            SubmitCommand = new DelegateCommand(Submit);
            EditArticleCommand = new DelegateCommand<ReceiveArticleDto>(EditArticle);
            RemoveCommand = new DelegateCommand<ReceiveArticleDto>(Remove);
            eventAggregator.GetEvent<ReceiveEvent>().Subscribe(HandleReceiveEvent);
        }

        // An opening-period cheque is saved by the dialog itself (it has an Id) and is no line here.
        private void HandleReceiveEvent(ExReceiveArticles obj)
        {
            if (obj == null || obj.Cheque is { Id: > 0 }) return;
            Articles.Add(new ReceiveArticleDto { ReceiveArticle = obj, Row = Articles.Count + 1 });
        }

        private DateTime? ParseDate()
        {
            try { return PersianDateTime.Parse(Date).ToDateTime(); }
            catch { return null; }
        }

        private void AddArticle()
        {
            var parameters = new DialogParameters
            {
                { "receiveDate", ParseDate() ?? DateTime.Now },
                { "currentChequeNumbers", Articles.Where(a => a.ReceiveArticle.Cheque != null).Select(a => a.ChequeNumber).ToList() }
            };
            var newCheques = Articles.Where(a => a.ReceiveArticle.Cheque is { Id: 0 }).ToList();
            if (newCheques.Any())
                parameters.Add("latestChequeUId", newCheques.Max(a => a.ReceiveArticle.Cheque.UId));
            // New lines come back through ReceiveEvent, not through the callback.
            dialogService.ShowDialog("AddReceiveDView", parameters, null);
        }

        private void EditArticle(ReceiveArticleDto obj)
        {
            if (obj == null) return;
            var parameters = new DialogParameters { { "isEdit", true }, { "receive", obj.ReceiveArticle }, { "receiveDate", ParseDate() ?? DateTime.Now } };
            dialogService.ShowDialog("AddReceiveDView", parameters, r =>
            {
                if (r.Result == ButtonResult.OK)
                    Articles.NotifyItemUpdated(obj, new ReceiveArticleDto { ReceiveArticle = r.Parameters.GetValue<ExReceiveArticles>("article"), Row = obj.Row });
            });
        }

        private void Remove(ReceiveArticleDto obj)
        {
            if (obj == null) return;
            // A saved cheque that has moved past its first status cannot leave the receipt.
            if (obj.ReceiveArticle.Cheque?.ChequeStatuses?.Any(a => a.ChequeStatus != ChequeStatuses.Current) == true)
            {
                dialogService.ShowMessageDialog("هشدار", "این چک منتقل شده است. لذا امکان حذف وجود ندارد");
                return;
            }
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این دریافت اطمینان دارید؟", 1, r =>
            {
                if (r.Result == ButtonResult.Yes)
                    Articles.Remove(obj);
            });
        }

        private async void Submit()
        {
            if (isBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
                return;
            }
            if (Articles.Count == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "دریافت بدون ردیف نمی تواند ثبت شود");
                return;
            }
            var date = ParseDate();
            if (date == null)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ مشخص نشده است یا قابل قبول نیست");
                return;
            }
            if (date.Value.Date < ConstValues.SaleMali.From.GetValueOrDefault().Date || date.Value.Date > ConstValues.SaleMali.Until.GetValueOrDefault(DateTime.MaxValue).Date)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return;
            }
            isBusy = true;
            try
            {
                var articles = Articles.Select(a => a.ReceiveArticle).ToList();
                if (preReceive != null)
                {
                    preReceive.Receive.Date = date.Value;
                    preReceive.Receive.Desc = Desc;
                    preReceive.Receive.UserId = ConstValues.User.Id;
                    preReceive.Receive.ReceiveArticles = articles;
                    // Cheques that left the receipt are removed; new ones get their first status.
                    var removed = savedCheques.Where(c => !articles.Any(a => a.Cheque == c)).ToList();
                    var added = articles.Where(a => a.Cheque is { Id: 0 }).Select(a => a.Cheque).ToList();
                    preReceive = await exService.UpdateReceive(preReceive, removed, added);
                    dialogService.ShowMessageDialog("پیغام", "دریافت با موفقیت ویرایش شد");
                    eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("ReceiveView");
                }
                else
                {
                    await exService.InsertReceive(new ExReceives
                    {
                        Date = date.Value, Desc = Desc, UId = UId, ReceiveArticles = articles,
                        SaleMaliId = ConstValues.SaleMali.Id, UserId = ConstValues.User.Id
                    });
                    dialogService.ShowMessageDialog("پیغام", "دریافت با موفقیت ثبت شد");
                    Articles.Clear();
                    UId++;
                }
            }
            finally { isBusy = false; }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) { }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded) return;
            isLoaded = true;
            if (navigationContext.Parameters.ContainsKey("receive"))
            {
                preReceive = navigationContext.Parameters.GetValue<ReceiveDto>("receive");
                UId = preReceive.Receive.UId;
                Date = preReceive.Date;
                Desc = preReceive.Receive.Desc;
                Articles.AddRange(preReceive.Articles);
                savedCheques = preReceive.Receive.ReceiveArticles.Where(a => a.Cheque is { Id: > 0 }).Select(a => a.Cheque).ToList();
                Title = $"ویرایش دریافت {UId}";
            }
            else
            {
                UId = await exService.GetLatestReceiveUId();
                Title = "عملیات دریافت";
            }
        }
    }
}
