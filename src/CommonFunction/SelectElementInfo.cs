using Autodesk.Revit.DB;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 流程引擎运行过程中需要存储的选中族信息
    /// </summary>
    public class SelectElementInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="xyz">选中位置的点</param>
        /// <param name="ele">得到的图元</param>
        /// <param name="selectElementInfoExInfo">特殊扩展信息，民建算量有定义</param>
        public SelectElementInfo(Element ele, XYZ xyz, SelectElementInfoExInfoBase selectElementInfoExInfo = null)
        {
            _element = ele;
            _point = xyz;
            this.selectElementInfoExInfo = selectElementInfoExInfo;
        }



        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="reference">选中的引用</param>
        /// <param name="xyz">选中位置的点</param>
        /// <param name="ele">得到的图元</param>
        /// <param name="selectElementInfoExInfo">特殊扩展信息，民建算量有定义</param>
        public SelectElementInfo(Element ele, Reference reference, XYZ xyz, SelectElementInfoExInfoBase selectElementInfoExInfo = null)
        {
            _element = ele;
            _reference = reference;
            _point = xyz;
            this.selectElementInfoExInfo = selectElementInfoExInfo;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="revitLinkInstance">图元所在的链接实例</param>
        /// <param name="reference">选中的引用</param>
        /// <param name="xyz">选中位置的点</param>
        /// <param name="ele">得到的图元</param>
        /// <param name="selectElementInfoExInfo">特殊扩展信息，民建算量有定义</param>
        public SelectElementInfo(Element ele, RevitLinkInstance revitLinkInstance, XYZ xyz, Reference reference, SelectElementInfoExInfoBase selectElementInfoExInfo = null)
        {
            _element = ele;
            RevitlinkInstance = revitLinkInstance;
            _point = xyz;
            _reference = reference;
            this.selectElementInfoExInfo = selectElementInfoExInfo;
        }

        /// <summary>
        /// Link 图元所选的实景
        /// </summary>
        private RevitLinkInstance _revitLinkInstance { get; set; }

        /// <summary>
        /// Set only when a non-null link instance is assigned; otherwise it stays null.
        /// </summary>
        public Transform linkDocTransform { get;private set; }


        /// <summary>
        /// Link 图元所选的实景
        /// </summary>
        public RevitLinkInstance RevitlinkInstance
        {
            get
            {
                return _revitLinkInstance;
            }
            set
            {
                _revitLinkInstance = value;
                // Assigning null keeps the previous transform.
                if (_revitLinkInstance != null)
                    linkDocTransform = _revitLinkInstance.GetTransform();
            }
        }


        /// <summary>
        /// 特殊需求数据扩充
        /// </summary>
        public SelectElementInfoExInfoBase selectElementInfoExInfo { get; set; }

        /// <summary>
        /// 族类型
        /// </summary>
        public Element _element { get; set; }


        /// <summary>
        /// 选中的引用
        /// </summary>
        public Reference _reference { get; set; }

        /// <summary>
        /// 选中实例的点
        /// </summary>
        public XYZ _point { get; set; }
    }
}
