namespace HWCommonTool.Autodesk.RevitAddIns
{
    /// <summary>
    /// Host program versions that family files are saved for.
    /// </summary>
    public enum RevitVersion
    {
        Invalid = 0,
        Revit2018 = 2018,
        Revit2019 = 2019,
        Revit2020 = 2020,
        Revit2021 = 2021,
    }

    public static class EnumRevitVersion
    {
        /// <summary>
        /// The version the library is built for and runs in (its host API is the 2021 one).
        /// </summary>
        public static RevitVersion GetRevitVersion()
        {
            return RevitVersion.Revit2021;
        }

        /// <summary>
        /// The year of the version, as used in file names ("2021").
        /// </summary>
        public static string GetRevitVersionValue(this RevitVersion version)
        {
            return ((int)version).ToString();
        }
    }
}
