namespace CalteRix.Mobile.Helpers.Icons
{
    /// <summary>
    /// Glyphs of the "Icons" font.
    /// </summary>
    public static class Icons
    {
        public const string Back = "\uE72B";
        public const string ArrowRight = "\uE72A";
        public const string Key2 = "\uE8D7";
        public const string ExclamationCircle = "\uE783";
    }
}
