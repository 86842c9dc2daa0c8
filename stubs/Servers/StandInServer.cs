// Stand-in base for the web services the game contacts (the WordPress login endpoint, the diploma
// service, the dictionary file server): an HttpListener on this machine (localhost), on the given
// port or on a free one.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIns
{
    public abstract class StandInServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        /// <summary>"http://localhost:port/", what the settings point the game at.</summary>
        public readonly string url;

        protected StandInServer(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            url = "http://localhost:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(Listen);
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            try
            {
                context.Response.ContentType = "text/plain; charset=utf-8";
                byte[] body;
                try
                {
                    lock (this) body = Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    body = Encoding.UTF8.GetBytes(ex.Message);
                }
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            finally { context.Response.Close(); }
        }

        /// <summary>Answers one request (status and headers on the response, the body returned); one request at a time.</summary>
        protected abstract byte[] Handle(HttpListenerRequest request, HttpListenerResponse response);

        protected static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new System.IO.StreamReader(request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        /// <summary>Parses "a=1&amp;b=2" (a query or a form-urlencoded body).</summary>
        protected static Dictionary<string, string> ParseForm(string text)
        {
            var fields = new Dictionary<string, string>();
            foreach (var pair in text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                fields[Unescape(key)] = Unescape(value);
            }
            return fields;
        }

        static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        public void Dispose() { listener.Close(); }
    }
}
