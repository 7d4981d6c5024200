/*
 * Runs a dialog that charges each person in a chosen float group a price per meter. OnDialogOpened
 * loads persons, float groups and accounts, and choosing a FloatGroup narrows BedAccounts to that
 * group's accounts. LoadCommand totals the meters and price of the matching persons. SubmitCommand
 * recomputes those totals, saves an accounting document and then a CaldalinCharge that stores the
 * document's Id, starts SMS notices in the background, and closes the dialog. caldalinPersons, the
 * selected group, the two accounts and Price are the state these steps share. Submit refuses to
 * run until TotalMeters and TotalPrice are above zero, which Load provides.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Caldalin.Models.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Projects.Caldalin.Main.ViewModels
{
    internal class CaldalinChargeDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Set while Load, Submit or OnDialogOpened does its work, so a second call that arrives
        /// meanwhile returns without doing anything.
        /// </summary>
        private bool isBusy;
        private decimal totalPrice;
        private decimal totalMeters;
        private FloatGroups floatGroup;
        private AccountDto bedAccount;
        private AccountDto besAccount;
        private readonly IDialogService dialogService;
        private readonly ISharedFloatService floatService;
        private readonly ISharedAccountService accountService;
        private readonly ICaldalinService caldalinService;

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public decimal TotalPrice
        {
            get { return totalPrice; }
            set { SetProperty(ref totalPrice, value); }
        }

        public decimal TotalMeters
        {
            get { return totalMeters; }
            set { SetProperty(ref totalMeters, value); }
        }

        public AccountDto BedAccount
        {
            get { return bedAccount; }
            set { SetProperty(ref bedAccount, value); }
        }

        public AccountDto BesAccount
        {
            get { return besAccount; }
            set { SetProperty(ref besAccount, value); }
        }

        public decimal Price { get; set; }

        /// <summary>
        /// Submit parses this text with PersianDateTime.Parse and stops with a warning if parsing
        /// throws.
        /// </summary>
        public string Date { get; set; } = DateTime.Now.ToShortDateString();

        public string Desc { get; set; }

        public FloatGroups FloatGroup
        {
            get { return floatGroup; }
            set
            {
                SetProperty(ref floatGroup, value);

                // BedAccounts is cleared on every change, including a change to null. It is then
                // refilled from BesAccounts with only the accounts whose Account.Id appears in the
                // group's GroupAccounts, so it stays empty until OnDialogOpened has filled
                // BesAccounts. The BedAccount already chosen is not reset here.
                BedAccounts.Clear();
                if (value != null)
                    BedAccounts.AddRange(BesAccounts.Where(x => value.GroupAccounts.Select(a => a.AccountId).Contains(x.Account.Id)));
            }
        }

        public ObservableCollection<FloatGroups> FloatGroups { get; set; } = new ObservableCollection<FloatGroups>();

        public ObservableCollection<AccountDto> BedAccounts { get; set; } = new ObservableCollection<AccountDto>();

        public ObservableCollection<AccountDto> BesAccounts { get; set; } = new ObservableCollection<AccountDto>();
        public DelegateCommand LoadCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }
        public CaldalinChargeDViewModel(IDialogService dialogService, ISharedFloatService floatService, ISharedAccountService accountService, ICaldalinService caldalinService)
        {
            LoadCommand = new DelegateCommand(Load);
            SubmitCommand = new DelegateCommand(Submit);
            this.dialogService = dialogService;
            this.floatService = floatService;
            this.accountService = accountService;
            this.caldalinService = caldalinService;
        }

        /// <summary>
        /// Filled by OnDialogOpened; until then Load and Submit find no persons and the totals come
        /// out as zero.
        /// </summary>
        List<CaldalinPersons> caldalinPersons = new List<CaldalinPersons>();

        private async void Submit()
        {
            // TotalMeters and TotalPrice must already be positive, which means Load has run after
            // the group and Price were chosen; both are recomputed below anyway.
            if (
                TotalMeters <= 0 ||
                TotalPrice <= 0 ||
                FloatGroup == null ||
                BedAccount == null ||
                BesAccount == null ||
                Price <= 0
                )
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را وارد کنید");
                return;
            }

            DateTime dt;
            try
            {
                dt = PersianDateTime.Parse(Date).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
                return;
            }

            // Checked only after validation and date parsing, so those warnings can still appear
            // while an earlier submit is running.
            if (IsBusy)
                return;

            IsBusy = true;

            // A person belongs to the charge when any of its FloatItem's ItemGroups has the
            // selected group's Id. ToList fixes the set, so the document, the charge and the SMS
            // all use the same persons.
            var persons = caldalinPersons.Where(a => a.Person.FloatItem.ItemGroups.Any(x => x.FloatGroupId == FloatGroup.Id)).ToList();
            TotalMeters = persons.Sum(x => x.Meter);
            // For two persons with meters 50 and 70 and Price 1000, TotalMeters is 120 and
            // TotalPrice is 120000.
            TotalPrice = TotalMeters * Price;
            // Repeats the zero check on the fresh totals, for example when no person is in the
            // group, and clears IsBusy before returning.
            if (TotalMeters <= 0 || TotalPrice <= 0)
            {
                IsBusy = false;
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را وارد کنید");
                return;
            }
            var doc = GenerateDoc(dt, persons);
            // The document is saved first because the charge stores the Id returned by AddDoc.
            doc = accountService.AddDoc(doc);

            var charge = new CaldalinCharge
            {
                SaleMaliId = ConstValues.SaleMali.Id,
                DocId = doc.Id,
                BedAccountId = BedAccount.Account.Id,
                FloatGroupId = FloatGroup.Id,
                TotalMeters = TotalMeters,
                UserId = ConstValues.User.Id,
                UnitPrice = Price,
                TotalPrice = TotalPrice,
                BesAccountId = BesAccount.Account.Id,
                Persons = persons.Select(a => new CaldalinChargePersons { FloatItemId = a.Person.FloatItemId }).ToList(),
                Desc = this.Desc,
                Date = dt
            };

            charge = await caldalinService.AddCharge(charge);

            // The SMS work is started and not awaited, so the success message and the closing of
            // the dialog do not wait for the messages to be sent.
            _ = Task.Run(async () =>
            {
                await SendSms(persons, charge.UnitPrice);
            }).ConfigureAwait(false);

            IsBusy = false;
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");

            // Raising RequestClose with a null result closes the dialog through the handler the
            // dialog service attached.
            RequestClose(null);
        }

        /// <summary>
        /// Starts one send for each person with a non-empty Mobile and runs them concurrently. Once
        /// all have finished it shows a second success message; an exception from any send is
        /// rethrown by Task.WhenAll.
        /// </summary>
        private async Task SendSms(List<CaldalinPersons> persons, decimal unitPrice)
        {
            List<Task> tasks = new();
            persons.Where(a => !String.IsNullOrEmpty(a.Person.Mobile)).ToList().ForEach(a =>
            {
                // Each person's amount is that person's Meter times unitPrice, for example 50 ×
                // 1000 = 50000.
                tasks.Add(SendSms(a.Person.Mobile, a.Person.FloatItem.Name, a.Meter * unitPrice));
            });
            await Task.WhenAll(tasks);
            dialogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        }

        /// <summary>
        /// Builds a new SOAP client for each message and sends two text entries: the person's name,
        /// and the amount formatted by N0 with group separators and no decimals.
        /// </summary>
        private async Task SendSms(string mobile, string personName, decimal price)
        {
            (var username, var passward) = ("SMS_USERNAME", "SMS_PASSWORD");
            MeliPayamak.SendSoapClient client = new(MeliPayamak.SendSoapClient.EndpointConfiguration.SendSoap);
            await client.SendByBaseNumberAsync(new MeliPayamak.SendByBaseNumberRequest
            {
                bodyId = 168277,
                password = passward,
                username = username,
                to = mobile,
                text = new string[] { personName, String.Format("{0:N0}", price) }
            });
        }

        /// <summary>
        /// Numbers the new document one above the value returned by GetLatestDocUId and attaches
        /// the articles built from persons.
        /// </summary>
        private AccDocs GenerateDoc(DateTime dt, List<CaldalinPersons> persons)
        {
            var doc = new AccDocs()
            {
                Cat = DocCats.Normal,
                Desc = Desc,
                DocDate = dt,
                SaleMaliId = ConstValues.SaleMali.Id
            };
            doc.UId = accountService.GetLatestDocUId() + 1;
            doc.UserId = ConstValues.User.Id;
            doc.Children = GetDocArticles(persons);
            return doc;
        }

        /// <summary>
        /// Adds one Bed article per person against BedAccount, tagged with the float group and that
        /// person's FloatItemId, then one Bes article against BesAccount for TotalPrice. Rows run
        /// from 1 to n+1 through result.Count + 1. With meters 50 and 70 and Price 1000, rows 1 and
        /// 2 hold 50000 and 70000, and row 3 holds their sum, 120000.
        /// </summary>
        private ICollection<AccDocArticles> GetDocArticles(List<CaldalinPersons> persons)
        {
            var result = new List<AccDocArticles>();
            foreach (var x in persons)
            {
                result.Add(new AccDocArticles
                {
                    AccountId = BedAccount.Account.Id,
                    FloatDocArticles = new List<FloatDocArticles>
                    {
                       new FloatDocArticles{
                           FloatGroupId = FloatGroup.Id, FloatItemId = x.Person.FloatItemId
                        }
                    },
                    Row = result.Count + 1,
                    Type = Velviria.Models.Enums.Entities.ArticleNature.Bed,
                    UserId = ConstValues.User.Id,
                    Amount = x.Meter * this.Price,
                    Desc = Desc
                });
            }
            result.Add(new AccDocArticles
            {
                AccountId = BesAccount.Account.Id,
                Row = result.Count + 1,
                Type = Velviria.Models.Enums.Entities.ArticleNature.Bes,
                UserId = ConstValues.User.Id,
                Amount = TotalPrice,
            });

            return result;
        }

        /// <summary>
        /// Requires the group, both accounts and a positive Price, then only recomputes TotalMeters
        /// and TotalPrice for display; nothing is saved.
        /// </summary>
        private void Load()
        {
            if (
                FloatGroup == null ||
                BedAccount == null ||
                BesAccount == null ||
                Price <= 0
                )
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را وارد کنید");
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;

            var persons = caldalinPersons.Where(a => a.Person.FloatItem.ItemGroups.Any(x => x.FloatGroupId == FloatGroup.Id));

            TotalMeters = persons.Sum(x => x.Meter);
            TotalPrice = TotalMeters * Price;

            IsBusy = false;
        }

        public string Title => "عملیات شارژ جدید";

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// Loads persons, float groups and accounts while not busy. Every account goes into
        /// BesAccounts, and the FloatGroup setter then filters that collection into BedAccounts.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (!IsBusy)
            {
                IsBusy = true;

                caldalinPersons = await caldalinService.GetPersons();

                FloatGroups.AddRange(floatService.GetFloatGroupsWithAccounts());
                var accounts = (await accountService.GetRawAccountsWithParent(true)).Result;

                BesAccounts.AddRange(accounts);

                IsBusy = false;
            }
        }
    }
}
