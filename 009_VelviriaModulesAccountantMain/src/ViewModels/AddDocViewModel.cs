/*
 * View model for a screen that enters a new accounting document or edits an existing one, row by
 * row. OnNavigatedTo loads the document-number map, the leaf accounts and the
 * account-to-float-group links, then either opens a document for editing or proposes the next free
 * number. Each row holds an account, an amount on the BedAmount or BesAmount side, and any
 * required person, project or cost-center float item. Assigning DocUId runs CheckDoc, which
 * switches between edit mode and new mode. Submit inserts new documents inside a repository
 * transaction and routes edit mode to Edit, which updates editedDoc; PrintDoc renders either
 * through a Stimulsoft report.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Events;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Syncfusion.UI.Xaml.Grid;
using System.Runtime.CompilerServices;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    /// <summary>
    /// IsNavigationTarget always returns false, so Prism region navigation builds a fresh view and
    /// view model on each navigation here instead of reusing this instance.
    /// </summary>
    internal class AddDocViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Replaced on every person search; cancelling the old source first signals the token that
        /// was handed to the previous, possibly still running, repository query.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private string personQuery;
        /// <summary>
        /// Loaded once in OnNavigatedTo. SetFloatItems reads it to decide which float kinds an
        /// account needs, and EditArticle passes it to the dialog, so both require navigation to
        /// have finished loading it.
        /// </summary>
        private IEnumerable<FloatGroupAccounts> floatGroupAccounts;
        /// <summary>
        /// Maps each known document number to a flag. A false flag makes CheckDoc open that
        /// document for editing; a true flag makes Submit and Edit refuse the number; an absent key
        /// means a new document. After an insert the whole map is replaced, not changed in place.
        /// </summary>
        private IReadOnlyDictionary<int, bool> allDocUIds;

        /// <summary>
        /// While true, setting PersonQuery updates the text without starting a search, so moving
        /// through the suggestion list does not query again.
        /// </summary>
        public bool IsNavigatingSuggestions { get; set; }
        public string PersonQuery
        {
            get => personQuery; set
            {
                // Captures the previous text before SetProperty overwrites the field, so the
                // comparison below can tell a real change from a repeated assignment.
                var oldQuery = new string(personQuery);
                SetProperty(ref personQuery, value);
                if (!IsNavigatingSuggestions && value != oldQuery)
                {
                    // The search is started without being awaited. A later keystroke starts
                    // another search, which cancels this one's token.
                    _ = SearchPersonsAsync(personQuery);
                }
            }
        }

        private string submitSubject;

        public string SubmitSubject
        {
            get => submitSubject; set => SetProperty(ref submitSubject, value);
        }

        private object docCat;
        private string userName;
        private bool isPersonPopupOpened;

        /// <summary>
        /// Holds one of the anonymous items from Cats. Submit reads DocCat.Value through dynamic
        /// binding, so any value assigned here needs a Value member of type DocCats.
        /// </summary>
        public dynamic DocCat
        {
            get => docCat; set
            {
                SetProperty(ref docCat, value);
            }
        }
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<DocArticleDto> Articles { get; set; } = new ObservableCollection<DocArticleDto>();
        public ObservableCollection<FloatItemGroupDto> Persons { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> Projects { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public ObservableCollection<FloatItemGroupDto> CostCenters { get; set; } = new ObservableCollection<FloatItemGroupDto>();
        public GridRowDragDropController ArticleDragController { get; set; } = new GridRowDragDropController();

        public bool IsPersonPopupOpened
        {
            get => isPersonPopupOpened;
            set { SetProperty(ref isPersonPopupOpened, value); }
        }

        public string UserName
        {
            get => userName;
            set
            {
                SetProperty(ref userName, value);
            }
        }

        public bool HavePersonFloat
        {
            get => havePersonFloat;
            set { SetProperty(ref havePersonFloat, value); }
        }

        public bool HaveCostCenterFloat
        {
            get => haveCostCenterFloat;
            set { SetProperty(ref haveCostCenterFloat, value); }
        }

        public bool HaveProjectFloat
        {
            get => haveProjectFloat;
            set { SetProperty(ref haveProjectFloat, value); }
        }

        public bool IsEdit
        {
            get => isEdit;
            set
            {
                SetProperty(ref isEdit, value);
                // The button caption follows the mode; it is recomputed on every IsEdit
                // assignment, including from CheckDoc.
                SubmitSubject = IsEdit ? "ویرایش سند F5" : "ثبت سند F5";
            }
        }

        public bool IsAccountFocus
        {
            get => isAccountFocus;
            set { SetProperty(ref isAccountFocus, value); }
        }

        public int FirstFreeUId
        {
            get => firstFreeUId;
            set { SetProperty(ref firstFreeUId, value); }
        }

        public decimal DocRemainingAmount
        {
            get => docRemainingAmount;
            set { SetProperty(ref docRemainingAmount, value); }
        }

        public string DocRemainingType
        {
            get => docRemainingType;
            set { SetProperty(ref docRemainingType, value); }
        }

        public decimal BedAmount
        {
            get => bedAmount;
            set { SetProperty(ref bedAmount, value); }
        }

        public decimal BesAmount
        {
            get => besAmount;
            set { SetProperty(ref besAmount, value); }
        }

        public string ArticleStatus
        {
            get => articleStatus;
            set { SetProperty(ref articleStatus, value); }
        }

        public string ArticleDesc
        {
            get => articleDesc;
            set { SetProperty(ref articleDesc, value); }
        }

        public AccountDto Account
        {
            get => account;
            set
            {
                // The lists and the three selected float items are cleared before loading, so no
                // selection made for the previous account survives a change of account, including
                // the reset to null after AddArticle.
                SetProperty(ref account, value);
                Persons.Clear();
                CostCenters.Clear();
                Projects.Clear();
                PersonGroupDto = null;
                ProjectGroupDto = null;
                CostCenterGroupDto = null;
                if (value != null)
                {
                    // Not awaited. SetFloatItems sets the three Have*Float flags before its first
                    // await, so they are current when this setter returns; the project and
                    // cost-center lists fill in later.
                    _ = SetFloatItems(value);
                }
            }
        }

        public int DocUId
        {
            get => docUId;
            set
            {
                SetProperty(ref docUId, value);
                // Every assignment runs CheckDoc, including the ones made in code by
                // OnNavigatedTo, Submit and SettingEditDoc, so setting a number may load a
                // document or clear the entry grid.
                CheckDoc(value);
            }
        }

        public MainUsers User { get; set; }

        public DateTime DocDate
        {
            get => docDate;
            set { SetProperty(ref docDate, value); }
        }

        public string DocDesc
        {
            get => docDesc;
            set { SetProperty(ref docDesc, value); }
        }

        public DocArticleDto Article
        {
            get => article;
            set { SetProperty(ref article, value); }
        }

        public FloatItemGroupDto PersonGroupDto
        {
            get => personGroupDto;
            set { SetProperty(ref personGroupDto, value); }
        }

        public FloatItemGroupDto ProjectGroupDto
        {
            get => projectGroupDto;
            set { SetProperty(ref projectGroupDto, value); }
        }

        public FloatItemGroupDto CostCenterGroupDto
        {
            get => costCenterGroupDto;
            set { SetProperty(ref costCenterGroupDto, value); }
        }

        private readonly IAccountRepository accountRepository;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private int docUId;
        private AccountDto account;
        private DocArticleDto article;

        private string articleDesc;
        private string articleStatus;
        private decimal bedAmount;
        private decimal besAmount;
        private decimal docRemainingAmount;
        private string docRemainingType;
        private bool isAccountFocus = true;
        private string docDesc;
        private int firstFreeUId;
        private bool isEdit;
        private DateTime docDate = DateTime.Now;
        /// <summary>
        /// Document currently shown in edit mode, or null in new mode. Print, RemoveDoc and Edit
        /// all act on this object.
        /// </summary>
        private AccDocs editedDoc;
        private bool havePersonFloat = false;
        private bool haveProjectFloat = false;
        private bool haveCostCenterFloat = false;
        private FloatItemGroupDto personGroupDto;
        private FloatItemGroupDto projectGroupDto;
        private FloatItemGroupDto costCenterGroupDto;
        private PersianCalendar pc = new PersianCalendar();
        private bool isLoaded;
        /// <summary>
        /// Set when Submit or Edit rejects a number that belongs to a deleted document. While true,
        /// CheckDoc's new-mode branch keeps the typed rows, description and date, so they survive
        /// choosing another number.
        /// </summary>
        private bool remainItems;
        public override bool IsRepeat => true;

        /// <summary>
        /// Builds one item for each DocCats value, holding its description and the value itself.
        /// OnNavigatedTo takes the first one as the default category, and SettingEditDoc looks up
        /// the item whose Value matches the edited document.
        /// </summary>
        public IEnumerable<object> Cats { get; set; } = Enum.GetValues(typeof(DocCats)).Cast<DocCats>().Select(a => new { CatDesc = a.GetDescription(), Value = a });

        public IEnumerable<AccDocAutoDescs> AutoDocDecs { get; set; }

        public DelegateCommand<object> SubmitCommand { get; set; }

        public DelegateCommand AddArticleCommand { get; set; }
        public DelegateCommand AutomaticAmountCommand { get; set; }
        public DelegateCommand<DocArticleDto> EditArticleCommand { get; set; }
        public DelegateCommand<object> ArticlesDropCommand { get; set; }

        public DelegateCommand FillArticleDescCommand { get; set; }
        public DelegateCommand<DocArticleDto> RemoveArticleCommand { get; set; }
        public DelegateCommand SetLatestArticleNumberCommand { get; set; }
        public DelegateCommand<object> SetSummariesCommand { get; set; }
        public DelegateCommand<DocArticleDto> DeleteArticleCommand { get; set; }
        public DelegateCommand<DocArticleDto> CopyArticleCommand { get; set; }
        public DelegateCommand ShiftNumbersCommand { get; set; }
        public DelegateCommand ThousandCommand { get; set; }
        public DelegateCommand HoundredCommand { get; set; }
        public DelegateCommand RemoveDocCommand { get; set; }
        public DelegateCommand<object> EditCommand { get; set; }
        public DelegateCommand PrintCommand { get; set; }

        public DelegateCommand<object> PersonQueryChangedCommand { get; set; }


        /// <summary>
        /// Wires every command to its handler and loads the automatic descriptions synchronously
        /// from the repository. It also subscribes to new-account events and to changes of the row
        /// collection.
        /// </summary>
        public AddDocViewModel(IAccountRepository accountRepository, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            // A new account created anywhere reaches HandleAddNewAccount, which keeps the account
            // list limited to leaves.
            eventAggregator.GetEvent<AccAddedEvent>().Subscribe(HandleAddNewAccount);
            Title = "ثبت سند جدید";
            this.accountRepository = accountRepository;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            ShiftNumbersCommand = new DelegateCommand(ShiftNumbers);
            SubmitCommand = new DelegateCommand<object>(Submit);
            AddArticleCommand = new DelegateCommand(AddArticle);
            AutomaticAmountCommand = new DelegateCommand(AutomaticAmount);
            EditArticleCommand = new DelegateCommand<DocArticleDto>(EditArticle);
            ArticlesDropCommand = new DelegateCommand<object>(ArticlesDrop);
            FillArticleDescCommand = new DelegateCommand(FillArticleDesc);
            RemoveArticleCommand = new DelegateCommand<DocArticleDto>(RemoveArticle);
            SetLatestArticleNumberCommand = new DelegateCommand(SetLatestArticleNumber);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            DeleteArticleCommand = new DelegateCommand<DocArticleDto>(DeleteArticle);
            CopyArticleCommand = new DelegateCommand<DocArticleDto>(CopyArticle);
            ThousandCommand = new DelegateCommand(Thousand);
            RemoveDocCommand = new DelegateCommand(RemoveDoc);
            PersonQueryChangedCommand = new DelegateCommand<object>(PersonQueryChanged);
            // Multiplies both entry amounts, for example typing 25 and running this gives 2500;
            // Thousand does the same with 1000.
            HoundredCommand = new DelegateCommand(() =>
            {
                BedAmount = BedAmount * 100;
                BesAmount = BesAmount * 100;
            });
            PrintCommand = new DelegateCommand(Print);
            EditCommand = new DelegateCommand<object>(Edit);
            AutoDocDecs = accountRepository.GetDocAutoDescs();
            // Every add, remove, replace or reset of Articles recomputes the remaining balance.
            // Changing an amount inside an existing row object does not raise this event.
            Articles.CollectionChanged += Articles_CollectionChanged;
            ArticleDragController.Drop += ArticleDragController_Drop;
            ArticleDragController.Dropped += ArticleDragController_Dropped;
        }

        /// <summary>
        /// Moves the entered amount to the opposite side. BedAmount is checked first: Bed 500, Bes
        /// 0 gives Bes 500, Bed 0. If both are positive, Bed overwrites Bes and becomes 0. If
        /// neither is positive, nothing changes.
        /// </summary>
        private void ShiftNumbers()
        {
            if (BedAmount > 0)
            {
                BesAmount = BedAmount;
                BedAmount = 0;
                return;
            }

            if (BesAmount > 0)
            {
                BedAmount = BesAmount;
                BesAmount = 0;
                return;
            }
        }

        private void PersonQueryChanged(object obj)
        {
        }

        private void ArticleDragController_Dropped(object sender, GridRowDroppedEventArgs e)
        {
            // Raises a change notification under a name that matches no property here, so only a
            // listener watching for that exact name reacts to a completed row drag.
            RaisePropertyChanged("RowsChanged");
        }

        private void Print()
        {
            // Printing from this screen only covers a document already open in edit mode; in new
            // mode the command does nothing.
            if (editedDoc is null)
            {
                return;
            }

            PrintDoc(editedDoc);
        }

        private void RemoveDoc()
        {
            if (editedDoc is null)
            {
                dialogService.ShowMessageDialog("هشدار", "سندی برای حذف وجود ندارد");
                return;
            }

            // Only these four categories may be deleted from this screen; any other category stops
            // with a warning before the confirmation dialog is shown.
            if (editedDoc.Cat != DocCats.Mixed && editedDoc.Cat != DocCats.FirstPeriod && editedDoc.Cat != DocCats.EndPeriod && editedDoc.Cat != DocCats.CloseAccDoc)
            {
                dialogService.ShowMessageDialog("هشدار", "فقط سندهای مرکب، افتتاحیه، اختتامیه و بستن سود و زیان قابلیت حذف دارند.");
                return;
            }

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این سند اطمینان دارید؟", 1, r =>
            {
                // Deletion, the success message and closing the tab all happen only on a Yes
                // result; any other answer leaves the document untouched.
                if (r.Result == ButtonResult.Yes)
                {
                    accountRepository.DeleteDoc(editedDoc);
                    dialogService.ShowMessageDialog("پیغام", "حذف سند با موفقیت انجام شد");
                    eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("AddDocView");
                }
            });
        }

        private void Thousand()
        {
            BedAmount = BedAmount * 1000;
            BesAmount = BesAmount * 1000;
        }

        /// <summary>
        /// Fills the entry fields from an existing row so a similar row can be added. Account is
        /// assigned first because its setter nulls the three float selections, which would
        /// otherwise erase the values set after it.
        /// </summary>
        private void CopyArticle(DocArticleDto obj)
        {
            if (obj is null)
            {
                return;
            }

            Account = Accounts.FirstOrDefault(a => a.Account.Id == obj.Article.AccountId);
            ArticleDesc = obj.Article.Desc;
            // Each float selection is looked up in the Persons collection by the FloatItemId of
            // the row's first float of that kind, and stays null when the row has no such float or
            // no item in the list matches.
            PersonGroupDto = obj.Article.FloatDocArticles.Any(x => x.FloatItem.FloatType == Models.Enums.Entities.FloatTypes.Person)
                ? Persons.FirstOrDefault(a => a.FloatItem.Id == obj.Article.FloatDocArticles.FirstOrDefault(x => x.FloatItem.FloatType == Models.Enums.Entities.FloatTypes.Person).FloatItemId)
                : null;
            ProjectGroupDto = obj.Article.FloatDocArticles.Any(x => x.FloatItem.FloatType == Models.Enums.Entities.FloatTypes.Project)
                ? Persons.FirstOrDefault(a => a.FloatItem.Id == obj.Article.FloatDocArticles.FirstOrDefault(x => x.FloatItem.FloatType == Models.Enums.Entities.FloatTypes.Project).FloatItemId)
                : null;
            CostCenterGroupDto = obj.Article.FloatDocArticles.Any(x => x.FloatItem.FloatType == Models.Enums.Entities.FloatTypes.CostCenter)
                ? Persons.FirstOrDefault(a => a.FloatItem.Id == obj.Article.FloatDocArticles.FirstOrDefault(x => x.FloatItem.FloatType == Models.Enums.Entities.FloatTypes.CostCenter).FloatItemId)
                : null;
            // The amount goes to the side named by the row's Type, and the other side is set to 0.
            BedAmount = obj.Article.Type == Models.Enums.Entities.ArticleNature.Bed ? obj.Article.Amount : 0;
            BesAmount = obj.Article.Type == Models.Enums.Entities.ArticleNature.Bes ? obj.Article.Amount : 0;
        }

        private void DeleteArticle(DocArticleDto obj)
        {
            if (obj is null)
            {
                return;
            }

            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این ردیف اطمینان دارید؟", 1, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    Articles.Remove(obj);

                    // Closes the gap left by the removed row. For example, with rows 1 to 4 and
                    // row 2 deleted, rows 3 and 4 become 2 and 3.
                    Articles.Where(a => a.Article.Row > obj.Article.Row).ToList().ForEach(a =>
                    {
                        a.Article.Row -= 1;
                    });

                    Articles.Refresh();
                }
            });
        }

        private void SetSummaries(object obj)
        {
            // Called for the grid's unbound summary row; the argument is cast without a check, so
            // the command must only be bound to that grid event.
            var objArg = (GridUnBoundRowEventsArgs)obj;

            if (objArg.Column.MappingName == "BedAmount")
            {
                // The n0 format gives thousands separators and no decimals under the current
                // culture, for example 1234567 becomes 1,234,567.
                objArg.Value = string.Format("{0:n0}", Articles.Sum(a => a.BedAmount));
                objArg.Handled = true;
                return;
            }

            if (objArg.Column.MappingName == "BesAmount")
            {
                objArg.Value = string.Format("{0:n0}", Articles.Sum(a => a.BesAmount));
                objArg.Handled = true;
                return;
            }

            if (objArg.Column.MappingName == "Article.Row")
            {
                // The summary under the row-number column shows how many rows there are, not a
                // sum.
                objArg.Value = string.Format("{0:n0}", Articles.Count());
                objArg.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Proposes a balancing row by putting the last row's amount on the opposite side. For
        /// example, if the last row has BedAmount 300, then BesAmount becomes 300. The field on the
        /// same side is left as it was, and the last row's description is copied.
        /// </summary>
        private void SetLatestArticleNumber()
        {
            if (Articles.Count == 0)
            {
                return;
            }

            var lastArticle = Articles.Last();
            if (lastArticle.BedAmount > 0)
            {
                BesAmount = lastArticle.BedAmount;
            }
            else if (lastArticle.BesAmount > 0)
            {
                BedAmount = lastArticle.BesAmount;
            }

            ArticleDesc = lastArticle.Article.Desc;
        }

        private void RemoveArticle(DocArticleDto obj)
        {
            // Renumbering uses the 0-based position of the row instead of its Row value. This
            // matches only while each row's Row equals its index plus 1: removing index 1 from
            // rows 1, 2 and 3 turns row 3 into 2.
            var index = Articles.IndexOf(obj);
            var temp = Articles.ToList();
            temp.Where(a => a.Article.Row > index).ToList().ForEach(a =>
            {
                a.Article.Row -= 1;
            });
            temp.Remove(obj);
            // Clearing and re-adding the rebuilt list makes the collection raise change events, so
            // the remaining balance is recomputed.
            Articles.Clear();
            Articles.AddRange(temp);
            Articles.Refresh();
        }

        /// <summary>
        /// Keeps Accounts limited to leaf accounts. When the new account's parent is in the list,
        /// the parent has stopped being a leaf, so it is removed and every row that used it is
        /// moved to the new account.
        /// </summary>
        private void HandleAddNewAccount(AccAccounts obj)
        {
            if (Accounts.Any(a => a.Account.Id == obj.Parent.Id))
            {
                var prevAccount = Accounts.FirstOrDefault(a => a.Account.Id == obj?.Parent?.Id);
                if (prevAccount != null)
                {
                    Accounts.Remove(prevAccount);
                }

                if (Articles.Any(a => a.Article.AccountId == prevAccount.Account.Id))
                {
                    var temp = Articles.ToList();
                    foreach (var item in temp.Where(a => a.Article.AccountId == prevAccount.Account.Id).ToList())
                    {
                        item.Article.Account = obj;
                        item.Article.AccountId = obj.Id;
                    }
                    // The rows are rebuilt with Clear and AddRange so the grid and the balance
                    // handler see the changed account on the existing row objects.
                    Articles.Clear();
                    Articles.AddRange(temp);
                }
            }

            Accounts.Add(new AccountDto { Account = obj, NameWithParent = GetNameWithParent(obj) });
        }

        /// <summary>
        /// Recurses up the Parent chain until it reaches an account with no parent. For example,
        /// account C under B under A gives "C &lt;- B &lt;- A".
        /// </summary>
        private string GetNameWithParent(AccAccounts obj)
        {
            var nameWithParent = obj.Desc;
            if (obj.Parent != null)
            {
                nameWithParent = nameWithParent + " <- " + GetNameWithParent(obj.Parent);
            }

            return nameWithParent;
        }

        /// <summary>
        /// The last row's description wins over the document description; when there are no rows
        /// and DocDesc is empty, ArticleDesc is left unchanged.
        /// </summary>
        private void FillArticleDesc()
        {
            if (Articles.Any())
            {
                ArticleDesc = Articles.Last().Article.Desc;
                return;
            }

            if (!string.IsNullOrEmpty(DocDesc))
            {
                ArticleDesc = DocDesc;
                return;
            }
        }

        private void ArticleDragController_Drop(object sender, GridRowDropEventArgs e)
        {
        }

        private void ArticlesDrop(object obj)
        {
        }

        private void EditArticle(DocArticleDto obj)
        {
            if (obj is null)
            {
                return;
            }

            var param = new DialogParameters();
            param.Add("article", obj.Article);
            param.Add("accounts", Accounts);
            // Single requires exactly one account in the list with the row's account id; a row
            // whose account has since been replaced or removed makes this throw.
            param.Add("account", Accounts.Single(a => a.Account.Id == obj.Article.Account.Id));
            param.Add("floatGroupAccounts", floatGroupAccounts.ToList());

            dialogService.ShowDialog("EditArticleDView", param, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    var model = r.Parameters.GetValue<AccDocArticles>("article");
                    var item = new DocArticleDto { Article = model };
                    // The returned article is matched back to its row by Row number, and a new
                    // wrapper is put in that slot. The replace raises CollectionChanged, so the
                    // balance is recomputed.
                    Articles[Articles.IndexOf(Articles.Single(a => a.Article.Row == item.Article.Row))] = item;
                }
            });
        }

        /// <summary>
        /// Puts the whole remaining amount on the side that balances the rows. For example, Bed
        /// total 1000 and Bes total 600 give BesAmount 400 and BedAmount 0. When the rows already
        /// balance, BedAmount becomes 0.
        /// </summary>
        private void AutomaticAmount()
        {
            if (Articles.Sum(a => a.BedAmount) - Articles.Sum(a => a.BesAmount) > 0)
            {
                BesAmount = Math.Abs(DocRemainingAmount);
                BedAmount = 0;
                return;
            }

            BesAmount = 0;
            BedAmount = Math.Abs(DocRemainingAmount);
        }

        private void Articles_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DocRemainingAmount = Math.Abs(Articles.Sum(a => a.BedAmount) - Articles.Sum(a => a.BesAmount));
            // A positive Bed-minus-Bes difference gives the first label; a zero or negative
            // difference gives the second, so a balanced document shows the second label.
            DocRemainingType = (Articles.Sum(a => a.BedAmount) - Articles.Sum(a => a.BesAmount) > 0) ? "بدهکار" : "بستانکار";
        }

        private void AddArticle()
        {
            ArticleStatus = string.Empty;
            // Requires an account and a nonzero amount. Bed 0 and Bes 0 are rejected, and so is a
            // negative Bed with Bes 0.
            if (Account is null || (BedAmount <= 0 && BesAmount == 0))
            {
                ArticleStatus = "لطفا مقادیر خواسته شده را تکمیل کنید";
                return;
            }

            var model = new AccDocArticles
            {
                AccountId = Account.Account.Id,
                Desc = ArticleDesc,
                Amount = BedAmount > 0 ? BedAmount : BesAmount,
                IsActive = true,
                Row = Articles.Count + 1,
                Type = BedAmount > 0 ? ArticleNature.Bed : ArticleNature.Bes,
                UserId = ConstValues.User.Id,
                Account = Account.Account,
                FloatDocArticles = new List<FloatDocArticles>()
            };

            // Each float kind flagged for the account must have a selection. Any missing one
            // leaves a status message and returns before anything is added, keeping all the
            // entered values.
            if (havePersonFloat)
            {
                if (PersonGroupDto is null)
                {
                    ArticleStatus = "شخص نمی تواند در این حساب خالی باشد";
                    return;
                }
                model.FloatDocArticles.Add(new FloatDocArticles { FloatGroupId = PersonGroupDto.FloatGroup.Id, FloatItemId = PersonGroupDto.FloatItem.Id, FloatItem = PersonGroupDto.FloatItem, FloatGroup = PersonGroupDto.FloatGroup });
            }

            if (HaveProjectFloat)
            {
                if (ProjectGroupDto is null)
                {
                    ArticleStatus = "پروژه نمی تواند در این حساب خالی باشد";
                    return;
                }
                model.FloatDocArticles.Add(new FloatDocArticles { FloatGroupId = ProjectGroupDto.FloatGroup.Id, FloatItemId = ProjectGroupDto.FloatItem.Id, FloatItem = ProjectGroupDto.FloatItem, FloatGroup = ProjectGroupDto.FloatGroup });
            }

            if (HaveCostCenterFloat)
            {
                if (CostCenterGroupDto is null)
                {
                    ArticleStatus = "مرکز هزینه نمی تواند در این حساب خالی باشد";
                    return;
                }
                model.FloatDocArticles.Add(new FloatDocArticles { FloatGroupId = CostCenterGroupDto.FloatGroup.Id, FloatItemId = CostCenterGroupDto.FloatItem.Id, FloatItem = CostCenterGroupDto.FloatItem, FloatGroup = CostCenterGroupDto.FloatGroup });
            }

            Articles.Add(new DocArticleDto
            {
                Article = model
            });
            // Clears the entry fields for the next row. Setting Account to null also clears the
            // float lists and selections through its setter, and the flags are then reset
            // explicitly.
            ArticleDesc = null;
            Account = null;
            BesAmount = BedAmount = 0;
            IsAccountFocus = true;
            PersonGroupDto = null;
            ProjectGroupDto = null;
            CostCenterGroupDto = null;
            HaveProjectFloat = HavePersonFloat = HaveCostCenterFloat = false;
            Articles.Refresh();
            // Change notification under a name that matches no property here, for a view that
            // listens for row additions by that name.
            RaisePropertyChanged("addArticle");
        }

        /// <summary>
        /// Runs in edit mode only through Submit. The checks run in a fixed order: permission, date
        /// range, merged document, empty rows, deleted number, balance (skipped for a Pishnevis
        /// save) and category. Each failing check returns before editedDoc is changed.
        /// </summary>
        private async void Edit(object isPishnevis)
        {
            // Parses the parameter's text: true or "True" give true, while null or unparsable text
            // give false.
            bool IsPishnevis = bool.TryParse(isPishnevis?.ToString() ?? "false", out var temp) ? temp : false;

            if (!ConstValues.Permissions.Contains(Models.Enums.Entities.PermissionEnums.EditDoc))
            {
                return;
            }

            var date = getDate();
            if (!date.HasValue)
            {
                return;
            }

            if (editedDoc != null && editedDoc.IsCreateFromMerge)
            {
                dialogService.ShowMessageDialog("هشدار", "سند های ادغام شده قابلیت ویرایش ندارند");
                return;
            }

            if (Articles.Count is 0)
            {
                dialogService.ShowMessageDialog("هشدار", "سند نمی تواند بدون آرتیکل باشد");
                return;
            }

            // A number flagged true in allDocUIds belongs to a deleted document and is refused;
            // remainItems keeps the typed rows through the next CheckDoc.
            if (allDocUIds.Any(a => a.Key == DocUId && a.Value is true))
            {
                dialogService.ShowMessageDialog("هشدار", "این شماره سند متعلق به یک سند حذف شده است و نمی توانید از آن استفاده کنید");
                remainItems = true;
                return;
            }

            if (DocRemainingAmount != 0 && !IsPishnevis)
            {
                dialogService.ShowMessageDialog("هشدار", "سند بالانس نشده است.");
                return;
            }

            if (editedDoc.Cat != DocCats.Mixed)
            {
                dialogService.ShowMessageDialog("هشدار", "فقط سندهای مرکب قابلیت ویرایش دارند.");
                return;
            }

            // The edited values are written onto the loaded object itself, so it is already
            // changed in memory even if the update below fails.
            editedDoc.Desc = DocDesc;
            editedDoc.Children = Articles.Select(a => a.Article).ToList();
            editedDoc.DocDate = date.Value;
            // A Pishnevis save stores that status and allows an unbalanced document; otherwise the
            // status is Aadi.
            editedDoc.Status = IsPishnevis ? DocStatus.Pishnevis : DocStatus.Aadi;

            try
            {
                await accountRepository.UpdateDocAsync(editedDoc);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageDialog("هشدار", "اشکال در ثبت. لطفا مجددا تلاش کنید");
                // A failed update shows a generic message followed by the exception text, inner
                // message and stack trace, then leaves the screen open for another try.
                dialogService.ShowMessageDialog("هشدار", $"{ex.Message} \n {ex.InnerException?.Message} \n {ex.StackTrace}");
                return;
            }

            dialogService.ShowMessageDialog("پیغام", "سند با موفقیت ویرایش شد");
            // After a successful update, the tab is closed by publishing the view name.
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("AddDocView");
        }

        /// <summary>
        /// Returns the chosen day combined with the current clock time, or null after showing a
        /// warning. Days outside the fiscal year or later than today are rejected.
        /// </summary>
        private DateTime? getDate()
        {
            // A missing fiscal-year bound reads as DateTime.MaxValue for Until and MinValue for
            // From, so that side of the range check never rejects a date.
            if (DocDate.Date > ConstValues.SaleMali.Until.GetValueOrDefault(DateTime.MaxValue).Date || DocDate.Date < ConstValues.SaleMali.From.GetValueOrDefault().Date)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب شده در محدوده سال مالی نیست");
                return null;
            }

            if (DocDate.Date > DateTime.Now.Date)
            {
                dialogService.ShowMessageDialog("هشدار", "تاریخ سند نمی تواند جلوتر از امروز باشد");
                return null;
            }

            return DocDate.Date.Add(DateTime.Now.TimeOfDay);
        }

        /// <summary>
        /// Single entry point for the save command. In edit mode it hands the draft flag to Edit;
        /// otherwise it validates the screen, inserts a new document inside a repository
        /// transaction, and resets the screen for the next document.
        /// </summary>
        private async void Submit(object obj)
        {
            var IsPishnevis = false;
            // The edit branches come first, so the NewDoc permission below only governs new
            // documents; EditDoc permission is checked inside Edit.
            if (IsEdit && editedDoc != null && bool.TryParse(obj?.ToString() ?? "false", out var isPishnevis) && isPishnevis)
            {
                EditCommand.Execute(true);
                return;
            }

            if (IsEdit && editedDoc != null)
            {
                EditCommand.Execute(false);
                return;
            }

            if (!ConstValues.Permissions.Contains(Models.Enums.Entities.PermissionEnums.NewDoc))
            {
                return;
            }

            // Unlike the TryParse above, bool.Parse here requires the command parameter to render
            // as True or False and throws otherwise.
            IsPishnevis = bool.Parse(obj.ToString());
            var date = getDate();
            if (!date.HasValue)
            {
                return;
            }

            if (DocCat == null)
            {
                dialogService.ShowMessageDialog("هشدار", "نوع سند انتخاب نشده است");
                return;
            }

            if (Articles.Count is 0)
            {
                dialogService.ShowMessageDialog("هشدار", "سند نمی تواند بدون آرتیکل باشد");
                return;
            }

            if (allDocUIds.Any(a => a.Key == DocUId && a.Value is true))
            {
                dialogService.ShowMessageDialog("هشدار", "این شماره سند متعلق به یک سند حذف شده است و نمی توانید از آن استفاده کنید");
                remainItems = true;
                return;
            }

            // For an unbalanced document, the dialog's Yes result switches the save to Pishnevis
            // and any other result cancels it. The cancel flag is read right after the call.
            if (DocRemainingAmount != 0 && !IsPishnevis)
            {
                var cancel = false;
                dialogService.ShowMessageDialog("هشدار", "سند بالانس نشده است. آیا می خواهید این سند را بعنوان پیش نویس ثبت کنید؟", 1, r =>
                {
                    if (r.Result != ButtonResult.Yes)
                    {
                        cancel = true;
                        return;
                    }

                    IsPishnevis = true;
                }, "ثبت بعنوان پیش نویس");

                if (cancel)
                {
                    return;
                }
            }

            var doc = new AccDocs();
            try
            {
                // The number actually stored is the repository's latest number plus 1, not the
                // DocUId shown on screen; when they differ, the message tells the user which
                // number will be used.
                var latestDocUId = accountRepository.GetLatestDocUId(ConstValues.SaleMali.Id) + 1;
                if (latestDocUId != DocUId)
                {
                    dialogService.ShowMessageDialog("هشدار", $"این سند با شماره {latestDocUId} ثبت خواهد شد. آیا موافق هستید؟", 1, r =>
                    {
                    });
                }

                // These three categories may exist only once; when GetAnyDocCat returns true the
                // save stops. That happens before BeginTransaction, so no transaction is left
                // open.
                if (DocCat.Value == DocCats.EndPeriod || DocCat.Value == DocCats.FirstPeriod || DocCat.Value == DocCats.CloseAccDoc)
                {
                    var anyDocCat = await accountRepository.GetAnyDocCat(DocCat.Value);
                    if (anyDocCat)
                    {
                        dialogService.ShowMessageDialog("هشدار", "سند با این نوع فقط می تواند یک بار در هر سال مالی اتفاق افتد");
                        return;
                    }
                }

                // Lazy projection over the rows. The Select below stamps CreatedAt on the same
                // article objects held by Articles, and ToList forces it to run.
                var temp = Articles.Select(a => a.Article);
                // Everything from here to CommitTransaction, including the screen reset, runs
                // inside the transaction; any exception is caught below and rolled back.
                await accountRepository.BeginTransaction();
                doc = new AccDocs
                {
                    Cat = DocCat.Value,
                    Children = temp.Select(a =>
                    {
                        a.CreatedAt = DateTime.Now; return a;
                    })
                        .ToList(),
                    DocDate = date.Value,
                    CreatedAt = DateTime.Now,
                    Desc = DocDesc,
                    IsActive = true,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    UserId = ConstValues.User.Id,
                    UId = latestDocUId,
                    Status = IsPishnevis ? Models.Enums.Entities.DocStatus.Pishnevis : Models.Enums.Entities.DocStatus.Aadi
                };

                doc.Id = await accountRepository.InsertDocAsync(doc);

                FirstFreeUId = (await accountRepository.GetLatestDocUIdAsync(ConstValues.SaleMali.Id) ?? 0) + 1;
                // Rows are cleared before DocUId is assigned. The new number is not yet in
                // allDocUIds, so CheckDoc takes its new-mode branch.
                Articles.Clear();
                DocUId = (await accountRepository.GetLatestDocUIdAsync(ConstValues.SaleMali.Id) ?? 0) + 1;
                DocDesc = string.Empty;
                Account = null;
                ArticleDesc = string.Empty;
                BesAmount = BedAmount = 0;
                remainItems = false;
                // The map is copied and the inserted number is marked as a live document. Typing
                // that number again then opens it for editing through CheckDoc.
                var docUIds = allDocUIds.ToDictionary(a => a.Key, a => a.Value);
                docUIds[doc.UId] = false;
                allDocUIds = docUIds;
                await accountRepository.CommitTransaction();
                // The Yes result prints the inserted document; either way the screen is already
                // reset for the next one.
                dialogService.ShowMessageDialog("پیغام", "سند با موفقیت ثبت شد", 1,
                    r =>
                    {
                        if (r.Result == ButtonResult.Yes)
                        {
                            PrintDoc(doc);
                            return;
                        }
                    }, "چاپ و بعدی", "بعدی");
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageDialog("هشدار", "اشکال در ثبت. لطفا مجددا تلاش کنید");
                dialogService.ShowMessageDialog("هشدار", $"{ex?.Message}\n {ex?.InnerException?.Message} \n {ex?.StackTrace}");
                // Rollback runs after both error dialogs have been requested.
                await accountRepository.RollbackTransaction();
                return;
            }

            // Reached only on success. It restores the submitted date, which CheckDoc may have
            // reset to now, so consecutive documents keep the same day.
            DocDate = date.Value;
        }

        /// <summary>
        /// Fills the report at the relative path with header variables and a flat list of rows.
        /// Definition and KolLevel lines are grouped under their parent accounts, ordered by parent
        /// Code. Each parent gets a Bed total row followed by its Bed lines, then a Bes total row
        /// followed by its Bes lines.
        /// </summary>
        private void PrintDoc(AccDocs doc)
        {
            var mydoc = new List<DocDto>();
            mydoc.Add(new DocDto { Doc = doc, Articles = doc.Children.Select(a => new DocArticleDto { Article = a }).ToList() });
            var path = "Reports/DocReport.mrt";
            var report = new StiReport();
            report.Load(path);
            report.Dictionary.Variables["DocUId"].Value = doc.UId.ToString();
            report.Dictionary.Variables["DocDesc"].Value = doc.Desc;
            report.Dictionary.Variables["DocDate"].Value = doc.DocDate.ConvertMiladiToShamsi().ToString();
            report.Dictionary.Variables["FirstSignature"].Value =
                ConstValues.Settings.FirstOrDefault(a => a.Key is "DocFirstSignature")?.StringValue;

            report.Dictionary.Variables["SecondSignature"].Value =
                    ConstValues.Settings.FirstOrDefault(a => a.Key is "DocSecondSignature")?.StringValue;

            report.Dictionary.Variables["ThirdSignature"].Value =
                    ConstValues.Settings.FirstOrDefault(a => a.Key is "DocThirdSignature")?.StringValue;

            // The amount written in words is the sum of Bed rows only, which equals the document
            // total when the document balances.
            report.Dictionary.Variables["TotalPricePersian"].Value = HumanReadableInteger.NumberToText(
                doc.Children.Where(a => a.Type == ArticleNature.Bed).Sum(a => a.Amount),
                Language.Persian);

            var bigItems = new List<ArticleRecord>();

            // Sorting by Type puts all rows of one side together within each group.
            var definitionLines = doc.Children.Where(a => a.Account.Nature == AccountNatures.Definition).OrderBy(a => a.Type).ToList();
            var kolLevelLines = doc.Children.Where(a => a.Account.Nature == AccountNatures.KolLevel).OrderBy(a => a.Type).ToList();

            // DistinctBy keeps one line per parent id and takes that line's loaded Parent, so
            // every Definition or KolLevel line needs its Account.Parent populated.
            var definitionLevelAccounts = definitionLines.DistinctBy(a => a.Account.ParentId).Select(a => a.Account.Parent).OrderBy(a => a.Code).ToList();
            var kolLevelAccounts = kolLevelLines.DistinctBy(a => a.Account.ParentId).Select(a => a.Account.Parent).OrderBy(a => a.Code).ToList();

            foreach (var acc in definitionLevelAccounts)
            {
                var accBedAmount = definitionLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bed).Sum(a => a.Amount);
                if (accBedAmount > 0)
                {
                    // A parent total row carries the sum in the Bed or Bes column. Its detail
                    // lines carry their own amount in Component instead. For example, parent lines
                    // of 200 and 300 give a total row of 500 followed by two rows of 200 and 300.
                    bigItems.Add(new ArticleRecord(acc.Code, acc.Desc, 0, accBedAmount, 0, string.Empty, string.Empty));
                    foreach (var art in definitionLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bed))
                    {
                        // Names of every float item on the line, joined with " , ".
                        var floats = string.Join(" , ", art.FloatDocArticles.Select(a => a.FloatItem.Name));
                        bigItems.Add(new ArticleRecord(art.Account.Code, art.Account.Desc, art.Amount, 0, 0, art.Desc, floats));
                    }
                }

                var accBesAmount = definitionLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bes).Sum(a => a.Amount);
                if (accBesAmount > 0)
                {
                    bigItems.Add(new ArticleRecord(acc.Code, acc.Desc, 0, 0, accBesAmount, string.Empty, string.Empty));
                    foreach (var art in definitionLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bes))
                    {
                        var floats = string.Join(" , ", art.FloatDocArticles.Select(a => a.FloatItem.Name));
                        bigItems.Add(new ArticleRecord(art.Account.Code, art.Account.Desc, art.Amount, 0, 0, art.Desc, floats));
                    }
                }
            }

            foreach (var acc in kolLevelAccounts)
            {
                var accBedAmount = kolLevelLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bed).Sum(a => a.Amount);
                if (accBedAmount > 0)
                {
                    bigItems.Add(new ArticleRecord(acc.Code, acc.Desc, 0, accBedAmount, 0, string.Empty, string.Empty));
                    foreach (var art in kolLevelLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bed))
                    {
                        var floats = string.Join(" , ", art.FloatDocArticles.Select(a => a.FloatItem.Name));
                        bigItems.Add(new ArticleRecord(art.Account.Code, art.Account.Desc, art.Amount, 0, 0, art.Desc, floats));
                    }
                }

                var accBesAmount = kolLevelLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bes).Sum(a => a.Amount);
                if (accBesAmount > 0)
                {
                    bigItems.Add(new ArticleRecord(acc.Code, acc.Desc, 0, 0, accBesAmount, string.Empty, string.Empty));
                    foreach (var art in kolLevelLines.Where(a => a.Account.ParentId == acc.Id && a.Type == ArticleNature.Bes))
                    {
                        var floats = string.Join(" , ", art.FloatDocArticles.Select(a => a.FloatItem.Name));
                        bigItems.Add(new ArticleRecord(art.Account.Code, art.Account.Desc, art.Amount, 0, 0, art.Desc, floats));
                    }
                }
            }

            // GroupLevel lines get no parent total row; each appears once, with its amount in the
            // Bed or Bes column and Component 0.
            foreach (var item in doc.Children.Where(a => a.Account.Nature == AccountNatures.GroupLevel).OrderBy(a => a.Type))
            {
                var floats = string.Join(" , ", item.FloatDocArticles.Select(a => a.FloatItem.Name));

                bigItems.Add(new ArticleRecord(item.Account.Code, item.Account.Desc, 0, item.Type == ArticleNature.Bed ? item.Amount : 0,
                    item.Type == ArticleNature.Bed ? 0 : item.Amount, item.Desc, floats));
            }

            // The list is registered under the name Items, which the report template binds to, and
            // the report is then shown in a WPF viewer.
            report.RegBusinessObject("Items", bigItems);

            report.ShowWithWpf();
        }

        /// <summary>
        /// Appends a labelled name for each float item. Because it starts from null, an empty
        /// collection returns null, not an empty string.
        /// </summary>
        string GetFloats(ICollection<FloatDocArticles> floatDocArticles)
        {
            string display = null;
            foreach (var val in floatDocArticles)
            {
                display += $"شخص: {val?.FloatItem?.Name}";
            }
            return display;
        }

        /// <summary>
        /// Decides the mode from allDocUIds, so that map must be loaded before DocUId is set. A
        /// number mapped to false loads that document for editing; a number that is unknown or
        /// flagged as deleted switches to new mode.
        /// </summary>
        private async void CheckDoc(int value)
        {
            if (allDocUIds.ContainsKey(value) && !allDocUIds[value])
            {
                // SettingEditDoc may assign DocUId again, which re-enters this method with the
                // same number; this check stops that re-entry from loading the document a second
                // time.
                if (value != editedDoc?.UId)
                {
                    editedDoc = await accountRepository.GetDoc(value);
                    IsEdit = true;
                    SettingEditDoc();
                    remainItems = false;
                }
            }
            else
            {
                IsEdit = false;
                Title = "ثبت سند جدید";
                // Unless a rejected save asked to keep them, the rows, description and date are
                // reset when the screen moves to new mode.
                if (!remainItems)
                {
                    Articles.Clear();
                    DocRemainingAmount = 0;
                    DocDesc = null;
                    DocDate = DateTime.Now;
                }
                editedDoc = null;
            }
        }

        /// <summary>
        /// Loads the shared data first: the document-number map, leaf accounts and float-group
        /// links. In edit mode it takes the document from editDoc, docUId or docId, in that order
        /// of preference. Otherwise it proposes the next number and, for a copy, preloads the given
        /// rows.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsEdit = navigationContext.Parameters.ContainsKey("isEdit");
            allDocUIds = await accountRepository.GetAllDocUIds();
            var list = await accountRepository.GetRawAccountsWithParent(true);
            // Only accounts with no children are offered for rows.
            Accounts.AddRange(list.Where(a => a.Children is null || a.Children.Count() == 0).OrderBy(a => a.Account.Code));
            floatGroupAccounts = await accountRepository.GetFloatGroupAccounts();
            if (IsEdit)
            {
                if (navigationContext.Parameters.ContainsKey("editDoc"))
                {
                    editedDoc = navigationContext.Parameters["editDoc"] as AccDocs;
                }
                else if (navigationContext.Parameters.ContainsKey("docUId"))
                {
                    var doc = await accountRepository.GetDoc((int)navigationContext.Parameters["docUId"]);
                    editedDoc = doc;
                }
                else if (navigationContext.Parameters.ContainsKey("docId"))
                {
                    var doc = await accountRepository.GetFullDocById((int)navigationContext.Parameters["docId"]);
                    editedDoc = doc;
                }

                // ToList copies the list but not the articles, so the Row values 1 to n are
                // written onto editedDoc's own children.
                var temp = editedDoc?.Children?.ToList();
                for (int i = 0; i < temp?.Count; i++)
                {
                    temp[i].Row = i + 1;
                }

                // A non-Mixed document is still loaded and shown after the warning; Edit refuses
                // to save it later.
                if (editedDoc?.Cat != DocCats.Mixed)
                {
                    dialogService.ShowMessageDialog("هشدار", "فقط سندهای مرکب قابلیت ویرایش دارند.");
                }

                SettingEditDoc();
                return;
            }

            // A missing latest number counts as 0, so the first document of a fiscal year gets 1,
            // and a latest of 41 gives 42.
            DocUId = (await accountRepository.GetLatestDocUIdAsync(ConstValues.SaleMali.Id) ?? 0) + 1;
            FirstFreeUId = (await accountRepository.GetLatestDocUIdAsync(ConstValues.SaleMali.Id) ?? 0) + 1;
            DocCat = Cats.FirstOrDefault();
            UserName = ConstValues.User.Name;
            if (navigationContext.Parameters.ContainsKey("isCopy"))
            {
                var items = navigationContext.Parameters.GetValue<List<DocArticleDto>>("articles");
                // Copied rows are added in their original Row order.
                items = items.OrderBy(a => a.Article.Row).ToList();
                Articles.AddRange(items);
            }
        }

        private void SettingEditDoc()
        {
            // Assigning runs CheckDoc; skipping the assignment when the numbers already match
            // avoids a needless pass through it.
            if (DocUId != editedDoc.UId)
            {
                DocUId = editedDoc.UId;
            }

            Articles.Clear();
            // A merged document shows its MergingArticles grouped by Type, while any other
            // document shows its Children in Row order.
            if (editedDoc?.IsCreateFromMerge is true)
            {
                foreach (var item in editedDoc.MergingArticles.OrderBy(a => a.Type))
                {
                    Articles.Add(new DocArticleDto { Article = item });
                }
            }
            else
            {
                foreach (var val in editedDoc?.Children.OrderBy(a => a.Row))
                {
                    Articles.Add(new DocArticleDto { Article = val });
                }
            }

            UserName = editedDoc.User.Name;
            DocRemainingAmount = Math.Abs(Articles.Sum(a => a.BedAmount) - Articles.Sum(a => a.BesAmount));
            DocDesc = editedDoc.Desc;
            Title = $"ویرایش سند {editedDoc.UId}";
            DocDate = editedDoc.DocDate;
            // Cats holds an item for every DocCats value, so a defined category always finds its
            // match here.
            DocCat = Cats.First(a => (DocCats)((dynamic)a).Value == editedDoc.Cat);
            Velviria.Libs.Core.Extensions.ListExtensions.Refresh(Articles);
        }

        /// <summary>
        /// Sets the three float flags from the links for this account, then loads the project and
        /// cost-center items. Person items are not loaded here; SearchPersonsAsync fills Persons as
        /// the user types.
        /// </summary>
        private async Task SetFloatItems(AccountDto value)
        {
            if (value != null)
            {
                HavePersonFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == Models.Enums.Entities.FloatTypes.Person);
                HaveProjectFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == Models.Enums.Entities.FloatTypes.Project);
                HaveCostCenterFloat = floatGroupAccounts.Any(a => a.AccountId == value.Account.Id && a.FloatGroup.FloatType == Models.Enums.Entities.FloatTypes.CostCenter);
            }

            if (HaveProjectFloat)
            {
                Projects.AddRange(await accountRepository.GetFloatItemGroups(value.Account.Id, Models.Enums.Entities.FloatTypes.Project));
            }

            if (HaveCostCenterFloat)
            {
                CostCenters.AddRange(await accountRepository.GetFloatItemGroups(value.Account.Id, Models.Enums.Entities.FloatTypes.CostCenter));
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private async Task SearchPersonsAsync(string personQuery)
        {
            // The popup is closed and any earlier search is cancelled before the new query starts,
            // so only the latest query's results open it again.
            IsPersonPopupOpened = false;

            cancellationTokenSource?.Cancel();
            cancellationTokenSource = new CancellationTokenSource();

            // Searches need both text and a chosen account; otherwise the suggestion list is just
            // emptied.
            if (string.IsNullOrEmpty(personQuery) || Account is null)
            {
                Persons.Clear();
                return;
            }

            // Only the text before the first dash is searched: "12 - Name" becomes "12".
            var query = personQuery.IndexOf("-") >= 0 ? personQuery.Substring(0, personQuery.IndexOf("-")).Trim() : personQuery;
            var result = await accountRepository.GetFloatGroups(Models.Enums.Entities.FloatTypes.Person, Account.Account.Id,
                query, cancellationTokenSource.Token);

            // The bound collection and popup flag are changed through the application dispatcher,
            // which runs the update on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Persons.Clear();
                foreach (var item in result)
                {
                    Persons.Add(item);
                }

                // A single match is selected directly without opening the popup. Zero or several
                // matches open the popup.
                if (Persons.Count == 1)
                {
                    PersonGroupDto = Persons.First();
                    return;
                }

                IsPersonPopupOpened = true;
            });
        }

        /// <summary>
        /// One printed line. Parent total rows fill Bed or Bes, detail lines fill Component, and
        /// GroupLevel lines fill Bed or Bes directly.
        /// </summary>
        public record ArticleRecord(string AccountCode, string AccountDesc, decimal Component, decimal Bed, decimal Bes, string Desc, string Floats);
    }
}
