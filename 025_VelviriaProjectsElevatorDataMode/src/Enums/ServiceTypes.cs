/*
 * Two service kinds, each with a Description attribute whose text GetDescription returns for
 * display.
 */
using System.ComponentModel;

namespace Velviria.Projects.Elevator.Data.Models.Enums
{
    public enum ServiceTypes
    {
        [Description("سرویس دوره ای")]
        IntervalService = 0,
        [Description("خرابی آسانسور")]
        FailureReport = 1
    }
}
