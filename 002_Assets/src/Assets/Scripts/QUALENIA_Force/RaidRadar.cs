/*
 * Acts as a desktop push client with no device token: submitting the token instead points a
 * websocket at a raid URL chosen by build type and connects it.
 */
using com.belvaro;
using System.Collections;
using UnityEngine;

public class RaidRadar : PushClient
{
    public RtWebsocket2 wsRaids;

    public WwwCall wwwRaidProdCall;
    public WwwCall wwwRaidDevCall;

    public float connectionTimeOut = 10f;

    public override string submitPlatform
    {
        get
        {
            return "desktop";
        }
    }

    public override string DeviceToken
    {
        get
        {
            return string.Empty;
        }
    }

    public override void DeviceStart()
    {
        if (wsRaids == null)
        {
            // Only fills an unassigned socket from the same GameObject.
            wsRaids = gameObject.GetComponent<RtWebsocket2>();
        }
    }

    public override IEnumerator SubmitToken()
    {
        if (wsRaids == null)
        {
            QualeniaLogger.LogError("[SubmitToken] wsRaids is null");
            yield break;
        }
        // The connection is started synchronously on the coroutine's first step, and nothing
        // yields to wait for it.
        StartConnection();
    }

    private void StartConnection()
    {
        string url = PlatformSpecificObject.IsDevBuild ? wwwRaidDevCall.BuildUrl() : wwwRaidProdCall.BuildUrl();
        wsRaids.url = url;
        wsRaids.Connect();
    }

}
