using UnityEngine;
using UnityEngine.SceneManagement;

// A transition to another screen: once started it loads the scene named by screenId.
public class SMTransition : MonoBehaviour
{
    public string screenId;

    void Start()
    {
        SceneManager.LoadScene(screenId);
    }
}
