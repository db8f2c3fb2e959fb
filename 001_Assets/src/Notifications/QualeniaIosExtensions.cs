/*
 * Badge helper: on iPhone it logs the number and passes it to _SetApplicationIconBadgeNumber;
 * elsewhere it only logs that the call was ignored.
 */
using UnityEngine;

namespace qualenia.notifications {
    public class QualeniaIosExtensions {
        
        private static void _SetApplicationIconBadgeNumber(int num) {
        }

        public static void SetBadgeNumber(int num) {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                Debug.Log("iOS :SetBadgeNumber " + num);
                _SetApplicationIconBadgeNumber(num);   
            } else {
                Debug.Log("Ignoring SetBadgeNumber " + num);
            }
        }
        
    }
}
