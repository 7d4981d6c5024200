using Prism.Events;
using Velviria.Modules.Accountant.Data.Models;

namespace Velviria.Modules.Accountant.Data.Events;

// The float filters chosen in the review filter dialog.
public class FilterAccReviewEvent : PubSubEvent<AccEventItem> { }
