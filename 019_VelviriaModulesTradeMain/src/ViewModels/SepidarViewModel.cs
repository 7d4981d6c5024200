/*
 * Records for a tax status reply with a success flag, reference id, errors and warnings.
 */
using System.Collections.Generic;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Errors and warnings share one entry type, and both lists allow null entries.
/// </summary>
internal record TaxStatusRoot(string? confirmationReferenceId, List<TaxStatusError?> error, List<TaxStatusError?> warning, bool success);

internal record TaxStatusError(string? code, string? message, string? errorType);
