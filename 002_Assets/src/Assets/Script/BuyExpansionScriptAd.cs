/*
 * Inspector-serializable set of UI references that display one expansion ad.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class BuyExpansionScriptAd
{
	public TextMeshProUGUI header;
	public Image graphic;
	public AspectRatioFitter fitter;
	public TextMeshProUGUI text;
}
