/*
 * Startup script for the first scene: it sets the frame-rate target, using the mobile value on
 * mobile devices, then loads the scene named in StartLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using com.belvaro;

public class StartGameScript : MonoBehaviour
{
	// THIS IS THE STARTUP SWITCH FOR ALL BUILDS
    public string StartLevel;
    public int targetFrameRate = 30;
	public int mobileTargetFrameRate = 30;

    public void Start()
    {
        QualeniaLogger.Log("StartGameScript Start");
        // This fixed 30 is overwritten right below by one of the two configured rates.
        Application.targetFrameRate = 30;

        if (AppUtils.IsMobile)
        {
            Application.targetFrameRate = mobileTargetFrameRate;
        }
        else
        {
            Application.targetFrameRate = targetFrameRate;
        }

        SceneManager.LoadScene(StartLevel);
        
    }
}
