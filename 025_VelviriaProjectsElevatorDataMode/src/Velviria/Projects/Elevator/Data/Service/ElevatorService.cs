/*
 * Service layer for elevator maintenance customers, contracts, devices, insurances, servicemen,
 * periodic services and repairs. Most methods forward to the elevator repository and wrap lists in
 * DTOs numbered from 1 in the order the repository returned them. The non-trivial paths build
 * accounting data: a periodic service becomes a general document with paired articles per
 * customer, and a service item becomes a cash sell factor with its own sell document. Saving a
 * service first resets and re-marks the service-plan statuses for its date and serviceman. On
 * update, replaced sell factors are deleted and new factors and documents get sequential UIds
 * before the service is persisted.
 */
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Velviria.Projects.Elevator.Data.Repository;

namespace Velviria.Projects.Elevator.Data.Service
{
    /// <summary>
    /// Holds no mutable state of its own beyond the injected collaborators, so each call depends
    /// only on its arguments, the repository and the shared services.
    /// </summary>
    public class ElevatorService : IElevatorService
    {
        /// <summary>
        /// Repository behind the persistence and query calls; the shared services supply document
        /// numbers, selected accounts and float balances.
        /// </summary>
        private readonly IElevatorRepo repo;
        private readonly ISharedTradeServices sharedTradeService;
        private readonly ISharedAccountService sharedAccountService;
        private readonly ISharedFloatService sharedFloatService;
        /// <summary>
        /// Float group used to tie periodic-service document articles to a customer's float item;
        /// the sell factor paths set the group to the literal 1 instead.
        /// </summary>
        const int CustomerFloatGroupId = 1;

        /// <summary>
        /// Stores the four collaborators as given; no argument is checked for null here.
        /// </summary>
        public ElevatorService(IElevatorRepo repo, ISharedTradeServices sharedTradeService,
                               ISharedAccountService sharedAccountService, ISharedFloatService sharedFloatService)
        {
            this.repo                = repo;
            this.sharedTradeService  = sharedTradeService;
            this.sharedAccountService = sharedAccountService;
            this.sharedFloatService  = sharedFloatService;
        }

#nullable disable

