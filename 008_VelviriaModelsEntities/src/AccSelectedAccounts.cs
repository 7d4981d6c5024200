/*
 * Pairs a SelectedAccountTypes value with one required account.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class AccSelectedAccounts : EntityDef
    {
        public SelectedAccountTypes SelectedAccountType { get; set; }

        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }

    }
}
