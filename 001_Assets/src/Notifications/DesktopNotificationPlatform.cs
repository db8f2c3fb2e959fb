/*
 * Desktop notification source that receives messages over a websocket. Start only stores the
 * manager. Login opens the socket to the URL urlGen returns at that moment, and Logout disposes
 * it. Each message must be a JSON object whose "message" is a string and whose "extra" is a string
 * holding a JSON object of string values. It becomes a notification passed to the manager.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using qualenia.websockets;

namespace qualenia.notifications {
    public class DesktopNotificationPlatform : INotificationPlatform {
        private QualeniaNotificationManager manager;
        private Func<string> urlGen;
        private IDisposable socket;

        public DesktopNotificationPlatform(Func<string> urlGen) {
            this.urlGen = urlGen;
        }

        private void OnWsMessage(string message) {
            Debug.Log("Received " + message);
            JObject o = JsonConvert.DeserializeObject<JObject>(message);
            var notify = new QualeniaNotification {
                message = o["message"].Value<string>(),
                userData = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(o["extra"].Value<string>())
            };
            manager.ReceiveNotification(notify);
        }

        public IEnumerator Start(QualeniaNotificationManager manager) {
            this.manager = manager;
            yield break;
        }

        public IEnumerator Login() {
            // Start must have run first, since manager is both the socket's owner and the message
            // target.
            socket = RtWebSocket.Connect(manager, urlGen.Invoke(), OnWsMessage);
            yield break;
        }

        public IEnumerator Logout() {
            if (socket != null) {
                socket.Dispose();
                socket = null;
            }
            yield break;
        }

        public IEnumerator MainLoop() {
            yield break;
        }
    }
}
