/*
 * Serves buy factors, back-of-buys and buy requests by forwarding most calls straight to the trade
 * repository. A few methods add their own steps. Inserting a buy factor first clears three
 * references on each of its articles. Removing a back-of-buy also flags its linked document as
 * deleted through the shared account service. Removing a buy factor only marks it deleted.
 * ReOrderFactors renumbers the loaded buy factors by date and time.
 */
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Dtos.Trade;

namespace Velviria.Modules.Trade.Data.Service;

public class BuyService : IBuyService
    {
        private readonly ITradeRepository tradeRepository;
        /// <summary>
        /// Used only by RemoveBackOfBuy, to look up and update the document that references a
        /// back-of-buy.
        /// </summary>
        private readonly ISharedAccountService docService;

        public BuyService(ITradeRepository tradeRepository,
            ISharedAccountService docService)
        {
            this.tradeRepository = tradeRepository;
            this.docService = docService;
        }

        public IEnumerable<BackOfBuyDto> GetAllBackOfBuys()
        {
            return tradeRepository.GetAllBackOfBuys();
        }

        public IEnumerable<BuyFactorDto> GetAllBuyFactors()
        {
            return tradeRepository.GetBuyFactors();
        }

        public async Task<IEnumerable<BuyFactorDto>> GetAllBuyFactors(SellFactorFindRequest filterRequest)
        {
            return await tradeRepository.GetAllBuyFactors(filterRequest);
        }

        public int GetAllBuyFactorsCount(SellFactorFindRequest request)
        {
            return tradeRepository.GetAllBuyFactorsCount(request);
        }

        public async Task<IEnumerable<TrBuyFactorArticles>> GetBuyFactorArticles(int factorUId)
        {
            return await tradeRepository.GetBuyFactorArticles(factorUId);
        }

        public async Task<int?> GetBuyFactorFloatGroupId(int buyFactorId)
        {
            return await tradeRepository.GetBuyFactorFloatGroupId(buyFactorId);
        }
        /// <summary>
        /// Wraps each repository result in its own BuyRequestResultDto, and ToList runs the query
        /// before the method returns.
        /// </summary>
        public List<BuyRequestResultDto> GetBuyRequestResults(int requestId)
        {
            return tradeRepository.GetBuyRequestResults(requestId).Select(a => new BuyRequestResultDto { Result = a }).ToList();
        }

 
        /// <summary>
        /// Stays an IQueryable, so the projection is deferred and callers can add filters before
        /// anything executes.
        /// </summary>
        public IQueryable<BuyRequestDto> GetBuyRequests()
        {
            return tradeRepository.GetBuyRequests().Select(a => new BuyRequestDto { BuyRequest = a });
        }
        public int GetLatestBackOfBuyUId()
        {
            return tradeRepository.GetLatestBackOfBuyUId();
        }

        public int GetLatestBuyFactorUId()
        {
            return tradeRepository.GetLatestBuyFactorUId();
        }
        public int GetLatestBuyRequestUId()
        {
            return tradeRepository.GetLatestBuyRequestUId();
        }

        /// <summary>
        /// Reads the latest formal UId of buy factors, which the repository tracks apart from
        /// GetLatestBuyFactorUId.
        /// </summary>
        public int GetLatestFormalFactorUId()
        {
            return tradeRepository.GetLatestBuyFormalFactorUId();
        }
        public IEnumerable<TrBuyRequestArticles> GetRequestArticles(int requestId)
        {
            return tradeRepository.GetTrBuyRequestArticles(requestId);
        }
        /// <summary>
        /// Returns the repository task as is, without awaiting it here.
        /// </summary>
        public Task<bool> HasFormalUIdBefore(int formalUId)
        {
            return tradeRepository.HasBuyFormalUIdBefore(formalUId);
        }
        public TrBackOfBuys InsertBackOfBuy(TrBackOfBuys factor)
        {
            return tradeRepository.InsertBackOfBuy(factor);
        }

        /// <summary>
        /// Before the factor reaches the repository, Product, Unit and Warehouse are set to null on
        /// every article. ToList copies only the list of references, so these changes land on the
        /// articles the factor itself holds. A null BuyFactorArticles makes ToList throw.
        /// </summary>
        public TrBuyFactors InsertBuyFactor(TrBuyFactors buyFactor)
        {
            buyFactor.BuyFactorArticles.ToList().ForEach(a =>
            {
                a.Product = null;
                a.Unit = null;
                a.Warehouse = null;
                return;
            });

            return tradeRepository.InsertBuyFactor(buyFactor);
        }

        public TrBuyRequests InsertBuyRequest(TrBuyRequests request)
        {
            return tradeRepository.InsertBuyRequest(request);
        }

        public bool IsFromRequest(int buyFactorUId)
        {
            return tradeRepository.IsBuyFactorFromRequest(buyFactorUId);
        }
        /// <summary>
        /// The document is looked up by the TrBackOfBuy reference type and the back-of-buy's Id. If
        /// one exists, it is flagged deleted and saved before the back-of-buy is removed. If none
        /// exists, only the back-of-buy is removed.
        /// </summary>
        public void RemoveBackOfBuy(TrBackOfBuys backOfBuy)
        {
            var doc = docService.GetDocFromReference(DocReferenceTypes.TrBackOfBuy, backOfBuy.Id);
            if (doc != null)
            {
                doc.IsDeleted = true;
                docService.UpdateDoc(doc);
            }
            tradeRepository.RemoveBackOfBuy(backOfBuy);
        }

        /// <summary>
        /// Soft delete: the row stays and is saved with IsDeleted set.
        /// </summary>
        public void RemoveBuyFactor(TrBuyFactors buyFactor)
        {
            buyFactor.IsDeleted = true;
            tradeRepository.UpdateBuyFactor(buyFactor);
        }

        /// <summary>
        /// Loads the simple buy factor list once. Each flag then renumbers its group from 1 upward
        /// in Date order, with Time breaking ties. Formal factors get a new FormalUId and informal
        /// ones a new UId. For example, formal factors at day 1 10:00, day 1 09:00 and day 2 08:00
        /// get FormalUId 2, 1 and 3. When both flags are false, the factors are loaded but nothing
        /// is written.
        /// </summary>
        public async Task ReOrderFactors(bool formal, bool informal)
        {
            var factors = await tradeRepository.GetSimpleBuyFactors();

            var formalFactors = new List<TrBuyFactors>();
            var informalFactors = new List<TrBuyFactors>();

            if (formal)
            {
                formalFactors.AddRange(factors.Where(a => a.IsFormal));
                formalFactors = formalFactors.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();
                var uid = 0;
                // The lambda captures uid, and the prefix ++ makes the first factor's number 1,
                // not 0.
                formalFactors.ForEach(a => a.FormalUId = ++uid);
                formalFactors = (await tradeRepository.UpdateBuyFactors(formalFactors)).ToList();
            }
            if(informal)
            {
                informalFactors.AddRange(factors.Where(a => !a.IsFormal));
                informalFactors = informalFactors.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();
                var uid = 0;
                informalFactors.ForEach(a => a.UId = ++uid);
                informalFactors = (await tradeRepository.UpdateBuyFactors(informalFactors)).ToList();
            }
        }

        /// <summary>
        /// Two separate repository calls run in order: the results are inserted first, then the
        /// articles are updated.
        /// </summary>
        public void SetRequestResults(List<TrBuyRequestResults> requestReults, List<TrBuyRequestArticles> updatedArticles)
        {
            tradeRepository.InsertRequestResults(requestReults);
            tradeRepository.UpdateRequestArticles(updatedArticles);
        }

        public TrBackOfBuys UpdateBackOfBuyFactor(TrBackOfBuys editedFactor)
        {
            return tradeRepository.UpdateBackOfBuyFactor(editedFactor);
        }

        public TrBuyFactors UpdateBuyFactor(TrBuyFactors editedFactor)
        {
            return tradeRepository.UpdateBuyFactor(editedFactor);
        }

        public async Task<IEnumerable<TrBuyFactors>> UpdateBuyFactors(IEnumerable<TrBuyFactors> buyFactors)
        {
            return await tradeRepository.UpdateBuyFactors(buyFactors);
        }

        /// <summary>
        /// Only forwards the uId to the repository's RemoveReqResultFactors, and nothing else is
        /// updated here.
        /// </summary>
        public void UpdateRequestResults(int uId)
        {
            tradeRepository.RemoveReqResultFactors(uId);
        }
    }
