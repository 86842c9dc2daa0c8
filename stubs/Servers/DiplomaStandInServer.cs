// Stand-in for the diploma web service that ForieroDiploma posts its form to: reads the multipart
// form, refuses one that lacks a field (400), and answers the diploma as a PNG image.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace StandIns
{
    /// <summary>
    /// Records every request's multipart fields in received, rejected ones included, then answers
    /// 400 when the method is not POST or any of the six required fields is absent or empty, and
    /// otherwise a fixed 256 by 128 all-white PNG built by Png, Chunk and BigEndian; the image
    /// never depends on the submitted name, result or language.
    /// </summary>
    public class DiplomaStandInServer : StandInServer
    {
        static readonly string[] required = { "email", "name", "lastname", "background", "result", "lang" };
        public const int Width = 256, Height = 128;

        /// <summary>The forms received, field by field.</summary>
        public readonly List<Dictionary<string, string>> received = new List<Dictionary<string, string>>();

        public DiplomaStandInServer(int port = 0) : base(port) { }

        protected override byte[] Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var form = ParseMultipart(request.ContentType ?? "", ReadBody(request));
            received.Add(form);
            var missing = required.FirstOrDefault(f => !form.ContainsKey(f) || form[f] == "");
            if (request.HttpMethod != "POST" || missing != null)
            {
                response.StatusCode = 400;
                return Encoding.UTF8.GetBytes("Missing field: " + missing);
            }
            response.ContentType = "image/png";
            return Png(Width, Height);
        }

        static Dictionary<string, string> ParseMultipart(string contentType, string body)
        {
            var form = new Dictionary<string, string>();
            int b = contentType.IndexOf("boundary=", StringComparison.Ordinal);
            if (b < 0) return form;
            string boundary = "--" + contentType.Substring(b + 9).Trim('"');
            foreach (var part in body.Split(boundary))
            {
                int headersEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                int n = part.IndexOf(" name=", StringComparison.Ordinal);
                if (headersEnd < 0 || n < 0 || n > headersEnd) continue;
                string name = part.Substring(n + 6, headersEnd - n - 6).Split(';', '\r')[0].Trim('"');
                string value = part.Substring(headersEnd + 4);
                form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
            return form;
        }

        /// <summary>A white RGB PNG of the given size.</summary>
        static byte[] Png(int width, int height)
        {
            var raw = new byte[height * (1 + width * 3)];
            for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (1 + width * 3) == 0 ? 0 : 255);
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, width); BigEndian(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", zipped.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            var crcd = head.Skip(4).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte x in crcd)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(head); s.Write(data); s.Write(tail);
        }

        static void BigEndian(byte[] a, int at, int v) { a[at] = (byte)(v >> 24); a[at + 1] = (byte)(v >> 16); a[at + 2] = (byte)(v >> 8); a[at + 3] = (byte)v; }
    }
}
