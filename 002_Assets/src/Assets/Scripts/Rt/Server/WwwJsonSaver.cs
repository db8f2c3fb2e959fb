/*
 * Sends a dictionary to a server as JSON through a short-lived prefab instance. The static entry
 * point loads the prefab from Resources, instantiates it and passes the dictionary to its
 * WwwJsonSaver component. That component builds the request with its WwwCall and runs it in a
 * coroutine. When the request finishes, whether it succeeded or failed, the instance destroys its
 * own GameObject. Start keeps the instance alive across scene loads until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.belvaro;

public class WwwJsonSaver : MonoBehaviour {

	public WwwCall wwwSaveCall;

    public static void SaveJsonOnServer(Dictionary<string, object> jsoncall)
    {
        
        // Resources.Load returns null when no prefab has this name, so the data is dropped after
        // logging.
        GameObject gameObjWwwJsonSaverPrefab = Resources.Load<GameObject>("WwwJsonSaverPrefab");
        if (gameObjWwwJsonSaverPrefab == null)
        {
            QualeniaLogger.LogError("[WwwJsonSaver] [SaveJsonOnServer] Cannot find prefab by name 'WwwJsonSaverPrefab'");
            return;
        }


        GameObject pInstance = (GameObject)GameObject.Instantiate(gameObjWwwJsonSaverPrefab);
        WwwJsonSaver wwwJsonSaver = pInstance.GetComponent<WwwJsonSaver>();
        if (wwwJsonSaver != null)
        {
            wwwJsonSaver.SaveJson(jsoncall);
        }
        else
        { 
            QualeniaLogger.LogError("[WwwJsonSaver] [SaveJsonOnServer] Cannot find component 'WwwJsonSaver' " +
                                                        "on '" + pInstance.name + "' GameObject");
        }

    }

    public void SaveJson(Dictionary<string, object> jsoncall)
    {
        WwwRun runWww = new WwwRun(wwwSaveCall.GenerateJson(jsoncall));
        StartCoroutine(Call(runWww));
    }

    IEnumerator Call(WwwRun wwwRun)
    {
        // The coroutine waits here until the request completes, and only then reads its result.
        yield return wwwSaveCall.RunWww(wwwRun);

        QualeniaLogger.Log("[WwwJsonSaver] [Call] www.text = " + wwwRun.TextOrError);
        string errorMessage = "Error: ";

        if (wwwRun.IsGood)
        {
            Done();
            yield break;
        }

        errorMessage += wwwRun.TextOrError;
        QualeniaLogger.LogError("[WwwJsonSaver] [Call] An error has occurred: " + errorMessage);
        Done();
    }

    private void Done()
    {
        GameObject.Destroy(this.gameObject);
    }

    void Start () 
    {
        // Without this call, a scene change would destroy the object and stop the coroutine while
        // the request is still pending.
        DontDestroyOnLoad(gameObject);
    }
}
