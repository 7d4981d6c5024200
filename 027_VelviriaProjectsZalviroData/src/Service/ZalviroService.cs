/*
 * Reads sell-factor rows from the first worksheet of an Excel file, makes sure the products and
 * persons those rows name exist through the repository, and turns the rows into sell factors with
 * approved accounting documents attached. ImportExcelSellFactors yields one DTO per sheet row.
 * GetProducts and GetPersons insert what is missing and return lookup dictionaries, which
 * GenerateSellFactors and GenerateServiceFactors take as input. Every new product, person, factor
 * and document gets a UId counted up from the latest one the repository reports. The Insert
 * methods hand the built entities to the repository, and InsertSellServiceFactors reads the Ids
 * that were set on both factor lists by those inserts.
 */
using Velviria.Models.Enums.Solratix;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Zalviro.Data.Models.Dto;
using Velviria.Projects.Zalviro.Data.Models.Enums;
using Velviria.Projects.Zalviro.Data.Repository;
using OfficeOpenXml;
using Velviria.Models.Helpers.Extensions;
using System.Globalization;

namespace Velviria.Projects.Zalviro.Data.Service
{
    /// <summary>
    /// Holds only the repository and fixed defaults, so every call reads fresh data from the
    /// repository and keeps no state between calls.
    /// </summary>
    public class ZalviroService : IZalviroService
    {
        #region Props
        /// <summary>
        /// Category given to every new product, and the category where the account lookup for sell
        /// document articles starts.
        /// </summary>
        private const int default_cat_id = 6;
        /// <summary>
        /// Float group attached to each new person and to each sell factor and its customer float
        /// line.
        /// </summary>
        private const int default_float_group_id = 1;
        /// <summary>
        /// Warehouse written on every sell factor article.
        /// </summary>
        private const int default_warehouse_id = 1;
        private readonly IZalviroRepo repo;
        /// <summary>
        /// Read once per instance and stamped on each sell factor that is built.
        /// </summary>
        private int sale_mali_id = ConstValues.SaleMali.Id;
        private int user_id = ConstValues.User.Id;
        #endregion

