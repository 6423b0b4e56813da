using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace SybeZa.ExtensibleStorageUtility
{
    /// <summary>
    /// 数据状态
    /// </summary>
    public enum UpdataState
    {
        /// <summary>
        /// 已最新
        /// </summary>
        Latest,

        /// <summary>
        /// 成功
        /// </summary>
        Succeed,

        /// <summary>
        /// 失败
        /// </summary>
        Fail,

        /// <summary>
        /// Set while an element's data is being upgraded.
        /// </summary>
        Updating,

        /// <summary>
        /// Set while the class-level stored data is being upgraded.
        /// </summary>
        ClassUpdating
    }

    /// <summary>
    /// 更新存储
    /// </summary>
    public interface IUpdateStorage
    {
        /// <summary>
        /// 版本号
        /// </summary>
        int CurVersion { get; set; }

        /// <summary>
        /// 获取最新版本号
        /// </summary>
        /// <returns></returns>
        int GetLatestVersion();

        /// <summary>
        /// 更新状态
        /// </summary>
        [JsonIgnore]
        UpdataState UpdataState { get; set; }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns></returns>
        UpdataState UpdateData(Element ele = null);
    }
}
