/*
 * Drives a screen that browses and edits a four-level account hierarchy. Group accounts are loaded
 * once into Accounts, and choosing a GroupAccount, KolAccount or MoeinAccount fills the next list
 * down from that account's Children while emptying every lower list. Add and edit commands all go
 * through AddAccount, which opens the CodingEditDView dialog with the parent, a level label and,
 * for edits, the account being changed; each callback merges the returned "account" into the
 * visible list, and adds also append it to the parent's Children. Remove commands ask for
 * confirmation, consult the repository, then delete and update the same two places. Navigation
 * away is refused while the first load runs.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Models.Entities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    /// <summary>
    /// Prism calls OnNavigatedTo when this view becomes active and ConfirmNavigationRequest before
    /// leaving it; together with isLoaded and isBusy these form the load-once guard.
    /// </summary>
    public class CodingViewModel : ViewModelBase, INavigationAware, IConfirmNavigationRequest
    {
        private readonly IAccountRepository accountRepository;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Current selection at each level; each setter below cascades into the lists beneath it,
        /// and the Add, Edit and Remove commands read these fields as the parent or the target.
        /// </summary>
        private AccAccounts groupAccount;
        private AccAccounts kolAccount;
        private AccAccounts moeinAccount;
        private AccAccounts tafsiliAccount;
        private ICollectionView tafsiliView;

        /// <summary>
        /// isLoaded becomes true only after a successful first load; isBusy is true only while that
        /// first load is awaited, and it is the flag ConfirmNavigationRequest checks.
        /// </summary>
        private bool isLoaded;
        private bool isBusy;

        #region Properties


        public AccAccounts TafsiliAccount
        {
            get => tafsiliAccount;
            set => SetProperty(ref tafsiliAccount, value);
        }

        /// <summary>
        /// Like the other level setters, the list is rebuilt on every assignment whatever
        /// SetProperty reports, so assigning the same account again still refills TafsiliAccounts
        /// from its Children.
        /// </summary>
        public AccAccounts MoeinAccount
        {
            get => moeinAccount;
            set
            {
                SetProperty(ref moeinAccount, value);
                TafsiliAccounts.Clear();
                if (value?.Children != null)
                    TafsiliAccounts.AddRange(value.Children);
            }
        }

        /// <summary>
        /// Selecting a Kol empties both lower lists and then fills MoeinAccounts; TafsiliAccounts
        /// stays empty until a Moein is chosen.
        /// </summary>
        public AccAccounts KolAccount
        {
            get => kolAccount;
            set
            {
                SetProperty(ref kolAccount, value);
                MoeinAccounts.Clear();
                TafsiliAccounts.Clear();
                if (value?.Children != null)
                    MoeinAccounts.AddRange(value.Children);
            }
        }

        /// <summary>
        /// Clearing all three lower lists before refilling KolAccounts keeps Moein and Tafsili
        /// entries from an earlier Group off screen. Example: a Group with three Children gives
        /// three entries in KolAccounts and none in the other two; null leaves all three empty.
        /// </summary>
        public AccAccounts GroupAccount
        {
            get => groupAccount;
            set
            {
                SetProperty(ref groupAccount, value);
                KolAccounts.Clear();
                MoeinAccounts.Clear();
                TafsiliAccounts.Clear();
                if (value?.Children != null)
                    KolAccounts.AddRange(value.Children);
            }
        }


        public ICollectionView TafsiliView
        {
            get => tafsiliView;
            set => SetProperty(ref tafsiliView, value);
        }

        #endregion

        #region Commands

        public DelegateCommand AddKolCommand { get; set; }
        public DelegateCommand AddMoeinCommand { get; set; }
        public DelegateCommand AddTafsiliCommand { get; set; }

        public DelegateCommand EditKolCommand { get; set; }
        public DelegateCommand EditMoeinCommand { get; set; }
        public DelegateCommand EditTafsiliCommand { get; set; }

        public DelegateCommand TreeViewCommand { get; set; }

        public DelegateCommand RemoveKolCommand { get; set; }
        public DelegateCommand RemoveMoeinAccount { get; set; }
        public DelegateCommand RemoveTafsiliAccount { get; set; }

        public DelegateCommand RefreshCommand { get; set; }

        #endregion

        public override bool IsRepeat => true;

        /// <summary>
        /// Accounts holds the loaded Group accounts and is also handed to the tree dialog; the
        /// other three lists only ever hold Children of the current selections and are refilled by
        /// the setters above.
        /// </summary>
        public ObservableCollection<AccAccounts> Accounts { get; set; } = new ObservableCollection<AccAccounts>();
        public ObservableCollection<AccAccounts> KolAccounts { get; set; } = new ObservableCollection<AccAccounts>();
        public ObservableCollection<AccAccounts> MoeinAccounts { get; set; } = new ObservableCollection<AccAccounts>();
        public ObservableCollection<AccAccounts> TafsiliAccounts { get; set; } = new ObservableCollection<AccAccounts>();

        /// <summary>
        /// Commands are created without a can-execute predicate, so they stay enabled; each handler
        /// checks the selections it needs and returns or warns when one is missing.
        /// </summary>
        public CodingViewModel(IAccountRepository accountRepository, IDialogService dialogService)
        {
            Title = "کدینگ ها";
            this.accountRepository = accountRepository;
            this.dialogService = dialogService;
            AddKolCommand = new DelegateCommand(AddKol);
            AddMoeinCommand = new DelegateCommand(AddMoein);
            AddTafsiliCommand = new DelegateCommand(AddTafsili);

            EditKolCommand = new DelegateCommand(EditKol);
            EditMoeinCommand = new DelegateCommand(EditMoein);
            EditTafsiliCommand = new DelegateCommand(EditTafsili);

            TreeViewCommand = new DelegateCommand(TreeView);

            RemoveKolCommand = new DelegateCommand(RemoveKol);
            RemoveMoeinAccount = new DelegateCommand(RemoveMoein);
            RemoveTafsiliAccount = new DelegateCommand(RemoveTafsili);
            RefreshCommand = new DelegateCommand(Refresh);
        }

        /// <summary>
        /// Only replaces the contents of Accounts; selections and the three lower lists are left as
        /// they are, and isBusy is not set, so navigation stays allowed during a refresh.
        /// </summary>
        private async void Refresh()
        {
            await InitAccounts();
        }

        /// <summary>
        /// The confirmation comes first; all other checks run inside its callback after a Yes, in
        /// this order: nothing selected, Tafsili children present, IsDocExistsForCoding,
        /// IsSelectedExistsForCoding. The first one that fails shows a message and stops before
        /// RemoveCoding.
        /// </summary>
        private void RemoveMoein()
        {
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این کدینگ اطمینان دارید؟", 1,
                async r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        if (MoeinAccount is null)
                        {
                            dialogService.ShowMessageDialog("هشدار", "کدینگ معین انتخاب نشده است");
                            return;
                        }

                        // A null Children counts as having no children, so only a non-empty list
                        // blocks removal.
                        if (MoeinAccount.Children is not null && MoeinAccount.Children.Count > 0)
                        {
                            dialogService.ShowMessageDialog("هشدار", "امکان حذف کدینگ دارای کدینگ های تفصیلی وجود ندارد");
                            return;
                        }

                        var moein = MoeinAccount;
                        var kol = KolAccount;
                        // Both repository checks use the captured Id, so a change of selection
                        // while they are awaited does not redirect them to another account.
                        var r1 = await accountRepository.IsDocExistsForCoding(moein.Id);
                        if (r1)
                        {
                            dialogService.ShowMessageDialog("هشدار", "این کدینگ دارای سند است و نمی تواند حذف شود");
                            return;
                        }

                        var r2 = await accountRepository.IsSelectedExistsForCoding(moein.Id);
                        if (r2)
                        {
                            dialogService.ShowMessageDialog("هشدار", "این کدینگ در کدینگ های منتخب وجود دارد و نمی تواند حذف شود");
                            return;
                        }

                        // The in-memory lists change only after RemoveCoding completes; if it
                        // throws, the lines below never run and the account stays in MoeinAccounts
                        // and in the Kol's Children.
                        await accountRepository.RemoveCoding(moein);
                        dialogService.ShowMessageDialog("پیغام", "کدینگ با موفقیت حذف شد");

                        // The account captured before the awaits is the one dropped from the list
                        // and from its parent's Children.
                        MoeinAccounts.Remove(moein);
                        kol?.Children?.Remove(moein);
                    }
                });
        }

        /// <summary>
        /// Follows the RemoveMoein sequence but with no children check, so a selected Tafsili goes
        /// straight to the two repository checks.
        /// </summary>
        private void RemoveTafsili()
        {
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این کدینگ اطمینان دارید؟", 1,
                async r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        if (TafsiliAccount is null)
                        {
                            dialogService.ShowMessageDialog("هشدار", "کدینگ تفصیلی انتخاب نشده است");
                            return;
                        }

                        // The Tafsili and its parent Moein are captured before the first await, so
                        // the removal below touches the account that was checked even if the
                        // selection changes in the meantime.
                        var tafsili = TafsiliAccount;
                        var moein = MoeinAccount;
                        var r1 = await accountRepository.IsDocExistsForCoding(tafsili.Id);
                        if (r1)
                        {
                            dialogService.ShowMessageDialog("هشدار", "این کدینگ دارای سند است و نمی تواند حذف شود");
                            return;
                        }

                        var r2 = await accountRepository.IsSelectedExistsForCoding(tafsili.Id);
                        if (r2)
                        {
                            dialogService.ShowMessageDialog("هشدار", "این کدینگ در کدینگ های منتخب وجود دارد و نمی تواند حذف شود");
                            return;
                        }

                        await accountRepository.RemoveCoding(tafsili);
                        dialogService.ShowMessageDialog("پیغام", "کدینگ با موفقیت حذف شد");

                        TafsiliAccounts.Remove(tafsili);
                        moein?.Children?.Remove(tafsili);
                    }
                });
        }

        /// <summary>
        /// Same sequence one level up: a Kol that still has Moein children is refused before any
        /// repository call.
        /// </summary>
        private void RemoveKol()
        {
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این کدینگ اطمینان دارید؟", 1,
                async r =>
                {
                    if (r.Result == ButtonResult.Yes)
                    {
                        if (KolAccount is null)
                        {
                            dialogService.ShowMessageDialog("هشدار", "کدینگ کل انتخاب نشده است");
                            return;
                        }

                        if (KolAccount.Children is not null && KolAccount.Children.Count > 0)
                        {
                            dialogService.ShowMessageDialog("هشدار", "امکان حذف کدینگ دارای کدینگ های معین وجود ندارد");
                            return;
                        }

                        // GroupAccount is captured here, so the Kol is taken out of the Group it
                        // belonged to when the confirmation was answered.
                        var kol = KolAccount;
                        var group = GroupAccount;
                        var r1 = await accountRepository.IsDocExistsForCoding(kol.Id);
                        if (r1)
                        {
                            dialogService.ShowMessageDialog("هشدار", "این کدینگ دارای سند است و نمی تواند حذف شود");
                            return;
                        }

                        var r2 = await accountRepository.IsSelectedExistsForCoding(kol.Id);
                        if (r2)
                        {
                            dialogService.ShowMessageDialog("هشدار", "این کدینگ در کدینگ های منتخب وجود دارد و نمی تواند حذف شود");
                            return;
                        }

                        await accountRepository.RemoveCoding(kol);
                        dialogService.ShowMessageDialog("پیغام", "کدینگ با موفقیت حذف شد");

                        KolAccounts.Remove(kol);
                        group?.Children?.Remove(kol);
                    }
                });
        }

        /// <summary>
        /// Passes the live Accounts collection under "accounts" and no callback, so nothing here
        /// reacts to the dialog closing.
        /// </summary>
        private void TreeView()
        {
            var dialogParameters = new DialogParameters()
            {
                { "accounts", Accounts }
            };
            dialogService.ShowDialog("CodingTreeDView", dialogParameters, null);
        }

        private void EditTafsili()
        {
            // Editing needs both the parent and the account; if either is missing the command
            // silently does nothing, unlike AddAccount's own parent warning.
            if (MoeinAccount is null || TafsiliAccount is null) return;

            AddAccount(Models.Enums.Entities.AccountNatures.Tafsili, MoeinAccount, false, TafsiliAccount, r =>
            {
                if (r is not null && r.Parameters.ContainsKey("account"))
                {
                    var updatedAccount = r.Parameters.GetValue<AccAccounts>("account");
                    // The returned account replaces the entry with the same Id at the same
                    // position, matched with Single on Id.
                    var acc = TafsiliAccounts.IndexOf(TafsiliAccounts.Single(a => a.Id == updatedAccount.Id));
                    TafsiliAccounts[acc] = updatedAccount;
                    // Copying, clearing and refilling keeps the same items in the same order, and
                    // Clear makes the ObservableCollection raise a Reset so bindings re-read every
                    // item. Example: [A, B, C] with B edited ends as [A, B', C].
                    var cloned = TafsiliAccounts.ToList();
                    TafsiliAccounts.Clear();
                    TafsiliAccounts.AddRange(cloned);
                }
            });
        }

        private void EditMoein()
        {
            if (KolAccount is null || MoeinAccount is null) return;

            AddAccount(Models.Enums.Entities.AccountNatures.Moein, KolAccount, false, MoeinAccount, r =>
            {
                if (r is not null && r.Parameters.ContainsKey("account"))
                {
                    var updatedAccount = r.Parameters.GetValue<AccAccounts>("account");
                    // The dialog edits and returns the very instance that KolAccount.Children
                    // holds, so reselecting the Kol shows the edited object.
                    var acc = MoeinAccounts.IndexOf(MoeinAccounts.Single(a => a.Id == updatedAccount.Id));
                    MoeinAccounts[acc] = updatedAccount;
                    var cloned = MoeinAccounts.ToList();
                    MoeinAccounts.Clear();
                    MoeinAccounts.AddRange(cloned);
                }
            });
        }

        private void EditKol()
        {
            if (GroupAccount is null || KolAccount is null) return;

            AddAccount(Models.Enums.Entities.AccountNatures.Kol, GroupAccount, false, KolAccount, r =>
            {
                if (r is not null && r.Parameters.ContainsKey("account"))
                {
                    var updatedAccount = r.Parameters.GetValue<AccAccounts>("account");
                    var acc = KolAccounts.IndexOf(KolAccounts.Single(a => a.Id == updatedAccount.Id));
                    KolAccounts[acc] = updatedAccount;
                    var cloned = KolAccounts.ToList();
                    KolAccounts.Clear();
                    KolAccounts.AddRange(cloned);
                }
            });
        }

        private void AddTafsili()
        {
            if (MoeinAccount is null) return;

            AddAccount(Models.Enums.Entities.AccountNatures.Tafsili, MoeinAccount, true, null, r =>
            {
                if (r is not null && r.Parameters.ContainsKey("account"))
                {
                    // Adds append to the visible list and to the parent's Children; the parent is
                    // read from MoeinAccount when the callback runs, and ??= creates Children when
                    // that Moein had none.
                    var account = r.Parameters.GetValue<AccAccounts>("account");
                    TafsiliAccounts.Add(account);
                    (MoeinAccount.Children ??= new List<AccAccounts>()).Add(account);
                }
            });
        }

        private void AddMoein()
        {
            if (KolAccount is null) return;

            AddAccount(Models.Enums.Entities.AccountNatures.Moein, KolAccount, true, null, r =>
            {
                if (r is not null && r.Parameters.ContainsKey("account"))
                {
                    var account = r.Parameters.GetValue<AccAccounts>("account");
                    MoeinAccounts.Add(account);
                    (KolAccount.Children ??= new List<AccAccounts>()).Add(account);
                }
            });
        }

        /// <summary>
        /// The new Kol is appended to KolAccounts and to GroupAccount.Children, so reselecting the
        /// Group still lists it.
        /// </summary>
        private void AddKol()
        {
            if (GroupAccount is null) return;

            AddAccount(Models.Enums.Entities.AccountNatures.Kol, GroupAccount, true, null, r =>
            {
                if (r is not null && r.Parameters.ContainsKey("account"))
                {
                    var account = r.Parameters.GetValue<AccAccounts>("account");
                    KolAccounts.Add(account);
                    GroupAccount.Children.Add(account);
                }
            });
        }

        /// <summary>
        /// Shared entry for every add and edit dialog: a null parent shows a warning and opens
        /// nothing; otherwise ShowDialog receives the caller's callback unchanged, so each caller
        /// decides how the returned account is merged.
        /// </summary>
        private void AddAccount(Models.Enums.Entities.AccountNatures nature, AccAccounts parent, bool isNew, AccAccounts preAccount, Action<IDialogResult> result)
        {
            if (parent is null)
            {
                dialogService.ShowMessageDialog("هشدار", "کدینگ والد نمی تواند انتخاب نشده باشد");
                return;
            }

            // The label is chosen from nature; a nature outside the four cases leaves it as the
            // empty string.
            var level = string.Empty;
            switch (nature)
            {
                case Models.Enums.Entities.AccountNatures.Group:
                    level = "گروه";
                    break;
                case Models.Enums.Entities.AccountNatures.Kol:
                    level = "حساب کل";
                    break;
                case Models.Enums.Entities.AccountNatures.Moein:
                    level = "حساب معین";
                    break;
                case Models.Enums.Entities.AccountNatures.Tafsili:
                    level = "حساب تفصیلی";
                    break;
            }
            // Example: EditMoein sends parent = KolAccount, the Moein label, isNewAccount = false
            // and preAccount = MoeinAccount; AddMoein sends the same first three keys with true
            // and no preAccount key at all.
            var dialogParameters = new DialogParameters
            {
                { "parent", parent },
                { "level", level },
                { "isNewAccount", isNew }
            };
            if (!isNew)
                dialogParameters.Add("preAccount", preAccount);
            dialogService.ShowDialog("CodingEditDView", dialogParameters, result);
        }

        /// <summary>
        /// Runs on every navigation to the view, but returns at once after a load has succeeded.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (isLoaded) return;
            // isBusy blocks navigation away while the first load is in progress. It is reset in
            // finally, so a throwing InitAccounts does not keep the screen blocked.
            isBusy = true;
            try
            {
                await InitAccounts();
                // Set only after InitAccounts returns, so if it throws, the next navigation to the
                // view tries the load again.
                isLoaded = true;
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// Group accounts are the only ones fetched here; lower levels come from the Children of
        /// accounts chosen in the setters. The contents are replaced in place, so the Accounts
        /// instance bound to views and passed to the tree dialog stays the same object.
        /// </summary>
        private async Task InitAccounts()
        {
            var all = await accountRepository.GetAllAccounts(Models.Enums.Entities.AccountNatures.Group);
            Accounts.Clear();
            Accounts.AddRange(all);
        }

        /// <summary>
        /// Always true, so Prism reuses the existing instance for navigations to this view, which
        /// is what lets isLoaded persist between visits.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// While isBusy, a wait message is shown and the callback gets false, cancelling the
        /// navigation; otherwise it gets true. The callback is invoked exactly once on both paths.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            if (isBusy)
                dialogService.ShowMessageDialog("هشدار", "لطفا چند لحظه صبر کرده و مجددا تلاش کنید");
            continuationCallback(!isBusy);
        }
    }
}
