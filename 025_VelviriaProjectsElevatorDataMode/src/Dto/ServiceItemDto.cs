/*
 * Bindable row for one customer on a service sheet, combining contact details, latest service,
 * active contract price and entry fields; only NewDesc and HasSellFactor raise change
 * notifications through SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Elevator.Data.Models.Enums;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ServiceItemDto : BindableBase
    {
        public FloatPersons Customer { get; set; }

        public FloatPersonRelations PersonToContact => Customer.Relations?.FirstOrDefault(a => a.IsAlternativePerson);

        /// <summary>
        /// Same fallback as CustomerDto.Phone: alternative person's phone, then Mobile, then Phone,
        /// then an empty string.
        /// </summary>
        public string Mobile => PersonToContact?.Phone ?? Customer.Mobile ?? Customer.Phone ?? string.Empty;

        public ElServiceArticles LatestService { get; set; }

        public ElContract? ActiveContract { get; set; }

        private string? newDesc;

        public string? NewDesc
        {
            get => newDesc;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one.
            set => SetProperty(ref newDesc, value);
        }

        /// <summary>
        /// 0 when no active contract is set.
        /// </summary>
        public decimal Price => ActiveContract?.Price ?? 0;
        public int? ServiceId { get; set; }

        public TimeSpan? BeginTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public string? ServicemanReport { get; set; }

        public bool IsDone { get; set; }

        private bool hasSellFactor;

        public bool HasSellFactor
        {
            get => hasSellFactor;
            set => SetProperty(ref hasSellFactor, value);
        }

        public TrSellFactors SellFactor { get; set; }

        public int ServiceArticleId { get; set; }

        public List<ServiceDeviceItemDto>? DeviceItems { get; set; }
        public List<ServiceItemProductDto>? Products { get; set; }
    }
}
