/*
 * Wraps a buy-factor article and builds its display strings. These are a product name followed by
 * its variable values, a quantity shown in the chosen user unit or as whole boxes plus a
 * remainder, and a unit price scaled by that unit's conversion ratio. The quantity and price
 * getters also write HasDiffrentUnit as they run, so its value reflects whichever getter ran last.
 * Both getters read IsInternal, so its value at read time decides the outcome.
 */
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using FluentValidation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;

namespace Velviria.Models.Dtos
{
    public class BuyArticleDto
    {
        public enum EventSources
        {
            BuyFactor,
            BuyRequest,
            WarehouseFactor,
            WarehouseTransfer,
            SellPreOrder,
            SellFactor,
            SellHavale,
            BackOfBuy,
            BuyHavale,
            BtnToAdd,
            BtnToEdit,
            SellDoc,
            SellFactorView,
            Transfer,
            Add,
            Edit,
            BackOfBuys,
            EditMojudi,
            EditTransfer,
            FPMojudi,
            FactorArticleView,
            InForm,
            OutForm,
            Internal,
            InventoryCorrection,
            SellGift,
            SellOrder,
            SellReturn,
            StartingMojudi,
        }
        public string ProductName => GetProductName(BuyFactorArticle);

        /// <summary>
        /// Starts with the product name; when variables exist, it appends a space and then each
        /// variable's value followed by a space, so the result ends with a trailing space, e.g.
        /// "Shirt Red XL ".
        /// </summary>
        private string GetProductName(TrBuyFactorArticles buyFactorArticle)
        {
            StringBuilder builder = new StringBuilder(buyFactorArticle.Product.Name);

            if (buyFactorArticle.Vars != null && buyFactorArticle.Vars.Any())
            {
                builder.Append(" ");
                buyFactorArticle.Vars.ToList().ForEach(v =>
                {
                    builder.Append(v.Value.Value);
                    builder.Append(" ");
                });
            }

            return builder.ToString();
        }

        public TrBuyFactorArticles BuyFactorArticle { get; set; }
        public DateTime? ExpireDate { get; set; }
        public EventSources EventSource { get; set; }
        public string UnitQuantity => GetUnitQuantity(BuyFactorArticle);
        public string UnitPrice => GetUnitPrice(BuyFactorArticle);
        public bool IsInternal { get; set; } = false;
        public bool HasDiffrentUnit { get; set; } = false;

        /// <summary>
        /// When the chosen UserUnit differs from UnitId, the price is multiplied by ConvertRatio,
        /// e.g. 2,000 with ratio 12 gives 24,000. Both inner paths return that same string; only
        /// the internal one sets HasDiffrentUnit to true. The ?? "" turns a null from
        /// ToStringNumber into an empty string.
        /// </summary>
        private string GetUnitPrice(TrBuyFactorArticles article)
        {
            TrUnits unit = article.UserUnit;
            int digit = unit.DecimalDigits;
            if (article.UserUnit.Id != article.UnitId)
            {
                if (!IsInternal)
                    return (article.Price * unit.ConvertRatio).ToStringNumber(digit) ?? "";
                HasDiffrentUnit = true;
                return (article.Price * unit.ConvertRatio).ToStringNumber(digit) ?? "";
            }
            HasDiffrentUnit = false;
            return article.Price.ToStringNumber(digit) ?? "";
        }

        /// <summary>
        /// For a different UserUnit, the quantity is divided by ConvertRatio, e.g. 24 with ratio 12
        /// gives "2" plus the unit name. HasDiffrentUnit ends true only on the internal path and is
        /// reset to false on the non-internal one.
        /// </summary>
        private string GetUnitQuantity(TrBuyFactorArticles article)
        {
            // The package display returns before any unit logic, so HasDiffrentUnit keeps whatever
            // value it had.
            if (article.ShowPackage)
            {
                return GetPackageString();
            }
            TrUnits unit = article.UserUnit;
            int digit = unit.DecimalDigits;
            if (article.UserUnit.Id != article.UnitId)
            {
                HasDiffrentUnit = true;
                if (!IsInternal)
                {
                    HasDiffrentUnit = false;
                    return (article.Quantity / unit.ConvertRatio).ToStringNumber(digit) + " " + unit.Name;
                }
                else
                {
                    return (article.Quantity / unit.ConvertRatio).ToStringNumber(digit) + " " + unit.Name;
                }
            }
            HasDiffrentUnit = false;
            return (article.Quantity).ToStringNumber(digit) + " " + unit.Name;
        }

        /// <summary>
        /// Needs a product, a positive quantity and a positive InBoxCount, otherwise it returns an
        /// empty string. Whole boxes are the quantity divided by InBoxCount and truncated to int;
        /// any remainder follows with the base unit name, so 25 with InBoxCount 12 gives 2 boxes
        /// and 1 base unit.
        /// </summary>
        private string GetPackageString()
        {
            StringBuilder builder = new StringBuilder();
            if (!(BuyFactorArticle.Product == null || BuyFactorArticle.Quantity <= 0 || BuyFactorArticle.Product.InBoxCount <= 0) && BuyFactorArticle.ShowPackage)
            {
                builder.Append($"{(int)(BuyFactorArticle.Quantity / (int)BuyFactorArticle.Product.InBoxCount)} کارتن");
                // The remainder uses InBoxCount as a decimal, while the box count above uses it
                // truncated to int.
                if (BuyFactorArticle.Quantity % (decimal)BuyFactorArticle.Product.InBoxCount > 0)
                    builder.Append($" و {BuyFactorArticle.Quantity % (decimal)BuyFactorArticle.Product.InBoxCount} {BuyFactorArticle.Product.BaseUnit.Name}");
            }

            return builder.ToString();
        }
    }
}
