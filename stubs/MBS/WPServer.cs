// Stand-in for MBS.WPServer of the WordPress login client: the connection to the WordPress site. Sends
// a request's fields over HTTP (System.Net.Http) to the online or the offline (local) URL and hands
// the reply back on the main thread; an HTTP or network failure comes back as success=false with the error.
using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace MBS
{
    public class WPServer : MonoBehaviour
    {
        public enum eWussServerContactType { POST, GET }

        static WPServer instance;
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

        public static WPServer Instance
        {
            get
            {
                if (!instance) instance = new GameObject("WPServer").AddComponent<WPServer>();
                return instance;
            }
        }

        public bool use_online_url = true;
        public string online_url = "";
        public string offline_url = "";
        public eWussServerContactType post_method = eWussServerContactType.POST;
        public bool print_response_headers;

        internal void ContactServer(CMLData request, Action<CMLData> done) { StartCoroutine(Contact(request, done)); }

        IEnumerator Contact(CMLData request, Action<CMLData> done)
        {
            var sending = Send((use_online_url ? online_url : offline_url).TrimEnd('/') + "/wp-login", request);
            while (!sending.IsCompleted) yield return null;
            var response = sending.Result;
            if (print_response_headers && response.headers != null) Debug.Log(response.headers);
            if (response.setCookie != null) WUCookie.StoreCookie(response.setCookie);
            done(response.reply);
        }

        async Task<(CMLData reply, string headers, string setCookie)> Send(string url, CMLData request)
        {
            var reply = new CMLData();
            string query = string.Join("&", request.fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            try
            {
                var message = post_method == eWussServerContactType.POST
                    ? new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(query, Encoding.UTF8, "application/x-www-form-urlencoded") }
                    : new HttpRequestMessage(HttpMethod.Get, url + "?" + query);
                if (WUCookie.cookie != "") message.Headers.Add("Cookie", WUCookie.cookie);
                using (var response = await client.SendAsync(message))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                    foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var kv = pair.Split('=', 2);
                        reply.Set(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "");
                    }
                    return (reply, response.Headers.ToString(), response.Headers.TryGetValues("Set-Cookie", out var cookies) ? cookies.Last() : null);
                }
            }
            catch (Exception ex)
            {
                reply.Set("success", "false");
                reply.Set("message", ex.Message);
                return (reply, null, null);
            }
        }
    }
}
