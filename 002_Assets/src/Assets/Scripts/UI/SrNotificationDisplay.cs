/*
 * Ties the notification manager to login state and displays incoming notifications. The first
 * login sets up the manager with a mobile registration URL, a hook that adds the auth header to
 * requests, and a function that builds the standalone socket URL. Later logins only log back in,
 * and every logout logs out. Alerts flagged as popups fill a popup panel. Other alerts are pushed
 * as animated text that names HandleNotificationClick as its click target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using qualenia.notifications;
using com.belvaro;

public class SrNotificationDisplay : QualeniaNotificationHandler
{
    public GuiAnimatedTextPusher textPusher;
    public GameObject popup;
    public TextMeshProUGUI popupContents;

    public QualeniaNotificationManager notificationManager;

    private bool initialized = false;

    [HeaderAttribute("Mobile register WWW")]
    [SerializeField]
    private WwwCallSettings wwwCallSettings;

    [SerializeField]
    private string endpointMobile;

    // Desktop
    [HeaderAttribute("Standalone Socket connection")]
    [SerializeField]
    private WwwCallSettings websocketSettings;

    [SerializeField]
    private string endpointStandalone;



    [SerializeField]
    private string channelStandalone;
    [SerializeField]
    private string channelStandaloneDev;

    public void Start()
    {
        OnlineInfoManager.Instance.OnLogin.AddListener(() =>
        {
            // The flag makes setup run once per component; later logins reuse the configured
            // manager.
            if (!initialized)
            {
                InitializeNotifications();
            }
            else
            {
                notificationManager.Login();
            }
        });
        OnlineInfoManager.Instance.OnLogout.AddListener(() =>
        {
            notificationManager.Logout();
        });
    }

    private void InitializeNotifications()
    {
        notificationManager.StandardInitialize(wwwCallSettings.GetServerUrl() + endpointMobile,
             (request) =>
             {
                 // Reads the token when the hook is invoked, not when it is registered.
                 request.SetRequestHeader("Auth", OnlineInfoManager.Instance.SecondaryToken);
             },
             () =>
             {
                 // Runs only when the manager calls it, so it uses the token and build type
                 // current at that moment. The token is URL-escaped but the channel name is not.
                 string path = AddParamToUrl(websocketSettings.GetServerUrl() + endpointStandalone, "channel="
                     + (PlatformSpecificObject.IsDevBuild ? channelStandaloneDev : channelStandalone));
                 return AddParamToUrl(path, "token=" + WWW.EscapeURL(OnlineInfoManager.Instance.SecondaryToken) );
             });
        initialized = true;

        notificationManager.Login();
    }

    public string AddParamToUrl(string url, string param)
    {
        // Looks for '?' past the first character. For example, "host/ws" gets "?channel=x", and
        // the second call then sees the '?' and appends "&token=...".
        if (url.IndexOf('?') > 0)
        {
            url += "&";
        }
        else
        {
            url += "?";
        }
        url += param;
        return url;
    }
    
    public override bool ReceiveNotification(QualeniaNotification notify)
    {
        if (notify.ShowAlert)
        {
            bool isPopup = false;
            // Treated as a popup only when the user data value is "true" in any letter case; a
            // missing or different value falls back to animated text.
            if (notify.GetUserData("IsPopup") != null && notify.GetUserData("IsPopup").ToLower() == "true")
            {
                isPopup = true;
            }

            if (isPopup)
            {
                ShowPopup(notify.message);
            }
            else
            {
                AnimatedTextMessage msg = new AnimatedTextMessage
                {
                    message = notify.message,
                    target = this.gameObject,
                    targetMessage = "HandleNotificationClick",
                    targetParam = notify
                };

                textPusher.PushMessage(msg);
            }
        }
        // Base handling runs for every notification, shown or not, and its result is what is
        // returned.
        return base.ReceiveNotification(notify);
    }

    /// <summary>
    /// Named as a string in each animated message's targetMessage, with the notification as its
    /// parameter, so a rename must update that string.
    /// </summary>
    private void HandleNotificationClick(QualeniaNotification notify)
    {
        QualeniaLogger.Log("Notification clicked:"+notify.message);
        FindObjectOfType<QualeniaNotificationManager>().ClickNotification(notify);
    }


    public void ShowPopup(string message)
    {
        popup.SetActive(true);
        popupContents.text = message;
    }
    public void ClosePopup()
    {
        popup.SetActive(false);
    }


    /// <summary>
    /// Waits one frame at a time until the navigation manager unlocks, then pushes the screen.
    /// </summary>
    IEnumerator PushScreenOnTransitionEnd(UiNavManager navManager, string screen)
    {
        while (navManager.IsLocked())
        {
            yield return null;
        }
        navManager.PushScreen(screen);
    }
}
