/*
 * UI alert that, when clicked, passes its notification to the manager, which offers it to handlers
 * by descending priority.
 */
using TMPro;
using UnityEngine;
using qualenia.notifications;

/// <summary>
/// Simple notification alert handler.
/// </summary>
public class QualeniaNotificationAlert : MonoBehaviour
{
    public TextMeshProUGUI text;
    public QualeniaNotification notification;
    public QualeniaNotificationManager manager;
    public UiNavManager navManager;

    public void OnClick()
    {
        manager.ClickNotification(notification);
    }
}
