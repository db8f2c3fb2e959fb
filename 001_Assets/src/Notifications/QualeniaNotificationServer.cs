/*
 * HTTP client that registers and unregisters a device token by posting olddevicetoken,
 * newdevicetoken and deviceplatform fields to one URL. Login sends the previous and current
 * tokens, and Logout sends the token as old with an empty new one. wwwMod is called on each
 * request before sending, so it must not be null. The outcome is only logged.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace qualenia.notifications {
    public class QualeniaNotificationServer : INotificationServer {
        private String url;
        private String submitPlatform;
        private Action<UnityWebRequest> wwwMod;

        public QualeniaNotificationServer(string url, string submitPlatform, Action<UnityWebRequest> wwwMod) {
            this.url = url;
            this.submitPlatform = submitPlatform;
            this.wwwMod = wwwMod;
        }

        public IEnumerator Login(string oldToken, string newToken) {
            var formData = new WWWForm();
            // A null old token is sent as an empty string.
            formData.AddField("olddevicetoken", oldToken ?? string.Empty);
            formData.AddField("newdevicetoken", newToken);
            formData.AddField("deviceplatform", submitPlatform);
            var www = UnityWebRequest.Post(url, formData);
            wwwMod(www);
            yield return www.SendWebRequest();
            Debug.Log("POST " + Encoding.UTF8.GetString(formData.data) + " error:" + www.error);
        }

        public IEnumerator Logout(string deviceToken) {
            var formData = new WWWForm();
            formData.AddField("olddevicetoken", deviceToken);
            formData.AddField("newdevicetoken", string.Empty);
            formData.AddField("deviceplatform", submitPlatform);
            var www = UnityWebRequest.Post(url, formData);
            wwwMod(www);
            yield return www.SendWebRequest();
            Debug.Log("POST " + Encoding.UTF8.GetString(formData.data) + " error:" + www.error + " response:" + www.responseCode);
        }
    }
}
