// Stand-in for ZXing.Net.Mobile's camera scanner: the person's `scan TEXT` is what the camera
// read; Cancel completes the scan with null. The result is the served ZXing.Net's Result.
using System.Threading.Tasks;
using Android.App;
using Android.Emulation;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        internal static TaskCompletionSource<ZXing.Result> Pending;
        TaskCompletionSource<ZXing.Result> scan;

        public static void Initialize(Application application) { }

        public string BottomText { get; set; }
        public string CancelButtonText { get; set; }

        public Task<ZXing.Result> Scan()
        {
            scan = Pending = new TaskCompletionSource<ZXing.Result>();
            Phone.Print("camera", "scanning: " + BottomText + " (answer with: scan TEXT)");
            return scan.Task;
        }

        public void Cancel() => scan?.TrySetResult(null);

        /// <summary>What the camera read: completes the scan under way.</summary>
        public static bool Read(string text)
            => Pending != null && Pending.TrySetResult(new ZXing.Result(text, null, null, BarcodeFormat.CODE_128));
    }
}
