namespace SybeZa
{
    /// <summary>
    /// Fixed strings of the library.
    /// </summary>
    public static class StringConsts
    {
        /// <summary>
        /// Vendor id of the extensible-storage schemas the library builds.
        /// </summary>
        public const string EXTENSIBLE_DATA_VENDOR_ID = "SYBEZA";
    }
}
