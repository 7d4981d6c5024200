/*
 * Plain mutable record of one step's text, date string and spacing.
 */
using System.Windows;

namespace Velviria.Modules.Exchequer.ViewModels;

public class StepViewItem
{
    public string ModelText { get; set; }
    public string Date { get; set; }
    public double TitleSpace { get; set; } = 8;
}
