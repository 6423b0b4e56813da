/*
 * Fixed endpoint name and port string, read-only after type initialization.
 */
namespace SybeZa
{
    public class InterProtol
    {
        public static readonly string ServerUri = "MessageMarshal";
        public static readonly string ServerPort = "9000";
    }
}
