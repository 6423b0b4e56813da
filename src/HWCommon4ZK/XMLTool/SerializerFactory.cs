using System.IO;

namespace HWCommon4ZK.XMLTool
{
    /// <summary>
    /// XML file (de)serialisation of one object, through SybeZa.CommonFunction.SerializerFactory.
    /// </summary>
    public class SerializerFactory<T>
    {
        private readonly T _obj;
        private readonly SybeZa.CommonFunction.SerializerFactory<T> _factory = new SybeZa.CommonFunction.SerializerFactory<T>();

        public SerializerFactory(T obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// Writes the object to the file, creating its folder, and returns the path.
        /// </summary>
        public string SaveToXml(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            _factory.Save(_obj, path);
            return path;
        }

        public T LoadFromXML(string path)
        {
            return _factory.Load(path);
        }
    }

    public static class LogHelper
    {
        public static log4net.ILog GetLogger(System.Type type)
        {
            return log4net.LogManager.GetLogger(type);
        }
    }
}
