using System;
using System.IO;

namespace SybeZa
{
    /// <summary>
    /// Where the add-in keeps its per-user data, and which client version it is.
    /// </summary>
    public static class CommonDataFuncs
    {
        /// <summary>
        /// The add-in's folder in the user's application data, without a trailing separator:
        /// %APPDATA%\SybeZa. The template workbooks the ribbon checks live here.
        /// </summary>
        public static string GetAppdataPath()
        {
            string name = typeof(CommonDataFuncs).Assembly.GetName().Name;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
        }

        /// <summary>
        /// The client version as major.minor of this library's version, e.g. "1.0".
        /// </summary>
        public static string GetClientVersion()
        {
            Version v = typeof(CommonDataFuncs).Assembly.GetName().Version;
            return v.Major + "." + v.Minor;
        }
    }
}
