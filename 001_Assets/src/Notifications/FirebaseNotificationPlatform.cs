/*
 * Android notification source that talks to a Java bridge class through Unity's JNI wrappers.
 * Start initialises the bridge with the current activity and polls once a second until the bridge
 * reports a device token. After that, MainLoop polls the bridge's message queue, and Login and
 * Logout pass the token to the server. The manager runs Start before MainLoop, Login and Logout,
 * so deviceToken is set by the time they use it.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace qualenia.notifications {
    public class FirebaseNotificationPlatform : INotificationPlatform {
        private QualeniaNotificationManager manager;
        private AndroidJavaClass firebaseBridge;
        private INotificationServer server;
        private String deviceToken;

        public FirebaseNotificationPlatform(INotificationServer server) {
            this.server = server;
        }

        public string DeviceToken => deviceToken;

        public IEnumerator Login() {
            // Sends the token saved by the previous login (empty if none) with the current one;
            // the current token is saved only after the server coroutine finishes.
            var oldToken = PlayerPrefs.GetString("ios.devicetoken");
            yield return server.Login(oldToken, deviceToken);

            PlayerPrefs.SetString("ios.devicetoken", deviceToken);
            PlayerPrefs.Save();
        }

        public IEnumerator Logout() {
            yield return server.Logout(deviceToken);
        }


        public IEnumerator MainLoop() {
            while (true) {
                var msg = firebaseBridge.CallStatic<AndroidJavaObject>("dequeueMessage");
                var body = msg.Call<string>("getMessage");
                // A non-empty body is delivered and the queue is checked again next frame; an
                // empty body slows polling to every half second.
                if (body.Length > 0) {
                    var notify = new QualeniaNotification {
                        message = body
                    };
                    var extra = msg.Call<string>("getExtra");
                    // extra is optional; when present it must be a JSON object of string values.
                    if (extra.Length > 0) {
                        notify.userData =
                            JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(extra);
                    }

                    manager.ReceiveNotification(notify);
                    yield return null;
                } else {
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        public IEnumerator Start(QualeniaNotificationManager manager) {
            this.manager = manager;
            var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var ctx = jc.GetStatic<AndroidJavaObject>("currentActivity");

            firebaseBridge = new AndroidJavaClass("com.belvaro.FirebaseBridge");
            firebaseBridge.CallStatic("initialize", ctx);
            while (true) {
                deviceToken = firebaseBridge.CallStatic<string>("getDeviceToken");
                if (deviceToken != null) {
                    break;
                }

                yield return new WaitForSeconds(1);
            }

            Debug.Log("Your device token for notifications is [" + deviceToken + "]");
        }
    }
}
