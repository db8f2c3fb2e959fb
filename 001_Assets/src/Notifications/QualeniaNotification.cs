/*
 * A received notification. The manager applies badgeNumber only when it is 0 or more, so -1 leaves
 * the badge alone; GetUserData returns null for a missing key.
 */
using System.Collections;

namespace qualenia.notifications {
    public class QualeniaNotification {
        public string message;

        public IDictionary userData;

        public int badgeNumber = -1;

        public bool ShowAlert = true;

        public string GetUserData(string key) {
            if (userData != null && userData.Contains(key)) {
                return userData[key].ToString();
            }
            return null;
        }
    }
}
