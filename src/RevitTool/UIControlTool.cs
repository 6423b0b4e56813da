/*
 * Declares an empty UIControlTool class, with Windows Forms imported inside the namespace.
 */
namespace SybeZa.RevitTool
{
    using System.Windows.Forms;

    public class UIControlTool
    {
    }
}