        /// <summary>
        /// Builds a sell factor with its articles for each service item, taking the customer from
        /// Customer.Id and warehouse 1 for every article.
        /// </summary>
        public List<AccDocReferences> GenerateSellFactors(List<ServiceItemDto> serviceItems, DateTime date)
        {

            var list = new List<AccDocReferences>();

            // Items whose Products is null or empty are skipped by this filter, so they produce no
            // factor.
            foreach (var item in serviceItems.Where(a => a.Products != null && a.Products.Any()))
            {
                var factor = new TrSellFactors
                {
                    CustomerId = item.Customer.Id,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    Time = DateTime.Now.TimeOfDay,
                    UserId = ConstValues.User.Id,
                    Date = date,
                    Desc = "بابت سرویس دوره ای " + item.Customer.FloatItem.Name,
                    FloatGroupId = 1,
                };

                var factorArticles = new List<TrSellFactorArticles>();

                foreach (var productItem in item.Products)
                {
                    factorArticles.Add(new TrSellFactorArticles
                    {
                        FinalPrice = productItem.TotalPrice,
                        UnitId = productItem.Item.Product.BaseUnitId,
                        ProductId = productItem.Item.Product.Id,
                        TotalPrice = productItem.TotalPrice,
                        Price = productItem.Item.Price,
                        Quantity = productItem.Item.Quantity,
                        Row = productItem.Row,
                        UserUnitId = productItem.Item.Product.BaseUnitId,
                        WarehouseId = 1
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the accounting document for a service, either reusing the stored document or
        /// creating a new one, and in both cases replaces its articles with freshly generated ones.
        /// </summary>
        public async Task<AccDocs> GenerateServiceDoc(ElService newService)
        {
            // Needs Newservice.Serviceman.Person.FloatItem loaded, otherwise building the
            // description throws a NullReferenceException; the date is shown converted to the
            // Shamsi calendar.
            var docDesc = "بابت ثبت سرویس های دوره ای تاریخ " + newService.Date.ConvertMiladiToShamsi() + " توسط " + newService.Serviceman.Person.FloatItem.Name;
            AccDocs doc;
            // A positive DocId means the service already has a document, so it is reloaded and
            // only description, date and user are overwritten, keeping its existing UId.
            if (newService.DocId > 0)
            {
                doc = await sharedAccountService.GetDoc(newService.DocId);
                doc.Desc  = docDesc;
                doc.DocDate = newService.Date;
                doc.UserId  = ConstValues.User.Id;
            }
            else
            {
                // New documents are numbered one past the latest UId, e.g. a latest UId of 57
                // gives 58; the prefix increment only changes the local copy.
                var latestDocUId = sharedAccountService.GetLatestDocUId();
                doc = new AccDocs
                {
                    Cat = DocCats.General,
                    Desc = docDesc,
                    DocDate = newService.Date,
                    IsAuto = true,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    UId = ++latestDocUId,
                    UserId = ConstValues.User.Id,
                };
            }

            // Children is assigned a new list, so any articles the reloaded document had are
            // replaced rather than merged.
            doc.Children = await GenerateDocArticles(newService.Articles);

            return doc;
        }

        /// <summary>
        /// Turns each service article into two articles of equal amount (item.Price): one on the
        /// first service record's account and one on the float account carrying the customer's
        /// float detail, then groups them by nature and renumbers.
        /// </summary>
        private async Task<List<AccDocArticles>> GenerateDocArticles(ICollection<ElServiceArticles> articles)
        {
            var result = new List<AccDocArticles>();

            // Only the first service record is read, and its AccountId is the account used for
            // every first article of each pair.
            var serviceItem = await repo.GetFirstService();

            // First throws InvalidOperationException when no selected account of type FloatAccount
            // exists, so that setup is a precondition for any service document.
            var creditAccountId = (await sharedAccountService.GetAllSelectedAccounts()).First(a => a.SelectedAccountType == SelectedAccountTypes.FloatAccount).AccountId;
            var debitAccountId = serviceItem.AccountId;

            foreach (var item in articles)
            {
                // Each customer gets its own float detail so the float-account article can be
                // traced back to that customer's float item.
                var floatArticles = new List<FloatDocArticles> { new FloatDocArticles
                        {
                            FloatGroupId =  CustomerFloatGroupId,
                            FloatItemId = item.Customer.FloatItemId,
                        }
                    };

                // Row here is provisional (1, 2, 3, ... in insertion order); it is overwritten
                // after sorting.
                result.Add(new AccDocArticles
                {
                    AccountId = debitAccountId,
                    Amount = item.Price,
                    CreatedAt = DateTime.Now,
                    Desc = "بابت خدمات سرویس دوره ای به " + item.Customer.FloatItem.Name,
                    Row = result.Count + 1,
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Creditor,
                });

                result.Add(new AccDocArticles
                {
                    AccountId = creditAccountId,
                    FloatDocArticles = floatArticles.ToList(),
                    Amount = item.Price,
                    CreatedAt = DateTime.Now,
                    Desc = "بابت خدمات سرویس دوره ای به " + item.Customer.FloatItem.Name,
                    Row = result.Count + 1,
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Deptor,
                });
            }

            // OrderBy is a stable sort, so articles are grouped by the underlying value of Type
            // while keeping their insertion order within each group.
            result = result.OrderBy(a => a.Type).ToList();
            // Renumbers rows 1..n in sorted order; IndexOf scans the list for each element, so
            // this costs quadratic time in the article count.
            result.ForEach(a => a.Row = result.IndexOf(a) + 1);
            return result;
        }

        /// <summary>
        /// Passes the repository's contracts through unchanged.
        /// </summary>
        public async Task<IEnumerable<ElContract>> GetCustomerContracts(int id)
        {
            return await repo.GetCustomerContracts(id);
        }

        /// <summary>
        /// Numbers devices from 1; a null or empty repository result becomes an empty sequence, and
        /// the projection is deferred until the caller enumerates it.
        /// </summary>
        public async Task<IEnumerable<DeviceDto>> GetCustomerDevices(int id)
        {
            var list = await repo.GetCustomerDevices(id);
            if (list != null && list.Any())
                return list.Select((a,i) => new DeviceDto(a, i + 1));
            return Enumerable.Empty<DeviceDto>();
        }

        public async Task<List<ElServiceArticles>> GetCustomerServiceArticles(int customerId)
        {
            return  await repo.GetCustomerServiceArticles(customerId);
        }

        /// <summary>
        /// Same null-or-empty handling as the device list, but the result is materialized into a
        /// List.
        /// </summary>
        public async Task<List<InsuranceDto>> GetDeviceInsurances(int deviceId)
        {
            var list = await repo.GetDeviceInsurances(deviceId);
            if (list != null && list.Any())
                return list.Select((a, i) => new InsuranceDto(a, i + 1)).ToList();

            return new List<InsuranceDto>();
        }

        public async Task<List<FloatPersons>> GetFullPersons()
        {
            return await repo.GetFullPersons();
        }

        public async Task<List<ElServiceArticles>> GetLatestServiceArticles(List<int> personIds, DateTime date)
        {
            return await repo.GetLatestServiceArticles(personIds, date);
        }

        public async Task<int> GetNextServiceUId()
        {
            return await repo.GetNextServiceUId();
        }

        /// <summary>
        /// Delegates to the repository's parameterless GetPersonContracts, which returns date
        /// ranges grouped by an integer key.
        /// </summary>
        public async Task<Dictionary<int, List<DateRange>>> GetPersonContractDates()
        {
            return await repo.GetPersonContracts();
        }

        public async Task<List<ElContract>> GetPersonContracts(List<int> contractIds)
        {
            return await repo.GetPersonContracts(contractIds);
        }

        /// <summary>
        /// Numbers devices from 1 in the order the repository returned them for all given persons
        /// together.
        /// </summary>
        public async Task<List<DeviceDto>> GetPersonDevices(List<int> personIds)
        {
            return (await repo.GetPersonDevices(personIds)).Select((a , i) => new DeviceDto(a, i + 1)).ToList();
        }

        /// <summary>
        /// Wraps each group in a NumericDto numbered from 1.
        /// </summary>
        public async Task<List<NumericDto<ElPersonGroup>>> GetPersonGroups()
        {
            return (await repo.GetPersonGroups()).Select((a, i) => new NumericDto<ElPersonGroup>(a, i + 1)).ToList();
        }

        public async Task<List<FloatPersons>> GetPersons()
        {
            return await repo.GetPersons();
        }

        /// <summary>
        /// Synchronous overload that filters persons by group id in the repository.
        /// </summary>
        public List<FloatPersons> GetPersons(int groupId)
        {
            return repo.GetPersons(groupId);
        }

        /// <summary>
        /// Returns an empty list rather than null when the repository has no servicemen.
        /// </summary>
        public async Task<List<NumericDto<ElServiceman>>> GetServicemen()
        {
            var list = await repo.GetServicemen();
            if (list != null && list.Any())
                return list.Select((a, i) => new NumericDto<ElServiceman>(a, i + 1)).ToList();
            return new List<NumericDto<ElServiceman>>();
        }

        public async Task<IEnumerable<ElPersonGroup>> GetSimplePersonGroups()
        {
            return await repo.GetSimplePersonGroups();
        }

        public async Task<IEnumerable<ElServiceman>> GetSimpleServicemen()
        {
            return await repo.GetSimpleServicemen();
        }

        /// <summary>
        /// Returns persons not listed in any group, e.g. groups {1: [3, 5], 2: [5, 8]} with persons
        /// 3, 4, 5 yields only person 4.
        /// </summary>
        public async Task<List<FloatPersons>> GetWithoutGroupPersons()
        {
            var allCustomers = await GetPersons();
            var customerGroups = await repo.GetPersonGroupsDictionary();

            // The group member lists are flattened again for each person, so the cost grows with
            // persons times total group members.
            return allCustomers.Where(a => !customerGroups.SelectMany(d => d.Value).Contains(a.Id)).ToList();
        }

        public async Task<ElContract> InsertContract(ElContract contract)
        {
            return await repo.InsertContract(contract);
        }

        public async Task<ElPersonDevice> InsertDevice(ElPersonDevice device)
        {
            return await repo.InsertDevice(device);
        }

        public async Task<ElDeviceInsurance> InsertInsurance(ElDeviceInsurance insurance)
        {
            return await repo.InsertInsurance(insurance);
        }

        public async Task<ElPersonGroup> InsertPersonGroup(ElPersonGroup group)
        {
            return await repo.InsertPersonGroup(group);
        }

        public async Task<ElServiceman> InsertServiceman(ElServiceman serviceman)
        {
            return await repo.InsertServiceman(serviceman);
        }

        public async Task<ElContract> UpdateContract(ElContract editedContract)
        {
            return await repo.UpdateContract(editedContract);
        }

        public async Task<ElPersonDevice> UpdateDevice(ElPersonDevice editedDevice)
        {
            return await repo.UpdateDevice(editedDevice);
        }

        public async Task<ElDeviceInsurance> UpdateInsurance(ElDeviceInsurance editedInsurance)
        {
            return await repo.UpdateInsurance(editedInsurance);
        }

        public async Task<ElPersonGroup> UpdatePersonGroup(ElPersonGroup editedGroup)
        {
            return await repo.UpdatePersonGroup(editedGroup);
        }

        /// <summary>
        /// Plan statuses are adjusted before the insert, using the same date, serviceman and
        /// customers the new service carries.
        /// </summary>
        public async Task<ElService> InsertService(ElService newService)
        {
            await UpdateServicePlanStatuses(newService);
            return await repo.InsertService(newService);
        }

        /// <summary>
        /// Brings the service plan for one date and serviceman in line with the customers actually
        /// serviced, by resetting the earlier marks and then marking the current customers.
        /// </summary>
        async Task UpdateServicePlanStatuses(ElService newService)
        {
            var date = newService.Date;
            var servicemanId = newService.ServicemanId;
            // Articles must not be null; the customer ids come from the service's articles,
            // duplicates included.
            var customerIds = newService.Articles.Select(a => a.CustomerId).ToList();

            // The revert runs first so the update that follows is the last write for this date and
            // serviceman; a customer dropped from the service is left reverted.
            await repo.RevertPreviousPlanStatuses(date, servicemanId);
            await repo.UpdatePlanStatuses(date, servicemanId, customerIds);
        }

        /// <summary>
        /// Returns an empty list rather than null when no services match the request.
        /// </summary>
        public async Task<List<ServiceListDto>> GetServiceList(ServiceFindRequest request)
        {
            var data = await repo.GetServices(request);
            if (data != null && data.Any())
                return data.Select((a, i) => new ServiceListDto(a, i + 1)).ToList();
            return new List<ServiceListDto>();
        }

        public async Task<ElService> GetService(int serviceId)
        {
            return await repo.GetService(serviceId);
        }

        /// <summary>
        /// Same ordering as the insert: plan statuses are refreshed before the repository update.
        /// </summary>
        public async Task<ElService> UpdateService(ElService elService)
        {
            await UpdateServicePlanStatuses(elService);
            return await repo.UpdateService(elService);
        }

        public async Task<ElServiceArticles> UpdateServiceArticle(ElServiceArticles serviceArticle)
        {
            return await repo.UpdateServiceArticle(serviceArticle);
        }

        /// <summary>
        /// Builds an informal cash sell factor for one service item, with one article per product
        /// and an attached sell document, ready to be saved with the service.
        /// </summary>
        public TrSellFactors GenerateSellFactor(ServiceItemDto serviceItem, DateTime date, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats)
        {
            // CustomerId is taken from the customer's FloatItemId here, and that id also becomes
            // the float item on the customer's document article.
            var factor = new TrSellFactors
            {
                CustomerId = serviceItem.Customer.FloatItemId,
                SaleMaliId = ConstValues.SaleMali.Id,
                Time = DateTime.Now.TimeOfDay,
                UserId = ConstValues.User.Id,
                Date = date,
                Desc = "بابت سرویس دوره ای " + serviceItem.Customer.FloatItem.Name,
                FactorType = FactorTypes.Cash,
                IsFormal = false,
                FloatGroupId = 1
            };

            var factorArticles = new List<TrSellFactorArticles>();

            foreach (var productItem in serviceItem.Products)
            {
                // Product is attached to each article because the document builder reads
                // Product.CatId to find the category's account.
                factorArticles.Add(new TrSellFactorArticles
                {
                    FinalPrice = productItem.TotalPrice,
                    UnitId = productItem.Item.Product.BaseUnitId,
                    ProductId = productItem.Item.Product.Id,
                    TotalPrice = productItem.TotalPrice,
                    Price = productItem.Item.Price,
                    Quantity = productItem.Item.Quantity,
                    Row = productItem.Row,
                    UserUnitId = productItem.Item.Product.BaseUnitId,
                    WarehouseId = productItem.Item.WarehouseId,
                    Product = productItem.Item.Product
                });
            }

            // Articles must be set before the document is built, because the document builder
            // reads factor.Articles.
            factor.Articles = factorArticles;

            // The factor's UId and the document's UId are left unset here; the two-argument
            // UpdateService assigns them for factors with Id 0.
            var doc = GenerateSellFactorDoc(factor, selectedAccounts, cats);

            factor.DocReference = new AccDocReferences
            {
                Doc = doc,
                DocReferenceType = DocReferenceTypes.Trade
            };

            return factor;
        }

        /// <summary>
        /// Creates a registered sell-category document that copies description, date, fiscal period
        /// id and user from the factor; totals come only from its articles.
        /// </summary>
        private AccDocs GenerateSellFactorDoc(TrSellFactors factor, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats)
        {
            var doc = new AccDocs
            {
                Cat = DocCats.Sell,
                Desc = factor.Desc,
                DocDate = factor.Date,
                SaleMaliId = factor.SaleMaliId,
                Status = DocStatus.Registered,
                UserId = factor.UserId,
            };

            doc.Children = GenerateDocArticles(factor, selectedAccounts, cats);

            return doc;
        }

        /// <summary>
        /// Builds the sell document's articles: each factor article adds an offer-account debit and
        /// a category-account credit of equal amount, optional tax, discount, cost and extra lines
        /// follow, then a sale-account credit and a customer debit close the document.
        /// </summary>
        private ICollection<AccDocArticles> GenerateDocArticles(TrSellFactors factor, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats)
        {
            var userId = ConstValues.User.Id;
            var factorArticles = factor.Articles!;
            var docArticles = new List<AccDocArticles>();

            // Each First throws InvalidOperationException when that selected account type is
            // missing; these three are always required, while the tax, discount, cost and extra
            // accounts are only looked up when their branch runs.
            var customerAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.FloatAccount).Account;
            var offerAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.OfferAccount).Account;
            var saleAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.SaleAccount).Account;

            // A single float detail links the customer's debit to the factor's customer and float
            // group; ToList later gives that article its own list holding the same element.
            var floatArticles = new List<FloatDocArticles> { new FloatDocArticles
                {
                    FloatItemId = factor.CustomerId,
                    FloatGroupId = factor.FloatGroupId.GetValueOrDefault()
                }
            };


            // Every article contributes exactly two lines, so n articles yield 2n lines before the
            // optional and closing ones.
            foreach (var factorArticle in factorArticles)
            {
                decimal price = 0;

                docArticles.Add(new AccDocArticles
                {
                    Account = offerAccount,
                    Amount = price * factorArticle.Quantity,
                    CreatedAt = DateTime.Now,
                    Desc = factorArticle.Desc,
                    Row = docArticles.Count + 1,
                    UserId = userId,
                    Type = ArticleNature.Deptor
                });

                // The credit account comes from the product's category, walking up to a parent
                // category when needed.
                docArticles.Add(new AccDocArticles
                {
                    AccountId = GetRelatedAccountId(factorArticle.Product.CatId, cats),
                    Amount = price * factorArticle.Quantity,
                    CreatedAt = DateTime.Now,
                    Desc = factorArticle.Desc,
                    Row = docArticles.Count + 1,
                    UserId = userId,
                    Type = ArticleNature.Creditor
                });
            }

            //مالیات و عوارض
            if (factorArticles.Any(a => a.Avarez > decimal.Zero || a.Tax > decimal.Zero))
            {
                // One combined line holds all tax and avarez: e.g. articles with Tax 90 and 10 and
                // Avarez 20 post 120.
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.TaxAccount).Account,
                    Amount = factorArticles.Sum(a => a.Avarez) + factorArticles.Sum(a => a.Tax),
                    CreatedAt = DateTime.Now,
                    Desc = $"مالیات و عوارض فاکتور فروش شماره {factor.FormalUId} ",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = userId
                });
            }

