/*
 * Picks the notification platform from the runtime platform and starts it on the manager. iPhone
 * and Android get a server client posting to mobileUrl tagged "ios" or "android", with mobileMod
 * applied to each request. Any other platform, the editor included, uses the websocket platform
 * with desktopUrl.
 */
using System;
using qualenia.diag;

namespace qualenia.notifications {
    public static class NotificationsExtensions {
        public static void StandardInitialize(this QualeniaNotificationManager manager, string mobileUrl, Action<UnityEngine.Networking.UnityWebRequest> mobileMod, Func<string> desktopUrl) {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                manager.StartNotifications(new IosNotificationPlatform(new QualeniaNotificationServer(mobileUrl, "ios", mobileMod)));
            } else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
                manager.StartNotifications(new FirebaseNotificationPlatform(new QualeniaNotificationServer(mobileUrl, "android", mobileMod)));
            } else {
                manager.StartNotifications(new DesktopNotificationPlatform(desktopUrl));
            }
        }
    }
}
