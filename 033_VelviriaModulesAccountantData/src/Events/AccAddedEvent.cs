using Prism.Events;
using Velviria.Models.Entities;

namespace Velviria.Modules.Accountant.Data.Events;

// A new account was saved; its Parent is set so subscribers can place it in their lists.
public class AccAddedEvent : PubSubEvent<AccAccounts> { }
