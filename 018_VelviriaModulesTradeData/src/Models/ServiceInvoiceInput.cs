/*
 * Immutable record grouping a TrServiceFactors value, an eco-code flag, two strings and an
 * OldTxType.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;

namespace Velviria.Modules.Trade.Data.Models;

public record ServiceInvoiceInput(TrServiceFactors Factor, bool HasEcoCode, string CompAcoNumber, string ClientId, OldTxType TxType);
