/*
 * Sends event and trace JSON payloads to a server through a short-lived Unity object. The static
 * entry points load a prefab from Resources, instantiate a new copy and hand the dictionary to it.
 * That copy builds the request body with the matching WwwCall and runs the request in a coroutine.
 * When the request finishes, whether it succeeded or not, the copy destroys its own GameObject, so
 * each send uses its own instance. Start marks the instance to survive scene loads, so its
 * coroutine keeps running across a scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using com.belvaro;

public class WwwJsonSaver : MonoBehaviour
{
    private const string PrefabName = "WwwJsonSaverPrefab";

    /// <summary>
    /// Request settings for event payloads. They must be set on the prefab, because SaveEventJson
    /// dereferences this field without a check.
    /// </summary>
    public WwwCall wwwEventSaveCall;
    public WwwCall wwwTraceSaveCall;

    /// <summary>
    /// When no stack trace is given, the current one is captured. The message and trace are then
    /// joined into one string, and the source goes under properties.method, for example
    /// {"message":"M:x | ST:...","properties":{"method":"Update"}}.
    /// </summary>
    public static void SaveTraceOnServer(string message, string stackTrace, string source)
    {
        if (string.IsNullOrEmpty(stackTrace))
        {
            stackTrace = StackTraceUtility.ExtractStackTrace();
        }

        string messageToSend = string.Format("M:{0} | ST:{1}", message, stackTrace);

        QualeniaLogger.LogWarning(string.Format("[WwwJsonSaver] [SaveTraceOnServer] messageToSend: '{0}', source: '{1}'", messageToSend, source));

        var properties = new Dictionary<string, object> { { "method", source } };
        var jsonCall = new Dictionary<string, object> { { "message", messageToSend }, { "properties", properties } };
        SaveTraceJsonOnServer(jsonCall);
    }

    public static void SaveEventJsonOnServer(Dictionary<string, object> jsoncall)
    {
        var saver = GetJsonSaver();
        if (saver != null)
        {
            saver.SaveEventJson(jsoncall);
        }else
        {
            QualeniaLogger.LogError("[WwwJsonSaver] [SaveEventJsonOnServer] Cannot find component 'WwwJsonSaver' on GameObject");
        }
    }

    public static void SaveTraceJsonOnServer(Dictionary<string, object> jsoncall)
    {
        var saver = GetJsonSaver();
        if (saver != null)
        {
            saver.SaveTraceJson(jsoncall);
        }
        else
        {
            QualeniaLogger.LogError("[WwwJsonSaver] [SaveTraceJsonOnServer] Cannot find component 'WwwJsonSaver' on GameObject");
        }
    }

    /// <summary>
    /// Instantiates a fresh copy on every call instead of reusing one. Returns null when the prefab
    /// is missing or has no WwwJsonSaver component.
    /// </summary>
    private static WwwJsonSaver GetJsonSaver()
    {
        GameObject prefab = Resources.Load<GameObject>(PrefabName);
        if (prefab == null)
        {
            QualeniaLogger.LogError(string.Format("[WwwJsonSaver] [GetJsonSaver] Cannot find prefab by name '{0}'", PrefabName));
            return null;
        }

        GameObject jsonSaverGameObject = UnityEngine.Object.Instantiate(prefab);
        return jsonSaverGameObject.GetComponent<WwwJsonSaver>();
    }

    public void SaveEventJson(Dictionary<string, object> jsoncall)
    {
       WwwRun wwwRun = new WwwRun(wwwEventSaveCall.GenerateJson(jsoncall, null));
       StartCoroutine(Call(wwwRun, wwwEventSaveCall));
    }

    public void SaveTraceJson(Dictionary<string, object> jsoncall)
    {
        WwwRun wwwRun = new WwwRun(wwwTraceSaveCall.GenerateJson(jsoncall, null));
        StartCoroutine(Call(wwwRun, wwwTraceSaveCall));
    }



    /// <summary>
    /// Waits for RunWww to complete, then logs the response text or the error and destroys the
    /// object in both branches.
    /// </summary>
    private IEnumerator Call(WwwRun wwwRun, WwwCall call)
    {
        yield return call.RunWww(wwwRun);

        QualeniaLogger.Log("[WwwJsonSaver] [Call] www.text = " + wwwRun.TextOrError);
        string errorMessage = "Error: ";

        if (wwwRun.IsGood)
        {
            Done();
        }
        else
        {
            errorMessage += wwwRun.TextOrError;
            QualeniaLogger.LogError("[WwwJsonSaver] [Call] An error has occurred: " + errorMessage);
            Done();
        }
    }

    void Done()
    {
        Destroy(gameObject);
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
