/*
 * Android push client. It registers its own game object with GcmManager on start and stores the
 * token passed to OnReceiveToken for PushClient.SubmitToken. It also turns JSON messages into
 * QualeniaNotification objects for the scene's notification manager.
 */
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using qualenia.notifications;

public class AndroidClient : PushClient
{
    public GcmManager gcm;
    string mToken;


    public void OnReceiveToken(string token)
    {
        QualeniaLogger.LogWarning("Your device token for notifications is [" + token + "]");
        // Until this runs, DeviceToken is null, so the base SubmitToken coroutine keeps waiting.
        mToken = token;
    }

    public void OnGcmMessage(string msg)
    {
        JObject jsonObject = JObject.Parse(msg);

        QualeniaNotificationManager notificationManager = GameObject.FindObjectOfType<QualeniaNotificationManager>();
        QualeniaNotification notificationReceived = new QualeniaNotification() { message= jsonObject["message"].ToString() };
        if(jsonObject.ContainsKey("extra"))
        {
            // The optional "extra" value is read as a string-to-string map and becomes the
            // notification's userData.
            notificationReceived.userData = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObject["extra"].ToString());
        }
        notificationManager.ReceiveNotification(notificationReceived);
    }

    public override void DeviceStart()
    {
        gcm.Register(gameObject);
    }

    public override string submitPlatform
    {
        get { return "android"; }
    }

    public override string DeviceToken
    {
        get { return mToken; }
    }
}
