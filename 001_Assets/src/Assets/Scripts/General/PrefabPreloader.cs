using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A class that instantiates prefabs to load them into the cache for fast spawning
/// </summary>
public class PrefabPreloader : MonoBehaviour
{
    public GameObject[] preloads;
    public GameObject blackScreen;
    
	void Start ()
	{
	    StartCoroutine(PreloadAssets());
	}

    IEnumerator PreloadAssets()
    {
        blackScreen.SetActive(true);
        // Instantiating each prefab once loads its assets. The black screen hides the copies while
        // they exist.
        List<GameObject> instances = preloads.Select(p => Instantiate(p)).ToList();
        // Waits one frame so the copies are created before they are destroyed.
        yield return 0;
        foreach (var instance in instances)
        {
            Destroy(instance);
        }
        yield return 0;
        Destroy(blackScreen);
        Destroy(gameObject);
    }
}
