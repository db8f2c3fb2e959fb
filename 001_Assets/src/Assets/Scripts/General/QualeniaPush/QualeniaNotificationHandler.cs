/*
 * One notification handler among many. The manager asks handlers in descending priority and stops
 * at the first that returns true. A code delegate, if set, decides alone. Otherwise the inspector
 * listeners run and may clear the handled flag to pass the notification on.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class QualeniaNotificationHandler : MonoBehaviour
{
    [Serializable]
    public class NotificationEvent : UnityEvent<QualeniaNotification>
    {
    }

    public NotificationEvent OnReceive;
    public NotificationEvent OnClick;

    // Flag for whether or not the receive was handled
    [NonSerialized]
    public bool ReceiveHandled;

    // Flag for whether or not the click was handled
    [NonSerialized]
    public bool ClickHandled;

    // Priority for receiving and clicking messages
    public int priority;

    private Func<QualeniaNotification, bool> mReceiveHandler;
    public Func<QualeniaNotification, bool> ReceiveHandler
    {
        get { return mReceiveHandler; }
        set { mReceiveHandler = value; }
    }

    private Func<QualeniaNotification, bool> mClickHandler;
    public Func<QualeniaNotification, bool> ClickHandler
    {
        get { return mClickHandler; }
        set { mClickHandler = value; }
    }

    public virtual bool ReceiveNotification(QualeniaNotification notify)
    {
        if (mReceiveHandler != null)
        {
            return mReceiveHandler(notify);
        }

        // GetPersistentEventCount counts only listeners set in the inspector, so listeners added
        // at runtime with AddListener don't prevent this false return.
        if (OnReceive.GetPersistentEventCount() == 0)
        {
            return false;
        }

        // Set before invoking so a listener can reset it to false and let lower-priority handlers
        // try.
        ReceiveHandled = true;
        OnReceive.Invoke(notify);
        return ReceiveHandled;
    }

    public virtual bool ClickNotification(QualeniaNotification notify)
    {
        if (mClickHandler != null)
        {
            return mClickHandler(notify);
        }

        if (OnClick.GetPersistentEventCount() == 0)
        {
            return false;
        }

        ClickHandled = true;
        OnClick.Invoke(notify);
        return ClickHandled;
    }
}
