using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

namespace SybeZa
{
    /// <summary>
    /// Kinds of ribbon control a command is bound to: a push button or a combo box.
    /// </summary>
    public enum HWCommandType
    {
        /// <summary>
        /// Zero value, so an uninitialised HWCommandType is a push button.
        /// </summary>
        HCT_PUSHBUTTON,

        HCT_COMBOX
    }
    

}
