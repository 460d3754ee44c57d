using System.Threading.Tasks;
using ixvitor.interfaces;
using Xamarin.Forms;
using ZXing.Mobile;

[assembly: Dependency(typeof(ixvitor.Services.QrScanningService))]
namespace ixvitor.Services
{
    /// <summary>
    /// The app's camera scanner: the scanned text, or null when the scan is cancelled.
    /// </summary>
    public class QrScanningService : IQrScanningService
    {
        public async Task<string> ScanAsync()
        {
            var scanner = new MobileBarcodeScanner();
            var result = await scanner.Scan();
            return result?.Text;
        }
    }
}
