using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;

/// <summary>
/// Singleton manager of QualeniaNotificationHandler. Receives all notification actions.
/// </summary>
public class QualeniaNotificationManager : MonoBehaviour
{
    public static void SetBadgeNumber(int num)
    {
        //no-op for desktop and android
        num = num <= 0 ? -1 : num;
    }

    /// <summary>
    /// All sorted notification handlers.
    /// </summary>
    /// <value>The handlers.</value>
    IEnumerable<QualeniaNotificationHandler> handlers
    {
        get
        {
            // Handlers are found fresh on every use, so ones added or removed at runtime are
            // included. Ties in priority keep the FindObjectsOfType order.
            List<QualeniaNotificationHandler> list = FindObjectsOfType<QualeniaNotificationHandler>().ToList();
            return list.OrderByDescending(x => x.priority);
        }
    }

    /// <summary>
    /// Receive notification from nofication handler
    /// </summary>
    /// <param name="notify"> Incoming message payload</param>
    public void ReceiveNotification(QualeniaNotification notify)
    {
        // The badge is updated even when the message is empty and the notification is then
        // skipped.
        if (notify.badgeNumber >= 0)
        {
            SetBadgeNumber(notify.badgeNumber);
        }

        // check for test pushes.
        if (string.IsNullOrEmpty(notify.message))
        {
            QualeniaLogger.Log("[ReceiveNotification] message is empty - skipping it");
            return;
        }

        // Highest priority first. The first handler that returns true stops the chain.
        foreach (QualeniaNotificationHandler handler in handlers)
        {
            bool result = handler.ReceiveNotification(notify);
            if (result) 
            {
                break;
            }
        }
        // Don't pay attention if nothing handled it.
    }

    /// <summary>
    /// Click notification from the notification handler
    /// </summary>
    /// <param name="notify">Nofification to click on</param>
    public void ClickNotification(QualeniaNotification notify)
    {
        // Clicks are not filtered on an empty message, unlike receives.
        foreach (QualeniaNotificationHandler handler in handlers)
        {
            bool result = handler.ClickNotification(notify);
            if (result) 
            {
                break;
            }
        }
    }
}
