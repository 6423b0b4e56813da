namespace SybeZa.ExtensibleStorageUtility
{
    /// <summary>
    /// Marks data kept in extensible storage.
    /// </summary>
    public interface IExtendStorageBase
    {
    }
}