        #region Constructor
        public ZalviroService(IZalviroRepo repo)
        {
            this.repo = repo;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a map from Excel identifier to product Id covering both existing and newly
        /// created products. It inverts the Id-to-identifier map built by
        /// generateProductsFromExcelProduct. For example, {7:"A1", 9:"B2"} becomes {"A1":7,
        /// "B2":9}. Dictionary.Add throws if two products in the store share an identifier.
        /// </summary>
        public async Task<Dictionary<string, int>> GetProducts(List<ExcelProductDto> excelProducts)
        {
            // Keeps the first row for each identifier, so a repeated identifier is turned into one
            // new product and not several.
            excelProducts = excelProducts.DistinctBy(a => a.Identifier).ToList();
            var _products = new Dictionary<string, int>();

            var products = await generateProductsFromExcelProduct(excelProducts);
            foreach (var product in products)
            {
                _products.Add(product.Value, product.Key);
            }

            return _products;
        }

        /// <summary>
        /// Creates service records only for Wages rows whose identifier is not yet among the stored
        /// services, and returns the stored Id-to-identifier map with the new ones merged in.
        /// </summary>
        private async Task<Dictionary<int, string>> generateServicesFromExcelProduct(List<ExcelProductDto> excelProducts)
        {
            List<TrServices> newServices = new List<TrServices>();
            var dbServices = await repo.GetServices();
            var latestServiceUId = await repo.GetLatestServiceUId();

            // Rows with a null or empty identifier are left out, so they never become services.
            var newExcelProducts = excelProducts.Where(a => a.ProductType == ExcelOperationTypes.Wages && !string.IsNullOrEmpty(a.Identifier) && !dbServices.ContainsValue(a.Identifier)).ToList();
            var units = await GetUnits();

            // A zero result means no default income account was found, and the method stops with
            // an exception before inserting anything.
            var defaultAccountId = await repo.GetDefaultServiceAccountId();
            if (defaultAccountId == 0)
                throw new Exception("کدینگ درامد با کد 603 یافت نشد");
            // Each new UId is one more than the last one used, so with a latest UId of 50 and two
            // new rows the services get 51 and 52.
            newExcelProducts.ForEach(a => newServices.Add(new TrServices
            {
                UnitId = units[a.Unit],
                Identifier = a.Identifier,
                Name = a.Desc,
                TaxCode = a.TaxCode,
                UId = ++latestServiceUId,
                AccountId = defaultAccountId
            }));

            // The Ids merged in below are read from the list the repository returns, so they are
            // the Ids it assigned.
            newServices = await repo.InsertServices(newServices);
            newServices.ForEach(a => dbServices.Add(a.Id, a.Identifier));
            return dbServices;
        }
        /// <summary>
        /// Same flow as generateServicesFromExcelProduct but for every product type and without an
        /// account. New products go into the default category, and the map of all known products is
        /// returned with the inserted ones added.
        /// </summary>
        private async Task<Dictionary<int, string>> generateProductsFromExcelProduct(List<ExcelProductDto> excelProducts)
        {
            List<TrProducts> newProducts = new List<TrProducts>();
            var dbProducts = await repo.GetProducts();
            var latestProductUId = await repo.GetLatestProductUId();

            // Skips rows with no identifier and identifiers that are already stored, which also
            // covers rows deduplicated by GetProducts.
            var newExcelProducts = excelProducts.Where(a => !string.IsNullOrEmpty(a.Identifier) && !dbProducts.ContainsValue(a.Identifier)).ToList();
            var units = await GetUnits();
            // units[a.Unit] succeeds for every defined ExcelUnits value because GetUnits maps each
            // of them. UIds continue from the latest one, so with a latest of 120 three new
            // products get 121, 122 and 123.
            newExcelProducts.ForEach(a => newProducts.Add(new TrProducts
            {
                BaseUnitId = units[a.Unit],
                CatId = default_cat_id,
                Identifier = a.Identifier,
                Name = a.Desc,
                TaxCode = a.TaxCode,
                UId = ++latestProductUId
            }));

            newProducts = await repo.InsertProducts(newProducts);
            // The keys come from the inserted entities as returned by the repository, so the
            // caller can find the new products by identifier.
            newProducts.ForEach(a => dbProducts.Add(a.Id, a.Identifier));
            return dbProducts;
        }
        /// <summary>
        /// Maps each ExcelUnits member to the stored unit whose trimmed value text equals the
        /// member's integer. For example, member 3 matches a stored unit with value " 3 " and takes
        /// its key. First throws if any member has no matching unit, so every enum member must
        /// exist in the store.
        /// </summary>
        private async Task<Dictionary<ExcelUnits, int>> GetUnits()
        {
            Dictionary<ExcelUnits, int> result = new Dictionary<ExcelUnits, int>();
            var units = await repo.GetUnits();

            var excelUnits = Enum.GetValues<ExcelUnits>();
            foreach (var unit in excelUnits)
                result.Add(unit, units.First(a => a.Value.Trim() == ((int)unit).ToString()).Key);

            return result;
        }
        /// <summary>
        /// Strips the row digits from a cell address, so "AB12" has its first digit at index 2 and
        /// yields "AB". With no digit, FirstOrDefault gives '\0', IndexOf returns -1 and the whole
        /// address comes back.
        /// </summary>
        private string GetColumnFromAddress(string address)
        {
            int position = -1;

            position = address.IndexOf(address.FirstOrDefault(a => char.IsDigit(a)));

            if (position == -1)
                return address;
            else
                return address.Substring(0, position);
        }
        /// <summary>
        /// Builds one ExcelFactorDto per data row of the first worksheet. Cells are read in the
        /// order the worksheet yields them, and a change in row number closes the current factor
        /// and opens a new one. Columns are told apart by letter through GetColumnFromAddress. The
        /// finished list is returned in row order.
        /// </summary>
        public List<ExcelFactorDto> ImportExcelSellFactors(string filePath)
        {
            List<ExcelFactorDto> factors = new List<ExcelFactorDto>();
            using var package = new ExcelPackage(new FileInfo(filePath));
            var worksheet = package.Workbook.Worksheets[0];

            // Row number of the factor being filled. Starting at 0 guarantees that the first data
            // row opens a factor.
            int latestRow = 0;
            int newRow = 0;
            ExcelFactorDto currentFactor = null;
            foreach (var cell in worksheet.Cells)
            {
                newRow = cell.Start.Row;

                // Row 1 holds headers and is never read.
                if (newRow <= 1)
                    continue;

                // Same row as the open factor, so the cell's value is copied into it according to
                // its column.
                if (latestRow == newRow)
                {
                    if (currentFactor == null)
                        continue;

                    switch (GetColumnFromAddress(cell.Address))
                    {
                        case "D":
                            currentFactor.Date = cell.Text;
                            break;
                        case "E":
                            // Column E creates the Person object that columns F, G and H fill. E
                            // has to be met before them in the row, or those assignments hit a
                            // null Person.
                            currentFactor.Person = new ExcelPersonDto { PersonType = (ExcelPersonTypes)int.Parse(cell.Text) };
                            break;
                        case "F":
                            currentFactor.Person.NationalCode = cell.Text;
                            break;
                        case "G":
                            currentFactor.Person.PersonName = cell.Text;
                            break;
                        case "H":
                            currentFactor.Person.PostalCode = cell.Text;
                            break;
                        case "J":
                            // Text starting with one particular letter means Cash. Any other text
                            // means Check.
                            currentFactor.CheckoutType = cell.Text.StartsWith("م") ? ExcelCheckoutTypes.Cash : ExcelCheckoutTypes.Check;
                            break;
                        case "K":
                            // The first letter picks Part or Wages, and anything else is
                            // Outsource. Columns L, M, P and Q write into this object, so K has to
                            // come before them in the row.
                            currentFactor.Product = new ExcelProductDto
                            {
                                ProductType = cell.Text.StartsWith("ق") ? ExcelOperationTypes.Part : cell.Text.StartsWith("ا") ? ExcelOperationTypes.Wages : ExcelOperationTypes.Outsource
                            };
                            break;
                        case "P":
                            currentFactor.Product.TaxCode = cell.Text;
                            break;
                        case "L":
                            currentFactor.Product.Identifier = cell.Text;
                            break;
                        case "M":
                            currentFactor.Product.Desc = cell.Text;
                            break;
                        case "O":
                            // The Persian decimal separator is swapped for a dot before invariant
                            // parsing, so "12٫5" becomes 12.5. Text that cannot be parsed throws
                            // FormatException.
                            currentFactor.Amount = decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Q":
                            currentFactor.Product.Unit = (ExcelUnits)int.Parse(cell.Text);
                            break;
                        case "R":
                            currentFactor.TaxPercent = decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "S":
                            currentFactor.Price = decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        // Discount can come from U or Z. Whichever is read first and is positive
                        // stays. With U=300 and Z=500 the result is 300, and with U=0 and Z=500 it
                        // is 500. TotalPrice (V/AA), Tax (W/AB) and FinalPrice (X/AC) below follow
                        // the same rule.
                        case "Z":
                            currentFactor.Discount = currentFactor.Discount > 0 ? currentFactor.Discount : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "U":
                            currentFactor.Discount = currentFactor.Discount > 0 ? currentFactor.Discount : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "AA":
                            currentFactor.TotalPrice = currentFactor.TotalPrice > 0 ? currentFactor.TotalPrice : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "V":
                            currentFactor.TotalPrice = currentFactor.TotalPrice > 0 ? currentFactor.TotalPrice : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "AB":
                            currentFactor.Tax = currentFactor.Tax > 0 ? currentFactor.Tax : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "W":
                            currentFactor.Tax = currentFactor.Tax > 0 ? currentFactor.Tax : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "AC":
                            currentFactor.FinalPrice = currentFactor.FinalPrice > 0 ? currentFactor.FinalPrice : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "X":
                            currentFactor.FinalPrice = currentFactor.FinalPrice > 0 ? currentFactor.FinalPrice : decimal.Parse(cell.Text.Replace('٫', '.'), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                    }
                }
                else
                {
                    latestRow = newRow;

                    if (currentFactor != null)
                        factors.Add(currentFactor);

                    currentFactor = new ExcelFactorDto();
                }
            }

            // The last row has no following row to close it, so it is added here.
            if (currentFactor != null)
                factors.Add(currentFactor);

            return factors;
        }
        /// <summary>
        /// Returns a map from float item Id to national code, or to economic code for legal
        /// persons, covering stored and newly created persons. Only persons whose NationalCode is
        /// not already a value in the stored map are created. Duplicates within the input list are
        /// not merged, so each one produces a new person.
        /// </summary>
        public async Task<Dictionary<int, string>> GetPersons(List<ExcelPersonDto> excelPersons)
        {
            List<FloatPersons> personsToCre;
            var dbPersons = await repo.GetPersons();

            IEnumerable<ExcelPersonDto> newPersons = excelPersons.Where(a => !dbPersons.ContainsValue(a.NationalCode));
            int latestPersonUId = await repo.GetLatestPersonUId();

            // The Excel code is stored as NationalCode for natural persons and as EcoCode for the
            // Legal type, and the other field stays empty. Any type other than Person becomes
            // PersonTypes.Legal. Each person gets a detail float item in the default float group.
            personsToCre = newPersons.Select(a => new FloatPersons
            {
                NationalCode = a.PersonType == ExcelPersonTypes.Person ? a.NationalCode : string.Empty,
                PersonType = a.PersonType == ExcelPersonTypes.Person ? PersonTypes.Person : PersonTypes.Legal,
                EcoCode = a.PersonType == ExcelPersonTypes.Legal ? a.NationalCode : string.Empty,
                UId = ++latestPersonUId,
                FloatItem = new FloatItems
                {
                    Name = a.PersonName,
                    FloatType = FloatTypes.DetailFloat,
                    ItemGroups = new List<FloatItemGroups>
                                                             {
                                                                 new FloatItemGroups
                                                                 {
                                                                     FloatGroupId = default_float_group_id
                                                                 }
                                                             }
                }
            }).ToList();

            // The keys added next are read from the entities the repository returns, so they are
            // the Ids it assigned.
            personsToCre = await repo.InsertPersons(personsToCre);
            // The key is the float item's Id, not the person's. That is the value later used as a
            // factor's CustomerId and as the FloatItemId of the customer document line.
            personsToCre.ForEach(a => dbPersons.Add(a.FloatItem.Id, (!string.IsNullOrEmpty(a.NationalCode) ? a.NationalCode : a.EcoCode)));
            return dbPersons;
        }
        /// <summary>
        /// Loads units, service accounts and existing serials, builds one document for each factor
        /// in the result list, then links each factor to the document with the same Serial.
        /// </summary>
        public async Task<List<TrServiceFactors>> GenerateServiceFactors(List<ExcelFactorDto> excelItems, Dictionary<string, int> products, Dictionary<int, string> persons, List<AccSelectedAccounts> selectedAccounts)
        {
            var units = await GetUnits();
            var serviceAccounts = await repo.GetServiceAccounts();
            int latestServiceFactorUId = await repo.GetLatestServiceFactorUId();

            List<TrServiceFactors> result = new List<TrServiceFactors>();
            var dbSerials = await repo.GetServiceFactorSerials();

            // Documents are generated from the current contents of result, and the
            // service-to-account map is passed on for the article lines.
            List<AccDocs> docs = await GenerateServiceFactorDocs(result, selectedAccounts, serviceAccounts);
            
            result.ForEach(a =>
            {
                // First throws if a factor has no document with its Serial.
                AccDocs doc = docs.First(x => x.Serial == a.Serial);
                a.DocReference = new AccDocReferences
                {
                    Doc = doc,
                    DocReferenceType = DocReferenceTypes.ServiceFactor
                };
            });

            return result;
        }

        /// <summary>
        /// One approved service-factor document per factor, whose header fields are copied from the
        /// factor. UIds continue from the latest stored document UId.
        /// </summary>
        private async Task<List<AccDocs>> GenerateServiceFactorDocs(List<TrServiceFactors> result, List<AccSelectedAccounts> selectedAccounts, Dictionary<int, int> serviceAccounts)
        {
            int latestUId = await repo.GetLatestDocUId();
            List<AccDocs> docs = new List<AccDocs>();
            foreach (var item in result)
            {
                var doc = new AccDocs
                {
                    Cat = DocCats.ServiceFactor,
                    Desc = item.Desc,
                    DocDate = item.Date,
                    SaleMaliId = item.SaleMaliId,
                    Serial = item.Serial,
                    UId = ++latestUId,
                    Status = DocStatus.Approved,
                    UserId = item.UserId
                };
                doc.Children = GenerateDocArticles(item, selectedAccounts, serviceAccounts);
                docs.Add(doc);
            }
            return docs;
        }

        /// <summary>
        /// Builds the lines of a service-factor document. There is one creditor line per article on
        /// the account mapped to its service, then an optional combined tax-and-avarez creditor
        /// line, an optional discount debtor line, and a customer debtor line carrying the float
        /// for the customer. The lines are then grouped by nature and numbered again.
        /// </summary>
        private List<AccDocArticles> GenerateDocArticles(TrServiceFactors factor, List<AccSelectedAccounts> selectedAccounts, Dictionary<int, int> serviceAccounts)
        {
            List<TrServiceFactorArticles> factorArts = factor.ServiceFactorArticles.ToList();
            var docArticles = new List<AccDocArticles>();

            // First throws unless a Buyer account is among the selected accounts.
            var customerAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Buyer).Account;
            //Define float
            var factorFloats = new List<FloatDocArticles>
            {
                new FloatDocArticles
                {
                    FloatItemId = factor.CustomerId,
                    FloatGroupId = factor.FloatGroupId
                },
            };

            foreach (var fact in factorArts)
            {
                docArticles.Add(new AccDocArticles
                {
                    AccountId = serviceAccounts[fact.ServiceId],
                    Amount = fact.TotalPrice,
                    CreatedAt = DateTime.Now,
                    Desc = fact.Desc,
                    Row = docArticles.Count + 1,
                    UserId = user_id,
                    Type = ArticleNature.Creditor
                });
            }

            // Added only when some article has a tax or avarez amount, and then the line carries
            // the sum of both across all articles. For example, taxes of 90 and 10 with avarez of
            // 5 give 105.
            if (factorArts.Any(a => a.Avarez > 0 || a.Tax > 0))
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.FactorTaxesAccount).Account,
                    Amount = factorArts.Sum(a => a.Avarez) + factorArts.Sum(x => x.Tax),
                    CreatedAt = DateTime.Now,
                    Desc = $"مالیات و عوارض فاکتور خدمات شماره {factor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = ConstValues.User.Id
                });
            }

            if (factorArts.Any(a => a.Discount > 0))
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Discount).Account,
                    Amount = factorArts.Sum(a => a.Discount),
                    CreatedAt = DateTime.Now,
                    Desc = $"تخفیف فاکتور خدمات شماره {factor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Debtor,
                    UserId = ConstValues.User.Id
                });
            }

            // The customer owes the sum of the articles' FinalPrice values.
            docArticles.Add(new AccDocArticles
            {
                AccountId = customerAccount.Id,
                FloatDocArticles = factorFloats.ToList(),
                Amount = factor.ServiceFactorArticles.Sum(a => a.FinalPrice),
                CreatedAt = DateTime.Now,
                Desc = factor.Desc,
                Row = docArticles.Count + 1,
                UserId = ConstValues.User.Id,
                Type = ArticleNature.Debtor
            });

            // OrderBy is stable, so lines of the same nature keep the order in which they were
            // added.
            docArticles = docArticles.OrderBy(a => a.Type).ToList();
            // Renumbers the rows from 1 in the sorted order, which replaces the Row values set
            // while the lines were being added.
            docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
            return docArticles;
        }

        /// <summary>
        /// Turns each Excel row into a service factor article numbered from 1. The description is
        /// built from amount, unit description, product description and customer name. A null
        /// identifier is looked up under the Outsource member's name, and a missing key throws.
        /// </summary>
        private List<TrServiceFactorArticles> GenerateServiceFactorArticles(List<ExcelFactorDto> items, Dictionary<ExcelUnits, int> units, Dictionary<string, int> services)
        {
            var result = new List<TrServiceFactorArticles>();
            foreach (var item in items)
            {
                var article = new TrServiceFactorArticles
                {
                    Desc = $"بابت خدمات {item.Amount} {item.Product.Unit.GetDescription()} {item.Product.Desc} به {item.Person.PersonName}",
                    Row = result.Count + 1,
                    Price = item.Price,
                    Quantity = item.Amount,
                    ServiceId = services[item.Product.Identifier ?? ExcelOperationTypes.Outsource.ToString()],
                    Tax = item.Tax,
                    Discount = item.Discount
                };
                result.Add(article);
            }
            return result;
        }
        /// <summary>
        /// Builds formal sell factors from Excel rows, skipping any customer and day that already
        /// has a stored factor. The rows are grouped into one factor per national code and date.
        /// Factors are then merged per calendar day and customer and given consecutive FormalUIds,
        /// and each one gets a document built from the selected accounts and the category accounts.
        /// </summary>
        public async Task<List<TrSellFactors>> GenerateSellFactors(List<ExcelFactorDto> excelItems, Dictionary<string, int> products, Dictionary<int, string> persons, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats)
        {
            var units = await GetUnits();
            int latestFormalUId = await repo.GetLatestFormalFactorUId();

            List<TrSellFactors> result = new List<TrSellFactors>();
            var dbFactorDates = await repo.GetCustomerSellFactorDates();
            // Converts the stored map, keyed by customer Id, to one keyed by national code through
            // persons. A stored customer missing from persons throws KeyNotFoundException, and two
            // customers with the same code make ToDictionary throw.
            var customerDates = dbFactorDates.ToDictionary(a => persons[a.Key], a => a.Value);

            // Rows whose customer already has a factor on the row's date are skipped, and the rest
            // are grouped per national code and date. An unreadable date becomes DateTime.MinValue and is
            // compared as such.
            IEnumerable<List<ExcelFactorDto>> groups = excelItems.Where(a => !customerDates.ContainsKey((a.Person.NationalCode)) || !customerDates[a.Person.NationalCode].Contains(GetDateFromString(a.Date))).GroupBy(a => new { a.Person.NationalCode, Date = GetDateFromString(a.Date) }).Select(a => a.ToList()).ToList();
            foreach (var group in groups)
            {
                // All rows in a group share the same national code and date, so the first row
                // stands for the group.
                var person = group.First().Person;
                DateTime date = GetDateFromString(group.First().Date);
                TrSellFactors factor = new TrSellFactors
                {
                    CustomerId = persons.First(a => a.Value == person.NationalCode).Key,
                    Date = date,
                    Time = TimeSpan.Parse("23:59:00"),
                    Desc = $"بابت فروش قطعه یا خدمات به {person.PersonName}",
                    FactorType = FactorTypes.SellFactor,
                    FloatGroupId = default_float_group_id,
                    SaleMaliId = sale_mali_id,
                    UserId = user_id,
                    IsFormal = true,
                };
                factor.Articles = GenerateSellFactorArticles(group, units, products);
                // A group with no articles produces no factor.
                if (factor.Articles.Count > 0)
                    result.Add(factor);
            }

            // Factors on the same calendar day for the same customer are merged into one that
            // holds all their articles. Serial becomes the JSON array text of the merged factors'
            // Serial values. Desc is taken from the first factor in the group.
            result = result.GroupBy(a => new
            {
                a.Date.Date,
                a.CustomerId
            }).Select(a => new TrSellFactors
            {
                CustomerId = a.Key.CustomerId,
                Articles = a.SelectMany(x => x.Articles).ToList(),
                Date = a.Key.Date,
                Desc = a.First().Desc,
                CheckoutType = CheckoutTypes.Cheque,
                FactorType = FactorTypes.SellFactor,
                FloatGroupId = default_float_group_id,
                IsCash = true,
                UserId = user_id,
                SaleMaliId = sale_mali_id,
                Serial = Newtonsoft.Json.JsonConvert.SerializeObject(a.Select(x => x.Serial)),
                Time = TimeSpan.Parse("23:59:00"),
                IsFormal = true
            }).ToList();

            // Numbering continues from the latest formal UId, so with a latest of 40 three factors
            // get 41, 42 and 43.
            for (int i = 0; i < result.Count; i++)
            {
                var item = result[i];
                item.FormalUId = ++latestFormalUId;
            }

            // GenerateSellFactorDocs builds exactly one document per factor in the same order,
            // which is what allows the index pairing below.
            List<AccDocs> docs = await GenerateSellFactorDocs(result, selectedAccounts, cats);
            
            for (int i = 0; i < result.Count; i++)
            {
                var item = result[i];
                var doc = docs[i];
                item.DocReference = new AccDocReferences
                {
                    Doc = doc,
                    DocReferenceType = DocReferenceTypes.SellFactor
                };
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the trimmed text is a brace-wrapped object or bracket-wrapped
        /// array that JToken.Parse accepts. " [1,2] " is true, while "42" and "{a:" are false. Any
        /// parse exception gives false, but a null input throws at Trim.
        /// </summary>
        public bool IsValidJson(string strInput)
        {
            strInput = strInput.Trim();
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    //parse the input into a JToken
                    var jObj = Newtonsoft.Json.Linq.JToken.Parse(strInput);
                    return true;
                }
                catch (Newtonsoft.Json.JsonReaderException)
                { //some exception occured , input not a valid Json
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// One approved sell-factor document per factor in list order. The header fields are copied
        /// from the factor, and UIds continue from the latest stored document UId.
        /// </summary>
        private async Task<List<AccDocs>> GenerateSellFactorDocs(List<TrSellFactors> result, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats)
        {
            int latestUId = await repo.GetLatestDocUId();
            List<AccDocs> docs = new List<AccDocs>();
            foreach (var item in result)
            {
                var doc = new AccDocs
                {
                    Cat = DocCats.SellFactor,
                    Desc = item.Desc,
                    DocDate = item.Date,
                    SaleMaliId = item.SaleMaliId,
                    Serial = item.Serial,
                    UId = ++latestUId,
                    Status = DocStatus.Approved,
                    UserId = item.UserId
                };
                doc.Children = GenerateDocArticles(item, selectedAccounts, cats);
                docs.Add(doc);
            }
            return docs;
        }

        /// <summary>
        /// Walks up the parent categories until one has a positive RelatedAccountId. For example,
        /// if category 6 has none and its parent 2 has 15, the result is 15. Single throws if the
        /// id is missing or repeated, and reaching a root without an account throws at
        /// ParentCatId.Value.
        /// </summary>
        private int getRelatedAccount(int catId, List<TrCats> cats)
        {
            var cat = cats.Single(a => a.Id == catId);
            if (cat.RelatedAccountId == null || cat.RelatedAccountId <= 0)
                return getRelatedAccount(cat.ParentCatId.Value, cats);
            return cat.RelatedAccountId.Value;
        }

        /// <summary>
        /// Builds the lines of a sell-factor document. For each article there is a debtor line on
        /// the ProductSells account and a creditor line on the default category's account, both for
        /// the same amount. Optional lines follow for tax and avarez, discount, cost and extra,
        /// then a creditor line for the total price and a debtor line for the customer. The lines
        /// are sorted by nature and numbered again.
        /// </summary>
        private List<AccDocArticles> GenerateDocArticles(TrSellFactors factor, List<AccSelectedAccounts> selectedAccounts, List<TrCats> cats)
        {
            int defaultCatId = default_cat_id;

            // This local variable hides the field of the same name and is read from the same
            // constant.
            int user_id = ConstValues.User.Id;
            ICollection<TrSellFactorArticles> factorArts = factor.Articles;
            var docArticles = new List<AccDocArticles>();

            //Load factor related accounts
            var customerAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Buyer).Account;
            var temproraryCashesAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.ProductSells).Account;
            var priceAccount = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.FinalPrice).Account;

            //Define float
            var factorFloats = new List<FloatDocArticles>
            {
                new FloatDocArticles
                {
                    FloatItemId = factor.CustomerId,
                    FloatGroupId = factor.FloatGroupId.GetValueOrDefault()
                },
            };

            foreach (var fact in factorArts)
            {
                // The debtor and creditor lines of an article both use this value, so each pair
                // carries equal amounts.
                double price = 0;
                docArticles.Add(new AccDocArticles
                {
                    Account = temproraryCashesAccount,
                    Amount = Convert.ToDecimal(price) * fact.Quantity,
                    CreatedAt = DateTime.Now,
                    Desc = fact.Desc,
                    Row = docArticles.Count + 1,
                    UserId = user_id,
                    Type = ArticleNature.Debtor
                });
                docArticles.Add(new AccDocArticles
                {
                    AccountId = getRelatedAccount(defaultCatId, cats),
                    Amount = Convert.ToDecimal(price) * fact.Quantity,
                    CreatedAt = DateTime.Now,
                    Desc = fact.Desc,
                    Row = docArticles.Count + 1,
                    UserId = user_id,
                    Type = ArticleNature.Creditor
                });
            }

            if (factorArts.Any(a => a.Avarez > 0 || a.Tax > 0))
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.FactorTaxesAccount).Account,
                    Amount = factorArts.Sum(a => a.Avarez) + factorArts.Sum(x => x.Tax),
                    CreatedAt = DateTime.Now,
                    Desc = $"مالیات و عوارض فاکتور فروش شماره {factor.FormalUId} ",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = user_id
                });
            }

            // Covers article discounts and the factor-level discount together. Article discounts
            // of 20 and 10 plus a factor discount of 5 give a debtor line of 35.
            if (factorArts.Any(a => a.Discount > 0) || factor.Discount > 0)
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Discount).Account,
                    Amount = factorArts.Sum(a => a.Discount) + factor.Discount,
                    CreatedAt = DateTime.Now,
                    Desc = $"تخفیف فاکتور فروش شماره {factor.FormalUId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Debtor,
                    UserId = user_id
                });
            }

            if (factor.Cost > 0)
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.ExpenseOfTransportation).Account,
                    Amount = factor.Cost,
                    CreatedAt = DateTime.Now,
                    Desc = $"بابت هزینه فاکتور فروش {factor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = user_id
                });
            }

            if (factor.Extra > 0)
            {
                docArticles.Add(new AccDocArticles
                {
                    Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.AdditionalFactorAccount).Account,
                    Amount = factor.Extra,
                    CreatedAt = DateTime.Now,
                    Desc = $"بابت اضافات فاکتور فروش {factor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Creditor,
                    UserId = user_id
                });
            }

            // Credits the sum of the articles' TotalPrice values.
            docArticles.Add(new AccDocArticles
            {
                Account = priceAccount,
                Amount = factor.Articles.Sum(a => a.TotalPrice),
                CreatedAt = DateTime.Now,
                Row = docArticles.Count + 1,
                UserId = user_id,
                Type = ArticleNature.Creditor
            });
            // The customer owes the FinalPrice total plus cost and extra, minus the factor
            // discount. For example, 1000 + 50 + 20 − 30 = 1040.
            docArticles.Add(new AccDocArticles
            {
                Account = customerAccount,
                FloatDocArticles = factorFloats.ToList(),
                Amount = factor.Articles.Sum(a => a.FinalPrice) + factor.Cost + factor.Extra - factor.Discount,
                CreatedAt = DateTime.Now,
                Row = docArticles.Count + 1,
                UserId = user_id,
                Type = ArticleNature.Debtor
            });

            // OrderBy is stable, so lines of the same nature keep the order in which they were
            // added, and the next line numbers the rows from 1 in this order.
            docArticles = docArticles.OrderBy(a => a.Type).ToList();

            docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
            return docArticles;
        }

        /// <summary>
        /// Turns each Excel row of a group into a sell factor article numbered from 1 within that
        /// group. The mapped unit is used as both the stored unit and the user unit, and every
        /// article goes to the default warehouse.
        /// </summary>
        private List<TrSellFactorArticles> GenerateSellFactorArticles(List<ExcelFactorDto> excelItem, Dictionary<ExcelUnits, int> units, Dictionary<string, int> products)
        {
            var result = new List<TrSellFactorArticles>();
            foreach (var item in excelItem)
            {
                var article = new TrSellFactorArticles
                {
                    Desc = $"بابت فروش {item.Amount} {item.Product.Unit.GetDescription()} {item.Product.Desc} به {item.Person.PersonName}",
                    UnitId = units[item.Product.Unit],
                    WarehouseId = default_warehouse_id,
                    UserUnitId = units[item.Product.Unit],
                    TotalPrice = item.TotalPrice,
                    Row = result.Count + 1,
                    Price = item.Price,
                    Quantity = item.Amount,
                    ProductId = products[item.Product.Identifier ?? ExcelOperationTypes.Outsource.ToString()],
                    FinalPrice = item.FinalPrice,
                    Tax = item.Tax,
                    Discount = item.Discount
                };
                result.Add(article);
            }
            return result;
        }

        /// <summary>
        /// Reads an eight-character Persian-calendar date laid out as a four-digit year, a
        /// two-digit month and a two-digit day, and converts it through PersianDateTime. Empty text
        /// and any other length give DateTime.MinValue. Non-digit characters make int.Parse throw.
        /// </summary>
        private DateTime GetDateFromString(string date)
        {
            if (string.IsNullOrEmpty(date))
                return DateTime.MinValue;
            if (date.Length != 8)
                return DateTime.MinValue;
            else
                return new PersianDateTime(int.Parse(date.Substring(0, 4)), int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(6, 2))).ToDateTime();
        }

        /// <summary>
        /// Hands the factors to the repository and returns the list it gives back.
        /// </summary>
        public async Task<List<TrSellFactors>> InsertSellFactors(List<TrSellFactors> sellFactors)
        {
            return await repo.InsertSellFactors(sellFactors);
        }
        /// <summary>
        /// Links each sell factor to the first service factor with the same Serial, and sell
        /// factors without a match are skipped. The Ids are read from both lists, so they must
        /// already have been inserted.
        /// </summary>
        public async Task InsertSellServiceFactors(List<TrSellFactors> sellFactors, List<TrServiceFactors> serviceFactors)
        {
            var sfFacts = new List<TrSellServiceFactors>();
            foreach (var sellFactor in sellFactors)
            {
                var serviceFactor = serviceFactors.FirstOrDefault(a => a.Serial == sellFactor.Serial);
                if (serviceFactor != null)
                {
                    sfFacts.Add(new TrSellServiceFactors
                    {
                        SellFactorId = sellFactor.Id,
                        ServiceFactorId = serviceFactor.Id
                    });
                }
            }
            await repo.InsertSellServiceFactors(sfFacts);
        }
        /// <summary>
        /// Hands the service factors to the repository and returns the list it gives back.
        /// </summary>
        public async Task<List<TrServiceFactors>> InsertServiceFactors(List<TrServiceFactors> serviceFactors)
        {
            return await repo.InsertServiceFactors(serviceFactors);
        }
        #endregion
    }
}
