/*
 * Base class for settings types that store themselves as XML in a Config folder beside the
 * executing assembly, one file per type name. Instance lazily creates one shared object per T
 * under double-checked locking. It loads the file when one exists, otherwise uses new T(), and
 * then writes the object back. Save serializes the current object and logs failures instead of
 * throwing. LoadFrom, SaveAs and SaveAndCreateFile turn failures into a default object, a message
 * string or false.
 */
using HWCommon4ZK.XMLTool;
using log4net;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SybeZa.XMLTool
{
    [Description("不在使用该命名空间中的类,建议使用HWCommonTool.XMLTool中的XMLSerializerFactory")]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class XMLConfigTemplate<T> where T : new()
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save()
        {
            try
            {
                // The cast succeeds only when this is a T, as when T derives from this template;
                // otherwise it throws and the exception is logged.
                SerializerFactory<T> serializeObject = new SerializerFactory<T>((T)(object)this);
                serializeObject.SaveToXml(ConfigPath);
            }
            catch (Exception ex)
            {
                ILog logger = LogHelper.GetLogger(typeof(XMLConfigTemplate<T>));
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Static fields exist once per closed generic type, so each T has its own cached object
        /// and lock.
        /// </summary>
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
                // The path is rebuilt on every read; for a type named Foo it is the assembly
                // folder, then Config, then Foo.xml.
                string strDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string strConfigDirectory = System.IO.Path.Combine(strDirectory, "Config");
                string strName = typeof(T).Name + ".xml";
                return System.IO.Path.Combine(strConfigDirectory, strName);
            }
        }
        /// <summary>
        /// 在类第一次被访问时，从文件读取配置信息.
        /// </summary>
        public static T Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The outer check skips the lock once the object exists, and the inner one stops a
                // thread that waited on the lock from loading a second time.
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            // Defaults stand when no file exists. A file that fails to load also
                            // yields new T() through LoadFrom.
                            T instance = new T();
                            string errorMsg = string.Empty;
                            if (System.IO.File.Exists(ConfigPath))
                            {
                                //加载，如果此时发生异常，那么就用默认配置构造一个.
                                instance = LoadFrom(ConfigPath, out errorMsg);
                            }
                            // Set once loaded, so no other thread takes the defaults for the file's.
                            _instance = instance;
                            // The object is written back, so the first access creates or rewrites
                            // the file; a file that failed to load is kept as it is. If this
                            // throws, _instance is already set, and later reads return it without
                            // retrying.
                            if (errorMsg == string.Empty)
                            {
                                SerializerFactory<T> serializeObject = new SerializerFactory<T>(_instance);
                                serializeObject.SaveToXml(ConfigPath);
                            }
                        }
                    }
                }
                return _instance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replaces the cached object only; nothing is written to disk.
                _instance = value;
            }
        }

        /// <summary>
        /// 从xml文件中加载文件信息构造对象.
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadFrom(string strFilePath, out string strErrorMessage)
        {
            strErrorMessage = string.Empty;
            try
            {
                SerializerFactory<T> serializeObject = new SerializerFactory<T>(default(T));
                return serializeObject.LoadFromXML(strFilePath);
            }
            catch (Exception err)
            {
                strErrorMessage = err.Message;
                // Any load failure returns fresh defaults and puts the exception message into
                // strErrorMessage, which Instance checks to skip saving.
                return new T();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SaveAs(T obj, string strFilePath)
        {
            try
            {
                SerializerFactory<T> serializeObject = new SerializerFactory<T>(obj);
                return serializeObject.SaveToXml(strFilePath);
            }
            catch (Exception err)
            {
                // On failure the exception message is returned in place of SaveToXml's result.
                return err.Message;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SaveAndCreateFile(T obj, string strFilePath)
        {
            try
            {
                // When the file is missing, an empty one is created and closed before SaveToXml
                // runs. A missing Config directory makes File.Create throw, which returns false.
                if (!System.IO.File.Exists(strFilePath))
                {
                    System.IO.FileStream fs = System.IO.File.Create(strFilePath);
                    fs.Close();
                }
                SerializerFactory<T> serializeObject = new SerializerFactory<T>(obj);
                serializeObject.SaveToXml(strFilePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
