using System.Threading.Tasks;
using Velviria.Libs.DigiScale.Data.Models;

namespace Velviria.Libs.DigiScale.Repository.Contracts;

public interface IDigiRepository
{
    Task<MizanNetTotal> GetDigiInvoice(int receiptNo);
}
