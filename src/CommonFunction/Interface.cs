using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 界面类型
    /// </summary>
    public enum CurrentWindowType
    {
        /// <summary>
        /// WPF
        /// </summary>
        WPF,
        /// <summary>
        /// WINFORM
        /// </summary>
        WINFORM
    }

    /// <summary>
    /// 操作类型
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// First member, so default(ActionType) is DEFAULE, meaning no action was set.
        /// </summary>
        DEFAULE,
        /// <summary>
        /// 设置启用的状态
        /// </summary>
        SETENABLE,
        /// <summary>
        /// 设置文本域
        /// </summary>
        SETTEXTBOX,
        /// <summary>
        /// 设置列表框
        /// </summary>
        SETLISTBOX,
        /// <summary>
        /// Actions the XML UI files name: Expand and EN enable the target, CLose and DN disable it.
        /// </summary>
        Expand,
        CLose,
        Show,
        UnShow,
        EN,
        DN,
        /// <summary>
        /// No action, as DEFAULE.
        /// </summary>
        none = DEFAULE
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public interface I_InteractDataFromXML
    {
        /// <summary>
        /// 获取数据
        /// </summary>
        void GetData();

        /// <summary>
        /// 添加数据
        /// </summary>
        void AddData();
    }
}
