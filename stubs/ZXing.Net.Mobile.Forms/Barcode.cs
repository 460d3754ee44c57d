// Stand-in for ZXing.Net.Mobile and ZXing.Net.Mobile.Forms (not served). ZXingBarcodeImageView is
// the view whose drawing a platform renderer does: here it only holds what the page sets.
// MobileBarcodeScanner is the camera: the code it sees is the next line of standard input; an
// empty line or the end of input is a cancelled scan (null).
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : View
    {
        public BarcodeFormat BarcodeFormat { get; set; }
        public string BarcodeValue { get; set; }
        public EncodingOptions BarcodeOptions { get; set; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public async Task<Result> Scan()
        {
            string text = await Task.Run(() => Console.In.ReadLine());
            if (string.IsNullOrEmpty(text))
                return null;
            return new Result(text, null, null, BarcodeFormat.QR_CODE);
        }
    }
}
