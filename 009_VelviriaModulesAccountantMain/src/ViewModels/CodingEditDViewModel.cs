/*
 * Dialog view model for creating or editing one account under a given parent account.
 * OnDialogOpened reads the parent, level and new-or-edit flag. For an edit it pre-fills the fields
 * from the previous account. For a new account it proposes the next code segment and checks
 * whether the parent already has document articles. Submit validates the input and takes status
 * and type from the checkboxes for Kol-level parents or from the parent otherwise. It then inserts
 * or updates the account and closes with it in the result. OnDialogOpened must run first, because
 * Submit reads Parent and the document-article flag that it sets.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Accountant.Data.Events;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Linq;
using System.Text;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class CodingEditDViewModel : ViewModelBase, IDialogAware
    {
        #region Variables
        private bool isNewAccount;
        private string code;
        private string desc;
        /// <summary>
        /// Set in OnDialogOpened only for new accounts whose parent has document articles; Submit
        /// then moves those articles onto the newly inserted child.
        /// </summary>
        private bool parentContainsDocrticles;
        private bool isKolAccount;
        private AccAccounts parent;
        private string status;
        private string level;
        #endregion

        #region Propertis
        public bool IsKolAccount
        {
            get { return isKolAccount; }
            set { SetProperty(ref isKolAccount, value); }
        }

        public AccAccounts Parent
        {
            get { return parent; }
            set { SetProperty(ref parent, value); }
        }

        public string Level
        {
            get { return level; }
            set { SetProperty(ref level, value); }
        }

        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }

        public string Desc
        {
            get { return desc; }
            set { SetProperty(ref desc, value); }
        }

        /// <summary>
        /// Checked means Debtor and unchecked means Creditor when the type is built in Submit or
        /// loaded for an edit.
        /// </summary>
        public bool HasTarazNature
        {
            get { return hasTarazNature; }
            set { SetProperty(ref hasTarazNature, value); }
        }

        /// <summary>
        /// Checked means ProfitAndLoss and unchecked means Perpetual.
        /// </summary>
        public bool HasPlStatus
        {
            get { return hasPlStatus; }
            set { SetProperty(ref hasPlStatus, value); }
        }

        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        public bool IsNewAccount
        {
            get { return isNewAccount; }
            set { SetProperty(ref isNewAccount, value); }
        }

        public AccAccounts PreviousAccount { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// Overrides the ViewModelBase member with a constant true for this dialog.
        /// </summary>
        public override bool IsRepeat => true;


        #endregion

        #region EventHandlers
        public event Action<IDialogResult> RequestClose;
        #endregion

        #region Depedencies
        private readonly IAccountRepository accountRepository;
        private readonly IEventAggregator eventAggregator;
        #endregion
        public CodingEditDViewModel( IAccountRepository accountRepository, IEventAggregator eventAggregator)
        {
            SubmitCommand = new DelegateCommand(Submit);
            CancelCommand = new DelegateCommand(Cancel);
            this.accountRepository = accountRepository;
            this.eventAggregator = eventAggregator;
        }

        private void Cancel()
        {
            RequestClose(null);
        }

        /// <summary>
        /// async void, so an exception thrown after an await is not returned to the command caller.
        /// </summary>
        private async void Submit()
        {
            Status = string.Empty;
            // Status is cleared first so a message from an earlier attempt doesn't remain after a
            // valid submit.
            if (string.IsNullOrEmpty(Desc) || string.IsNullOrEmpty(Code))
            {
                Status = "لطفا مقادیر خواسته شده را تکمیل کنید";
                return;
            }
            // The parsed value is discarded; the parse only rejects a segment that is not a whole
            // number in long range.
            if (!long.TryParse(Code, out var codeTest))
            {
                Status = "کد حساب فقط باید شامل اعداد باشد";
                return;
            }

            AccountTypes type;
            StatusTypes status;
            // Under a Kol parent the user picks status and type; any other parent passes its own
            // status and type down to the child.
            if (IsKolAccount)
            {
                status = HasPlStatus ? StatusTypes.ProfitAndLoss : StatusTypes.Perpetual;
                type = HasTarazNature ? AccountTypes.Debtor : AccountTypes.Creditor;
            }
            else
            {
                status = Parent.Status;
                type = Parent.Type;
            }

            AccAccounts account;
            if (IsNewAccount)
            {
                //Check if code existed before.
                string fullCode = parent.Code + Code;
                // The stored code is the full path, so with parent code "12" and segment "05" the
                // check looks for "1205".
                if (accountRepository.IsCodingExists(fullCode))
                {
                    Status = "کدینگ نمی تواند تکراری باشد";
                    return;
                }
                account = new AccAccounts
                {
                    Status = status,
                    Code = fullCode,
                    Desc = Desc,
                    Nature = Parent.Nature + 1,
                    ParentId = Parent.Id,
                    Type = type,
                };
                // The repository returns the new Id, which the document-article move and event
                // subscribers receive on the account.
                account.Id = accountRepository.InsertAccount(account);
                if (parentContainsDocrticles)
                {
                    await accountRepository.UpdateDocArticlesAccountToChild(Parent, account);
                }
                // Parent is attached after the insert, so the inserted entity has only ParentId,
                // while the published account also carries its parent object.
                account.Parent = Parent;
                eventAggregator.GetEvent<AccAddedEvent>().Publish(account);

            }
            else
            {
                account = PreviousAccount;
                account.Desc = Desc;
                account.Status = HasPlStatus ? StatusTypes.ProfitAndLoss : StatusTypes.Perpetual;
                account.Type = type;
                await accountRepository.UpdateAccount(account);
            }
            var dialogParameters = new DialogParameters();
            dialogParameters.Add("account", account);
            // The caller reads the created or edited account from the "account" dialog parameter.
            RequestClose(new DialogResult(ButtonResult.OK, dialogParameters));
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Both default to true, so a new Kol-level account starts as Debtor with ProfitAndLoss
        /// status unless the user changes them.
        /// </summary>
        private bool hasTarazNature = true;
        private bool hasPlStatus = true;

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Parent = parameters.GetValue<AccAccounts>("parent");
            Level = parameters.GetValue<string>("level");
            IsNewAccount = parameters.GetValue<bool>("isNewAccount");


            // Kol-level parents let the user choose status and balance-sheet type; deeper levels
            // inherit both from the parent.
            IsKolAccount = Parent.Nature == AccountNatures.Kol ? true : false;
            if (!IsNewAccount)
            {
                PreviousAccount = parameters.GetValue<AccAccounts>("preAccount");
                Desc = PreviousAccount.Desc;
                // The edit box shows only the segment: full code "1205" under parent "12" gives
                // "05".
                Code = PreviousAccount.Code.Substring(Parent.Code.Length);
                HasTarazNature = PreviousAccount.Type == AccountTypes.Debtor;
                HasPlStatus = PreviousAccount.Status == StatusTypes.ProfitAndLoss;
            }
            // The check runs only for new accounts, because only the first child takes over the
            // parent's articles.
            if (IsNewAccount && await accountRepository.HasAccDocArticles(Parent))
            {
                Status = $"کدینگ {Parent.Desc} دارای سند است و با تعریف اولین حساب، تمام سندهای قبلی به این کدینگ تغییر میکند.";
                parentContainsDocrticles = true;
            }
            if (IsNewAccount)
            {
                Code = GenerateDefaultCode(Parent);
            }
        }

        /// <summary>
        /// Builds the full code of the next child and strips the parent prefix. For Kol parent "12"
        /// with no children the width is 2, giving "12"+"0"+"1" = "1201" and segment "01". If the
        /// lexically highest child is "1205", it gives 1206 and segment "06". A Moin parent "1201"
        /// with no children gives segment "001".
        /// </summary>
        private string GenerateDefaultCode(AccAccounts parent)
        {
            int chars = 0;

            StringBuilder stringBuilder = new StringBuilder();
            switch (parent.Nature)
            {
                case AccountNatures.Kol:
                    chars = 2;
                    break;
                case AccountNatures.Moin:
                    chars = 3;
                    break;
                case AccountNatures.Tafsili1:
                    chars = 3;
                    break;
                case AccountNatures.Tafsili2:
                    chars = 3;
                    break;
                default:
                    break;
            }
            // Children are ordered as strings, not numbers. A null Children collection or an empty
            // one falls back to "0", which takes the first-child branch.
            var code = parent.Children?.OrderByDescending(a => a.Code)?.FirstOrDefault()?.Code ?? "0";
            // Child codes hold the parent prefix plus the segment, so long.Parse throws once a full
            // code exceeds long range, and on any non-digit code.
            long lastCode = long.Parse(code);
            // In the first-child branch the parent code is padded with chars-1 zeros and then a 1,
            // so the segment is chars digits wide. For natures outside the switch, chars stays 0
            // and the segment is just "1".
            if (lastCode == 0)
            {
                stringBuilder.Append($"{parent.Code}{GetZeros(chars)}1");
            }
            else
            {
                lastCode++;
                stringBuilder.Append(lastCode.ToString());
            }
            // This uses the Parent property rather than the parameter; OnDialogOpened passes
            // Parent in, so they are the same account.
            stringBuilder.Remove(0, Parent.Code.Length);
            return stringBuilder.ToString();
        }

        private string GetZeros(int chars)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Appends chars-1 zeros, so chars of 0 or 1 yields an empty string.
            for (int i = 0; i < chars - 1; i++)
            {
                stringBuilder.Append("0");
            }
            return stringBuilder.ToString();
        }
    }
}
