/*
 * Abstraction for an asynchronous QR scan whose result arrives as a string.
 */
using System.Threading.Tasks;

namespace ixvitor.interfaces
{  
    public interface IQrScanningService
    {
        Task<string> ScanAsync();
    }
}
