// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP requests through the same client as WWW;
// the request is sent by SendWebRequest, and isDone turns true when the answer is in.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.Networking {
    public class UnityWebRequestAsyncOperation : AsyncOperation {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) {
            this.request = request;
        }

        public override bool isDone {
            get { return request.isDone; }
        }
    }

    public class UnityWebRequest {
        readonly string url;
        readonly HttpMethod method;
        readonly byte[] body;
        readonly string contentType;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        UnityWebRequestAsyncOperation mOperation;
        volatile bool mDone;

        UnityWebRequest(string url, HttpMethod method, byte[] body, string contentType) {
            this.url = url;
            this.method = method;
            this.body = body;
            this.contentType = contentType;
        }

        /// <summary>
        /// The content type is always url-encoded and the answer's body is dropped, where Unity
        /// takes the content type from the form's headers and keeps the body in a download handler.
        /// </summary>
        public static UnityWebRequest Post(string uri, WWWForm formData) {
            return new UnityWebRequest(uri, HttpMethod.Post, formData.data, "application/x-www-form-urlencoded");
        }

        public long responseCode { get; private set; }
        public string error { get; private set; }

        public bool isDone {
            get { return mDone; }
        }

        public void SetRequestHeader(string name, string value) {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // sends once; a coroutine may yield the operation to wait for the answer
        public UnityWebRequestAsyncOperation SendWebRequest() {
            // A second call returns the same operation, where Unity throws an
            // InvalidOperationException.
            if (mOperation == null) {
                mOperation = new UnityWebRequestAsyncOperation(this);
                Send();
            }
            return mOperation;
        }

        async void Send() {
            try {
                var request = new HttpRequestMessage(method, url);
                foreach (var h in headers) {
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (body != null) {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (var response = await WWW.Client.SendAsync(request).ConfigureAwait(false)) {
                    responseCode = (long)response.StatusCode;
                    if (!response.IsSuccessStatusCode) {
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            } catch (Exception ex) {
                error = ex.Message;
            }
            mDone = true;
        }
    }
}
