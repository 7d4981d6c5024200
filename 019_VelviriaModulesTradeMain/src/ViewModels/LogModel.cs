/*
 * Holds one text log entry in its Content string.
 */
namespace Velviria.Modules.Trade.Main.ViewModels;

public class LogModel
{
    public string Content { get; set; }
}
