/*
 * Holds a pairing of an element with an optional connector, plus signed codes describing how two
 * neighbouring curve sizes compare.
 */
#region Namespaces

using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using SybeZa.RevitTool;
#endregion

namespace SybeZa.MEPTool
{
    public class MEPCurveCommon
    {
        public class TmpData4FindSpr
        {
            public TmpData4FindSpr(Element ele_Param, Connector curCon_Param)
            {
                ele = ele_Param;
                curCon = curCon_Param;
            }

            /// <summary>
            /// Leaves curCon null here, so readers of curCon must check for null.
            /// </summary>
            public TmpData4FindSpr(FamilyInstance ele_Param)
            {
                ele = ele_Param;
            }

            public Element ele { get; private set; }

            public Connector curCon { get; private set; }

        };

        /// <summary>
        /// 前后2个管道的尺寸大小关系
        /// </summary>
        public enum eMepSizeRelation : int
        {
            /// <summary>
            /// Codes follow comparison sign: -1 smaller, 0 equal, 1 larger.
            /// </summary>
            eEquals = 0,
            eLessThan = -1,
            eGreaterThan = 1,
            /// <summary>
            /// -2 lies outside that sign range.
            /// </summary>
            eHaveNotMEPCurve = -2,
        }
    }
}
