/*
 * Records an exchequer receive and its accounting side effects. InsertReceive first saves the
 * receive through the exchequer repository so it has an Id. It then builds an automatic confirmed
 * document whose reference points at that Id and passes it to the account service. Finally it
 * records a guarantee status for each cheque article. GenerateDocArticle turns each receive
 * article into a debit/credit pair, and InsertReceiveDoc numbers those pairs into one document.
 */
using Velviria.Libs.Data.Shared.Repositories.Exchequer.Contracts;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Exchequer.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Services.Exchequer
{
    public class SharedExchequerService : ISharedExchequerService
    {
        private readonly ISharedExchequerRepository exRepo;
        private readonly ISharedAccountService accountService;
        public SharedExchequerService(ISharedExchequerRepository exRepo, ISharedAccountService accountService)
        {
            this.exRepo = exRepo;
            this.accountService = accountService;
        }
        public async Task<int> GetLatestReceiveUId()
        {
            return await exRepo.GetLatestExchequerUId();
        }
        public async Task<ExReceives> InsertReceive(ExReceives receive)
        {
            // The repository result replaces the argument, and later steps read receive.Id and the
            // articles' cheques from it, so the insert must run first.
            receive = await exRepo.InsertReceive(receive);
            var doc = InsertReceiveDoc(receive);
            var chequeStatuses = new List<ExChequeStatuses>();
            // Only Cheque articles count; each status row takes its float group, person and source
            // account from the cheque's own ReceiveArticle and uses the receive's date.
            foreach (var cheque in receive.ReceiveArticles.Where(a => a.ReceiveType == ReceiveTypes.Cheque).Select(a => a.Cheque))
            {
                chequeStatuses.Add(new ExChequeStatuses()
                {
                    ChequeId = cheque.Id,
                    ChequeStatus = ChequeStatuses.ChequeGarantee,
                    Date = receive.Date,
                    FloatGroupId = cheque.ReceiveArticle.FloatGroupId,
                    PersonId = cheque.ReceiveArticle.PersonId,
                    Row = 1,
                    UserId = ConstValues.User.Id,
                    AccountId = cheque.ReceiveArticle.FromAccountId
                });
            }
            // Skips the repository call when the receive has no cheque articles.
            if (chequeStatuses.Any())
                await AddChequeStatuses(chequeStatuses);
            return receive;
        }

        private async Task AddChequeStatuses(List<ExChequeStatuses> chequeStatuses)
        {
            await exRepo.AddChequeStatuses(chequeStatuses);
        }

        private AccDocs InsertReceiveDoc(ExReceives receive)
        {
            List<AccDocArticles> articles = new();
            foreach (var item in receive.ReceiveArticles)
            {
                // articles.Count is read before the pair is added, so both entries of a pair share
                // one row and rows advance by two: three items give rows 0,0,2,2,4,4.
                articles.AddRange(GenerateDocArticle(item, articles.Count));
            }
            // UId is the account service's latest document UId plus one, read while the document
            // is built.
            var doc = new AccDocs()
            {
                Cat = DocCats.Temp,
                Children = articles,
                CreatedAt = DateTime.Now,
                DocDate = receive.Date,
                DocReferences = new List<AccDocReferences>() { new AccDocReferences() { DocReferenceType = DocReferenceTypes.Exchequer, ReceiveId = receive.Id } },
                Desc = receive.Desc,
                SaleMaliId = ConstValues.SaleMali.Id,
                IsAuto = true,
                Status = DocStatus.Confirmed,
                UserId = ConstValues.User.Id,
                UId = accountService.GetLatestDocUId() + 1
            };
            return accountService.AddDoc(doc);
        }

        /// <summary>
        /// Builds a debit on item.FromAccount and a credit on item.ToAccount, both for item.Price;
        /// only the credit carries a float entry tying the person to the float group.
        /// </summary>
        private List<AccDocArticles> GenerateDocArticle(ExReceiveArticles item, int startRow, ExReceives receive = null)
        {
            if (item.Receive != null)
                receive = item.Receive;
            AccDocArticles to = new()
            {
                AccountId = item.FromAccount.Id,
                Amount = item.Price,
                Desc = item.Desc,
                Row = startRow,
                Type = ArticleNature.Bedehkar,
                UserId = ConstValues.User.Id
            };
            AccDocArticles from = new()
            {
                AccountId = item.ToAccount.Id,
                Amount = item.Price,
                Desc = item.Desc,
                FloatDocArticles = new List<FloatDocArticles>()
                {
                    new FloatDocArticles()
                    {
                        // Uses the loaded FloatGroup's Id, or the FloatGroupId field when the
                        // navigation is null.
                        FloatGroupId = item.FloatGroup?.Id??item.FloatGroupId,
                        FloatItemId = item.Person.Id
                    }
                },
                Row = startRow,
                Type = ArticleNature.Bestankar,

                UserId = ConstValues.User.Id
            };
            return new()
            {
                to,
                from
            };
        }
    }
}
