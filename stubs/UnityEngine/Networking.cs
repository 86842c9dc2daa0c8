// Stand-in for the engine's UnityEngine.Networking: UnityWebRequest.Post with multipart form sections, sent for real
// with System.Net.Http; DownloadHandlerTexture reads the reply as an image (PNG or JPEG size only, no pixels).
// The environment variable UNITY_WEB_HOSTS ("host=http://localhost:port;...") sends requests for a named host to
// the given base address instead, so a fixed server name reaches a stand-in server on this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public string sectionName { get; }
        public byte[] sectionData { get; }

        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = System.Text.Encoding.UTF8.GetBytes(data ?? "");
        }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        // The reply as a texture of the image's size, or null when the reply is no PNG or JPEG image.
        public Texture2D texture
        {
            get
            {
                byte[] b = data;
                if (b == null) return null;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                    return new Texture2D(BigEndian(b, 16, 4), BigEndian(b, 20, 4));
                if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return null;
                for (int i = 2; i + 9 < b.Length; i += 2 + BigEndian(b, i + 2, 2))
                {
                    if (b[i] != 0xFF) return null;
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC2) return new Texture2D(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                }
                return null;
            }
        }

        private static int BigEndian(byte[] b, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | b[at + i];
            return v;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string requestUrl;
        private readonly HttpContent content;

        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        private UnityWebRequest(string url, HttpContent content)
        {
            requestUrl = url;
            this.content = content;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var form = new MultipartFormDataContent();
            foreach (var s in multipartFormSections) form.Add(new ByteArrayContent(s.sectionData), s.sectionName);
            return new UnityWebRequest(uri, form);
        }

        // Starts the request; the operation is done when the reply or the failure has come.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Send().ContinueWith(t => operation.Complete());
            return operation;
        }

        private async Task Send()
        {
            try
            {
                using (var reply = await client.PostAsync(Mapped(requestUrl), content).ConfigureAwait(false))
                {
                    if (downloadHandler != null) downloadHandler.data = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if ((int)reply.StatusCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)reply.StatusCode + " " + reply.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host: " + e.Message;
            }
        }

        private static string Mapped(string url)
        {
            var uri = new Uri(url);
            foreach (var pair in (Environment.GetEnvironmentVariable("UNITY_WEB_HOSTS") ?? "").Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq).Trim() == uri.Host)
                    return pair.Substring(eq + 1).Trim().TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }

        public void Dispose() { content?.Dispose(); }
    }
}
