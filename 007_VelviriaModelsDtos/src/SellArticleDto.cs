/*
 * Presents one sell factor article for display with change notification. Assigning
 * SellFactorArticle computes TotalPrice and FinalPrice at once. The PropertyChanged handler does
 * the same sum whenever a SellFactorArticle notification arrives. The unit getters turn quantity
 * and price into the user's chosen unit, or into a carton breakdown when ShowPackage is set. As a
 * side effect they set HasDiffrentUnit, so its value reflects the last unit getter that was read.
 * SellFactorArticle must be set before any unit getter is read.
 */
using System;
using System.ComponentModel;
using System.Text;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Helpers.Utils;

namespace Velviria.Models.Dtos
{
    public class SellArticleDto : NotificationObject
    {
        public SellArticleDto()
        {
            PropertyChanged += new PropertyChangedEventHandler(SellArticleDto_PropertyChanged);
        }

        private void SellArticleDto_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recomputes the totals with the same formula as the setter. The setter computes them
            // itself as well, so the totals do not depend on this handler being reached.
            if (e.PropertyName == nameof(SellFactorArticle) && SellFactorArticle != null)
            {
                TotalPrice = SellFactorArticle.Quantity * SellFactorArticle.Price;
                FinalPrice = TotalPrice - SellFactorArticle.Discount + SellFactorArticle.Tax + SellFactorArticle.Avarez;
            }
        }

        /// <summary>
        /// تاریخ انقضا
        /// </summary>
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// Quantity 25 with InBoxCount 12 gives "2 کارتن و 1" followed by the base unit name,
        /// because 25/12 truncates to 2 and 25 % 12 is 1. The result is empty when there is no
        /// product, the quantity or box count is not positive, or ShowPackage is off.
        /// </summary>
        private string GetPackageString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (SellFactorArticle.Product != null && SellFactorArticle.Quantity > 0 && SellFactorArticle.Product.InBoxCount > 0 && SellFactorArticle.ShowPackage)
            {
                stringBuilder.Append($"{(int)(SellFactorArticle.Quantity / (int)SellFactorArticle.Product.InBoxCount)} کارتن");
                if (SellFactorArticle.Quantity % (decimal)SellFactorArticle.Product.InBoxCount > 0)
                    stringBuilder.Append($" و {SellFactorArticle.Quantity % (decimal)SellFactorArticle.Product.InBoxCount} {SellFactorArticle.Product.BaseUnit.Name}");
            }
            return stringBuilder.ToString();
        }

        public string UnitQuantity { get => GetUnitQuantity(SellFactorArticle); }

        public string UnitQuantityNuumber { get => GetUnitQuantityNumber(SellFactorArticle); }

        public string UnitPrice { get => GetUnitPrice(SellFactorArticle); }

        public BuyArticleDto.EventSources EventSource { get; set; }

        public bool IsInternal { get; set; } = false;

        public bool HasDiffrentUnit { get; set; } = false;

        public string Details { get; set; } = string.Empty;

        /// <summary>
        /// The unit differs when the user unit's id, or the article unit's id if there is none,
        /// does not match UnitId. The price is then multiplied by ConvertRatio, so a ratio of 12
        /// turns a price of 5 into 60. Both branches give the same string, and only the internal
        /// case leaves HasDiffrentUnit unchanged.
        /// </summary>
        private string GetUnitPrice(TrSellFactorArticles article)
        {
            var unit = article.UserUnit;
            if ((article.UserUnit?.Id ?? article.Unit.Id) != article.UnitId)
            {
                if (IsInternal)
                {
                    HasDiffrentUnit = true;
                    return (article.Price * unit.ConvertRatio).ConvertDecimalToString() ?? "";
                }
                return (article.Price * unit.ConvertRatio).ConvertDecimalToString() ?? "";
            }

            HasDiffrentUnit = false;
            return article.Price.ConvertDecimalToString() ?? "";
        }

        /// <summary>
        /// With a different unit the quantity is divided by ConvertRatio, so 24 with ratio 12 shows
        /// as 2. HasDiffrentUnit ends true only when the unit differs and IsInternal is set.
        /// </summary>
        private string GetUnitQuantityNumber(TrSellFactorArticles article)
        {
            if (article.ShowPackage)
            {
                return GetPackageString();
            }
            var unit = article.UserUnit;
            if ((article.UserUnit?.Id ?? article.Unit.Id) != article.UnitId)
            {
                HasDiffrentUnit = true;
                if (!IsInternal)
                {
                    HasDiffrentUnit = false;
                    return (article.Quantity / unit.ConvertRatio).ConvertDecimalToString() ?? "";
                }
                return (article.Quantity / unit.ConvertRatio).ConvertDecimalToString() ?? "";
            }
            HasDiffrentUnit = false;
            return article.Quantity.ConvertDecimalToString() ?? "";
        }

        /// <summary>
        /// Same conversion as the numeric version, followed by the unit name. It falls back to the
        /// article unit's name when no user unit is set.
        /// </summary>
        private string GetUnitQuantity(TrSellFactorArticles article)
        {
            if (article.ShowPackage)
            {
                return GetPackageString();
            }
            var unit = article.UserUnit;

            if ((article.UserUnit?.Id ?? article.Unit.Id) != article.UnitId)
            {
                HasDiffrentUnit = true;
                if (!IsInternal)
                {
                    HasDiffrentUnit = false;
                    return (article.Quantity / unit.ConvertRatio).ConvertDecimalToString() + " " + unit.Name;
                }

                return (article.Quantity / unit.ConvertRatio).ConvertDecimalToString() + " " + unit.Name;
            }
            HasDiffrentUnit = false;
            return article.Quantity.ConvertDecimalToString() + " " + (unit?.Name ?? article.Unit.Name);
        }

        private TrSellFactorArticles sellFactorArticle;
        private decimal totalPrice;
        private decimal finalPrice;

        /// <summary>
        /// Quantity 3, Price 100, Discount 20, Tax 10 and Avarez 5 give a TotalPrice of 300 and a
        /// FinalPrice of 295. Assigning null keeps the previous totals.
        /// </summary>
        public TrSellFactorArticles SellFactorArticle
        {
            get => sellFactorArticle;
            set
            {
                sellFactorArticle = value;
                RaisePropertyChanged("SellFactorArticle");
                if (value != null)
                {
                    TotalPrice = value.Quantity * value.Price;
                    FinalPrice = TotalPrice - value.Discount + value.Tax + value.Avarez;
                }
            }
        }

        public decimal TotalPrice
        {
            get => totalPrice;
            set
            {
                totalPrice = value;
                RaisePropertyChanged("TotalPrice");
            }
        }

        public decimal FinalPrice
        {
            get => finalPrice;
            set
            {
                finalPrice = value;
                RaisePropertyChanged("FinalPrice");
            }
        }

        public bool IsFromPrevious { get; set; }
    }
}
