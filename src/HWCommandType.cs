using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

namespace SybeZa
{
    /// <summary>
    /// Kinds of ribbon control a command is bound to: a push button, a combo box or a toggle button.
    /// </summary>
    public enum HWCommandType
    {
        /// <summary>
        /// Zero value, so an uninitialised HWCommandType is a push button.
        /// </summary>
        HCT_PUSHBUTTON,

        HCT_COMBOX,

        /// <summary>
        /// A toggle button, as the members of a radio button group are.
        /// </summary>
        ToggleButton,

        /// <summary>
        /// The push button under the name the command registry uses.
        /// </summary>
        Button = HCT_PUSHBUTTON
    }
    

}
