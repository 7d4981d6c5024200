/*
 * Presents a warehouse transfer article's price and quantity as formatted strings in the user's
 * chosen unit. Reading UnitPrice or UnitQuantity also writes HasDiffrentUnit, so its value depends
 * on which getter ran last. IsInternal must be set before those reads.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Helpers.Extensions;
using System;

namespace Velviria.Models.Dtos
{
    public class WarehouseTransferArticleDto
    {
        public TrWarehouseTransferArticles WarehouseTransferArticle { get; set; } = null!;
        public BuyArticleDto.EventSources EventSource { get; set; }

        public bool IsInternal { get; set; } = false;
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// Uses UserUnit's decimal digits when present, otherwise Unit's. If the chosen unit's id
        /// equals UnitId, the stored price is shown as is. Otherwise it is multiplied by
        /// UserUnit.ConvertRatio, so price 10 with ratio 12 shows 120.
        /// </summary>
        private string? GetUnitPrice(TrWarehouseTransferArticles article)
        {
            var userUnit = article.UserUnit;
            var decimalDigit = userUnit?.DecimalDigits ?? article.Unit.DecimalDigits;
            if (((article.UserUnit?.Id ?? article.Unit!.Id) == article.UnitId))
            {
                HasDiffrentUnit = false;
                return (article.Price)
                    .ToStringNumber(decimalDigit) ?? "";
            }
            // Only the internal path sets HasDiffrentUnit to true here. The non-internal path
            // returns the same value and leaves the flag untouched.
            if (IsInternal)
            {
                HasDiffrentUnit = true;
                return (article.Price * userUnit!.ConvertRatio)
                    .ToStringNumber(decimalDigit) ?? "";
            }
            return (article.Price * userUnit!.ConvertRatio)
                .ToStringNumber(decimalDigit) ?? "";
        }

        /// <summary>
        /// Quantity is converted the opposite way to price: it is divided by the ratio and followed
        /// by the unit name. For example, 24 with ratio 12 shows 2.
        /// </summary>
        private string? GetUnitQuantity(TrWarehouseTransferArticles article)
        {
            var userUnit = article.UserUnit ?? article.Unit;
            var decimalDigit = userUnit?.DecimalDigits ?? article.Unit.DecimalDigits;
            if (((article.UserUnit?.Id ?? article.Unit!.Id) == article.UnitId))
            {
                HasDiffrentUnit = false;
                return (article.Quantity)
                    .ToStringNumber(decimalDigit) + " " + (userUnit?.Name ?? article.Unit.Name);
            }
            // For a differing unit the flag is set true, but the non-internal branch resets it to
            // false. It therefore ends true only when IsInternal is set.
            HasDiffrentUnit = true;
            if (IsInternal == false)
            {
                HasDiffrentUnit = false;
                return (article.Quantity / userUnit!.ConvertRatio)
                    .ToStringNumber(decimalDigit) + " " + userUnit.Name;
            }
            return (article.Quantity / userUnit!.ConvertRatio)
                .ToStringNumber(decimalDigit) + " " + userUnit.Name;
        }
        public string? UnitQuantity { get => GetUnitQuantity(WarehouseTransferArticle); }
        public string? UnitPrice { get => GetUnitPrice(WarehouseTransferArticle); }
        public bool HasDiffrentUnit { get; set; } = false;
    }
}
