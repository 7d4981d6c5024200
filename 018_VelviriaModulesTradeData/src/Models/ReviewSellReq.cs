/*
 * Immutable record holding a From/Until date range and four integer lists.
 */
using System;
using System.Collections.Generic;

namespace Velviria.Modules.Trade.Data.Models;

public record ReviewSellReq(DateTime From, DateTime Until, List<int> PersonGroups, List<int> Persons, List<int> Cats, List<int> Products);
