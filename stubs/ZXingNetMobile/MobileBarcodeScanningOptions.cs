// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions (the package is not served here):
// the camera scanner's settings, kept as set.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenContinuousScans { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public bool? TryInverted { get; set; }
    }
}
