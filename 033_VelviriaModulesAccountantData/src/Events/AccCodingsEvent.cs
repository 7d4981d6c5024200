using Prism.Events;

namespace Velviria.Modules.Accountant.Data.Events;

// The ids of the leaf accounts chosen in the coding selection dialog.
public class AccCodingsEvent : PubSubEvent<int[]> { }
