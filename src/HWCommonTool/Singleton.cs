namespace HWCommonTool
{
    /// <summary>
    /// One shared instance of T per process, made on first use.
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static readonly System.Lazy<T> _instance = new System.Lazy<T>(() => new T());

        public static T Instance => _instance.Value;
    }
}
