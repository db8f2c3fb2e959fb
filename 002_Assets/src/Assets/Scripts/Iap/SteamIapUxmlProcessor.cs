/*
 * Copies the element's `inittxnurl` attribute onto the game object's `SteamIapButton` as its init
 * URL.
 */
using System.Xml;
using UnityEngine;
using qualenia.uxml;
using static qualenia.uxml.Uxml;

public class SteamIapUxmlProcessor : UxmlCustomProcessor
{
    public override void ProcessElement(UxmlContext ctx, GameObject go, XmlElement xe)
    {
        WithComponent<SteamIapButton>(go, (b) =>
        {
            b.InitTxnUrl = GetAttr(xe, "inittxnurl");
        });
    }
}
