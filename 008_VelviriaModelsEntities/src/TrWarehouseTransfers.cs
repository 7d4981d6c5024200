/*
 * Header entity moving goods from SourceWarehouse to DestinationWarehouse, with its lines in
 * TransferArticles. It also records the user, a MainSaleMali row, a Date and a separate Time of
 * day.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class TrWarehouseTransfers : EntityDef
    {
        public int UId { get; set; }

        #region foreign keys

        /// <summary>
        /// Both warehouse ids are required and target TrWarehouses, which lists them back as
        /// SourceWarehouseTransfers and DestinationWarehouseTransfers.
        /// </summary>
        public int SourceWarehouseId { get; set; }
        public TrWarehouses SourceWarehouse { get; set; }

        public int DestinationWarehouseId { get; set; }
        public TrWarehouses DestinationWarehouse { get; set; }

        public DateTime Date { get; set; }

        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public string Desc { get; set; }
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }

        public ICollection<TrWarehouseTransferArticles> TransferArticles { get; set; }

        #endregion foreign keys

        public TimeSpan Time { get; set; } = DateTime.Now.TimeOfDay;
    }
}
