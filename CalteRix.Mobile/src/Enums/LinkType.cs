/*
 * Kinds of scanned link; UriParser returns only the first three.
 */
namespace CalteRix.Mobile.Enums
{
    public enum LinkType
    {
        TargetConfiguration = 0,
        OtpConfiguration = 1,
        Navigation = 2,
        Other = 3
    }
}
