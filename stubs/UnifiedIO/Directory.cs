// Stand-in for the "Unified IO" asset's Directory: paths relative to UnityEngine.Application.persistentDataPath;
// GetDirectories returns the names of the folders relative to the folder asked for.
using System.IO;

namespace UnifiedIO
{
    public static class Directory
    {
        public static void Create(string path)
        {
            System.IO.Directory.CreateDirectory(FullPath.Of(path));
        }

        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(FullPath.Of(path));
        }

        public static void Delete(string path)
        {
            System.IO.Directory.Delete(FullPath.Of(path), true);
        }

        public static string[] GetDirectories(string path, string searchPattern = null, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            string folder = FullPath.Of(path);
            string[] found = System.IO.Directory.GetDirectories(folder, searchPattern ?? "*", searchOption);
            for (int i = 0; i < found.Length; i++)
            {
                found[i] = Path.GetRelativePath(folder, found[i]).Replace('\\', '/');
            }
            System.Array.Sort(found, System.StringComparer.Ordinal);
            return found;
        }
    }

    internal static class FullPath
    {
        public static string Of(string path)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, path.Replace('\\', '/').TrimStart('/'));
        }
    }
}
