// Stand-in for the "Unified IO" asset's File (namespace UnifiedIO): files over System.IO, with every path
// relative to UnityEngine.Application.persistentDataPath and '/'-separated.
using System.IO;
using System.Text;

namespace UnifiedIO
{
    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(FullPath.Of(path));
        }

        public static string ReadText(string path)
        {
            return System.IO.File.ReadAllText(FullPath.Of(path), Encoding.UTF8);
        }

        public static void WriteText(string path, string text)
        {
            System.IO.File.WriteAllText(FullPath.Of(path), text, new UTF8Encoding(false));
        }

        public static byte[] ReadBytes(string path, int position = 0, int nBytes = 0)
        {
            using (FileStream stream = System.IO.File.OpenRead(FullPath.Of(path)))
            {
                stream.Position = position;
                int count = nBytes > 0 ? nBytes : (int)(stream.Length - position);
                byte[] bytes = new byte[count];
                stream.ReadExactly(bytes, 0, count);
                return bytes;
            }
        }

        public static void WriteBytes(string path, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(FullPath.Of(path), bytes);
        }

        public static void Delete(string path)
        {
            System.IO.File.Delete(FullPath.Of(path));
        }

        public static Stream GetReadStream(string path)
        {
            return System.IO.File.OpenRead(FullPath.Of(path));
        }
    }
}
