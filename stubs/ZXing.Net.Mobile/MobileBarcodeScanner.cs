// Stand-in for ZXing.Net.Mobile's camera scanner: Scan opens the device's scanner screen over the
// activity (with the custom overlay) and completes with the ZXing.Result of the code the device user
// scans, or null when the scan is cancelled; Cancel closes it.
using System.Threading.Tasks;
using Android.Host;
using Android.Views;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
    }

    public class MobileBarcodeScanner
    {
        TaskCompletionSource<Result> scan;

        public bool UseCustomOverlay { get; set; }

        public View CustomOverlay { get; set; }

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var s = scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.ShowScanner(UseCustomOverlay ? CustomOverlay : null, text => Done(s, new Result(text, null, null, BarcodeFormat.QR_CODE)), () => Done(s, null));
            return s.Task;
        }

        public void Cancel()
        {
            if (scan != null)
                Done(scan, null);
        }

        /// <summary>The result goes out first, then the scanner screen closes, as the scanner activity finishes after answering.</summary>
        static void Done(TaskCompletionSource<Result> s, Result result)
        {
            if (s.TrySetResult(result))
                Device.CloseScanner();
        }
    }
}
