/*
 * iOS notification platform whose coroutines each end at once without doing any work, and whose
 * DeviceToken is always null.
 */
using System.Collections;
using System.Collections.Generic;

namespace qualenia.notifications {
    public class IosNotificationPlatform : INotificationPlatform {
        public IosNotificationPlatform(INotificationServer server) {
        }

        public string DeviceToken => null;

        public IEnumerator Login() {
            yield break;
        }

        public IEnumerator Logout() {
            yield break;
        }

        public IEnumerator MainLoop() {
            yield break;
        }

        public IEnumerator Start(QualeniaNotificationManager manager) {
            yield break;
        }
    }
}
