/*
 * Abstract base joining the two storage interfaces; subclasses supply the version number, update
 * state, per-element update and latest-version lookup.
 */
using Autodesk.Revit.DB;

namespace SybeZa.ExtensibleStorageUtility
{
    public abstract class ExtendStorageBase : IExtendStorageBase, IUpdateStorage
    {
        public abstract int CurVersion { get; set; }
        public abstract UpdataState UpdataState { get; set; }

        public abstract UpdataState UpdateData(Element ele);
        public abstract int GetLatestVersion();
        protected ExtendStorageBase()
        {
        }

    }
}
