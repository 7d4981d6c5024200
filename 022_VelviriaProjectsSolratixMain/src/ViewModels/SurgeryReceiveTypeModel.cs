/*
 * Pairs a name string with a SurgeryReceiveTypes value in a positional record that compares by
 * value.
 */
using Velviria.Models.Enums.Solratix;

namespace Velviria.Projects.Solratix.Main.ViewModels;

public record SurgeryReceiveTypeModel(
    string Name,
    SurgeryReceiveTypes ReceiveType);
