/// <summary>
/// Settings shared by the library.
/// </summary>
public static class Config
{
    /// <summary>
    /// Millimetres in one foot, the host's internal length unit.
    /// </summary>
    public const double ft2mm = 304.8;
}
