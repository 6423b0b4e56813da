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
        /// The client edition this library is built for: "1.0", whose template workbooks carry no
        /// edition suffix.
        /// </summary>
        public static string GetClientVersion()
        {
            return "1.0";
        }
    }
}
