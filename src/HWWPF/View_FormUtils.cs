using SybeZa.CommonFunction;
using System.Collections.Generic;
using System.Diagnostics;

namespace HWWPF
{
    /// <summary>
    /// Helpers shared by the library's dialogs.
    /// </summary>
    public static class View_FormUtils
    {
        /// <summary>
        /// The help entries the help pop-ups look up by key: the list HelpData holds.
        /// </summary>
        public static List<HelpData> ListHelpData => HelpData.ListHelpData;

        /// <summary>
        /// Opens the page in Internet Explorer.
        /// </summary>
        public static void OpenPageWithIE(string url)
        {
            Process.Start("iexplore.exe", url);
        }
    }
}
