/*
 * Provides an empty base type that SelectElementInfo accepts as optional extra data.
 */
namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 本类作为其他特殊需求时的扩展类, 具体使用方式由应用人员自行定义
    /// </summary>
    public class SelectElementInfoExInfoBase
    {
        public SelectElementInfoExInfoBase()
        {
        }
    }
}
