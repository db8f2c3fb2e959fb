/*
 * Holds only the profile screen's actions. SyncPurchases queues a purchase-restore request whose
 * callback always reports success, then opens PerformNetworkScreen. ManageAccount opens the
 * account URL, and Logout signs out and then calls Pop(2).
 */
using com.belvaro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;

public class UserProfileScreenUxml : ScreenHelper
{
    public WwwCall getPurchasesCall;
	
    /// <summary>
    /// Declared with new to hide the base Start and Update; each one only forwards to the base.
    /// </summary>
    public new void Start()
    {
        base.Start ();
    }

    public new void Update ()
    {
        base.Update ();
    }

    public void SyncPurchases ()
    {
        var www = new WwwRun (getPurchasesCall.Generate ());
        PerformNetworkScript.Init ("User profile", "Restoring purchases...", www, this.getPurchasesCall, (result, response) =>
        {
            return PerformNetworkScript.NETWORK_SUCCESS;
        }, true);
        LoadMenu ("PerformNetworkScreen");
    }

    public void ManageAccount ()
    {
        Application.OpenURL (OnlineInfoManager.Instance.getManageAccountUrl ());
    }

    public void Logout ()
    {
        OnlineInfoManager.Instance.Logout ();
        this.Pop (2);
    }
}
