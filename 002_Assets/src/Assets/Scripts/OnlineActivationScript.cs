/*
 * Activates the device online by running OnlineInfoManager's activation request through
 * PerformNetworkScript. On success it syncs the purchase list that the server returns into
 * Registration.
 */
using com.belvaro;
using UnityEngine;
using System.Runtime.CompilerServices;

public class OnlineActivationScript : StartMenuScreen 
{
	public void Start()
	{
		base.Start ();
	}

	public void PerformDeviceActivation()
	{
		ActivateDevice();
	}

	public void ActivateDevice()
	{
		string infoString = AppUtils.DeviceInfo;
		
		WWW www = OnlineInfoManager.Instance.getActivateDeviceWww();
		
		PerformNetworkScript.Init ("Device Activation", "Activating device...", www, delegate(PerformNetworkScript script, string wtext) {
			QualeniaLogger.Log("wtext=" + wtext);
			// The response must be a JSON string array. An empty array ends with a message instead
			// of a sync.
			string[] purchases = Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(wtext);
			if (purchases.Length == 0)
			{
				return "m:No purchases found";
			}
			Registration.Instance.SyncPurchases(purchases);

			return "b:2";
		});
		LoadMenu("PerformNetworkScreen");
	}

}
