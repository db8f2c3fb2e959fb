/*
 * Shatters an object with the exploder component on this GameObject, either pushed along
 * upForceVector without gravity or falling under gravity.
 */
using UnityEngine;
using Exploder;

public class ExploderHelper : MonoBehaviour
{
	[HideInInspector]
	public ExploderObject exploder;
    public Vector3 upForceVector;
	// Use this for initialization
	void Start ()
	{
		// Set in Start, so explode calls made earlier find it unset.
		exploder = GetComponent<ExploderObject> ();
	}

    public void ExplodeUpwards(GameObject obj)
    {
		// Settings persist on the component between calls, so each method sets its own.
		exploder.UseForceVector = true;
		exploder.ForceVector = upForceVector;
		exploder.FragmentOptions.UseGravity = false;
		exploder.ExplodeObject(obj);
    }

    public void ExplodeDownwards(GameObject obj)
    {
		exploder.UseForceVector = false;
		exploder.FragmentOptions.UseGravity = true;
		exploder.ExplodeObject(obj);
    }
}
