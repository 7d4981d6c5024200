/*
 * Pairs a name with an AkReportStatuses value in a value-equality record.
 */
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Main.ViewModels;

public record StatusModel(string Name, AkReportStatuses Status);
