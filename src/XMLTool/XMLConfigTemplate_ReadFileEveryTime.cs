using HWCommon4ZK.XMLTool;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SybeZa.XMLTool
{
    /// <summary>
    /// Unlike XMLConfigTemplate, Instance re-reads the file on every get and writes it straight
    /// back, so edits made to the file show up on the next access.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class XMLConfigTemplate_ReadFileEveryTime<T> where T : new()
    {
        private static T _instance;
        private static object _locker = new object();
        /// <summary>
        /// XMLConfigFile文件存储路径
        /// </summary>
        public static string ConfigPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string strDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string strConfigDirectory = System.IO.Path.Combine(strDirectory, "Config");
                string strName = typeof(T).Name + ".xml";
                return System.IO.Path.Combine(strConfigDirectory, strName);
            }
        }

        /// <summary>
        /// 每次访问时候，都从文件读取配置信息.
        /// 读到的是最新的.
        /// </summary>
        public static T Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // When the file is missing, the last loaded or assigned value is returned, or
                // new T() (the defaults) if there has been none. Load and save errors are not
                // caught here. One thread at a time reads and rewrites the file.
                lock (_locker)
                {
                    if (System.IO.File.Exists(ConfigPath))
                    {
                        SerializerFactory<T> loadObject = new SerializerFactory<T>(default(T));
                        _instance = loadObject.LoadFromXML(ConfigPath);
                        SerializerFactory<T> serializeObject = new SerializerFactory<T>(_instance);
                        serializeObject.SaveToXml(ConfigPath);
                    }
                    else if (_instance == null)
                    {
                        _instance = new T();
                    }
                    return _instance;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _instance = value;
            }
        }
    }
}
