/*
 * A second fixed endpoint name and port, distinct from InterProtol's pair.
 */
namespace SybeZa
{
    public class InterProtolRunner
    {
        public static readonly string ServerUri = "MessageMarshalPointCloud";
        public static readonly string ServerPort = "9100";
    }
}
