/*
 * Dialog view model for picking account codings from a tree of accounts. OnDialogOpened loads the
 * accounts and adds those without a parent to Accounts as roots. Every change to CheckedItems
 * rebuilds SelectedValidAccounts with the leaf accounts under the checked entries. Submit
 * publishes the Ids of those leaves through AccCodingsEvent and then closes the dialog, so the
 * selection must be up to date before Submit runs.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Events;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class SelectCodingDViewModel : BindableBase, IDialogAware
    {
        readonly IAccountRepository accountRepository;
        readonly IEventAggregator eventAggregator;
        #region Params
        private IEnumerable<AccountDto> items;

        #endregion




        #region Properties

        public DelegateCommand SubmitCommand { get; set; }
        public string Title { get => ""; }

        public ObservableCollection<object> AddedGroups { get; set; } = new();
        public ObservableCollection<AccountDto> Accounts { get; set; } = new();
        public ObservableCollection<object> CheckedItems { get; set; } = new();
        /// <summary>
        /// This holds only leaf accounts derived from CheckedItems and is never edited directly. It
        /// is what Submit publishes.
        /// </summary>
        public ObservableCollection<AccAccounts> SelectedValidAccounts { get; set; } = new();
        #endregion

        public SelectCodingDViewModel(IAccountRepository accountRepository, IEventAggregator eventAggregator)
        {

            this.accountRepository = accountRepository;
            this.eventAggregator = eventAggregator;
            // The handler is wired up in the constructor so that every check or uncheck made
            // before Submit is reflected in SelectedValidAccounts.
            CheckedItems.CollectionChanged += SelectedAccounts_CollectionChanged;
            SubmitCommand = new DelegateCommand(Submit);
        }

        private void Submit()
        {
            // If nothing is checked, an empty Id array is published. The default DialogResult that
            // follows carries no button result or parameters, because the selection goes out only
            // through the event.
            eventAggregator.GetEvent<AccCodingsEvent>().Publish(SelectedValidAccounts.Select(a => a.Id).ToArray());
            RequestClose.Invoke(new DialogResult());

        }

        private void SelectedAccounts_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // The list is rebuilt from scratch instead of applying the change's delta, so removals
            // and resets need no special case. The Cast throws if CheckedItems holds anything
            // other than AccountDto.
            SelectedValidAccounts.Clear();
            SelectedValidAccounts.AddRange(GetValidAccounts(CheckedItems.Cast<AccountDto>()));
        }

        /// <summary>
        /// Recursion expands each entry: an entry with no children counts itself, and a parent adds
        /// all leaf descendants. For example, a checked parent with leaf A and child B (whose leaf
        /// is C) yields A and C. Distinct then drops leaves counted twice when equal objects are
        /// reached through overlapping checks.
        /// </summary>
        private IEnumerable<AccAccounts> GetValidAccounts(IEnumerable<AccountDto> allAccounts)
        {
            var validAccounts = new List<AccAccounts>();
            foreach (var account in allAccounts)
            {
                if (account.Children == null || account.Children.Count() == 0)
                {
                    validAccounts.Add(account.Account);
                }
                else
                {

                    validAccounts.AddRange(GetValidAccounts(account.Children));
                }
            }
            return validAccounts.Distinct();
        }





        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Because the method is async void, the dialog shows before the accounts arrive. An
        /// exception from GetAllAccounts is not caught here.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            #region populate items
            var list = await accountRepository.GetAllAccounts(null);
            // items is a lazy query, so every enumeration creates fresh AccountDto wrappers.
            items = list.Where(a => a.Parent is null).Select(a => new AccountDto { Account = a });

            Accounts.AddRange(items);

            #endregion
        }
    }



}
