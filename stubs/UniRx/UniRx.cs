// Stand-in for UniRx: the observables are System.IObservable, and the operators hand on to
// System.Reactive. ObservableWWW makes real HTTP requests.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx {
    public static class Observable {
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) {
            return RxObservable.Timeout(source, dueTime);
        }
    }

    public static class ObservableWWW {
        static IObservable<string> Send(HttpMethod method, string url, byte[] postData, Dictionary<string, string> headers) {
            return RxObservable.FromAsync(async () => {
                var request = new HttpRequestMessage(method, url);
                if (postData != null) {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null) {
                    foreach (var h in headers) {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (var response = await UnityEngine.WWW.Client.SendAsync(request)) {
                    var text = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
                    if (!response.IsSuccessStatusCode) {
                        throw new HttpRequestException((int)response.StatusCode + " " + text);
                    }
                    return text;
                }
            });
        }

        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null) {
            return Send(HttpMethod.Get, url, null, headers);
        }

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers = null) {
            return Send(HttpMethod.Post, url, postData, headers);
        }
    }
}
