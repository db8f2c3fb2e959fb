/*
 * Supplies per-request settings for two kinds of web calls. Each PreCall adds the player's
 * secondary token to the outgoing headers, but only when one is set, and the game-server variant
 * can also redirect calls to an override host.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu]
public class WwwStarRealmsNotifySettings : WwwCallSettings
{
    public override void PreCall(WwwCall call, Dictionary<string, string> headers, string url)
    {
        if (!string.IsNullOrEmpty(OnlineInfoManager.Instance.SecondaryToken))
        {
            headers["token"] = OnlineInfoManager.Instance.SecondaryToken;
        }
    }
}

public class WwwStarRealmsSettings : WwwCallSettings
{
    public override string GetServerUrl()
    {
        // A present override host gets the https scheme put in front of it, and an absent one
        // falls back to the inherited server URL.
        return OnlineInfoManager.ServerOverride.Match(s => "https://" + s, () => base.GetServerUrl());
    }

    public override void PreCall(WwwCall call, Dictionary<string, string> headers, string url)
    {
        if (!string.IsNullOrEmpty (OnlineInfoManager.Instance.SecondaryToken))
        {
            headers["Auth"] = OnlineInfoManager.Instance.SecondaryToken;
            headers["coreversion"] = SrConfig.coreVersion.ToString();
            headers["uiversion"] = SrConfig.uiVersion.ToString();
        }
    }
}
