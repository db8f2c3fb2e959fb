/*
 * Factory that wraps its arguments in a new WebsocketReader and returns it as an IDisposable;
 * pingTime defaults to 15.
 */
using System;
using UnityEngine;

namespace qualenia.websockets {
    public class RtWebSocket {
        public static IDisposable Connect(MonoBehaviour owner, string url, Action<string> observer, float pingTime = 15) {
            return new WebsocketReader(owner, url, observer, pingTime);
        }
    }
}
