/*
 * Records holding a serial string alongside a list of key/value string fields.
 */
using System.Collections.Generic;

namespace Velviria.Projects.Argon.Data.Models
{
    public record ArgonTransactionData(List<ArgonTransactionField> Data,string Serial);

    public record ArgonTransactionField(string Key,string Value);

}
