using System.Diagnostics;

namespace HWCommonTool4ZK
{
    /// <summary>
    /// The host program the add-in runs in.
    /// </summary>
    public static class HwOpenApp
    {
        /// <summary>
        /// The host's process: add-ins run inside it.
        /// </summary>
        public static Process MainProcess => Process.GetCurrentProcess();
    }
}
