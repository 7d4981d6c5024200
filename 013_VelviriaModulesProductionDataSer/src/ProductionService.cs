/*
 * Provides the production service, which mostly passes calls straight to the production
 * repository. It adds two pieces of logic of its own. First, inserting productions can number them
 * with sequential UIds. Second, recording a production can also post an automatic, approved
 * accounting document. ProductWithDoc opens a transaction on the production repository and saves
 * the production through Product. It then builds a document that debits the finished product's
 * category account and credits each component's category account and each extra cost's account,
 * and inserts it through the account repository before committing. Any exception in between rolls
 * back and returns a failure response carrying the exception messages.
 */
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Production.Data.Models;
using Velviria.Modules.Production.Data.Repository.Contracts;
using Velviria.Modules.Production.Data.Service.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Modules.Production.Data.Service
{
    public class ProductionService : IProductionService
    {
        private readonly IProductionRepository productionRepository;
        private readonly ISharedAccountRepository accountRepository;
        /// <summary>
        /// Trade service used here for product categories when resolving accounts and for removing
        /// product components.
        /// </summary>
        private readonly ISharedTradeServices productService;
        public ProductionService(IProductionRepository productionRepository,
            ISharedAccountRepository accountRepository,
            ISharedTradeServices productService
            )
        {
            this.productionRepository = productionRepository;
            this.accountRepository = accountRepository;
            this.productService = productService;
        }

        public async Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request)
        {
            return await productionRepository.GetComponentsForMojudi(request);
        }

        public int GetLatestProductionUId()
        {
            return productionRepository.GetLatestProductionUId();
        }
        public async Task<IEnumerable<ProductDto>> GetMultiDimProducts()
        {
            return await productionRepository.GetMultiDimProducts();
        }
        /// <summary>
        /// Returns an unexecuted query, so callers can add filters or paging before it runs against
        /// the database.
        /// </summary>
        public IQueryable<PrProductionArticles> GetProductionArticleMojudis(MojudiFindRequest request)
        {
            return productionRepository.GetProductionArticlessQueryable(request);
        }

        public IQueryable<PrProduction> GetProductionMojudis(MojudiFindRequest request)
        {
            return productionRepository.GetProductionsQueryable(request);
        }

        public async Task<IEnumerable<ProductionDto>> GetProductions(SellFactorFindRequest request)
        {
            return await productionRepository.GetProductions(request);
        }

        public IQueryable<PrProduction> GetProductionsByProductId(int productId)
        {
            return productionRepository.GetProductionByProductId(productId);
        }

        public async Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request)
        {
            return await productionRepository.GetProductionsForMojudi(request);
        }

        /// <summary>
        /// When withUId is true, the latest UId is read once and handed out in list order; for
        /// example, if it returns 40, three productions get UIds 40, 41 and 42. When withUId is
        /// false, the items pass through with their Id and UId unchanged.
        /// </summary>
        public async Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> result, bool withUId = true)
        {
            if (withUId)
            {
                int lastUId = GetLatestProductionUId();
                result.ForEach((x) =>
                {
                    // Clears any Id the item already carries before it is inserted.
                    x.Id = 0;
                    x.UId = lastUId;
                    lastUId++;
                });
            }
            return await productionRepository.InsertProductions(result);
        }

        public bool IsComponentProduced(int componentId, int productId)
        {
            return productionRepository.IsComponentProduced(componentId, productId);
        }

        public async Task<PrProduction> Product(PrProduction production)
        {
            return await productionRepository.Product(production);
        }

        public async Task<Response<PrProduction>> ProductWithDoc(PrProduction production)
        {
            // The transaction comes from the production repository and must stay open across both
            // the save and the document generation.
            using var dbContextTransaction = this.productionRepository.BeginTransaction();
            try
            {
                // The saved production is kept because its Id becomes the document's production
                // reference; the document must therefore be built only after this returns.
                production = await Product(production);
                // Generate Production Doc
                GenerateProductionDoc(production);
                // Commit runs only after the document insert returns, so a failure in either step
                // reaches the rollback below.
                dbContextTransaction.Commit();
                return Response<PrProduction>.Success(production);
            }
            catch (Exception ex)
            {
                dbContextTransaction.Rollback();
                // The failure text joins the outer and inner messages; when there is no inner
                // exception, the text ends with the label and nothing after it.
                return Response<PrProduction>.Failure(Velviria.Models.Dtos.Common.Response.ResponseStatus.DataBaseError, ex.Message + " \nInner Exception: "+ex.InnerException?.Message);
            }
        }

        /// <summary>
        /// Expects Date, Warehouse and the other navigation data used below to be loaded on the
        /// production. The document UId is the latest doc UId for ConstValues.SaleMali.Id plus one,
        /// and the document is created already approved and marked automatic.
        /// </summary>
        AccDocs GenerateProductionDoc(PrProduction production)
        {
            AccDocs doc = new()
            {
                Cat = DocCats.Sell,
                Desc = "بابت تولید تاریخ "+production.Date.ConvertMiladiToShamsi("yyyy/MM/dd")
                +" انبار "+production.Warehouse.Name,
                DocDate = production.Date,
                IsAuto = true,
                SaleMaliId = ConstValues.SaleMali.Id,
                Status = DocStatus.Approved,
                UserId = ConstValues.User.Id,
                UId = accountRepository.GetLatestDocUId(ConstValues.SaleMali.Id) + 1,
                DocReferences = new List<AccDocReferences>() { new AccDocReferences() { DocReferenceType = DocReferenceTypes.Production,  ProductionId = production.Id } },
            };
            // Articles are attached as children so they are inserted together with the document
            // header.
            doc.Children = GenerateProductionDocArticles(production);
            return accountRepository.InsertDoc(doc);
        }

        /// <summary>
        /// Row numbers follow insertion order: the debit for the finished product is row 1, then
        /// component credits, then cost credits. With two components and one cost, rows run 1 to 4.
        /// Product, each Component and ProductionCosts must be loaded.
        /// </summary>
        ICollection<AccDocArticles> GenerateProductionDocArticles(PrProduction production)
        {
            // Categories are fetched once and reused for every account lookup below.
            var cats = productService.GetCats();

            var articles = new List<AccDocArticles>();
            //حساب کالا ساخته شده
            articles
                .Add(new AccDocArticles()
                {
                    AccountId = GetProductCatAccountId(production.Product.CatId, cats),
                    Amount = production.TotalPrice,
                    Row = articles.Count + 1,
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Debit,
                    Desc = $"بابت تولید {production.Quantity} عدد {production.Product.Name} برای {production.Warehouse.Name}"
                });
            //حساب کالاهای مصرف شده برای تولید
            foreach (var productionArticle in production.ProductionArticles)
            {
                // One credit per consumed component, posted to that component's category account
                // for its total price.
                articles
                    .Add(new AccDocArticles()
                    {
                        AccountId = GetProductCatAccountId(productionArticle.Component.CatId, cats),
                        Amount = productionArticle.TotalPrice,
                        Desc = "بابت کالای جزء " + productionArticle.Component.Name,
                        Row = articles.Count + 1,
                        Type = ArticleNature.Credit,
                        UserId = ConstValues.User.Id
                    });
            }

            //حساب هزینه های صرف شده دیگر برای تولید
            foreach (var productionCost in production.ProductionCosts)
            {
                // Extra costs post to their own AccountId. A null or empty description is replaced
                // by a generated text naming the quantity and product.
                articles.Add(new AccDocArticles()
                {
                    AccountId = productionCost.AccountId,
                    Amount = productionCost.TotalPrice,
                    Desc =
                    string.IsNullOrEmpty(productionCost.Desc)
                    ? $"بابت هزینه تولید {production.Quantity} واحد از {production.Product.Name}" : productionCost.Desc,
                    Row = articles.Count + 1,
                    Type = ArticleNature.Credit,
                    UserId = ConstValues.User.Id
                });
            }
            return articles;
        }

        /// <summary>
        /// Single throws if catId is missing from the list or appears more than once. A category
        /// whose RelatedAccountId is null or not positive defers to its parent, recursively. For
        /// example, category 7 with no account under parent 3 with account 120 yields 120. Reaching
        /// a category with no account and no parent throws when ParentCatId.Value is read.
        /// </summary>
        int GetProductCatAccountId(int catId, IEnumerable<TrCats> cats)
        {
            var cat = cats.Single(a => a.Id == catId);
            return (cat.RelatedAccountId ?? 0) <= 0 || cat.RelatedAccountId == null ?
                GetProductCatAccountId(cat.ParentCatId.Value, cats) : cat.RelatedAccountId.Value;
        }


        public async Task RemoveProductions(IEnumerable<int> enumerable)
        {
            await productionRepository.RemoveProductions(enumerable);
        }

        public async Task<IEnumerable<ProductionDto>> GetUncompleteProductions()
        {
            return await productionRepository.GetUncompleteProductions();
        }

        public async Task<bool> HasProduction(int productId)
        {
            return await productionRepository.HasProduction(productId);
        }

        /// <summary>
        /// ProductComponents must be loaded on the product; the list is copied and passed to the
        /// trade service for removal.
        /// </summary>
        public async Task RemoveProductComponents(TrProducts product)
        {
            await productService.RemoveComponents(product.ProductComponents.ToList());
        }

        public int GetAllProductionsCount(SellFactorFindRequest filterRequest)
        {
            return productionRepository.GetAllProductionsCount(filterRequest);
        }

        public async Task RemoveProduction(PrProduction production)
        {
            await productionRepository.RemoveProduction(production);
        }

        /// <summary>
        /// Unlike InsertProductions, this assigns no UIds and passes the list through as given.
        /// </summary>
        public void InsertProductionsSync(List<PrProduction> productions)
        {
            productionRepository.InsertProductionsSync(productions);
        }

        public async Task<List<PrFormulaCosts>> InsertFormulaCosts(List<PrFormulaCosts> costs)
        {
            return await productionRepository.InsertFormulaCosts(costs);
        }

        public async Task<List<PrFormulaCosts>> GetCosts(int productId)
        {
            return await productionRepository.GetCosts(productId);
        }
    }
}
