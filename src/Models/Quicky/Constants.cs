namespace DeepL.Models.Quicky
{
    public static class Constants
    {
        /// <summary>
        /// Longest text, in characters, that a quicky translates.
        /// </summary>
        public const int QuickyMaxSourceTextLengthProUser = 5000;

        /// <summary>
        /// Longest text, in characters, that a quicky translates for a user who is not Pro.
        /// </summary>
        public const int QuickyMaxSourceTextLengthFreeUser = 1500;
    }
}
