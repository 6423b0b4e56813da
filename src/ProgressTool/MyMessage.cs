/*
 * Defines a custom window message number, USER plus 101, giving 1125.
 */
namespace SybeZa.ProgressTool
{
    public class MyMessage
    {
        public const int USER = 1024;
        public const int WM_PROGRESS = USER + 101;
    }
}
