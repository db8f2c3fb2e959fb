using UnityEngine;

/// <summary>
/// Makes the implicit gameobject or component script enabled if the preference is set.
/// </summary>
public class PrefEnabler : MonoBehaviour
{
    /// <summary>
    /// The game object to enable/disable.
    /// </summary>
    public GameObject target;

    /// <summary>
    /// The script to enable/disable.
    /// </summary>
    public Behaviour targetBehavior;

    /// <summary>
    /// The key for the preference.
    /// </summary>
    public string pref;

    /// <summary>
    /// If true then the value pref==1 == TRUE, if false pref==0 = FALSE.
    /// </summary>
    public bool enableIfPrefSet = true;


    /// <summary>
    /// Runs in Awake so the target state is set before other components' Start.
    /// </summary>
    public void Awake()
    {
        // A missing key reads as 0, so an unset pref counts as false.
        var prefTrue = PlayerPrefs.GetInt(pref, 0) != 0;
        // equality statement for 2 bool's, if they are the same then true, if not then false, this is an opportunity for truth table
        // science :)
        var active = prefTrue && enableIfPrefSet || !prefTrue && !enableIfPrefSet;

        // Either field may be left empty; each assigned one gets the same active state.
        if (target != null)
        {
            target.SetActive(active);
        }

        if (targetBehavior != null)
        {
            targetBehavior.enabled = active;
        }
    }
}
