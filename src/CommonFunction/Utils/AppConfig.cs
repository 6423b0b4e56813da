/*
 * Holds per-user settings, such as the name of the 3D view to prefer, as one lazily loaded
 * instance for the whole process. ConfigPath builds a JSON file path under the local application
 * data folder from the running assembly's name. Instance reads that file once through
 * SerializerFactory under a lock and creates and saves defaults when nothing is read.
 */
using System;
using System.IO;
using System.Reflection;
namespace SybeZa.CommonFunction.Utils
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AppConfig
    {
        public string View3dName { get; set; }

        private static AppConfig _instance;

        public static string ConfigPath
        {
            get
            {
                // Example: an assembly named HWTools becomes hwtools and then tools, giving
                // transfers-4-tools.json. Every "hw" in the lowercased name is removed, not only a
                // leading one.
                string path = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\HWDS_TRANSFERS\\transfers-4-{Assembly.GetExecutingAssembly().GetName().Name.ToLower().Replace("hw", "")}.json";
                // Each read of the property creates the folder if it is missing, so callers can
                // write to the path straight away.
                new FileInfo(path).Directory.Create();
                return path;
            }

        }
        public static AppConfig Instance
        {
            get
            {
                // The lock stops two threads from both reading the file and replacing the instance
                // on first use.
                lock (_locker)
                {
                    if (_instance != null)
                    {
                        return _instance;
                    }

                    SerializerFactory<AppConfig> serializerFactory = new SerializerFactory<AppConfig>(ConfigPath);
                    _instance = serializerFactory.Read();
                    // A missing or unreadable file gives defaults. They are saved at once so the
                    // file exists afterwards; an unreadable file is kept as it is.
                    if (_instance == null)
                    {
                        _instance = new AppConfig();
                        if (!File.Exists(ConfigPath)) serializerFactory.Save(_instance);
                    }

                    return _instance;
                }
            }
        }

        public AppConfig()
        {

        }

        private static object _locker = new object();

    }
}
