/*
 * Central notification coordinator. StartNotifications stores a platform and runs its Start
 * coroutine, then its MainLoop. Login and Logout are held back until Start has finished. Incoming
 * and clicked notifications are offered to every QualeniaNotificationHandler in the scene in
 * descending priority until one returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;

namespace qualenia.notifications {
    public class QualeniaNotificationManager : MonoBehaviour {
        public QualeniaNotificationManager() {
        }

        private INotificationPlatform platform;

        private bool isStarted = false;

        public void StartNotifications(INotificationPlatform platform) {
            this.platform = platform;
            StartCoroutine(Startup());
        }

        private IEnumerator Startup() {
            isStarted = false;
            // isStarted stays false until the platform's Start completes; the Android platform,
            // for instance, waits here for its device token.
            yield return platform.Start(this);
            isStarted = true;
            StartCoroutine(platform.MainLoop());
        }

        public void Login() {
            StartCoroutine(WaitForStartup(() => {
                return platform.Login();
            }));
        }

        public void Logout() {
            StartCoroutine(WaitForStartup(() => {
                return platform.Logout();
            }));
        }

        /// <summary>
        /// Polls once a second, so a Login issued before startup runs up to a second after startup
        /// completes.
        /// </summary>
        private IEnumerator WaitForStartup(Func<IEnumerator> f) {
            while (!isStarted) {
                yield return new WaitForSeconds(1);
            }
            yield return StartCoroutine(f.Invoke());
        }

        public static void SetBadgeNumber(int num) {
            // Values of 0 or less become -1, e.g. 0 gives -1 while 3 stays 3.
            num = num <= 0 ? -1 : num;
            QualeniaIosExtensions.SetBadgeNumber(num);
        }

        private IEnumerable<QualeniaNotificationHandler> handlers {
            get {
                // Looked up on every access, so handlers added or removed at runtime take part;
                // OrderByDescending is stable, so equal priorities keep FindObjectsOfType order.
                var handlers = GameObject.FindObjectsOfType<QualeniaNotificationHandler>().ToList();
                return handlers.OrderByDescending(x => x.priority);
            }
        }

        public void ReceiveNotification(QualeniaNotification notify) {
            // The badge is applied before the empty-message check, so a notification without text
            // still updates it.
            if (notify.badgeNumber >= 0) {
                SetBadgeNumber(notify.badgeNumber);
            }

            if (string.IsNullOrEmpty(notify.message)) {
                Debug.Log("[ReceiveNotification] message is empty - skipping it");
                return;
            }

            foreach (var handler in handlers) {
                if (handler.ReceiveNotification(notify)) {
                    break;
                }
            }
        }

        public void ClickNotification(QualeniaNotification notify) {
            foreach (var handler in handlers) {
                if (handler.ClickNotification(notify)) {
                    break;
                }
            }
        }
    }
}
