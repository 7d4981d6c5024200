/*
 * Holds process-wide state in static properties, so a value assigned anywhere is seen by every
 * later reader in the process.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;

namespace Velviria.Libs.Data
{
    public static class ConstValues
    {
        public static bool IsDbBusy { get; set; } = false;

        public static string DbName { get; set; }

        public static MainSaleMali? SaleMali { get; set; }
        public static MainUsers? User { get; set; }
        /// <summary>
        /// Permissions and Settings start as null, not empty lists, until some caller assigns them.
        /// </summary>
        public static List<PermissionEnums> Permissions { get; set; }
        public static List<MainSettings> Settings { get; set; }
        public static string CompanyName { get; set; }
        public static class Regions
        {
            public static string CONTENT_REGION = "ContentRegion";
        }
    }
}
