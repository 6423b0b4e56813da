using Newtonsoft.Json;
using System.IO;

namespace SybeZa.CommonFunction.Utils
{
    /// <summary>
    /// JSON file (de)serialisation of settings kept in one file.
    /// </summary>
    public class SerializerFactory<T> where T : class
    {
        private readonly string _path;

        public SerializerFactory(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The object in the file, or null when the file is missing or unreadable.
        /// </summary>
        public T Read()
        {
            try
            {
                return File.Exists(_path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(_path)) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void Save(T obj)
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(obj, Formatting.Indented));
        }
    }
}
