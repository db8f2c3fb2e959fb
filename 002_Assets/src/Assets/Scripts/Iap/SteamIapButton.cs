/*
 * Runs one Steam microtransaction as a coroutine. It blocks the UI, disables the EventSystem,
 * registers a Steamworks authorization callback, and posts to the init URL. It then waits for the
 * callback whose order id matches the server's reply and, if authorized, posts to the finalize URL
 * the server returned. The callback and the coroutine share `_steamCallbackResult` and
 * `_steamCallbackOrderId`. `ShowError` ends every path by restoring input and showing the OK
 * button, whose handler `OkButtonPressed` removes the blocker and reloads the browser.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using qualenia.uxml;

public class SteamIapButton : MonoBehaviour
{
    public string InitTxnUrl;
    public WwwCallSettings callSettings;
    /// <summary>
    /// Created fresh on each purchase and disposed on every exit path of `PurchaseCoroutine`, so
    /// authorization responses are only recorded while a purchase is running.
    /// </summary>
    private Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t> _steamCallback;
    private bool _steamCallbackResult;
    private string _steamCallbackOrderId;
    public UxmlBrowser browser;

    public GameObject UiBlocker;
    public TextMeshProUGUI SteamMessage;
    public Button OkButton;

    public void StartPurchase()
    {
        StartCoroutine(PurchaseCoroutine());
    }
    /// <summary>
    /// A request error takes precedence over the body. Otherwise the body is deserialized, and any
    /// Json.NET exception is returned as a raised `Exceptional` rather than thrown, so callers only
    /// check `IsException`.
    /// </summary>
    private static qualenia.Functional.Exceptional<T> ParseJson<T>(WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            return qualenia.Functional.Exceptional<T>.Raise(new Exception(www.error));
        }
        try
        {
            var val = JsonConvert.DeserializeObject<T>(www.text);
            return qualenia.Functional.Exceptional.With(val);
        }
        catch (Exception ex)
        {
            return qualenia.Functional.Exceptional<T>.Raise(ex);
        }
    }

    public IEnumerator PurchaseCoroutine()
    {
        UiBlocker.SetActive(true);
        SteamMessage.text = "Steam transaction in progress...";
        OkButton.gameObject.SetActive(false);

        var es = FindObjectOfType<EventSystem>();
        es.enabled = false;

        // Cleared before the callback is registered, so an order id left from an earlier purchase
        // cannot satisfy the wait loop below.
        _steamCallbackResult = false;
        _steamCallbackOrderId = null;
        _steamCallback = Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t>.Create(SteamCallback);

        WWW initwww = callSettings.Post(InitTxnUrl);
        yield return initwww;
        var res = ParseJson<SteamInitTxnServerResponse>(initwww);
        if (res.IsException)
        {
            _steamCallback.Dispose();
            ShowError(res.Exception.Message);
            yield break;
        }

        // Polls once per frame. Callbacks for other order ids overwrite the shared fields but do
        // not end the loop. The id is compared as a string because `SteamCallback` stores
        // `m_ulOrderID.ToString()`.
        while (_steamCallbackOrderId != res.Value.OrderId)
        {
            yield return null;
        }

        if (!_steamCallbackResult)
        {
            _steamCallback.Dispose();
            ShowError("Steam did not authorize the transaction");
            yield break;
        }

        WWW finalwww = callSettings.Post(res.Value.FinalizeTxnUrl);
        yield return finalwww;
        var finalres = ParseJson<SteamFinalizeTxnServerResponse>(finalwww);
        // A response that parses but reports `SteamError` is turned into a raised exception
        // carrying the Steam error text, so it takes the same error path as a network or parse
        // failure.
        if (!finalres.IsException && finalres.Value.Result == ServerResponseStatus.SteamError)
        {
            finalres = qualenia.Functional.Exceptional<SteamFinalizeTxnServerResponse>.Raise(new Exception(finalres.Value.SteamError));
        }

        if (finalres.IsException)
        {
            _steamCallback.Dispose();
            ShowError(finalres.Exception.Message);
            yield break;
        }

        // Passing null skips the message and logging, but still re-enables the EventSystem and
        // shows the OK button.
        ShowError(null);

        SteamMessage.text = "Transaction Successful";
        _steamCallback.Dispose();
    }

    /// <summary>
    /// This is the only place the coroutine re-enables the EventSystem and shows the OK button.
    /// Every finished purchase, failed or not, must go through it or the blocker stays up.
    /// </summary>
    void ShowError(string err)
    {
        if (err != null)
        {
            SteamMessage.text = err;
            Debug.LogError(err);
            com.belvaro.QualeniaLogger.LogError(err);
        }

        var es = FindObjectOfType<EventSystem>();
        es.enabled = true;
        OkButton.gameObject.SetActive(true);
    }

    public void OkButtonPressed()
    {
        UiBlocker.SetActive(false);

        // reload the ui, possibly reflecting a change in currency
        browser.RefreshUrl();
    }

    /// <summary>
    /// Runs when Steamworks dispatches the authorization response. A nonzero `m_bAuthorized` counts
    /// as authorized.
    /// </summary>
    public void SteamCallback(Steamworks.MicroTxnAuthorizationResponse_t response)
    {
        _steamCallbackOrderId = response.m_ulOrderID.ToString();
        _steamCallbackResult = response.m_bAuthorized != 0;
    }
}
