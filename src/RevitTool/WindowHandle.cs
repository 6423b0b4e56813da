/*
 * Wraps a raw window handle in the WinForms IWin32Window interface, so it can be passed where an
 * owner window is expected, such as Form.ShowDialog. RibbonItemInfo is a plain holder for a name,
 * text and image value.
 */
using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using System.Windows.Interop;

using System.Reflection;

using PvLogiciels.DotNetProtector;

namespace SybeZa.RevitTool {
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WindowHandle : System.Windows.Forms.IWin32Window {
        /// <summary>
        /// Stored as given; the handle is never validated or released here.
        /// </summary>
        private IntPtr _hwnd;

        [SkipObfus]
        public WindowHandle(IntPtr h) {
            _hwnd = h;
        }

        public IntPtr Handle {
            [SkipObfus]
            get {
                return _hwnd;
            }
        }
    }



    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class RibbonItemInfo {
        /// <summary>
        /// Plain settable property with no validation, like Text and Image.
        /// </summary>
        public string Name { get; set; }
        public string Text { get; set; }
        public string Image { get; set; }
    }
}