            //تخفیف
            if (factorArticles.Any(a => a.Discount > decimal.Zero) || factor.Discount > decimal.Zero)
            {
                // Discount combines article discounts and the factor-level discount; the line
                // appears if either is positive.
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.DiscountAccount).Account,
                    Amount = factorArticles.Sum(a => a.Discount) + factor.Discount,
                    CreatedAt = DateTime.Now,
                    Desc = $"تخفیف فاکتور فروش شماره {factor.FormalUId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Deptor,
                    UserId = userId
                });
            }

            //هزینه
            if (factor.Cost > decimal.Zero)
            {
                // Cost and extra lines are added only when the factor-level amount is positive.
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.CostAccount).Account,
                    Amount = factor.Cost,
                    CreatedAt = DateTime.Now,
                    Desc = $"بابت هزینه فاکتور فروش {factor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = userId
                });
            }

            //اضافات
            if (factor.Extra > decimal.Zero)
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.ExtraAccount).Account,
                    Amount = factor.Extra,
                    CreatedAt = DateTime.Now,
                    Desc = $"بابت اضافات فاکتور فروش {factor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = userId
                });
            }


            //موجودی کالا یا خدمات
            docArticles.Add(new AccDocArticles
            {
                Account = saleAccount,
                Amount = factorArticles.Sum(a => a.TotalPrice),
                CreatedAt = DateTime.Now,
                Row = docArticles.Count + 1,
                UserId = userId,
                Type = ArticleNature.Creditor,
            });

            //فاکتور فروش خدمات
            docArticles.Add(new AccDocArticles
            {
                Account = customerAccount,
                FloatDocArticles = floatArticles.ToList(),
                Amount = factorArticles.Sum(a => a.FinalPrice) + factor.Cost + factor.Extra - factor.Discount,
                CreatedAt = DateTime.Now,
                Row = docArticles.Count + 1,
                UserId = userId,
                Type = ArticleNature.Deptor,
            });

            // Stable sort groups the lines by the underlying value of Type, keeping insertion
            // order within each nature.
            docArticles = docArticles.OrderBy(a => a.Type).ToList();
            // Rows are renumbered 1..n after sorting, replacing the provisional Count + 1 values.
            docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);

            return docArticles;
        }

        /// <summary>
        /// Finds the account for a product category by walking up the parent chain until a category
        /// has a positive RelatedAccountId, e.g. category 7 with none and parent 3 with 410 gives
        /// 410.
        /// </summary>
        private int GetRelatedAccountId(int catId, List<TrCats> cats)
        {
            // Single throws unless exactly one category in the supplied list has this id, so the
            // list must include the whole ancestor chain.
            var cat = cats.Single(a => a.Id == catId);

            // ParentCatId!.Value throws InvalidOperationException when a category without a usable
            // account has no parent.
            if (cat.RelatedAccountId is null || cat.RelatedAccountId <= 0)
                return GetRelatedAccountId(cat.ParentCatId!.Value, cats);
            else
                return cat.RelatedAccountId.Value;
        }

        /// <summary>
        /// Saves a service whose articles may have gained, changed or lost sell factors;
        /// serviceItemFactors maps each article Id to the sell factor id it had before editing.
        /// </summary>
        public async Task<ElService> UpdateService(ElService mainService, Dictionary<int, int?> serviceItemFactors)
        {
            var toRemoveSellFactors = new List<int>();
            foreach (var item in mainService.Articles)
            {
                // A previous factor is queued for removal only if the article is in the map, its
                // id differs from the current SellFactorId and it is not null: {10: 55} with
                // article 10 now null or 60 removes 55, while 55 unchanged keeps it.
                if (serviceItemFactors.ContainsKey(item.Id))
                    if (serviceItemFactors[item.Id] != item.SellFactorId)
                        if (serviceItemFactors[item.Id] is not null)
                            toRemoveSellFactors.Add((int)serviceItemFactors[item.Id]!);
            }

            // Latest UIds are read once and then incremented locally, so factors created in this
            // call get consecutive numbers.
            var latestDocUId = await repo.GetLatestDocUId();

            var factorUId = await repo.GetLatestSellFactorUId();

            // Id 0 marks a factor not yet saved; each needs DocReference.Doc set, as
            // GenerateSellFactor does, e.g. a latest factor UId of 120 with two new factors gives
            // 121 and 122.
            foreach (var sellFactor in mainService.Articles.Where(a => a.SellFactor is not null && a.SellFactor.Id == 0).Select(a => a.SellFactor))
            {
                sellFactor.UId = ++factorUId;
                sellFactor.DocReference.Doc.UId = ++latestDocUId;
            }

            // Replaced factors are removed before the service update persists the new ones.
            if(toRemoveSellFactors.Any())
            {
                await repo.RemoveSellFactors(toRemoveSellFactors);
            }

            // Continues through the one-argument UpdateService, which refreshes plan statuses
            // before saving.
            return await UpdateService(mainService);
        }

        public async Task<List<FloatPersons>> GetUndoneCustomers(DateTime date)
        {
            return await repo.GetUndoneCustomers(date);
        }

        public async Task<List<FloatPersons>> GetAllPersons()
        {
            return await repo.GetAllPersons();
        }

        /// <summary>
        /// Lists customers that have a latest contract, with their latest reserve, service and
        /// contract dates as Shamsi strings; the contract map's keys drive every lookup.
        /// </summary>
        public async Task<IEnumerable<CustomerDto>> GetCustomers()
        {
            var latestContracts   = await repo.GetLatestCustomerContracts();
            var customers         = await repo.GetCustomers(latestContracts.Keys.ToList());
            var latestServiceDates = await repo.GetLatestServiceDates(latestContracts.Keys.ToList());
            var latestReservedDates = await repo.GetLatestReservedDates(latestContracts.Keys.ToList());

            var list = new List<CustomerDto>();

            foreach (var item in customers)
            {
                // Rows are numbered from 1 using the list size before each add; missing dates stay
                // null.
                var data = new CustomerDto(item, list.Count + 1)
                {
                    LatestReserveDate = latestReservedDates.TryGetValue(item.Id, out DateTime? reservedDate) ? reservedDate?.ConvertMiladiToShamsi() : null,
                    LatestServiceDate = latestServiceDates.TryGetValue(item.Id, out DateTime? serviceDate) ? serviceDate?.ConvertMiladiToShamsi() : null,
                };

                (DateTime startDate, DateTime endDate)? latestContractDate = (latestContracts.ContainsKey(item.Id) ? ((DateTime startDate, DateTime endDate)?)latestContracts[item.Id] : null);

                // The text puts the tuple's second date (endDate) before its first (startDate),
                // separated by " - ".
                if (latestContractDate is not null)
                    data.LatestContractDate = $"{latestContractDate?.Item2.ConvertMiladiToShamsi()} - {latestContractDate?.Item1.ConvertMiladiToShamsi()   }";


                list.Add(data);
            }

            return list;
        }

        public async Task<List<int>> GetCustomerIdsInPlan(DateTime date)
        {
            return await repo.GetCustomerIdsInPlan(date);
        }

        public async Task AddCustomerToPlan(int id, DateTime date)
        {
            await repo.AddCustomerToPlan(id, date);
        }

        public async Task RemoveCustomerFromPlan(int id, DateTime date)
        {
            await repo.RemoveCustomerFromPlan(id, date);
        }

        /// <summary>
        /// Unlike the other wrappers there is no null check, so the repository is relied on to
        /// return a non-null sequence.
        /// </summary>
        public async Task<List<ServicePlanDto>> GetReservedPlans(int id)
        {
            var data = await repo.GetReservedPlans(id);
            if (data.Any())
                return data.Select((a, i) => new ServicePlanDto(a, i + 1)).ToList();
            else
                return new List<ServicePlanDto>();

        }

        public async Task<IEnumerable<DocArticleDto>> GetLedgerArticles(DocFindRequest request)
        {
            return await repo.GetLedgerArticles(request);
        }

        public async Task<int> GetNextRepairUId()
        {
            return await repo.GetNextRepairUId();
        }

        public async Task<IEnumerable<ElRepairUnit>> GetRepairUnits()
        {
            return await repo.GetRepairUnits();
        }

        public async Task<IEnumerable<ElRepairReason>> GetRepairReasons()
        {
            return await repo.GetRepairReasons();
        }

        /// <summary>
        /// Numbers the person's repairs from 1 in repository order.
        /// </summary>
        public async Task<IEnumerable<RepairDto>> GetRecentRepairs(int personId)
        {
            var data = await repo.GetPersonRepairs(personId);
            return data.Select((a, i) => new RepairDto(a, i + 1)).ToList();
        }

        public async Task<ElRepairReason> InsertRepairReason(ElRepairReason reason)
        {
            return await repo.InsertRepairReason(reason);
        }

        public async Task<ElRepairUnit> InsertRepairUnit(ElRepairUnit unit)
        {
            return await repo.InsertRepairUnit(unit);
        }

        public async Task<ElRepair> UpdateRepair(ElRepair repair)
        {
            return await repo.UpdateRepair(repair);
        }

        public async Task<ElRepair> InsertRepair(ElRepair repair)
        {
            return await repo.InsertRepair(repair);
        }

        public async Task<IEnumerable<RepairDto>> GetRepairs(ServiceFindRequest req)
        {
            return await repo.GetRepairs(req);
        }

        public async Task<TrSellFactors> GetSellFactor(int? sellFactorId)
        {
            return await repo.GetSellFactor(sellFactorId);
        }

        public async Task<FloatPersons> GetPerson(int id)
        {
            return await repo.GetPerson(id);
        }

        public async Task<IEnumerable<FloatGroups>> GetFloatGroups()
        {
            return await repo.GetFloatGroups();
        }

        public async Task<List<int>> GetCustomersThatHasServiceInDate(DateTime date, IEnumerable<int> customerIds)
        {
            return await repo.GetCustomersThatHasServiceInDate(date, customerIds);
        }

        public async Task<IEnumerable<ContractDto>> GetContracts(DateTime startDate, DateTime endDate)
        {
            return (await repo.GetContracts(startDate, endDate)).Select((a, i) => new ContractDto(a, i + 1));
        }

        public async Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest req)
        {
            return await repo.GetSellFactorList(req);
        }

        /// <summary>
        /// Builds one detail row per person from batched lookups: active contract, first insurance
        /// expiry, latest service date and float balance, each defaulting when absent.
        /// </summary>
        public async Task<IEnumerable<FullPersonDto>> GetCustomersWithDetails(CustomerFindRequest req)
        {
            var result = new List<FullPersonDto>();

            // A GroupId selects the group-scoped query; otherwise the general person query with
            // the same request is used.
            var persons = req.GroupId.HasValue ? await repo.GetGroupPersons(req) : await repo.GetPersons(req);

            var personIds = persons.Select(a => a.Id).ToList();

            var activeContracts = await repo.GetActiveContracts(personIds);

            var firstExpireInsuranceDates = await repo.GetFirstExpireInsuranceDates(personIds);

            var latestServiceDates = await repo.GetLatestServiceDates(personIds);


            // Balances are requested and keyed by FloatItemId, not by person Id, so the lookup
            // below uses person.FloatItemId.
            var floatRemains = await sharedFloatService.GetFloatRemains(new FloatRequest
            {
                FloatItemIds = persons.Select(a => a.FloatItemId)
            });

            foreach (var person in persons)
            {
                // Missing dates and contracts become null and a missing balance becomes zero; the
                // contract DTO gets row 0 since it is not part of a numbered list.
                result.Add(new FullPersonDto
                {
                    Person                  = person,
                    ActiveContract          = activeContracts.TryGetValue(person.Id, out ElContract? contract) ? new ContractDto(contract, 0) : null,
                    FirstExpireInsuranceDate = firstExpireInsuranceDates.TryGetValue(person.Id, out DateTime? fExpireDate) ? fExpireDate?.ConvertMiladiToShamsi() : null,
                    LatestServiceDate       = latestServiceDates.TryGetValue(person.Id, out DateTime? serviceDate) ? serviceDate?.ConvertMiladiToShamsi() : null,
                    AccountRemain           = floatRemains.TryGetValue(person.FloatItemId, out decimal remain) ? remain : decimal.Zero,
                    Row                     = result.Count + 1,
                });
            }

            return result;
        }

        public int GetAllPersonsCount(CustomerFindRequest request)
        {
            return repo.GetAllPersonsCount(request);
        }

        /// <summary>
        /// Materializes the report and numbers rows 1..n in repository order; IndexOf makes this
        /// quadratic in the row count.
        /// </summary>
        public async Task<List<ServicemanReportDto>> GetServicemanReport(ServiceFindRequest request)
        {
            var data = await repo.GetServicemanReport(request);
            var res = data.ToList();
            res.ForEach(a => a.Row = res.IndexOf(a) + 1);
            return res;
        }
    }
}
