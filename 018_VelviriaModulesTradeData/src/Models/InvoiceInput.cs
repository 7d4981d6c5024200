using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Data.Models;

public record InvoiceInput(TrSellFactors Factor, PersonTypes PersonType, string CompAcoNumber, string ClientId, OldTxType TxType);
