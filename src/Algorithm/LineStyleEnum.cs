/*
 * Classifies a curve's shape, with Other for any remaining kind.
 */
namespace SybeZa.Algorithm
{
    /// <summary>
    /// 线形
    /// </summary>
    enum LineStyleEnum
    {
        Line,
        Arc,
        Ellipse,
        Other
    }
}
