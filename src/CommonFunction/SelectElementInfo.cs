/*
 * Carries one selected element through a process run, together with how it was found: a pick
 * point, a reference, a link instance, or, for elements found by range search, ids, names, the
 * owning document and a transform. Each constructor fills a different subset of members and leaves
 * the rest null or zero, so a reader must know which constructor made the instance before relying
 * on a member. Setting the link instance also captures that instance's transform into
 * linkDocTransform. Any SelectElementInfoExInfoBase subclass can ride along as extra data.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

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
            // Pick by point only: the reference, the link instance and all range-search members
            // stay unset.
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
            // Adds the picked reference, but there is still no link instance, so linkDocTransform
            // stays null.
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
            // Assigned through the property rather than the backing field, so linkDocTransform is
            // filled here whenever the instance is not null.
            RevitlinkInstance = revitLinkInstance;
            _point = xyz;
            _reference = reference;
            this.selectElementInfoExInfo = selectElementInfoExInfo;
        }

        /// <summary>
        /// 构造函数: 范围查找得到的图元
        /// </summary>
        /// <param name="elementId">图元Id</param>
        /// <param name="categoryName">类别名</param>
        /// <param name="categoryId">类别Id</param>
        /// <param name="familyAndType">族与类型</param>
        /// <param name="linkElementId">链接实例Id, -1 表示当前文档</param>
        /// <param name="elementTransform">图元所在文档到当前文档的变换</param>
        /// <param name="ele">得到的图元</param>
        /// <param name="document">图元所在的文档</param>
        /// <param name="relativeElements">相关图元</param>
        public SelectElementInfo(int elementId, string categoryName, int categoryId, string familyAndType, ElementId linkElementId,
            Transform elementTransform, Element ele, Document document, List<Element> relativeElements = null)
        {
            // Range-search results leave the reference, point and link instance unset, so
            // linkDocTransform stays null and the transform into the current document lives in
            // ElementTransform instead.
            ElementIntegerId = elementId;
            CategoryName = categoryName;
            CategoryId = categoryId;
            FamilyAndType = familyAndType;
            LinkElementId = linkElementId;
            ElementTransform = elementTransform;
            _element = ele;
            Document = document;
            RelativeElements = relativeElements;
        }

        public int ElementIntegerId { get; }
        public string CategoryName { get; }
        public int CategoryId { get; }
        public string FamilyAndType { get; }
        public ElementId LinkElementId { get; }
        /// <summary>
        /// Unlike the other range-search members, this one can be replaced after construction.
        /// </summary>
        public Transform ElementTransform { get; set; }
        public Document Document { get; }
        public List<Element> RelativeElements { get; }

        /// <summary>
        /// Link 图元所选的实景
        /// </summary>
        private RevitLinkInstance _revitLinkInstance { get; set; }

        /// <summary>
        /// Read once from the link instance when it is assigned; moving the link afterwards does
        /// not update it.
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
                // Assigning null clears the instance but keeps the transform captured earlier.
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
