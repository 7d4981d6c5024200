/*
 * Wraps a trade repository with the rules for the product catalog: categories, units, price types,
 * products and their components, characteristics, variables and services. Most methods pass
 * straight through to the repository. The insert and update methods for units, categories and
 * products check their input first and return a failed Response with a message, without touching
 * the repository, when a check fails. The class also holds its own logic for three jobs:
 * reconciling component lists by name group, applying percentage price changes, and building
 * per-product profit and loss rows with a nearest-date average price lookup. It keeps no mutable
 * state beyond its two injected dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Microsoft.EntityFrameworkCore;
using TrackableEntities;
using Velviria.Modules.Trade.Data.Models.Dto;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;
using Velviria.Modules.Trade.Data.Repository.Contracts;


namespace Velviria.Modules.Trade.Data.Service
{
    /// <summary>
    /// Validation failures come back as Response.Failure with ResponseStatus.Error rather than as
    /// exceptions. Query methods return IQueryable where the repository does, so the caller's
    /// filters still run in the database.
    /// </summary>
    public class ProductService : IProductService
    {
        /// <summary>
        /// Does all persistence and querying; every public method ends in a call on it.
        /// </summary>
        private readonly ITradeRepository tradeRepository;
        private readonly IAvgPriceService avgPriceService;

        /// <summary>
        /// Both dependencies are stored as given, with no null checks.
        /// </summary>
        public ProductService(ITradeRepository tradeRepository, IAvgPriceService avgPriceService)
        {
            this.tradeRepository = tradeRepository;
            this.avgPriceService = avgPriceService;
        }

        public async Task<IEnumerable<TrCats>> GetCatsWithProducts()
        {
            return await tradeRepository.GetCatsWithProducts();
        }

        /// <summary>
        /// Rejects a null or empty Name before inserting; any other value, including whitespace, is
        /// passed on.
        /// </summary>
        public Response<TrUnits> InsertUnit(TrUnits unit)
        {
            if (string.IsNullOrEmpty(unit.Name))
                return Response<TrUnits>.Failure(ResponseStatus.Error, "واحد نمی تواند بدون نام باشد");
            return Response<TrUnits>.Success(tradeRepository.InsertUnit(unit));
        }

        public IQueryable<TrCats> GetCats()
        {
            return tradeRepository.GetCats();
        }

        public Response<int> GetLatestProductUId()
        {
            return Response<int>.Success(tradeRepository.GetLatestProductUId());
        }

        /// <summary>
        /// The repository result is wrapped with AsQueryable only to fit ListResponse; it is
        /// already in memory, so later operators run in memory too.
        /// </summary>
        public async Task<ListResponse<TrPriceTypes>> GetPriceTypes()
        {
            return ListResponse<TrPriceTypes>.Success((await tradeRepository.GetPriceTypes()).AsQueryable());
        }

        public async Task<IEnumerable<TrProducts>> GetProducts()
        {
            return await tradeRepository.GetProducts();
        }

        public async Task<ListResponse<TrUnits>> GetUnits()
        {
            return ListResponse<TrUnits>.Success((await tradeRepository.GetUnits()).AsQueryable());
        }

        /// <summary>
        /// preCats must hold the categories that already exist, because UId uniqueness is checked
        /// only against that sequence.
        /// </summary>
        public Response<TrCats> InsertCat(TrCats trCat , IEnumerable<TrCats> preCats)
        {

            if (string.IsNullOrEmpty(trCat.Name))
            {
                return Response<TrCats>.Failure(ResponseStatus.Error, "نام دسته بندی نمی تواند خالی باشد");
            }

            // UId must be positive and unused, so 0, negative numbers and any UId found in preCats
            // are all rejected with the same message.
            if (trCat.UId<=0  || preCats.Any(a => a.UId == trCat.UId))
            {
                return Response<TrCats>.Failure(ResponseStatus.Error, "کد گروه تکراری است یا معتبر نیست");
            }

            // A root category needs a positive RelatedAccountId and is always given Level 1,
            // whatever Level it arrived with.
            if (trCat.IsRoot)
            {
                if (trCat.RelatedAccountId == null || trCat.RelatedAccountId<=0)
                    return Response<TrCats>.Failure(ResponseStatus.Error, "حساب در گروه های اصلی نمی تواند خالی باشد");
                trCat.Level = 1;
            }
            else
            {
                if (trCat.ParentCatId == null || trCat.ParentCatId <= 0)
                    return Response<TrCats>.Failure(ResponseStatus.Error,
                        "گروه اصلی در گروه های فرعی نمی تواند خالی باشد");
                // ParentCat must already be set on the entity, since its Level is read here;
                // ParentCatId alone is not enough.
                var parentCat = trCat.ParentCat;
                trCat.Level = (byte)(parentCat.Level + 1);
                // Levels run from 1 to 3, so the tree is at most root, child and grandchild. With
                // a parent at Level 2 the new category gets 3 and is accepted; with a parent at
                // Level 3 it would get 4 and is rejected.
                if (trCat.Level > 3)
                    return Response<TrCats>.Failure(ResponseStatus.Error,
                        "از دو سطح بالاتر نمی توان در دسته بندی ها تعریف کرد");
            }

            return Response<TrCats>.Success(tradeRepository.InsertCat(trCat));
        }

        /// <summary>
        /// Inserts the string as the price type Name without any check, so an empty name is allowed
        /// here, unlike for units and categories.
        /// </summary>
        public Response<TrPriceTypes> InsertPriceType(string priceTypeFormatted)
        {
            var priceType = new TrPriceTypes
            {
                Name = priceTypeFormatted
            };
            return Response<TrPriceTypes>.Success(tradeRepository.InsertPriceType(priceType));
        }

        /// <summary>
        /// The group and base unit checks run before the name check, so a product missing both gets
        /// only the group or unit message.
        /// </summary>
        public Response<TrProducts> InsertProduct(TrProducts product)
        {
            if (product.CatId <= 0 || product.BaseUnitId <= 0 )
                return Response<TrProducts>.Failure(ResponseStatus.Error, "کالا نمی تواند بدون گروه یا واحد اصلی باشد");
            if (string.IsNullOrEmpty(product.Name))
                return Response<TrProducts>.Failure(ResponseStatus.Error, "کالا نمی تواند بدون نام باشد");
            return Response<TrProducts>.Success(tradeRepository.InsertProduct(product));

        }

        /// <summary>
        /// Uses the same root, parent and level rules as InsertCat but has no UId check, so the UId
        /// is not tested for uniqueness on update.
        /// </summary>
        public Response<TrCats> UpdateCat(TrCats preCat)
        {
            if (string.IsNullOrEmpty(preCat.Name))
            {
                return Response<TrCats>.Failure(ResponseStatus.Error, "نام دسته بندی نمی تواند خالی باشد");
            }

            if (preCat.IsRoot)
            {
                if (preCat.RelatedAccountId == null || preCat.RelatedAccountId <= 0)
                    return Response<TrCats>.Failure(ResponseStatus.Error,
                        "حساب در دسته بندی های ریشه ای نمی تواند خالی باشد");
                preCat.Level = 1;
            }
            else
            {
                if (preCat.ParentCatId == null || preCat.ParentCatId <= 0)
                    return Response<TrCats>.Failure(ResponseStatus.Error,
                        "دسته والد در دسته بندی های غیر ریشه ای نمی تواند خالی باشد");
                var parentCat = preCat.ParentCat;
              
                    preCat.Level = (byte)(parentCat.Level + 1);
                if (preCat.Level > 3)
                    return Response<TrCats>.Failure(ResponseStatus.Error,
                        "از دو سطح بالاتر نمی توان در دسته بندی ها تعریف کرد");
                
            }
            return Response<TrCats>.Success(tradeRepository.UpdateCat(preCat));

        }

        /// <summary>
        /// Applies the same checks as InsertProduct, then awaits the repository update.
        /// </summary>
        public async Task<Response<TrProducts>> UpdateProduct(TrProducts preProduct)
        {
            if (preProduct.CatId <= 0 || preProduct.BaseUnitId <= 0)
                return Response<TrProducts>.Failure(ResponseStatus.Error,
                    "کالا نمی تواند بدون گروه یا واحد اصلی باشد");
            if (string.IsNullOrEmpty(preProduct.Name))
                return Response<TrProducts>.Failure(ResponseStatus.Error, "کالا نمی تواند بدون نام باشد");

            return Response<TrProducts>.Success(await tradeRepository.UpdateProduct(preProduct));
        }

        public IQueryable<TrCats> GetRootCats()
        {
            return tradeRepository.GetRootCats();
        }

        public int GetLatestCatUId()
        {
            return tradeRepository.GetLatestCatUId();
        }

        public async Task<IEnumerable<TrProductComponents>> GetComponentsAsync(int productId)
        {
          return await tradeRepository.GetProductComponentsAsync(productId);
        }
        /// <summary>
        /// Adds an EF Core Include so each component row comes with its Component navigation loaded
        /// when the query runs.
        /// </summary>
        public IQueryable<TrProductComponents> GetComponents(int productId)
        {
            return tradeRepository.GetProductComponents(productId).Include(a=>a.Component);
        }

        /// <summary>
        /// This is a soft delete through the IsDeleted flag. The repository update runs on the
        /// thread pool and is waited on, so this method returns after it completes, any failure
        /// there is rethrown, and a caller on the UI thread does not deadlock.
        /// </summary>
        public void RemoveProduct(ProductDto obj)
        {
            // The flag is set on the caller's own Product instance, which is then handed to the
            // repository update as is.
            obj.Product.IsDeleted = true;
            Task.Run(() => tradeRepository.UpdateProduct(obj.Product)).GetAwaiter().GetResult();
        }

        public IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest)
        {
            return tradeRepository.GetAllProducts(productFindRequest);
        }

        public IQueryable<TrProductComponents> GetComponents(ProductFindRequest request)
        {
            return tradeRepository.GetProductComponents(request);
        }

        public async Task<IEnumerable<TrProducts>> GetCashierProducts()
        {
            return await tradeRepository.GetCashierProducts();
        }

        public async Task<bool> CanRemoveProduct(int id)
        {
            return await tradeRepository.CanRemoveProduct(id);
        }

        public async Task RemoveCat(TrCats obj)
        {
            await tradeRepository.RemoveCat(obj);
        }

        /// <summary>
        /// Marks the product as a production product, then saves it through the same repository
        /// path as UpdateSimpleProduct.
        /// </summary>
        public async Task<TrProducts> UpdateProductComponents(TrProducts product)
        {
            product.ProductType = ProductTypes.Production;
            return await tradeRepository.UpdateSimpleProduct(product);
        }

        public async Task<IEnumerable<ProductDto>> GetProductionProducts()
        {
            return await tradeRepository.GetProductionProducts();
        }

        public async Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType)
        {
            return await tradeRepository.GetSimpleProducts(productType);
        }

        public async Task<TrProducts> UpdateSimpleProduct(TrProducts product)
        {
           return await tradeRepository.UpdateSimpleProduct(product);
        }

        /// <summary>
        /// Every incoming item is stamped with productId before matching, so the new rows belong to
        /// that product whatever ProductId they arrived with.
        /// </summary>
        public async Task UpdateProductComponents(IEnumerable<TrProductComponents> productComponents , int productId)
        {
            foreach (var item in productComponents)
            {
                item.ProductId = productId;
            }
            // The saved components are loaded once and held in a list, so the Quantity changes
            // below land on these same instances when the repository receives them.
            var preComponents =await GetComponents(productId).ToListAsync();

            // Items are matched by name group and, within a group, by the pair ComponentId and
            // WarehouseId. Saved components whose Name is in no incoming group are not passed to
            // the repository.
            var groups = productComponents.GroupBy(a=>a.Name).Select(a=>a.ToList()).ToList();
            foreach (var components in groups)
            {
                var preSameNameComponents = preComponents.Where(a => a.Name == components.FirstOrDefault()?.Name);

                // These filters are deferred LINQ and are evaluated again each time they are
                // enumerated, including inside the repository call.
                var removedComps = preSameNameComponents.Where(a =>
                    !components.Any(x => x.ComponentId == a.ComponentId && x.WarehouseId==a.WarehouseId));
                // The saved items that do match an incoming pair become the edited set.
                var editedComps = preSameNameComponents.Where(a => !removedComps.Any(x => x.ComponentId == a.ComponentId && x.WarehouseId==a.WarehouseId));

                foreach (var item in editedComps)
                {
                    // Copies the incoming quantity onto the saved row. If two incoming items share
                    // a pair, First takes the earlier one. For example, saved (component 5,
                    // warehouse 2, qty 3) and incoming (5, 2, qty 7) leave the saved row with 7.
                    item.Quantity = components.First(a=>a.ComponentId==item.ComponentId && a.WarehouseId==item.WarehouseId).Quantity;
                }
                // Incoming pairs with no saved counterpart in the same name group are the ones to
                // add.
                var newComps = components.Where(a => !preSameNameComponents.Any(x => x.ComponentId == a.ComponentId && x.WarehouseId==a.WarehouseId));

                // One repository call is made per name group, so a change that spans several
                // groups is saved in several steps.
                await tradeRepository.UpdateComponents(removedComps, editedComps, newComps);

            }
       }

        public async Task RemoveComponents(List<TrProductComponents> comps)
        {
            await tradeRepository.RemoveProductComponents(comps);
        }

        public IQueryable<TrProducts> GetProductsQur()
        {
            return tradeRepository.GetProductsQur();
        }

        public async Task<TrProductRelations> AddProductRelation(TrProductRelations pr)
        {
            return await tradeRepository.AddProductRelation(pr);

        }

        public IQueryable<TrProductRelations> GetProductRelations()
        {
            return tradeRepository.GetProductRelations();
        }

        /// <summary>
        /// Each element of grouped is taken as the rows of one product; the product comes from the
        /// first row's ProductId. First throws if that product, or its category, is missing from
        /// allProducts or allCats.
        /// </summary>
        public async Task<IEnumerable<PLProductDto>> GetProductPls(PLFindRequest req,
            IEnumerable<TrCats> allCats, IEnumerable<TrProducts> allProducts,
            IEnumerable<List<ProductAvgPriceDto>> grouped,
       Dictionary<int, Dictionary<DateTime, decimal>> avgPrices)
        {
            var result = new List<PLProductDto>();
            foreach (var groupItems in grouped)
            {
                var product = allProducts.First(a => a.Id == groupItems.First().ProductId);
                var cat = allCats.First(a => a.Id == product.CatId);

                
                // A null ParentCatId becomes 0. Sell and sell-return totals add up AvgPrice times
                // Quantity; for example, SDS rows of 2 × 50 and 1 × 30 give TotalSellPrice 130.
                // The discount totals add up Discount over the PDS and SDS rows.
                var plProduct = new PLProductDto
                {
                    CatId = cat.Id,
                    CatName = cat.Name,
                    ParentCatId = (int)(cat.ParentCatId == null ? 0 : cat.ParentCatId),
                    ProductId = product.Id,
                    ProductName = product.Name,
                    TotalSellPrice = groupItems.Where(a => a.TransactionType == TransactionTypes.SDS)
                        .Sum(x => x.AvgPrice * x.Quantity),
                    TotalBackOfSell = groupItems.Where(a => a.TransactionType == TransactionTypes.PDP)
                        .Sum(x => x.AvgPrice * x.Quantity),
                    TotalBuyDiscount = groupItems
                        .Where(a => a.ProductId == product.Id && a.TransactionType == TransactionTypes.PDS)
                        .Sum(x => x.Discount),
                    TotalSellDiscount = groupItems
                        .Where(a => a.ProductId == product.Id && a.TransactionType == TransactionTypes.SDS)
                        .Sum(x => x.Discount),


                };
                // TotalAvgPrice values each SDS row at the average price from avgPrices nearest to
                // the row's date, not at the row's own AvgPrice. A null Date becomes DateTime's
                // default value before the lookup.
                decimal sumAvgSell = 0;
                foreach (var item in groupItems.Where(a => a.TransactionType == TransactionTypes.SDS))
                {
                    var avgSellPrice = GetAvg(item.ProductId,item.Date.GetValueOrDefault(),avgPrices);
                    sumAvgSell += item.Quantity * avgSellPrice;
                }

                plProduct.TotalAvgPrice = sumAvgSell;

                result.Add(plProduct);
            }

            return result;
        }

        public async Task<IEnumerable<ProductAvgPriceDto>> GetRawAvgArticles(PLFindRequest req)
        {
            return await tradeRepository.GetAvgArticles(new AvgPriceRequest
            {
                EndDate = req.Until,
                ProductIds = req.ProductIds
            });
        }

        public async Task<IEnumerable<DiscountDto>> GetDiscounts(PLFindRequest req)
        {
            return await tradeRepository.GetAllDiscounts(req);
       }

        public async Task<Dictionary<int, Dictionary<DateTime, decimal>>> GetPLAvgs(PLFindRequest req, IEnumerable<ProductAvgPriceDto> articles)
        {
           
            return null;
        }

        public async Task<IEnumerable<TrChars>> GetChars()
        {
            return await tradeRepository.GetChars();
        }

        public IEnumerable<string> GetCharValues(string value)
        {
            return tradeRepository.GetCharValues(value);

        }

        public async Task<TrChars> AddChar(string charName)
        {
            return await tradeRepository.AddChar(new TrChars
            {
                Name = charName
            });
        }

        /// <summary>
        /// percent is turned into a signed decimal factor: 10 gives 0.10, or −0.10 when isInc is
        /// false. A price of 200 then becomes 220 or 180.
        /// </summary>
        public async Task ChangeProductPrices(IEnumerable<TrProducts> products, int priceTypeId, bool isInc, int percent, bool isBuy, bool isSell)
        {
            
            var calculate =  (decimal)percent / 100;
            if (!isInc)
                calculate = calculate * -1;
            products.ToList().ForEach(a =>
            {
                // Only prices of the given price type change. Buy prices change only when isBuy is
                // set and sell prices only when isSell is set, so with both flags false nothing
                // changes.
                foreach (var pp in a.ProductPrices.Where(d=>d.PriceTypeId==priceTypeId))
                {
                    var price = a.ProductPrices.First(x => x.Id == pp.Id).Price;
                    //اگر قیمت خرید است
                    if (pp.PriceSide == PriceSides.Buy && isBuy)
                    {
                        //درصد زیادی یا کاهش محاسبه می شود
                        var buyPrice = price * calculate;
                        //جدید قیمت
                        a.ProductPrices.First(x=>x.Id==pp.Id).Price = price + buyPrice;
                    }
                    //اگر قیمت فروش بود
                    if (pp.PriceSide == PriceSides.Sell && isSell)
                    {
                        //درصد زیادی یا کاهش محاسبه می شود
                        var sellPrice = price * calculate;
                        //جدید قیمت
                        a.ProductPrices.First(x=>x.Id==pp.Id).Price = price + sellPrice;
                    }
                }
            });
            // Every price of every product is sent to the repository, including prices of other
            // types and sides that were left as they were.
            await tradeRepository.UpdateProductPrices(products.SelectMany( a=>a.ProductPrices));
        }

        public async Task<IEnumerable<TrVariables>> GetVars()
        {
            return await tradeRepository.GetVars();
        }

        public async Task<TrVariables> AddVar(string varName)
        {
            return await tradeRepository.AddVar(new TrVariables
            {
                Name =  varName
            });
        }

        /// <summary>
        /// Unlike most methods here it is synchronous and returns the repository's result directly.
        /// </summary>
        public TrVariableValues AddVarValue(int varId, string value)
        {
            return tradeRepository.AddVarValue(new TrVariableValues
            {
                Value = value,
                VarId = varId
            });
        }

        public async Task<IEnumerable<TrServices>> GetServices()
        {
            return await tradeRepository.GetServices();
        }

        public async Task<int> GetLatestServiceUId()
        {
            return await tradeRepository.GetLatestServiceUId();
        }

        public async Task<TrServices> InsertService(TrServices service)
        {
            return await tradeRepository.InsertService(service);
        }

        public async Task<bool> IsUnitAllowToRemove(int unitId)
        {
            return await tradeRepository.IsUnitAllowToRemove(unitId);
        }

        public async Task RemoveUnit(int unitId)
        {
            await tradeRepository.RemoveUnit(unitId);
        }

        public async Task<TrServices> UpdateService(TrServices editedService)
        {
            return await tradeRepository.UpdateService(editedService);
        }

        public async Task RemoveService(TrServices service)
        {
            await tradeRepository.RemoveService(service);
        }

        public async Task<TrUnits> UpdateUnit(TrUnits editedUnit)
        {
            return await tradeRepository.UpdateUnit(editedUnit);
        }

        public async Task<List<TrProductChars>> GetProductChars(List<int> productIds)
        {
            return await tradeRepository.GetProductChars(productIds);
        }
        /// <summary>
        /// Finds the key with the smallest absolute tick distance from date and returns its price.
        /// With keys at day 1 and day 10 and a date at day 4, the distances are 3 and 6 days, so
        /// day 1 is used. On a tie, the first matching key in dictionary order wins. A productId
        /// missing from avgPrices throws KeyNotFoundException, and an empty inner dictionary makes
        /// Min throw.
        /// </summary>
        private static decimal GetAvg(int productId,DateTime date,Dictionary<int , Dictionary<DateTime , decimal>> avgPrices)
        {
            
            var nearestDiff = avgPrices[productId].Select(g => g.Key).Min(d => Math.Abs((d - date).Ticks));
            var nearestDate = avgPrices[productId].Select(s=>s.Key).Where(d => Math.Abs((d - date).Ticks) == nearestDiff).First();
            return avgPrices[productId][nearestDate];
         

        }

    }
}
