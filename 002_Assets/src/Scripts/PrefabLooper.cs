/*
 * Keeps one prefab copy alive under this object while it is enabled. The copy is spawned on enable
 * and respawned in Update whenever it has been destroyed. It is destroyed on disable.
 */
using UnityEngine;

public class PrefabLooper : MonoBehaviour
{
    public GameObject prefab;
    private GameObject mInstance;

    public void OnEnable()
    {
        Spawn();
    }

    public void OnDisable()
    {
        if (mInstance != null)
        {
            Destroy(mInstance);
        }
        mInstance = null;
    }

    public void Spawn()
    {
        if (mInstance == null)
        {
            mInstance = Instantiate(prefab, transform.position, transform.rotation);
            // Parenting makes the copy follow this object's transform.
            mInstance.transform.parent = transform;
        }
    }

    public void Update()
    {
        // Unity's null check is also true for destroyed objects, so a copy destroyed elsewhere is
        // replaced on the next frame.
        if (mInstance == null)
        {
            Spawn();
        }
    }
}
