// Stand-in for UnifiedIO: File reads, writes, tests and deletes files by a path relative to
// Application.persistentDataPath, and SystemIO.Internal.Path gives the full path of such a file.
using UnityEngine;

namespace UnifiedIO
{
    public static class File
    {
        public static bool Exists(string path) { return System.IO.File.Exists(SystemIO.Internal.Path.GetFullPath(path)); }

        /// <summary>Reads count bytes from position; a count of 0 or less reads to the end.</summary>
        public static byte[] ReadBytes(string path, int position, int count)
        {
            using (var stream = System.IO.File.OpenRead(SystemIO.Internal.Path.GetFullPath(path)))
            {
                if (count <= 0) count = (int)(stream.Length - position);
                var bytes = new byte[count];
                stream.Position = position;
                int read = 0;
                while (read < count)
                {
                    int n = stream.Read(bytes, read, count - read);
                    if (n == 0) break;
                    read += n;
                }
                if (read < count) System.Array.Resize(ref bytes, read);
                return bytes;
            }
        }

        public static void WriteBytes(string path, byte[] bytes)
        {
            string full = SystemIO.Internal.Path.GetFullPath(path);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            System.IO.File.WriteAllBytes(full, bytes);
        }

        public static void Delete(string path) { System.IO.File.Delete(SystemIO.Internal.Path.GetFullPath(path)); }
    }
}

namespace UnifiedIO.SystemIO.Internal
{
    public static class Path
    {
        public static string GetFullPath(string path)
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(Application.persistentDataPath, path));
        }
    }
}
