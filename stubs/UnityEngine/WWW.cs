// Stand-in for UnityEngine.WWW and WWWForm: real HTTP requests; isDone turns true in a frame after the answer is in,
// and the response headers hold the status code under "STATUS", as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWWForm {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i) {
            AddField(fieldName, i.ToString());
        }

        public byte[] data {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable {
        internal static readonly HttpClient Client = new HttpClient();

        volatile bool mDone;
        readonly int mFrame = Time.frameCount;
        byte[] mBytes = new byte[0];

        public WWW(string url) : this(url, null, null) {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, null) {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
            this.url = url;
            responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Send(postData, headers);
        }

        async void Send(byte[] postData, Dictionary<string, string> headers) {
            try {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null) {
                    foreach (var h in headers) {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) {
                            contentType = h.Value;
                        } else {
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                if (postData != null) {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (var response = await Client.SendAsync(request).ConfigureAwait(false)) {
                    mBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) {
                        responseHeaders[h.Key] = string.Join(",", h.Value);
                    }
                    responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    if (!response.IsSuccessStatusCode) {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            } catch (Exception ex) {
                error = ex.Message;
            }
            mDone = true;
        }

        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public string error { get; private set; }

        // as Unity's, the answer is taken in by the frame loop: never in the frame that sent the request
        public bool isDone {
            get { return mDone && Time.frameCount > mFrame; }
        }

        public string text {
            get { return Encoding.UTF8.GetString(mBytes); }
        }

        public override bool keepWaiting {
            get { return !isDone; }
        }

        /// <summary>
        /// Spaces become %20 here, whereas Unity's EscapeURL writes them as a plus sign.
        /// </summary>
        public static string EscapeURL(string s) {
            return Uri.EscapeDataString(s);
        }

        /// <summary>
        /// This does nothing, so a request still running goes on to its end, whereas Unity's
        /// Dispose aborts the download.
        /// </summary>
        public void Dispose() {
        }
    }
}
