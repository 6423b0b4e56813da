using System.IO;
using System.Reflection;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Folders that family and template files are read from and written to. Each path ends with a separator,
    /// because callers append file names directly, and the folder exists.
    /// </summary>
    public static class FilePathTool
    {
        static string Folder(string root, string name)
        {
            string dir = Path.Combine(root, name);
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }

        static string AssemblyDir => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Scratch folder for upgraded or reloaded family files.
        /// </summary>
        public static string GetTempProjectPath()
        {
            return Folder(Path.GetTempPath(), "SybeZaTempProject");
        }

        /// <summary>
        /// Families that ship with the add-in, next to the assembly.
        /// </summary>
        public static string GetCommonFamilyPath()
        {
            return Folder(AssemblyDir, "CommonFamily");
        }

        /// <summary>
        /// Common files of projects (family files among them) that ship with the add-in, next to the assembly.
        /// </summary>
        public static string GetProjectCommonFilePath()
        {
            return Folder(AssemblyDir, "ProjectCommonFile");
        }
    }
}
