/*
 * Builds a static table of help entries, each pairing a lookup key with tip text and a web
 * address, which the help dialogs search by key.
 */
using HWWPF;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SybeZa.CommonFunction
{
    public class HelpData
    {
        /// <summary>
        /// Public and mutable; the static constructor fills it once, before the type is first used.
        /// </summary>
        public static List<HelpData> ListHelpData;

        public string _key { get; set; }//入口
        public string _tip { get; set; }//描述
        public string _url { get; set; }//网址

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public HelpData(string key, string tip, string url)
        {
            _key = key;
            _tip = tip;
            _url = url;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static HelpData()
        {
            ListHelpData = new List<HelpData>();
            // Each tip starts with AppInfo.ToolName, so the text depends on that value at the
            // moment the table is built.
            ListHelpData.Add(new HelpData("ExportSectionGranary", AppInfo.ToolName+"DT\n1.在构件层显示对象吗?", "https://courses.example/course/view.php?id=2977"));
            ListHelpData.Add(new HelpData("ExportRoomHeapsList", AppInfo.ToolName + "DT\n1. 如何设置标高以下显示墙?", "https://courses.example/course/view.php?id=2978"));
            ListHelpData.Add(new HelpData("Dlg_ExportSectionGranary_Q", AppInfo.ToolName+"DT\n1.体量在5楼吗?", "https://courses.example/course/view.php?id=3139"));

        }
    }
}
