using UnityEngine;


/// <summary>
/// SelfDestruct automatically destroys a GameObject after selfdestruct_in seconds.
/// </summary>
public class SelfDestruct : MonoBehaviour {

    public float selfdestruct_in = 4.0f;                // configures how long the object should exist.
    
	// Use this for initialization
	void Start () {
        // The countdown starts in Start, so an object instantiated disabled only starts counting
        // once it is first enabled.
        Destroy(this.gameObject, selfdestruct_in);   // self destruct after configured number of seconds.         
	}
	
}
