using Stimulsoft.Report;

namespace Velviria.Modules.Trade.Main;

// The net-sales report template (Reports/TrPoorSellReport.mrt): its class names the file and its variables.
public class TrPoorSellReport : StiReport
{
    public string CurrentDate { get; set; }
    public string FromDate { get; set; }
    public string UntilDate { get; set; }
    public string Marketer { get; set; }
    public string PersonGroups { get; set; }
}
