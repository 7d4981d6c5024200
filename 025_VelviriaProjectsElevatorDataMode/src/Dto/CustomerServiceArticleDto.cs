/*
 * Wraps an ElServiceArticles record and turns its service date, status, devices and products into
 * display objects numbered from 1.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class CustomerServiceArticleDto : NumericDto<ElServiceArticles>
    {
        public CustomerServiceArticleDto(ElServiceArticles article, int row) : base(article, row)
        {
        }

        public string Date => Item.Service.Date.ConvertMiladiToShamsi();

        /// <summary>
        /// Builds a new list on every read, numbering devices by position so the first gets row 1;
        /// the whole chain yields null when ArticleDevices is null.
        /// </summary>
        public List<ServiceDeviceItemDto> DeviceItems => Item.ArticleDevices?.Select((a, i) =>
                new ServiceDeviceItemDto(a.Device, i + 1))
            .ToList();

        /// <summary>
        /// Same pattern as DeviceItems: a fresh list per read, rows from 1, null when
        /// ArticleProducts is null.
        /// </summary>
        public List<ServiceItemProductDto> Products => Item.ArticleProducts?.Select((a, i) =>
                new ServiceItemProductDto(a, i + 1))
            .ToList();

        public string ServiceStatus => Item.Service?.Status.GetDescription();
    }
}
