using UnityEngine;

/// <summary>
/// Manages instantination of prefabs for the small amount of time when they are enabled for player. The prefab is created
/// on demand; this can also be made to create on enable.
/// </summary>
public class PrefabManager : MonoBehaviour {

    /// <summary>
    /// The prefab.
    /// </summary>
    public GameObject prefab;

    public string prefabByName;

    /// <summary>
    /// The target.
    /// </summary>
    public GameObject target;

    /// <summary>If checked then the target position will be copied to the prefab.</summary>
    public bool CopyTargetPosition = true;

    /// <summary>If checked then the target scale will be copied to the prefab.</summary>
    public bool CopyTargetScale = true;

    /// <summary>If checked then the target rotation values will be copied to the prefab.</summary>
    public bool CopyTargetRotation = true;

    /// <summary>If checked then the prefab will be a child of the target.</summary>
    public bool AttachToTarget = true;

    /// <summary>The prefabInstance.</summary>
    GameObject mPrefabInstance;

    /// <summary>
    /// Instantiate on enable and destroy on disable. This will reduce ram usage, for infrequently used prefabs.
    /// </summary>
    public bool InstantiateOnEnable;

    /// <summary>
    /// Any offset we want from the target, eg if the prefab is a button below the target, you would want to have a negative y
    /// offset.
    /// </summary>
    public Vector3 Offset = Vector3.zero;

    /// <summary>
    /// The value to scale the prefab with, this is a multiplier on top of whatever the prefabs scale already is, so for instance
    /// scales the prefab be 50% of its original size, eg use this for slightly variable scales. Generally you want to have the
    /// prefabs set to the correct scale, and leave this value 1
    /// </summary>
    public Vector3 Scale = Vector3.one;

    /// <summary>
    /// The text value we want the prefab (if a button) to display, this method only works for the prefab if it has TextSetter on
    /// it, which handles all the Unity3D gui text variants and sets the appropriate one.
    /// </summary>
    public string textValue;

    /// <summary>
    /// OnEnable: Instantiate the prefab.
    /// </summary>
    public void OnEnable()
    {
        // Paired with OnDisable, so the tracked instance exists only while this component is
        // enabled.
        if (InstantiateOnEnable)
        {
            Instantiate();
        }
    }

    /// <summary>
    /// OnDisable: Destroy the prefab.
    /// </summary>
    public void OnDisable()
    {
        if (InstantiateOnEnable)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Sets the prefab.
    /// </summary>
    /// <param name="o">The object.</param>
    public void SetPrefab(GameObject o)
    {
        prefab = o;
        // Replaces the tracked instance so it reflects the new prefab. This instantiates even when
        // InstantiateOnEnable is false.
        if (mPrefabInstance != null)
        {
            Destroy();
        }
        Instantiate();
    }

    /// <summary>
    /// Sets the target.
    /// </summary>
    /// <param name="o">The object.</param>
    public void SetTarget(GameObject o)
    {
        target = o;
    }

    /// <summary>
    /// Sets the text value.
    /// </summary>
    /// <param name="text">The text.</param>
    public void SetTextValue(string text)
    {
        textValue = text;
    }

    /// <summary>
    /// Always instantiates a new instance of the prefab.
    /// </summary>
    /// <returns>The new prefab.</returns>
    public GameObject InstantiateNew()
    {
        // The name lookup runs only when no prefab reference is assigned. The result is cached in
        // prefab, so later calls skip it.
        if (prefab == null && !string.IsNullOrEmpty(prefabByName))
        {
            prefab = PrefabsResources.Instance.GetPrefabByFullName(prefabByName);
        }
        // Callers must make sure prefab is set or resolvable by name. Instantiate() checks this
        // before calling here.
        GameObject o = Instantiate(prefab);
        // With no target, this manager's own object serves as the anchor.
        GameObject go = target == null ? gameObject : target;
        if (AttachToTarget)
        {
            // worldPositionStays is false, so the prefab keeps its local transform and is placed
            // relative to the new parent.
            o.transform.SetParent(go.transform, false);
        }
        if (CopyTargetPosition)
        {
            // Position and rotation are set in world space after parenting, so they override what
            // SetParent left.
            o.transform.position = go.transform.position;
        }
        if (CopyTargetRotation)
        {
            o.transform.rotation = go.transform.rotation;
        }
        if (CopyTargetScale)
        {
            // When attached, the child already inherits the target's scale through the hierarchy.
            // Local scale is reset to one so the scale is not applied twice.
            o.transform.localScale = AttachToTarget ? Vector3.one : go.transform.localScale;
        }
        // Offset is added in world space after any position copy. A target at (0,2,0) with Offset
        // (0,-1,0) puts the prefab at (0,1,0).
        o.transform.position = o.transform.position + Offset;
        Vector3 ls = o.transform.localScale;
        // Component-wise multiply: a local scale of (2,2,2) times a Scale of (0.5,1,1) gives
        // (1,2,2).
        ls.Scale(Scale);
        o.transform.localScale = ls;
        // Text is applied only when the instance's root has a TextSetter; child objects are not
        // searched.
        TextSetter textSetter = o.GetComponent<TextSetter>();
        if (textSetter != null)
        {
            textSetter.SetText(textValue);
        }

        return o;
    }

    /// <summary>
    /// Instantiate this instance.
    /// </summary>
    public GameObject Instantiate()
    {
        if (prefab == null && !string.IsNullOrEmpty(prefabByName))
        {
            prefab = PrefabsResources.Instance.GetPrefabByFullName(prefabByName);
        }
        // Only one instance is tracked; repeat calls return it. If no prefab resolves, this
        // returns null.
        if (mPrefabInstance == null && prefab != null)
        {
            mPrefabInstance = InstantiateNew();
        }
        return mPrefabInstance;
    }

    /// <summary>
    /// Create the prefab.
    /// </summary>
    public void CreatePrefab()
    {
        Instantiate();
    }

    /// <summary>
    /// Create the prefab at target.
    /// </summary>
    /// <param name="target">The target.</param>
    public void CreatePrefabAtTarget(GameObject target)
    {
        this.target = target;
        Instantiate();
    }

    /// <summary>
    /// Create a new instance of the prefab attached to the target.
    /// </summary>
    /// <param name="target">The target.</param>
    public void CreateNewPrefabAtTarget(GameObject target)
    {
        this.target = target;
        // Instances from InstantiateNew are not tracked, so Destroy() will not remove them. The
        // caller owns them.
        InstantiateNew();
    }

    /// <summary>
    /// Create a new instance of the prefab.
    /// </summary>
    public void CreateNewPrefab()
    {
        InstantiateNew();
    }

    /// <summary>
    /// Destroys the instance.
    /// </summary>
    public void Destroy()
    {
        if (mPrefabInstance != null)
        {
            // This calls the inherited Object.Destroy, not this method. The field is cleared at
            // once so Instantiate can create a new instance straight away.
            Destroy(mPrefabInstance);
            mPrefabInstance = null;
        }
    }
}
