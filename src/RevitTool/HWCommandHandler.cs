using Autodesk.Windows;
using System;
using System.Windows.Input;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Click handler of the buttons AddButton2Panel adds: the ribbon hands the clicked button to
    /// Execute, which runs the command registered under the button's CommandId.
    /// </summary>
    public class HWCommandHandler : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            if (parameter is RibbonButton button)
            {
                HWCommandMgr.Instance().RunCommandById(button.CommandId);
            }
        }
    }
}
