/*
 * Copies accounting documents from the active company into another company's database through a
 * Prism dialog. OnDialogOpened loads the organizations, leaf source accounts and source float
 * persons. RefreshDocs lists the chosen account's untransferred documents for a Persian date range
 * and seeds one coding row. Refresh opens a context on the destination database, loads its persons
 * and accounts, and matches coding rows by account code. Submit then rebuilds each document
 * through GenerateDoc, GenerateDocArticles and GenerateFloatDocArticles, saves them, can merge
 * same-day documents, and marks the sources as transferred. IsBusy guards every entry point, and
 * Submit needs Refresh to have run first.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Org.Entities;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Velviria.Modules.Shared.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using PersianDateTime;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class TransferDocsDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Context on the destination company's database, created by Refresh and used by Submit,
        /// MergeDocs and AddNewPersonInDest; it stays null until Refresh reaches its creation, and
        /// Submit checks for that.
        /// </summary>
        private DatabaseContext desContext;

        private readonly IOrgRepository orgRepo;
        private readonly IDialogService dialogService;
        private readonly IAccountService accountService;
        private readonly IDocService docService;
        private readonly IFloatService floatService;

        public ObservableCollection<Organizations> Companies { get; set; } = new ObservableCollection<Organizations>();
        public ObservableCollection<AccountDto> SourceAccounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<AccountDto> DesAccounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<CodingDto> Codings { get; set; } = new ObservableCollection<CodingDto>();
        /// <summary>
        /// Filled with the same leaf accounts as SourceAccounts; Refresh searches it for the source
        /// accounts that the listed documents post to.
        /// </summary>
        public ObservableCollection<AccountDto> Accounts { get; set; } = new ObservableCollection<AccountDto>();
        public ObservableCollection<DocDto> Docs { get; set; } = new ObservableCollection<DocDto>();

        private AccountDto account;
        public AccountDto Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }
        /// <summary>
        /// Default to the fiscal year bounds as short date strings; RefreshDocs parses both with
        /// PersianDateTime.Parse, so edited text must be in a form that parser accepts.
        /// </summary>
        public string From { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string Until { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();

        private Organizations company;
        private bool shouldBeMerged;
        /// <summary>
        /// Source persons come from OnDialogOpened and destination persons from Refresh;
        /// GenerateFloatDocArticles pairs them by UId, and AddNewPersonInDest appends to the
        /// destination list.
        /// </summary>
        private List<FloatPersons> sourcePersons = new();
        private List<FloatPersons> desPersons = new();
        /// <summary>
        /// Starting document number, read only when IsMutualUId is false; with IsMutualUId true,
        /// numbering continues after the destination's highest UId.
        /// </summary>
        private int newUId = 0;
        private bool isMutualUId = true;
        private bool shouldBeCummulative = true;
        private bool isBusy;

        public bool ShouldBeCummulative
        {
            get { return shouldBeCummulative; }
            set { SetProperty(ref shouldBeCummulative, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        public int NewUId
        {
            get { return newUId; }
            set { SetProperty(ref newUId, value); }
        }
        public bool IsMutualUId
        {
            get { return isMutualUId; }
            set { SetProperty(ref isMutualUId, value); }
        }
        public bool ShouldBeMerged
        {
            get { return shouldBeMerged; }
            set { SetProperty(ref shouldBeMerged, value); }
        }
        public Organizations Company
        {
            get { return company; }
            set { SetProperty(ref company, value); }
        }
        public DelegateCommand RefreshDocsCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand SubmitCommand { get; set; }

        public TransferDocsDViewModel(IOrgRepository orgRepo, IDialogService dialogService, IAccountService accountService, IDocService docService, IFloatService floatService)
        {
            this.orgRepo = orgRepo;
            this.dialogService = dialogService;
            this.accountService = accountService;
            this.docService = docService;
            this.floatService = floatService;
            this.RefreshCommand = new DelegateCommand(Refresh);
            this.SubmitCommand = new DelegateCommand(Submit);
            this.RefreshDocsCommand = new DelegateCommand(RefreshDocs);
        }

        private async void RefreshDocs()
        {
            // The selected account is both the document filter and the source of the single coding
            // row built below, so nothing can proceed without it.
            if (Account == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ کدینگی انتخاب نشده است");
                return;
            }

            if (IsBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
                return;
            }

            DateTime startDate;
            DateTime endDate;

            // If either date fails to parse, a warning is shown and Docs is left as it was.
            try
            {
                startDate = PersianDateTime.Parse(From).ToDateTime();
                endDate = PersianDateTime.Parse(Until).ToDateTime();
            }
            catch
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            IsBusy = true;
            Docs.Clear();
            var docs = await docService.GetDocs(new DocFindRequest
            {
                AccountId = Account.Account.Id,
                From = startDate,
                Until = endDate
            });

            // Documents already marked as transferred are dropped here, so Submit's own
            // IsTransfered check passes for a fresh list.
            Docs.AddRange(docs.Where(a => !a.Doc.IsTransfered));

            // Codings is reset to one row for the selected account; Refresh later sets its
            // destination by code and adds rows for the other accounts these documents use.
            Codings.Clear();
            Codings.Add(new CodingDto(Account));

            IsBusy = false;
        }

        private async void Submit()
        {
            if (IsBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
                return;
            }

            // desContext is only created by Refresh, so a destination company must have been
            // loaded before submitting.
            if (desContext == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شرکت مقصد انتخاب نشده است");
                return;
            }

            if (Docs.Any(a => a.Doc.IsTransfered))
            {
                dialogService.ShowMessageDialog("هشدار", "هیچکدام از سندهای انتخاب شده نباید قبلا منتقل شده باشند.");
                IsBusy = false;

                return;
            }

            IsBusy = true;

            // GenerateDocArticles reads SourceAccount of every coding row while resolving
            // accounts, so every row must have both sides filled.
            if (Codings.Any(a => a.SourceAccount == null || a.DesAccount == null))
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ کدام از کدینگ ها نمی توانند خالی بمانند");
                IsBusy = false;

                return;
            }

            if (!IsMutualUId && NewUId <= 0)
            {
                dialogService.ShowMessageDialog("هشدار", "شماره فاکتور آغازین انتخاب نشده است");
                IsBusy = false;

                return;
            }

            // uid holds the number just before the first new document, because GenerateDoc
            // pre-increments it. With NewUId 100, uid is 99 and the documents get 100, 101 and so
            // on. In mutual mode a destination whose highest UId is 57 yields 58 first, and an
            // empty table yields 0, so the first document gets 1.
            int uid = 0;
            if (!IsMutualUId)
            {
                uid = this.NewUId - 1;
            }
            else
            {
                uid = desContext.Set<AccDocs>().OrderByDescending(a => a.UId).Select(a => a.UId).FirstOrDefault();
            }


            List<Velviria.Models.Entities.AccDocs> docs = new List<Velviria.Models.Entities.AccDocs>();

            try
            {
                // Any exception from building a document, such as an article account with no
                // destination, shows its message and stops before any document is added to
                // desContext.
                Docs.ForEach(a =>
                {
                    docs.Add(GenerateDoc(a.Doc, Codings.ToList(), ref uid));
                });
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageDialog("هشدار", ex.Message);
                IsBusy = false;
                return;
            }

            if(docs.Count != Docs.Count)
            {
                dialogService.ShowMessageDialog("هشدار", "اشکال در ایجاد اسناد، تعداد سندهای مقصد و مبدا برابر نیست");

                return;
            }

            // The new documents are added with their articles and float articles as child
            // collections, so one save writes the whole graph and assigns the Ids that merging
            // needs.
            await desContext.Set<AccDocs>().AddRangeAsync(docs);
            await desContext.SaveChangesAsync();

            //some codes to merge docs. 
            if (ShouldBeMerged)
            {
                // Merging runs after the save because the merged document links back to the saved
                // documents and articles by Id.
                await MergeDocs(docs, desContext);
            }

            // Marking the sources as transferred and writing them through docService is what makes
            // RefreshDocs hide them next time.
            Docs.ForEach(a =>
            {
                a.Doc.IsTransfered = true;
            });

            await docService.UpdateDocs(Docs.Select(a => a.Doc));
            
            IsBusy = false;
            this.dialogService.ShowMessageDialog("پیغام", "عملیات انتقال با موفقیت انجام شد");
            this.RequestClose.Invoke(new DialogResult(ButtonResult.Yes));
        }

        /// <summary>
        /// Groups the new documents by calendar date and builds one merged document for each date
        /// that has more than one document; single-document dates are left alone. Merged numbers
        /// continue after the highest new UId. Example: new UIds 58, 59 and 60, where 58 and 59
        /// share a date, give one merged document numbered 61 and leave 60 unmerged. The originals
        /// stay in place and are linked to the merged one through MergingDocId.
        /// </summary>
        private async Task<List<AccDocs>> MergeDocs(List<AccDocs> docs, DatabaseContext context)
        {
            var result = new List<AccDocs>();

            var uid = docs.Max(a => a.UId);

            foreach (var groupDoc in docs.GroupBy(a => a.DocDate.Date).Select(a => a.ToList()))
            {
                if (groupDoc.Count > 1)
                {
                    result.Add(await MergeDoc(groupDoc, context, ++uid));
                }
            }

            return result;
        }
        /// <summary>
        /// Builds a merged header dated at the latest date in the group, with a description listing
        /// the merged UIds, then saves three times: first the header to obtain its Id, then the
        /// originals pointing to it, then their articles pointing to it.
        /// </summary>
        private async Task<AccDocs> MergeDoc(List<AccDocs> docs, DatabaseContext context, int uid)
        {
            var mergedDoc = new AccDocs
            {
                IsCreateFromMerge = true,
                IsAuto = true,
                SaleMaliId = docs.First().SaleMaliId,
                UserId = ConstValues.User.Id,
                UId = uid,
                Cat = DocCats.Auto,
                Desc = "بابت ادغام فاکتورهای " + string.Join(", ", docs.Select(a => a.UId)),
                IsActiveReport = true,
                Status = DocStatus.Active,
                DocDate = docs.Max(a => a.DocDate),
            };

            // The articles taken are each document's Children plus any MergingArticles it already
            // carries; null collections are skipped.
            var articles = docs.Where(a => a.Children != null).SelectMany(a => a.Children).ToList();
            articles.AddRange(docs.Where(a => a.MergingArticles != null).SelectMany(a => a.MergingArticles));

            var saveArticles = new List<AccDocArticles>();

            foreach (var article in articles)
            {
                saveArticles.Add(article);
            }

            // This save must come first, because mergedDoc.Id is assigned by the database and the
            // two updates below copy it.
            context.AccDocs.Add(mergedDoc);
            await context.SaveChangesAsync();

            var allOldDocs = docs.ToList();
            allOldDocs.ForEach(a => a.MergingDocId = mergedDoc.Id);

            context.AccDocs.UpdateRange(allOldDocs);
            await context.SaveChangesAsync();

            saveArticles.ForEach(a => a.MergingDocId = mergedDoc.Id);

            context.AccDocArticles.UpdateRange(saveArticles);
            await context.SaveChangesAsync();

            return mergedDoc;

        }
        /// <summary>
        /// Copies the header fields of a source document, sets the category to Auto, takes the next
        /// number from the shared counter and records the source number in SourceUId. The counter
        /// is passed by ref so successive calls from Submit's loop keep advancing it.
        /// </summary>
        private AccDocs GenerateDoc(AccDocs preDoc, List<CodingDto> codings, ref int uid)
        {
            var result = new AccDocs
            {
                Cat = DocCats.Auto,
                Desc = preDoc.Desc,
                DocDate = preDoc.DocDate,
                IsAuto = preDoc.IsAuto,
                IsActive = preDoc.IsActive,
                IsActiveReport = preDoc.IsActiveReport,
                SaleMaliId = preDoc.SaleMaliId,
                Status = preDoc.Status,
                UserId = preDoc.UserId,
                UId = ++uid,
                Children = GenerateDocArticles(preDoc.Children, codings),
                SourceUId = preDoc.UId,
            };

            return result;
        }
        private List<AccDocArticles> GenerateDocArticles(ICollection<AccDocArticles> children, List<CodingDto> codings)
        {
            var result = new List<AccDocArticles>();

            foreach (var child in children)
            {
                // The destination account is chosen from the coding row whose source Id matches
                // the article's account; failing that, from the destination account with the same
                // code. If both give null, the throw below aborts the whole transfer through
                // Submit's catch.
                var desAccId = codings.FirstOrDefault(a => a.SourceAccount.Account.Id == child.AccountId)?.DesAccount?.Account?.Id ?? DesAccounts.FirstOrDefault(a => a.Account.Code == child.Account.Code)?.Account?.Id;

                result.Add(new AccDocArticles
                {
                    AccountId = desAccId ?? throw new Exception("کدینگ در مقصد یافت نشد"),
                    FloatDocArticles = GenerateFloatDocArticles(child.FloatDocArticles),
                    Amount = child.Amount,
                    Desc = child.Desc,
                    Row = child.Row,
                    IsActive = child.IsActive,
                    Status = child.Status,
                    TrackNum = child.TrackNum,
                    Type = child.Type,
                    UserId = child.UserId,
                });
            }

            // In cumulative mode, articles sharing an account and type collapse into one whose
            // amount is the sum and whose descriptions are joined with " | ". Example: debits of
            // 100 and 50 and a credit of 30 on one account give a debit of 150 and a credit of 30.
            // Only the fields set below are carried over, so Status, IsActive and TrackNum keep
            // their defaults.
            if (ShouldBeCummulative)
            {
                List<AccDocArticles> resultCumulated = new List<AccDocArticles>();
                resultCumulated.AddRange(
                    result.GroupBy(a => new { a.AccountId, a.Type })
                    .Select((a, i) => new AccDocArticles
                    {
                        AccountId = a.Key.AccountId,
                        Amount = a.Sum(x => x.Amount),
                        Row = i + 1,
                        Type = a.Key.Type,
                        Desc = string.Join(" | ", a.Select(x => x.Desc)),
                        FloatDocArticles = a.SelectMany(x => x.FloatDocArticles).ToList(),
                        UserId = a.First().UserId,
                    }));
                // Rows are numbered in grouping order before this sort by Type, so Row values
                // follow the grouping order rather than the final order.
                return resultCumulated.OrderBy(a => a.Type).ToList();
            }

            // In plain mode each article keeps the Row it had in the source document.
            return result.OrderBy(a => a.Type).ToList();
        }

        /// <summary>
        /// The first pass maps each source float item to a destination float item through the
        /// person UId, creating the destination person when none exists. The second pass copies
        /// each float article with its item swapped through that map. Each article's FloatItem must
        /// match a loaded source person, or First throws and Submit shows the message.
        /// </summary>
        private List<FloatDocArticles> GenerateFloatDocArticles(ICollection<FloatDocArticles> floatDocArticles)
        {
            Dictionary<int, int> floatItemChange = new Dictionary<int, int>();

            foreach (var item in floatDocArticles.Select(a => a.FloatItem))
            {
                var sourcePerson = sourcePersons.First(a => a.FloatItemId == item.Id);

                var desPerson = desPersons.FirstOrDefault(a => a.UId == sourcePerson.UId);

                if (desPerson == null)
                {
                    desPerson = AddNewPersonInDest(sourcePerson);
                }

                // An item seen more than once keeps its first mapping, so repeated items in one
                // article list do not throw on Add.
                if (!floatItemChange.ContainsKey(sourcePerson.FloatItemId))
                {
                    floatItemChange.Add(sourcePerson.FloatItemId, desPerson.FloatItemId);
                }

            }

            var floatDocArticlesResult = new List<FloatDocArticles>();

            foreach (var articles in floatDocArticles)
            {
                floatDocArticlesResult.Add(new FloatDocArticles
                {
                    FloatGroupId = articles.FloatGroupId,
                    FloatItemId = floatItemChange[articles.FloatItemId]
                });
            }

            return floatDocArticlesResult;
        }

        /// <summary>
        /// Saves immediately and synchronously so the new FloatItemId exists before the article
        /// mapping uses it. The person is added to desPersons, so a later lookup for the same
        /// UId finds it instead of creating it again.
        /// </summary>
        private FloatPersons AddNewPersonInDest(FloatPersons sourcePerson)
        {
            // The copy carries the person's identifying and contact fields and gets a new float
            // item of type Person with the source name, so the destination holds its own item and
            // its own FloatItemId.
            var person = new FloatPersons
            {
                AccountNumber = sourcePerson.AccountNumber,
                Address = sourcePerson.Address,
                BirthDate = sourcePerson.BirthDate,
                CardNumber = sourcePerson.CardNumber,
                CityId = sourcePerson.CityId,
                CompanyName = sourcePerson.CompanyName,
                CreditLimit = sourcePerson.CreditLimit,
                EcoCode = sourcePerson.EcoCode,
                Email = sourcePerson.Email,
                Gender = sourcePerson.Gender,
                Mobile = sourcePerson.Mobile,
                NationalCode = sourcePerson.NationalCode,
                NationalId = sourcePerson.NationalId,
                PersonType = sourcePerson.PersonType,
                Phone = sourcePerson.Phone,
                PhotoUrl = sourcePerson.PhotoUrl,
                RegistrationCode = sourcePerson.RegistrationCode,
                PostalCode = sourcePerson.PostalCode,
                ProvienceId = sourcePerson.ProvienceId,
                ShobeCode = sourcePerson.ShobeCode,
                UId = sourcePerson.UId,
                FloatItem = new FloatItems
                {
                    Name = sourcePerson.FloatItem.Name,
                    FloatType = FloatTypes.Person
                }
            };

            this.desContext.Set<FloatPersons>().Add(person);
            this.desContext.SaveChanges();
            this.desPersons.Add(person);

            return person;
        }

        private async void Refresh()
        {
            if (IsBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
                return;
            }

            IsBusy = true;
            if (Company == null)
            {
                dialogService.ShowMessageDialog("هشدار", "شرکت مقصد انتخاب نشده است");

                IsBusy = false;
                return;
            }

            // The destination is compared with the active company by name, so selecting the active
            // company is refused.
            if (Company.Name.Equals(ConstValues.CompanyName))
            {
                dialogService.ShowMessageDialog("هشدار", "شرکت باید با شرکت فعال متفاوت باشد");
                IsBusy = false;
                return;
            }

            // A missing registry key or value falls back to "1", which selects the non-2 server; a
            // non-numeric value makes int.Parse throw.
            int sysNumVM = GetNumVm();

            var dbName = Company.DbName;
            var serverName = GetServerName(sysNumVM);

            string connectionString = $"Data Source={serverName}; Initial Catalog = {dbName}; User=sa; Password = DB_PASSWORD_PLACEHOLDER;MultipleActiveResultSets=True;TrustServerCertificate=True";
            // A run that is not a server (the launcher's IsServer setting) reaches the destination company on its own local server.
            if (!bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["IsServer"], out var isServer) || !isServer)
                connectionString = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(System.Configuration.ConfigurationManager.AppSettings["LocalConnectionString"] ?? "") { InitialCatalog = dbName }.ConnectionString;
            // The destination context is built on SQL Server from the connection string chosen
            // above and the company's DbName.
            var builder = new DbContextOptionsBuilder();
            builder.UseSqlServer(connectionString);

            ///desDbContext
            desContext = new DatabaseContext(builder.Options);

            // Destination persons are loaded with their float items; GenerateFloatDocArticles
            // reads their UId and FloatItemId.
            var desPersons = await desContext.Set<FloatPersons>().Include(a => a.FloatItem).ToListAsync();
            this.desPersons = desPersons;

            // All destination accounts are loaded into one context, so EF Core relationship fix-up
            // fills each Parent, which GetNameWithParents walks to build labels such as "code -
            // name <- parent".
            var desAccounts = await desContext.AccAccounts.Select(a => new AccountDto { Account = a }).ToListAsync();
            List<AccountDto> resultDesAccounts = new List<AccountDto>();

            foreach (var account in desAccounts)
            {
                var parentName = GetNameWithParents(account.Account);
                var code = account.Account.Code ?? "";
                account.NameWithParent = code + " - " + parentName;
                resultDesAccounts.Add(account);
            }

            DesAccounts.AddRange(resultDesAccounts);

            //Set coding if Codes are same.
            Codings.ForEach(a =>
            {
                // A coding row whose source code has no destination match gets a null DesAccount,
                // which Submit then rejects until the user picks one.
                a.DesAccount = DesAccounts.FirstOrDefault(x => x.Account.Code == a.SourceAccount.Account.Code);
            });


            // Collects the distinct accounts posted to by the listed documents, keeps those
            // present among the loaded source accounts, and finds which of their codes exist in
            // the destination.
            var sourceDocAccounts = Docs.Select(a => a.Doc).SelectMany(a => a.Children).Select(a => a.Account).DistinctBy(a => a.Id).ToList();

            var usedSourceAccounts = Accounts.Select(a => a.Account).Where(a => sourceDocAccounts.Contains(a)).ToList();

            var sourceDocAccountCodes = sourceDocAccounts.Select(a => a.Code).ToList();
            var usedDesAccounts = DesAccounts.Select(a => a.Account).Where(a => sourceDocAccountCodes.Contains(a.Code)).ToList();

            // Each used source account other than the selected one whose code is missing in the
            // destination gets a coding row with no destination. Example: documents posting to
            // codes 1101 and 2201, with only 1101 in the destination, add a row for 2201.
            foreach (var code in usedSourceAccounts.Where(a => a.Id != Account.Account.Id).Select(a => a.Code).Except(usedDesAccounts.Select(x => x.Code)))
            {

                var account = usedSourceAccounts.First(a => a.Code == code);
                var desAccount = new AccountDto { Account = account };
                var parentName = GetNameWithParents(desAccount.Account);
                var code2 = desAccount.Account.Code ?? "";
                desAccount.NameWithParent = code2 + " - " + parentName;
                Codings.Add(new CodingDto(desAccount));
            }

            IsBusy = false;
        }

        public string Title => "فرایند انتقال اطلاعات بین شرکتی";
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The dialog never blocks its own closing.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {

        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (IsBusy)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا صبر کنید");
                return;
            }

            IsBusy = true;
            Companies.AddRange(await orgRepo.GetOrganizations());

            // Only leaf accounts, those without children, are kept as choices for the coding rows.
            var accounts = (await accountService.GetRawAccountsWithParent()).Payload.Where(a => a.Children == null || !a.Children.Any()).ToList();
            SourceAccounts.AddRange(accounts);
            this.Accounts.AddRange(accounts);


            var persons = await floatService.GetPersons();
            this.sourcePersons = persons.Payload.ToList();

            IsBusy = false;

        }

        /// <summary>
        /// Appends each ancestor's description recursively until an account with no Parent.
        /// Example: "Cash" under "Current assets" under "Assets" gives "Cash &lt;- Current assets
        /// &lt;- Assets".
        /// </summary>
        private string GetNameWithParents(AccAccounts acc)
        {
            var result = acc.Desc;

            if (acc.Parent != null)
            {
                result += " <- " + GetNameWithParents(acc.Parent);
            }

            return result;
        }

        private int GetNumVm()
        {
            return int.Parse(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DaAccSettings")?.GetValue("SysNumVM")?.ToString() ?? "1");

        }

        /// <summary>
        /// A value of 2 selects one server; any other value, including the default 1, selects the
        /// other.
        /// </summary>
        private string GetServerName(int numVM)
        {
            if (numVM == 2)
            {
                return "tcp:203.0.113.10,1433";
            }
            else
            {
                return "tcp:203.0.113.11,1434\\SQLEXPRESS01";
            }
        }

        /// <summary>
        /// One coding row that pairs a source account with the destination account its articles are
        /// posted to; Submit requires both sides, and Refresh fills DesAccount by matching codes.
        /// </summary>
        public class CodingDto : BindableBase
        {
            private AccountDto sourceAccount;
            private AccountDto desAccount;
            private bool isEnabled = true;

            public CodingDto(AccountDto sourceAccount)
            {
                SourceAccount = sourceAccount;
            }

            public bool IsEnabled
            {
                get { return isEnabled; }
                set { SetProperty(ref isEnabled, value); }
            }
            public AccountDto DesAccount
            {
                get { return desAccount; }
                set { SetProperty(ref desAccount, value); }
            }
            public AccountDto SourceAccount
            {
                get { return sourceAccount; }
                set { SetProperty(ref sourceAccount, value); }
            }
        }
    }
}
