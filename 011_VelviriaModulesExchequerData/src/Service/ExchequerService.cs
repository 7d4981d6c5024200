/*
 * Keeps cheque, receive and payment records in the exchequer repository in step with accounting
 * documents held by the shared account service. Each write path first saves or changes the
 * exchequer entity. It then builds an AccDocs of paired debtor and Walfare articles, stamped with
 * the ConstValues user and SaleMali ids and numbered one past the latest document UId. Documents
 * for cheque statuses carry a ChequeStatus reference, so removing a cheque's latest status looks
 * up and deletes its document first. Read methods pass straight through to the repository, and
 * only InsertReceive wraps its writes in a repository transaction.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Modules.Exchequer.Data.Repository;
using Velviria.Modules.Exchequer.Data.Repository.Contracts;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Models.Dtos;
using Velviria.Models.Enums;
using Prism.Events;
using DocDef = Velviria.Models.Base.CatDef<Velviria.Models.Entities.AccDocArticles>;
using EntityDef = Velviria.Models.Base.EntityDef;
using ChequeDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ChequeDto;
using ChequeStatusDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ChequeStatusDto;
using ReceiveDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ReceiveDto;
using ReceiveFindRequest = Velviria.Modules.Exchequer.Data.Models.Dtos.ReceiveFindRequest;

namespace Velviria.Modules.Exchequer.Data.Service
{
    public class ExchequerService : IExchequerService
	{
		/// <summary>
		/// Stores exchequer entities: cheques, statuses, receives, payments, banks and notebooks.
		/// </summary>
		private readonly IExchequerRepository exchequerRepository;
		/// <summary>
		/// Reads, adds, updates and removes accounting documents, and supplies the selected
		/// accounts used by RevertDoc.
		/// </summary>
		private readonly ISharedAccountService accountService;

		public ExchequerService(IExchequerRepository exchequerRepository, ISharedAccountService accountService)
		{
			this.exchequerRepository = exchequerRepository;
			this.accountService = accountService;
		}

		#region Cheque Status
		/// <summary>
		/// Saves the status before building its document so the generated Id can go into the
		/// document reference. accountId becomes the row 1 debtor account and preAccountId the row
		/// 2 Walfare account. The repository's saved instance is returned.
		/// </summary>
		public async Task<ExChequeStatuses> AddChequeStatus(ExChequeStatuses newChequeStatus, int accountId, int preAccountId, ExChequeStatuses? preStatus = null, List<FloatDocArticles>? preFloats = null, bool isFP = false)
		{
			newChequeStatus = await exchequerRepository.AddChequeStatus(newChequeStatus);

			await InsertChequeStatusDoc(newChequeStatus, accountId, preAccountId, preStatus, preFloats, isFP);

			return newChequeStatus;
		}

		private async Task<AccDocs> InsertChequeStatusDoc(ExChequeStatuses newChequeStatus, int accountId, int preAccountId, ExChequeStatuses? preStatus = null, List<FloatDocArticles>? preFloats = null, bool isFP = false)
		{
			var articles = GetChequeStatusArticles(newChequeStatus, accountId, preAccountId, preStatus, preFloats);

			// A Return that follows a Sending status also reverses the Sending status's document,
			// so that document holds four articles instead of two.
			if (newChequeStatus.ChequeStatus == ChequeStatuses.Return && preStatus is not null && preStatus.ChequeStatus == ChequeStatuses.Sending)
			{
				var preStatusId = preStatus?.Id;
				if (preStatusId.HasValue)
				{
					var preDoc = accountService.GetDocFromReference(DocReferenceTypes.ChequeStatus, preStatusId.Value);
					var revertArticles = await RevertDoc(newChequeStatus.Cheque, preDoc);
					articles.AddRange(revertArticles);
				}
			}

			// An empty status Desc falls back to GetStatusDesc. With isFP, the document is dated
			// at the start of ConstValues.SaleMali instead of the status date.
			var doc = new AccDocs()
			{
				Cat = DocCats.Exchequer,
				Children = articles,
				Desc = string.IsNullOrEmpty(newChequeStatus.Desc) ? GetStatusDesc(newChequeStatus, newChequeStatus.Cheque.IsOurs) : newChequeStatus.Desc,
				DocDate = isFP ? ConstValues.SaleMali.From!.GetValueOrDefault() : newChequeStatus.Date,
				DocReferences = new List<AccDocReferences>
				{
					new AccDocReferences
					{
						// This reference is how RemoveLatestChequeStatus and the Return branch
						// above find this document again.
						DocReferenceType = DocReferenceTypes.ChequeStatus,
						ChequeStatusId = newChequeStatus.Id
					}
				},
				IsAuto = true,
				SaleMaliId = ConstValues.SaleMali.Id,
				UserId = ConstValues.User.Id,
				UId = accountService.GetLatestDocUId() + 1,
				Status = DocStatus.Permanent
			};
			// The document saved by AddDoc is what this method returns.
			return accountService.AddDoc(doc);
		}

		/// <summary>
		/// Builds two articles for the amount of the first article of the given document. Row 1 is
		/// Walfare on the account selected as AccsRecieveChequesNotClearedRow1. Row 2 is debtor on
		/// the Row2 selected account and carries a float for the cheque's group and person. First
		/// throws if either selected account type is absent or the document has no articles.
		/// </summary>
		private async Task<List<AccDocArticles>> RevertDoc(ExCheques cheque, AccDocs doc)
		{
			var allAccounts = await accountService.GetAllSelectedAccounts();
			var floats = new List<FloatDocArticles>
			{
				new FloatDocArticles
				{
					// Null ids on the cheque become 0 here.
					FloatGroupId = cheque.FloatGroupId.GetValueOrDefault(),
					FloatItemId = cheque.PersonId.GetValueOrDefault()
				}
			};

			var articles = new List<AccDocArticles>();

			var doc1 = new AccDocArticles
			{
				AccountId = allAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.AccsRecieveChequesNotClearedRow1).AccountId,
				Amount = doc.Children.First().Amount,
				Desc = doc.Desc,
				FloatDocArticles = null,
				Row = 1,
				Type = ArticleNature.Walfare,
				UserId = ConstValues.User.Id
			};

			var doc2 = new AccDocArticles
			{
				AccountId = allAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.AccsRecieveChequesNotClearedRow2).AccountId,
				Amount = doc.Children.First().Amount,
				Desc = doc.Desc,
				FloatDocArticles = floats,
				Row = 2,
				Type = ArticleNature.Debtor,
				UserId = ConstValues.User.Id
			};

			articles.Add(doc1); articles.Add(doc2);

			return articles;
		}

		/// <summary>
		/// Returns two articles for the cheque price: row 1 debtor on accountId and row 2 Walfare
		/// on preAccountId. Which row gets the float built below is decided by the isAdded and
		/// status checks that follow.
		/// </summary>
		private List<AccDocArticles> GetChequeStatusArticles(ExChequeStatuses newChequeStatus, int accountId, int preAccountId, ExChequeStatuses? preStatus = null, List<FloatDocArticles>? preFloats = null)
		{
			var articles = new List<AccDocArticles>();
			List<FloatDocArticles> floats = new();
			var isAdded = false;

			// Sending and ReverCharge statuses take their float from the status itself. PersonId
			// must be set whenever FloatGroupId is, or the cast throws.
			if (((newChequeStatus.ChequeStatus == ChequeStatuses.Sending)
				|| (newChequeStatus.ChequeStatus == ChequeStatuses.ReverCharge)) && newChequeStatus.FloatGroupId != null)
			{
				floats.Add(new FloatDocArticles
				{
					FloatGroupId = (int)newChequeStatus.FloatGroupId,
					FloatItemId = (int)newChequeStatus.PersonId!
				});
			}
			else if (newChequeStatus.ChequeStatus == ChequeStatuses.Return)
			{
				// A Return with a cheque and both ids set marks isAdded, which moves the float to
				// row 2.
				if (newChequeStatus.Cheque != null)
				{
					if (newChequeStatus.FloatGroupId != null && newChequeStatus.PersonId != null)
					{
						isAdded = true;
						// preStatus is required on this path. Returning from Sending reuses the
						// first float of the previous document instead of building a new one.
						if (preStatus!.ChequeStatus == ChequeStatuses.Sending && preFloats is not null)
						{
							floats.Add(preFloats.First());
						}
						else
						{
							floats.Add(new FloatDocArticles
							{
								FloatGroupId = (int)newChequeStatus.FloatGroupId,
								FloatItemId = (int)newChequeStatus.PersonId
							});
						}
					}
				}

				// A Return that follows Addition clears isAdded, so the float stays on row 1.
				if (newChequeStatus.ChequeStatus == ChequeStatuses.Return && preStatus is not null && preStatus.ChequeStatus == ChequeStatuses.Addition)
				{
					isAdded = false;
				}
			}
			
			// Collection after a Return takes its float from the status ids, with 0 for nulls, and
			// puts it on row 2.
			if (preStatus is not null
				&& preStatus.ChequeStatus == ChequeStatuses.Return
				&& newChequeStatus.ChequeStatus == ChequeStatuses.Collection)
			{
				isAdded = true;
				floats.Add(new FloatDocArticles
				{
					FloatGroupId = newChequeStatus.FloatGroupId.GetValueOrDefault(),
					FloatItemId = newChequeStatus.PersonId.GetValueOrDefault()
				});
			}

			// noFloats true sends the built floats to row 2 and leaves row 1 without any. For
			// example, Sending with a group gives noFloats false and the float goes on row 1.
			// Return from Sending with ids gives true and the float goes on row 2. ReverCharge is
			// always true.
			bool noFloats = newChequeStatus.ChequeStatus == ChequeStatuses.ReverCharge || isAdded;

			var doc1 = new AccDocArticles
			{
				AccountId = accountId,
				Amount = newChequeStatus.Cheque.Price,
				Desc = string.IsNullOrEmpty(newChequeStatus.Desc) ? GetStatusDesc(newChequeStatus, newChequeStatus.Cheque.IsOurs) : newChequeStatus.Desc,
				FloatDocArticles = noFloats ? null : floats,
				Row = 1,
				Type = ArticleNature.Debtor,
				UserId = ConstValues.User.Id
			};

			var doc2 = new AccDocArticles
			{
				AccountId = preAccountId,
				Amount = newChequeStatus.Cheque.Price,
				Desc = string.IsNullOrEmpty(newChequeStatus.Desc) ? GetStatusDesc(newChequeStatus, newChequeStatus.Cheque.IsOurs) : newChequeStatus.Desc,
				Row = 2,
				Type = ArticleNature.Walfare,
				UserId = ConstValues.User.Id,
				FloatDocArticles = noFloats ? floats : null
			};

			// Non-empty preFloats go on the opposite row from the built floats. For example, with
			// noFloats true, row 2 keeps the built floats and row 1 gets preFloats, so both rows
			// carry floats.
			if (preFloats is not null && preFloats.Any())
			{
				if (noFloats) doc1.FloatDocArticles = preFloats;
				else doc2.FloatDocArticles = preFloats;
			}

			articles.Add(doc1);
			articles.Add(doc2);

			return articles;
		}
		#endregion

		#region Report
		/// <summary>
		/// Passes the find request to the repository and returns its report rows unchanged.
		/// </summary>
		public async Task<IEnumerable<Models.Dtos.ExReportDto>> GetReceiveReport(ExFindRequest req)
		{
			return await exchequerRepository.GetReceiveReport(req);
		}
		#endregion

		/// <summary>
		/// Builds a document description from the status: the cheque's PaymentUId when isPayment is
		/// true, otherwise its UId, followed by the person's name. Callers pass Cheque.IsOurs as
		/// isPayment. ReverCharge uses the cheque Number, and any other status gets an empty
		/// string. A null Person leaves the name blank.
		/// </summary>
		private string GetStatusDesc(ExChequeStatuses newChequeStatus, bool isPayment)
		{
			switch (newChequeStatus.ChequeStatus)
			{
				case ChequeStatuses.Return:
					return $"بابت برگشت چک شماره {(isPayment ? newChequeStatus.Cheque.PaymentUId : newChequeStatus.Cheque.UId)} برای {newChequeStatus.Person?.Name}";
				case ChequeStatuses.Collecting:
					return $"بابت در جریان وصول چک شماره {(isPayment ? newChequeStatus.Cheque.PaymentUId : newChequeStatus.Cheque.UId)} برای {newChequeStatus.Person?.Name}";
				case ChequeStatuses.Sending:
					return $"بابت واگذاری چک {(isPayment ? newChequeStatus.Cheque.PaymentUId : newChequeStatus.Cheque.UId)} به {newChequeStatus.Person?.Name}";
				case ChequeStatuses.Collection:
					return $"بابت وصول چک {(isPayment ? newChequeStatus.Cheque.PaymentUId : newChequeStatus.Cheque.UId)} از {newChequeStatus.Person?.Name}";
				case ChequeStatuses.ReverCharge:
					return "بابت عودت چک " + newChequeStatus.Cheque.Number;
				default:
					return string.Empty;
			}
		}

		public async Task<IEnumerable<ExBanks>> GetBanks()
		{
			return await exchequerRepository.GetBanks();
		}

		#region Cheque
		/// <summary>
		/// A null request is passed on to the repository as is.
		/// </summary>
		public async Task<IEnumerable<ChequeDto>> GetCheques(ExFindRequest request = null)
		{
			return await exchequerRepository.GetCheques(request);
		}

		public async Task<int> GetLatestBankUId()
		{
			return await exchequerRepository.GetLatestBankUId();
		}

		public async Task<int> GetLatestChequeUId()
		{
			return await exchequerRepository.GetLatestChequeUId();
		}
		#endregion 

		#region Receive
		/// <summary>
		/// Reads the repository's GetLatestExchequerUId as the latest receive number.
		/// </summary>
		public async Task<int> GetLatestReceiveUId()
		{
			return await exchequerRepository.GetLatestExchequerUId();
		}
		public async Task<IEnumerable<ReceiveDto>> GetReceives(ExFindRequest request)
		{
			return await exchequerRepository.GetReceives(request);
		}

		public async Task<ReceiveDto> GetReceive(int receiveId)
		{
			return await exchequerRepository.GetReceive(receiveId);
		}
		public async Task<ExBanks> InsertBank(ExBanks bank)
		{
			return await exchequerRepository.InsertBank(bank);
		}

		/// <summary>
		/// The document is built before the receive is saved and attached through
		/// receive.DocReference, not through accountService.AddDoc. It therefore carries no
		/// reference id of its own.
		/// </summary>
		public async Task<ExReceives> InsertReceive(ExReceives receive)
		{
			var doc = GetReceiveDoc(receive);
			receive.DocReference = new AccDocReferences()
			{
				Doc = doc,
				DocReferenceType = DocReferenceTypes.Receive
			};

			// The transaction covers the receive insert and the Addition statuses. On any failure
			// it rolls back and throws a new exception with a fixed message that does not keep the
			// original as its inner exception.
			await exchequerRepository.BeginTransaction();
			try
			{
				receive = await exchequerRepository.InsertReceive(receive);

				var chequeStatuses = new List<ExChequeStatuses>();
				// Reads cheques from the receive returned by the repository so their Ids are set.
				// Each cheque article gets an Addition status at row 1 on the article's
				// FromAccountId.
				foreach (ExCheques cheque in receive.ReceiveArticles.Where(a => a.ReceiveType == ReceiveTypes.Cheque).Select(a => a.Cheque))
				{
					chequeStatuses.Add(new ExChequeStatuses()
					{
						ChequeId = cheque.Id,
						ChequeStatus = ChequeStatuses.Addition,
						Date = receive.Date,
						FloatGroupId = cheque.ReceiveArticle.FloatGroupId,
						PersonId = cheque.ReceiveArticle.PersonId,
						Row = 1,
						UserId = ConstValues.User.Id,
						AccountId = cheque.ReceiveArticle.FromAccountId
					});
				}
				await AddChequeStatuses(chequeStatuses);
				await exchequerRepository.CommitTransaction();
				return receive;
			}
			catch
			{
				await exchequerRepository.RollbackTransaction();
				throw new Exception("اشکال در ثبت، لطفا مجددا تلاش کنید");
			}
		}

		/// <summary>
		/// Saves the statuses in bulk without creating documents, unlike AddChequeStatus.
		/// </summary>
		private async Task AddChequeStatuses(List<ExChequeStatuses> chequeStatuses)
		{
			await exchequerRepository.AddChequeStatuses(chequeStatuses);
		}

		/// <summary>
		/// Two articles are added per receive article, and each pair's row is articles.Count before
		/// the pair is added. For example, three items give rows 0,0,2,2,4,4. The document is
		/// returned unsaved.
		/// </summary>
		private AccDocs GetReceiveDoc(ExReceives receive)
		{
			var articles = new List<AccDocArticles>();
			foreach (var item in receive.ReceiveArticles)
			{
				articles.AddRange(GenerateDocArticle(item, articles.Count));
			}
			var doc = new AccDocs
			{
				Cat = DocCats.Receive,
				Children = articles,
				CreatedAt = DateTime.Now,
				DocDate = receive.Date,
				Desc = receive.Desc,
				SaleMaliId = ConstValues.SaleMali.Id,
				IsAuto = true,
				Status = DocStatus.Permanent,
				UserId = ConstValues.User.Id,
				UId = accountService.GetLatestDocUId() + 1
			};
			return doc;
		}

		/// <summary>
		/// Shaped like GetReceiveDoc, but saved through AddDoc with a Payment reference. The
		/// payment therefore needs its saved Id before this call.
		/// </summary>
		private AccDocs InsertPaymentDoc(ExPayments payment)
		{
			var articles = new List<AccDocArticles>();
			foreach (var item in payment.PaymentArticles)
			{
				articles.AddRange(GenerateDocArticle(item, articles.Count));
			}
			var doc = new AccDocs
			{
				Cat = DocCats.Payment,
				Children = articles,
				CreatedAt = DateTime.Now,
				DocDate = payment.Date,
				DocReferences = new List<AccDocReferences>
				{
					new AccDocReferences
					{
						DocReferenceType = DocReferenceTypes.Payment,
						PaymentId = payment.Id
					}
				},
				Desc = payment.Desc,
				SaleMaliId = ConstValues.SaleMali.Id,
				IsAuto = true,
				Status = DocStatus.Permanent,
				UserId = ConstValues.User.Id,
				UId = accountService.GetLatestDocUId() + 1
			};
			return accountService.AddDoc(doc);
		}

		/// <summary>
		/// Debits the FromAccount and credits the ToAccount as Walfare for the item price, always
		/// with one float. The float uses the loaded FloatGroup's Id when present, otherwise
		/// FloatGroupId. item.Person must be loaded.
		/// </summary>
		private List<AccDocArticles> GenerateDocArticle(ExReceiveArticles item, int startRow, ExReceives? receive = null)
		{
			if (item.Receive != null)
				receive = item.Receive;
			var doc1 = new AccDocArticles
			{
				AccountId = item.FromAccount.Id,
				Amount = item.Price,
				Desc = item.Desc,
				Row = startRow,
				Type = ArticleNature.Debtor,
				UserId = ConstValues.User.Id
			};
			var doc2 = new AccDocArticles
			{
				AccountId = item.ToAccount.Id,
				Amount = item.Price,
				Desc = item.Desc,
				FloatDocArticles = new List<FloatDocArticles>{
					new FloatDocArticles
					{
						FloatGroupId = item.FloatGroup?.Id ?? item.FloatGroupId,
						FloatItemId = item.Person.Id
					}
				},
				Row = startRow,
				Type = ArticleNature.Walfare,
				UserId = ConstValues.User.Id
			};
			return new List<AccDocArticles>
			{
				doc1,
				doc2
			};
		}

		/// <summary>
		/// Sides are the reverse of the receive overload: FromAccount is Walfare and ToAccount is
		/// debtor. A float is added only when FloatGroup is loaded, so otherwise row 2 gets an
		/// empty float list.
		/// </summary>
		private List<AccDocArticles> GenerateDocArticle(ExPaymentArticles item, int startRow, ExPayments? payment = null)
		{
			var doc1 = new AccDocArticles
			{
				AccountId = item.FromAccount.Id,
				Amount = item.Price,
				Desc = item.Desc,
				Row = startRow,
				Type = ArticleNature.Walfare,
				UserId = ConstValues.User.Id
			};
			var floatArticles = new List<FloatDocArticles>();
			if (item.FloatGroup is not null)
			{
				floatArticles.Add(new FloatDocArticles
				{
					FloatGroupId = item.FloatGroup.Id,
					FloatItemId = item.Person.Id
				});
			}
			var doc2 = new AccDocArticles
			{
				AccountId = item.ToAccount.Id,
				Amount = item.Price,
				Desc = item.Desc,
				FloatDocArticles = floatArticles,
				Row = startRow,
				Type = ArticleNature.Debtor,
				UserId = ConstValues.User.Id
			};
			return new List<AccDocArticles>
			{
				doc1,
				doc2
			};
		}

		/// <summary>
		/// Passes the edited bank to the repository and returns its result.
		/// </summary>
		public async Task<ExBanks> UpdateBank(ExBanks preBank)
		{
			return await exchequerRepository.UpdateBank(preBank);
		}

		/// <summary>
		/// Rebuilds the receive's existing document from the current articles and updates it before
		/// the receive itself is saved. Added cheques then get Addition statuses without documents.
		/// Each removed cheque goes through RemoveCheque, which also deletes its latest status and
		/// that status's document. A missing document makes the first lines throw.
		/// </summary>
		public async Task<ReceiveDto> UpdateReceive(ReceiveDto preReceive, List<ExCheques> removedCheques, List<ExCheques> addedCheques)
		{
			var doc = accountService.GetDocFromReference(DocReferenceTypes.Receive, preReceive.Receive!.Id);
			doc.Desc = preReceive.Receive.Desc;
			((DocDef)doc).Children!.Clear();
			var articles = new List<AccDocArticles>();
			foreach (var item in preReceive.Receive.ReceiveArticles)
			{
				articles.AddRange(GenerateDocArticle(item, articles.Count, preReceive.Receive));
			}
			((DocDef)doc).Children = articles;
			doc.DocDate = preReceive.Receive.Date;
			accountService.UpdateDoc(doc);

			var res = await exchequerRepository.UpdateReceive(preReceive);

			var chequeStatuses = new List<ExChequeStatuses>();
			foreach (ExCheques cheque in addedCheques)
			{
				chequeStatuses.Add(new ExChequeStatuses()
				{
					ChequeId = cheque.Id,
					ChequeStatus = ChequeStatuses.Addition,
					Date = preReceive.Receive.Date,
					FloatGroupId = cheque.ReceiveArticle.FloatGroupId,
					PersonId = cheque.ReceiveArticle.PersonId,
					Row = 1,
					UserId = ConstValues.User.Id,
					AccountId = cheque.ReceiveArticle.FromAccountId
				});
			}
			await AddChequeStatuses(chequeStatuses);

			foreach (var item in removedCheques)
			{
				await Task.Delay(2000);
				await RemoveCheque(item);
			}
			return res;
		}
		/// <summary>
		/// The status is removed whether or not a document was found for it.
		/// </summary>
		public async Task RemoveLatestChequeStatus(ExChequeStatuses chequeStatus)
		{
			var doc = accountService.GetDocFromReference(DocReferenceTypes.ChequeStatus, chequeStatus.Id);
			if (doc != null)
			{
				accountService.RemoveDoc(doc);
			}
			await exchequerRepository.RemoveChequeStatus(chequeStatus);
		}

		#endregion

		/// <summary>
		/// Returns the repository's totals keyed by int for the given receive request.
		/// </summary>
		public async Task<Dictionary<int, decimal>> GetReceives(ReceiveFindRequest receiveFindRequest)
		{
			return await exchequerRepository.GetReceives(receiveFindRequest);
		}


		/// <summary>
		/// The cheque is saved first so its Id exists. It then gets an Addition status dated now
		/// with no float group or person, plus a document that debits fromAccountId and credits
		/// toAccountId.
		/// </summary>
		public async Task InsertCheuqe(ExCheques cheque, int fromAccountId, int toAccountId)
		{
			cheque = await exchequerRepository.InsertCheque(cheque);

			var chequeStatus = new ExChequeStatuses
			{
				ChequeId = cheque.Id,
				ChequeStatus = ChequeStatuses.Addition,
				Date = DateTime.Now,
				FloatGroupId = null,
				PersonId = null,
				Row = 1,
				UserId = ConstValues.User.Id,
				AccountId = fromAccountId
			};
			await AddChequeStatus(chequeStatus, fromAccountId, toAccountId);
		}

		/// <summary>
		/// Treats the first loaded status as the one to replace: it and its document are removed,
		/// and a fresh Addition status with its own document is added before the cheque is saved.
		/// An empty ChequeStatuses makes First throw.
		/// </summary>
		public async Task<ExCheques> UpdateCheque(ExCheques editedCheque, int fromAccountId, int toAccountId, bool isFP = false)
		{
			await RemoveLatestChequeStatus(editedCheque.ChequeStatuses.First());
			var chequeStatus = new ExChequeStatuses
			{
				ChequeId = editedCheque.Id,
				ChequeStatus = ChequeStatuses.Addition,
				Date = DateTime.Now,
				FloatGroupId = null,
				PersonId = null,
				Row = 1,
				UserId = ConstValues.User.Id,
				AccountId = fromAccountId
			};
			await AddChequeStatus(chequeStatus, fromAccountId, toAccountId, isFP: isFP);
			editedCheque = await exchequerRepository.UpdateCheque(editedCheque);

			return editedCheque;
		}

		/// <summary>
		/// Only the first loaded status and its document are removed before the cheque. A cheque
		/// with no loaded statuses is removed directly.
		/// </summary>
		public async Task RemoveCheque(ExCheques cheque)
		{
			if (cheque.ChequeStatuses != null && cheque.ChequeStatuses.Any())
				await RemoveLatestChequeStatus(cheque.ChequeStatuses.First());
			await exchequerRepository.RemoveCheque(cheque);
		}

		public async Task<IEnumerable<ChequeDto>> GetSimpleCheques()
		{
			return await exchequerRepository.GetSimpleCheques();
		}

		public async Task<IEnumerable<ChequeStatusDto>> GetChequeStatuses(int chequeId)
		{
			return await exchequerRepository.GetChequeStatuses(chequeId);
		}


		public async Task<IEnumerable<PaymentDto>> GetPayments(ExFindRequest filterRequest)
		{
			return await exchequerRepository.GetPayments(filterRequest);
		}

		/// <summary>
		/// Saves the payment first, then refreshes its document from the saved articles. If no
		/// document references the payment, a new one is created instead.
		/// </summary>
		public async Task<PaymentDto> UpdatePayment(PaymentDto prePayment)
		{
			prePayment = await exchequerRepository.UpdatePayment(prePayment.Payment!);
			var doc = accountService.GetDocFromReference(DocReferenceTypes.Payment, prePayment.Payment!.Id);
			if (doc is not null)
			{
				doc.DocDate = prePayment.Payment.Date;
				var articles = new List<AccDocArticles>();
				foreach (var item in prePayment.Payment.PaymentArticles)
				{
					articles.AddRange(GenerateDocArticle(item, articles.Count));
				}
				((DocDef)doc).Children = articles;
				doc.Desc = prePayment.Payment.Desc;
				doc.DocDate = prePayment.Payment.Date;
				accountService.UpdateDoc(doc);
			}
			else
			{
				InsertPaymentDoc(prePayment.Payment);
			}
			return prePayment;
		}

		public async Task<ExPayments> InsertPayment(ExPayments payment)
		{
			// NoCollected cheques are marked IsOurs before saving. This makes GetStatusDesc use
			// their PaymentUId.
			payment.PaymentArticles.Where(a => a.PaymentType == PaymentTypes.NoCollected).ToList().ForEach(a => a.Cheque.IsOurs = true);
			payment = await exchequerRepository.InsertPayment(payment);
			// The document is built after the insert so the Payment reference can use the saved
			// Id.
			InsertPaymentDoc(payment);
			var chequeStatuses = new List<ExChequeStatuses>();
			// Issued statuses for the payment's own cheques are saved in bulk without documents.
			foreach (var item in payment.PaymentArticles.Where(a => a.PaymentType == PaymentTypes.NoCollected).Select(a => a.Cheque))
			{
				chequeStatuses.Add(new ExChequeStatuses
				{
					ChequeId = item.Id,
					ChequeStatus = ChequeStatuses.Issued,
					Date = payment.Date,
					FloatGroupId = item.PaymentArticle.FloatGroupId,
					PersonId = item.PaymentArticle.PersonId,
					Row = 1,
					UserId = ConstValues.User.Id,
					AccountId = item.PaymentArticle.FromAccountId
				});
			}
			await AddChequeStatuses(chequeStatuses);

			var spentStatuses = new List<ExChequeStatuses>();
			// Each received cheque spent in this payment gets a Spent status numbered one past its
			// loaded status count. For example, 2 loaded statuses give Row 3. It is booked on the
			// article's ToAccountId, and ChequeStatuses must be loaded.
			foreach (var item in payment.PaymentArticles.Where(a => a.PaymentType == PaymentTypes.Received))
			{
				ExCheques receivedCheque = item.ReceivedCheque!;
				var chequeStatus = new ExChequeStatuses
				{
					ChequeId = receivedCheque.Id,
					ChequeStatus = ChequeStatuses.Spent,
					Date = payment.Date,
					FloatGroupId = receivedCheque.FloatGroupId,
					PersonId = receivedCheque.PersonId,
					Row = receivedCheque.ChequeStatuses!.Count + 1,
					UserId = ConstValues.User.Id,
					AccountId = item.ToAccountId
				};
				spentStatuses.Add(chequeStatus);
			}
			await exchequerRepository.AddChequeStatuses(spentStatuses);

			return payment;
		}

		public async Task<int> GetLatestPaymentUId()
		{
			return await exchequerRepository.GetLatestPaymentUId();
		}

		/// <summary>
		/// Removes each non-null cheque together with its latest status and that status's document.
		/// It then removes the receive's document and soft-deletes the receive through IsDeleted
		/// instead of deleting the row.
		/// </summary>
		public async Task RemoveReceive(ExReceives receive)
		{
			foreach (ExCheques cheque in receive.ReceiveArticles.Where(a => a.ReceiveType == ReceiveTypes.Cheque).Select(a => a.Cheque))
			{
				if (cheque is not null)
				{
					await RemoveCheque(cheque);
				}
			}
			
			accountService.RemoveReceiveDoc(receive.Id);
			receive.IsDeleted = true;
			await exchequerRepository.UpdateReceive(new ReceiveDto
			{
				Receive = receive
			});
		}

		public async Task<IEnumerable<ExChequeStatuses>> GetSimpleChequeStatuses(int chequeId)
		{
			return await exchequerRepository.GetSimpleChequeStatuses(chequeId);
		}

		public async Task<IEnumerable<ExReportDto>> GetPaymentReport(ExFindRequest exFindRequest)
		{
			return await exchequerRepository.GetPaymentReport(exFindRequest);
		}

		public async Task<int> GetLatestPaymentChequeUId()
		{
			return await exchequerRepository.GetLatestPaymentChequeUId();
		}

		/// <summary>
		/// Same order as RemoveReceive for the payment's NoCollected cheques, followed by a soft
		/// delete through IsDeleted.
		/// </summary>
		public async Task RemovePayment(ExPayments payment)
		{
			foreach (var item in payment.PaymentArticles.Where(a => a.PaymentType == PaymentTypes.NoCollected).Select(a => a.Cheque))
			{
				await RemoveCheque(item);
			}
			accountService.RemovePaymentDoc(payment.Id);
			payment.IsDeleted = true;
			await exchequerRepository.UpdatePayment(payment);
		}


		/// <summary>
		/// Looks up the payment article holding the cheque and records a ReverCharge status
		/// numbered after the DTO's status count. Going through AddChequeStatus creates a document
		/// that debits the article's FromAccountId and credits its ToAccountId. Because the status
		/// is ReverCharge, any float lands on row 2.
		/// </summary>
		public async Task OwdatCheque(ChequeDto cheque, DateTime dt)
		{
			ExPaymentArticles paymentArticle = await exchequerRepository.GetPaymentArticleContainsCheque(cheque.Cheque!.Id);

			var chequeStatus = new ExChequeStatuses
			{
				AccountId = paymentArticle.FromAccountId,
				ChequeId = cheque.Cheque.Id,
				Desc = "بابت عودت چک " + cheque.Cheque.Number,
				ChequeStatus = ChequeStatuses.ReverCharge,
				FloatGroupId = paymentArticle.FloatGroupId,
				PersonId = paymentArticle.PersonId,
				Row = cheque.ChequeStatuses.Count + 1,
				UserId = ConstValues.User.Id,
				Date = dt
			};
			await AddChequeStatus(chequeStatus, paymentArticle.FromAccountId, paymentArticle.ToAccountId);
		}

		public async Task<List<string>> GetAllChequeNumbers()
		{
			return await exchequerRepository.GetAllChequeNumbers();
		}

		public async Task<List<ExCheques>> GetCheques(List<int> deletedCheques)
		{
			return await exchequerRepository.GetCheques(deletedCheques);
		}

		public int GetReceivesCount(FindRequest filterRequest)
		{
			return exchequerRepository.GetReceivesCount(filterRequest);
		}

		/// <summary>
		/// Only latest statuses that are Spent are removed. Null entries are skipped, no documents
		/// are touched, and the repository is not called when nothing matches.
		/// </summary>
		public async Task RemoveLatestChequeStatuses(List<int> chequeIds)
		{
			var latestStatuses = await exchequerRepository.GetLatestChequesStatuses(chequeIds);
			var spentStatuses = new List<ExChequeStatuses>();
			foreach (var item in latestStatuses)
			{
				if (item is not null && item.ChequeStatus == ChequeStatuses.Spent)
				{
					spentStatuses.Add(item);
				}
			}
			if (!spentStatuses.Any())
				return;
			await exchequerRepository.RemoveChequesStatuses(spentStatuses);
		}

		public async Task<IEnumerable<ChequeDto>> GetCheques(ChequeStatuses status)
		{
			return await exchequerRepository.GetCheques(status);
		}

		public async Task<List<ExCheckNotebooks>> GetBankNotebooks(int id)
		{
			return await exchequerRepository.GetBankNotebooks(id);
		}

		/// <summary>
		/// Rows are numbered from 1 in the order the repository returns the cheques.
		/// </summary>
		public async Task<List<ChequeDto>> GetCheques(int paymentId)
		{
			var cheques = await exchequerRepository.GetChecks(paymentId);
			return cheques.Select((a, i) => new ChequeDto
			{
				Row = i + 1,
				Cheque = a
			}).ToList();
		}

		public async Task<bool> CanNotebookDeleted(int id)
		{
			return await exchequerRepository.CanNotebookDeleted(id);
		}

		public async Task RemoveNotebook(ExCheckNotebooks notebook)
		{
			await exchequerRepository.RemoveNotebook(notebook);
		}

		/// <summary>
		/// Runs synchronously and returns the repository's count for the filter.
		/// </summary>
		public int GetPaymentsCount(ExFindRequest filterRequest)
		{
			return exchequerRepository.GetPaymentsCount(filterRequest);
		}
	}
}
