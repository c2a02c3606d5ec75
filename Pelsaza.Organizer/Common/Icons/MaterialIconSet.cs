namespace Pelsaza.Organizer.Common.Icons
{
    /// <summary>
    /// Glyphs of the Material Icons font, shown by MaterialIconLabel.
    /// </summary>
    public static class MaterialIconSet
    {
        public const string CallMade = "\uE0B2";
        public const string CallMissed = "\uE0B4";
        public const string CallReceived = "\uE0B5";
    }
}
