/*
 * Declares a class with no members, so nothing here runs.
 */
namespace SybeZa.EnvironmentSafeCheck
{
    public class EnvironmentSafeCheckTool
    {
    }
}
