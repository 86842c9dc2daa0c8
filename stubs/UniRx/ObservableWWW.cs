// Stand-in for UniRx's ObservableWWW and ScheduledNotifier: an HTTP GET on a thread-pool thread whose bytes (or
// error) and progress reach their subscribers on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UniRx
{
    public static class ObservableWWW
    {
        static readonly HttpClient client = new HttpClient();

        public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            // The GET starts at this call, not on Subscribe as in UniRx, and progress hears a
            // single 1 only at the end.
            return new TaskObservable<byte[]>(Task.Run(async () =>
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (headers != null) foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var response = await client.SendAsync(request))
                    {
                        response.EnsureSuccessStatusCode();
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        progress?.Report(1f);
                        return bytes;
                    }
                }
            }));
        }
    }

    public sealed class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public ScheduledNotifier() { MainThreadDispatcher.Ensure(); }

        public void Report(T value)
        {
            MainThreadDispatcher.Post(() => { foreach (var o in observers.ToArray()) o.OnNext(value); });
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Unsubscriber(() => observers.Remove(observer));
        }

        sealed class Unsubscriber : IDisposable
        {
            readonly Action dispose;
            public Unsubscriber(Action dispose) { this.dispose = dispose; }
            public void Dispose() { dispose(); }
        }
    }
}
