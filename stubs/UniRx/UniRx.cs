// Stand-in for UniRx: the observables are System.IObservable, and the operators hand on to
// System.Reactive. ObservableWWW makes real HTTP requests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive;
using System.Text;
using RxDisposable = System.Reactive.Disposables.Disposable;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx {
    public static class Observable {
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) {
            return RxObservable.Timeout(source, dueTime);
        }

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) {
            return RxObservable.Create(subscribe);
        }

        /// <summary>
        /// Ticks arrive on a System.Reactive pool thread, whereas UniRx by default ticks on the
        /// main thread; the same holds for Timeout, Buffer and Delay.
        /// </summary>
        public static IObservable<long> Interval(TimeSpan period) {
            return RxObservable.Interval(period);
        }

        public static IObservable<EventPattern<TEventArgs>> FromEventPattern<TDelegate, TEventArgs>(Func<EventHandler<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler) {
            return RxObservable.FromEventPattern(conversion, addHandler, removeHandler);
        }

        public static IObservable<T> Share<T>(this IObservable<T> source) {
            return RxObservable.RefCount(RxObservable.Publish(source));
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) {
            return RxObservable.Buffer(source, timeSpan);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) {
            return RxObservable.SelectMany(source, selector);
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) {
            return RxObservable.Delay(source, dueTime);
        }

        // each notification is handed on in the frame loop, as UniRx's MainThreadDispatcher does
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) {
            return RxObservable.Create<T>(observer => {
                MainThreadDispatcher.Ensure();
                return source.Subscribe(
                    v => MainThreadDispatcher.Post(() => observer.OnNext(v)),
                    e => MainThreadDispatcher.Post(() => observer.OnError(e)),
                    () => MainThreadDispatcher.Post(observer.OnCompleted));
            });
        }
    }

    public static class Disposable {
        public static readonly IDisposable Empty = RxDisposable.Empty;

        public static IDisposable Create(Action dispose) {
            return RxDisposable.Create(dispose);
        }
    }

    public class CompositeDisposable : IDisposable {
        readonly List<IDisposable> mItems = new List<IDisposable>();
        bool mDisposed;

        /// <summary>
        /// A null item is not refused, unlike UniRx, which throws ArgumentNullException; here it
        /// fails only when it is disposed.
        /// </summary>
        public void Add(IDisposable item) {
            if (mDisposed) {
                item.Dispose();
            } else {
                mItems.Add(item);
            }
        }

        public void Dispose() {
            mDisposed = true;
            foreach (var item in mItems) {
                item.Dispose();
            }
            mItems.Clear();
        }
    }

    public static class DisposableExtensions {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable {
            container.Add(disposable);
            return disposable;
        }
    }

    // Runs what other threads hand it in the frame loop's Update.
    public class MainThreadDispatcher : UnityEngine.MonoBehaviour {
        static readonly ConcurrentQueue<Action> sQueue = new ConcurrentQueue<Action>();
        static MainThreadDispatcher sInstance;

        /// <summary>
        /// This only enqueues: nothing runs until ObserveOnMainThread has created the dispatcher,
        /// whereas UniRx's Post creates it.
        /// </summary>
        public static void Post(Action action) {
            sQueue.Enqueue(action);
        }

        internal static void Ensure() {
            if (sInstance == null) {
                var go = new UnityEngine.GameObject("MainThreadDispatcher");
                sInstance = go.AddComponent<MainThreadDispatcher>();
                DontDestroyOnLoad(go);
            }
        }

        void Update() {
            Action action;
            // Actions posted during this loop run in the same frame, and one that throws stops the
            // loop; UniRx keeps new ones for the next frame and logs errors.
            while (sQueue.TryDequeue(out action)) {
                action();
            }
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
                    // The stream ends with an HttpRequestException holding the status code and
                    // body, where UniRx raises WWWErrorException.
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
