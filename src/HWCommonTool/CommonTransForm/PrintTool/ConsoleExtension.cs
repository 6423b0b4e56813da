namespace HWCommonTool.CommonTransForm.PrintTool
{
    /// <summary>
    /// Console printing helpers of the debug output; VisualDebugTool imports the class and calls
    /// none of its members.
    /// </summary>
    public static class ConsoleExtension
    {
    }
}
