/// <summary>
/// Settings shared by the library.
/// </summary>
public static class Config
{
    /// <summary>
    /// Millimetres in one foot, the host's internal length unit.
    /// </summary>
    public const double ft2mm = 304.8;

    /// <summary>
    /// The folder this library's assembly was loaded from, without a trailing separator. Ribbon
    /// images are read from it and from its Resources subfolder.
    /// </summary>
    public static string DllPath => System.IO.Path.GetDirectoryName(typeof(Config).Assembly.Location);
}
