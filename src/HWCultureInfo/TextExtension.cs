namespace HWCultureInfo
{
    /// <summary>
    /// Localised text of the add-in's strings. The add-in ships no translations, so a text reads as
    /// it is written.
    /// </summary>
    public static class TextExtension
    {
        public static string T(this string text)
        {
            return text;
        }
    }
}
