// Stand-in for the game's backend file server (the dictionary download): serves the files of a folder
// by name, and "name.md5" answers the file's MD5 as lowercase hex; 404 for a file it does not hold.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace StandIns
{
    public class FileStandInServer : StandInServer
    {
        public readonly string folder;
        /// <summary>How many file downloads (not MD5 queries) it answered.</summary>
        public int downloads;

        public FileStandInServer(string folder, int port = 0) : base(port) { this.folder = folder; }

        protected override byte[] Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string name = Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'));
            bool md5 = name.EndsWith(".md5", StringComparison.Ordinal);
            string path = Path.Combine(folder, md5 ? name.Substring(0, name.Length - 4) : name);
            if (name == "" || name.Contains("..") || !File.Exists(path))
            {
                response.StatusCode = 404;
                return Encoding.UTF8.GetBytes("Not found: " + name);
            }
            var bytes = File.ReadAllBytes(path);
            if (md5) return Encoding.ASCII.GetBytes(Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant());
            downloads++;
            response.ContentType = "application/octet-stream";
            return bytes;
        }
    }
}
