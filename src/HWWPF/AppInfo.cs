namespace HWWPF
{
    /// <summary>
    /// What the dialogs tell about the add-in.
    /// </summary>
    public static class AppInfo
    {
        /// <summary>
        /// The tool's name, shown at the start of each help tip: the library's assembly name.
        /// </summary>
        public static string ToolName => typeof(AppInfo).Assembly.GetName().Name;
    }
}
