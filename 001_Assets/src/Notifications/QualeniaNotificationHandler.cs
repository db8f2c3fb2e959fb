/*
 * A scene component that answers notifications for the manager, which tries handlers from highest
 * priority down and stops at the first that returns true. For both receive and click, a delegate
 * assigned in code takes precedence. Otherwise the UnityEvent is invoked, but only when it has
 * listeners assigned in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace qualenia.notifications {
    public class QualeniaNotificationHandler : MonoBehaviour {
        [Serializable]
        public class NotificationEvent : UnityEvent<QualeniaNotification> { }

        public NotificationEvent OnReceive;
        public NotificationEvent OnClick;

        [NonSerialized] public bool ReceiveHandled = false;

        [NonSerialized] public bool ClickHandled = false;

        private Func<QualeniaNotification, bool> mReceiveHandler;

        private Func<QualeniaNotification, bool> mClickHandler;

        // larger == higher priority (processed first)
        public int priority;

        public Func<QualeniaNotification, bool> ReceiveHandler {
            get { return mReceiveHandler; }
            set { mReceiveHandler = value; }
        }

        public Func<QualeniaNotification, bool> ClickHandler {
            get { return mClickHandler; }
            set { mClickHandler = value; }
        }

        /// <summary>
        /// Inheritable method for receiving
        /// </summary>
        /// <param name="notify"></param>
        /// <returns>true if fully handled, false if not</returns>
        public virtual bool ReceiveNotification(QualeniaNotification notify) {
            // using lambda?
            if (ReceiveHandler != null) {
                return ReceiveHandler(notify);
            }

            // did not provide handler
            if (OnReceive.GetPersistentEventCount() == 0) {
                return false;
            }

            // Preset to true before invoking, so the notification counts as handled by default; a
            // listener can set ReceiveHandled to false to let lower-priority handlers see it.
            ReceiveHandled = true;
            OnReceive.Invoke(notify);

            return ReceiveHandled;
        }

        /// <summary>
        /// Inheritable method for clicking
        /// </summary>
        /// <param name="notify"></param>
        /// <returns></returns>
        public virtual bool ClickNotification(QualeniaNotification notify) {
            // using lambda?
            if (ClickHandler != null) {
                return ClickHandler(notify);
            }

            // did not provide handler
            if (OnClick.GetPersistentEventCount() == 0) {
                return false;
            }

            ClickHandled = true;
            OnClick.Invoke(notify);

            return ClickHandled;
        }
    }
}
