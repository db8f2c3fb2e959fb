/*
 * Destroys its own GameObject as soon as it starts.
 */
using UnityEngine;

public class ControllerSpecificObject : MonoBehaviour
{
    private void Start()
    {
        Destroy(gameObject);
    }
}
