/*
 * Fades a tree of GUI elements by setting GuiColor on every GuiElement in it over AnimTime, while
 * their controls stay disabled. The static helpers create a temporary GameObject carrying the
 * fader, and fill its fields before Start runs. Start records the time, applies StartColor and
 * disables the controls. Update lerps the colour until the time runs out. It then applies
 * EndColor, either destroys the target tree or re-enables controls and optionally deactivates the
 * tree, and finally destroys its own GameObject.
 */
using UnityEngine;

public class GuiElementFader : MonoBehaviour {
    /// <summary>
    /// Colours every GuiElement on each object, not just the first, down the whole tree.
    /// </summary>
    void SetTargetColor(GameObject gobj, Color c) {
        if (gobj == null) return;
        GuiElement[] comps = gobj.GetComponents<GuiElement>();
        foreach (GuiElement gObj in comps) {
            gObj.GuiColor = c;
        }
        for (int i = 0; i < gobj.transform.childCount; i++) {
            SetTargetColor(gobj.transform.GetChild(i).gameObject, c);
        }
    }
    /// <summary>
    /// Sets ControlEnabled only on the first GuiElement of each object, unlike the colour pass.
    /// </summary>
    void SetTargetEnabled(GameObject gobj, bool v) {
        if (gobj == null) return;
        GuiElement gObj = gobj.GetComponent<GuiElement>();
        if (gObj != null) {
            gObj.ControlEnabled = v;
        }
        for (int i = 0; i < gobj.transform.childCount; i++) {
            SetTargetEnabled(gobj.transform.GetChild(i).gameObject, v);
        }
    }
    /// <summary>
    /// Static so FadeIn can activate the tree before any fader exists.
    /// </summary>
    static void SetTargetActive(GameObject gobj, bool v) {
        if (gobj == null) return;
        gobj.SetActive(v);
        for (int i = 0; i < gobj.transform.childCount; i++) {
            SetTargetActive(gobj.transform.GetChild(i).gameObject, v);
        }
    }

    public GameObject target;
    public float AnimTime = 1.0f;
    public Color StartColor = Color.black;
    public Color EndColor = Color.white;
    public bool DestroyOnComplete = false;
    public bool ActivateOnComplete = true;

    float mStartTime = 0;

	/// <summary>
	/// The factories set fields right after creation, and Start runs later, so it sees them.
	/// </summary>
	public void Start() {
        mStartTime = Time.time;
        // set up the start
        SetTargetColor(target, StartColor);
        SetTargetEnabled(target, false);
    }
    /// <summary>
    /// Children are queued for destruction before their parent.
    /// </summary>
    void DestroyRecursive(GameObject gobj) {
        if (gobj == null) return;
        for (int i = 0; i < gobj.transform.childCount; i++) { 
            DestroyRecursive(gobj.transform.GetChild(i).gameObject);
        }
        Destroy(gobj);
    }
    public void Update() {
        float dt = Time.time - mStartTime;
        // Completes on the first frame past AnimTime, applying EndColor exactly rather than the
        // last lerped value.
        if (dt > AnimTime) {
            SetTargetColor(target, EndColor);
            if (DestroyOnComplete) {
                DestroyRecursive(target);
            } else {
                SetTargetEnabled(target, true);
                if (!ActivateOnComplete) {
                    // With ActivateOnComplete false the tree is deactivated, but its controls were
                    // re-enabled just before.
                    SetTargetActive(target, false);
                }
            }
            Destroy(this.gameObject);
        } else {
            // With AnimTime 2 and 0.5 s elapsed, the colour is 25% of the way from StartColor to
            // EndColor.
            SetTargetColor(target, Color.Lerp(StartColor, EndColor, dt / AnimTime));
        }
    }

    /// <summary>
    /// Fades from white to clear and then deactivates the tree without destroying it. It returns
    /// the fader so the caller can adjust fields before Start.
    /// </summary>
    public static GuiElementFader FadeOut(GameObject gobj, float timing) {
        GameObject fadeOut = new GameObject("FadeOut - " + gobj.name, typeof(GuiElementFader));
        GuiElementFader f = fadeOut.GetComponent<GuiElementFader>();
        f.AnimTime = timing;
        f.target = gobj;
        f.StartColor = Color.white;
        f.EndColor = Color.clear;
        f.ActivateOnComplete = false;

        return f;
    }
    /// <summary>
    /// Same fade as FadeOut, but the target tree is destroyed at the end.
    /// </summary>
    public static void FadeOutAndDestroy(GameObject gobj, float timing) {
        GameObject fadeOut = new GameObject("FadeOut - " + gobj.name, typeof(GuiElementFader));
        GuiElementFader f = fadeOut.GetComponent<GuiElementFader>();
        f.AnimTime = timing;
        f.target = gobj;
        f.StartColor = Color.white;
        f.EndColor = Color.clear;
        f.DestroyOnComplete = true;
    }
    /// <summary>
    /// Activates the whole tree first so its elements draw during the fade from clear to white.
    /// Controls are enabled again when it completes.
    /// </summary>
    public static GuiElementFader FadeIn(GameObject gobj, float timing) {
        SetTargetActive(gobj, true);
        GameObject fadeIn = new GameObject("FadeIn - " + gobj.name, typeof(GuiElementFader));
        GuiElementFader f = fadeIn.GetComponent<GuiElementFader>();
        f.AnimTime = timing;
        f.target = gobj;
        f.StartColor = Color.clear;
        f.EndColor = Color.white;
        return f;
    }
}
