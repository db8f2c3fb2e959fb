/*
 * Desktop push client that gets notifications over a WebSocket instead of submitting a device
 * token. SubmitToken attaches the socket handlers and connects to the dev or prod URL. Each
 * message is parsed into a ServiceBusNotification and held in a field. The next Update converts it
 * into a QualeniaNotification for the scene's notification manager. LogOut and application quit
 * shut the socket down.
 */
using com.belvaro;
using com.belvaro.rtnetwork;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using qualenia.notifications;

public class DesktopClient : PushClient
{
    public WebSocketUnity wsUnity;
    public WwwCall wwwProdCall;
    public WwwCall wwwDevCall;
    public UnityEvent onWsConnect;
    public UnityEvent onWsError;
    public float connectionTimeOut = 10;

    private int _messagesReceived;
    private ServiceBusNotification _notificationReceived;

    public override System.Collections.IEnumerator SubmitToken()
    { 
        if (wsUnity == null)
        {
            QualeniaLogger.LogError("[SubmitToken] wsUnity is null");
            yield break;
        }

        // Removing before adding keeps each handler attached once, even when SubmitToken runs on
        // every login.
        wsUnity.onOpenEvent -= OnWsOpen;
        wsUnity.onMessageEvent -= OnWsMessage;
        wsUnity.onErrorEvent -= OnWsError;
        wsUnity.onOpenEvent += OnWsOpen;
        wsUnity.onMessageEvent += OnWsMessage;
        wsUnity.onErrorEvent += OnWsError;

        // Unlike the base coroutine, this posts no token to the server, and DeviceToken is always
        // empty here.
        StartConnection();
    }

    public override void LogOut()
    {
        if (wsUnity != null)
        {
            // Reconnects are turned off before OnDisable. The base unregister call is not made for
            // desktop.
            wsUnity.allowReconnects = false;
            wsUnity.OnDisable();
        }
    }

    public override void DeviceStart()
    {
        if (wsUnity == null) {
            // Falls back to a WebSocketUnity on the same object when none is assigned in the
            // inspector.
            wsUnity = gameObject.GetComponent<WebSocketUnity>();
        }
    }

    public override string submitPlatform
    {
        get { return "desktop";  }
    }

    public override string DeviceToken
    {
        get { return string.Empty;  }
    }

    void StartConnection()
    {
        string url = PlatformSpecificObject.IsDevBuild ? wwwDevCall.BuildUrl() : wwwProdCall.BuildUrl();
        wsUnity.Connect(url, true);
    }

    private void OnWsOpen(object sender, System.EventArgs args)
    {
        QualeniaLogger.Log("[DesktopClient] Connection is OPENED");
        _messagesReceived++;
        onWsConnect.Invoke();
    }

    private void OnWsMessage(object sender, System.EventArgs e)
    {
        _messagesReceived++;

        MessageEventArgs eventArg = (MessageEventArgs)e;
        QualeniaLogger.Log("[DesktopClient] Message: " + eventArg.Data);
        var notify = new ServiceBusNotification();

        var o = JObject.Parse(eventArg.Data);
        // Expects "userid" as an integer and "message" and "extra" as strings. The extra text
        // stays raw in Payload under the "extra" key until Update deserializes it.
        notify.PlayerId = o["userid"].Value<int>().ToString();
        notify.Message = o["message"].Value<string>();
        string extraData = o["extra"].Value<string>();
        notify.Payload = new Dictionary<string, string>();
        notify.Payload.Add("extra", extraData);

        NotificationReceived(notify);
        onWsConnect.Invoke();
    }

    private void OnWsError(object sender, System.EventArgs e)
    {
        ErrorEventArgs eventArg = (ErrorEventArgs)e;
        // The exception detail is logged only when one is attached; onWsError fires either way.
        if (eventArg is ErrorEventArgs && eventArg.Exception is System.Exception)
        {
            QualeniaLogger.LogWarning("[DesktopClient] [OnWsError] " + eventArg.Exception.Message + ":" + eventArg.Message);
        }

        onWsError.Invoke();
    }

    private void NotificationReceived(ServiceBusNotification notification)
    {
        // Only one notification is held, so if several messages arrive between frames, only the
        // last is delivered.
        _notificationReceived = notification;
        QualeniaLogger.Log("Notification received: {0}", notification.Message);
    }

    private void Update()
    {
        if(_notificationReceived != null)
        {
            QualeniaNotificationManager notificationManager = GameObject.FindObjectOfType<QualeniaNotificationManager>();
            QualeniaNotification notificationReceived = new QualeniaNotification() { message = _notificationReceived.Message };
            // A missing or null extra leaves userData null, so GetUserData returns null for every
            // key.
            if (_notificationReceived.Payload.ContainsKey("extra") && _notificationReceived.Payload["extra"] != null)
            {
                notificationReceived.userData = JsonConvert.DeserializeObject<Dictionary<string, string>>(_notificationReceived.Payload["extra"]);
            }
            notificationManager.ReceiveNotification(notificationReceived);
            // Clearing the field makes each stored notification go out only once.
            _notificationReceived = null;
        }
    }

    private void OnApplicationQuit()
    {
        if (wsUnity != null)
        {
            wsUnity.OnDisable();
        }
    }
}
