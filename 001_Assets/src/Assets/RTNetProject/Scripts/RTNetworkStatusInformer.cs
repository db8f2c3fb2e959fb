/*
 * Drives two status icons and an optional error label from an RTNetworkManager every frame. The
 * activity icon shows while messages are queued, while the latest send has not reached Done, or
 * while a poll is running. The error icon shows when the poller, receiver or sender reports
 * FatalError, and in dev builds the three statuses are also written into the label.
 */
using UnityEngine;
using UnityEngine.UI;
using com.belvaro.rtnetwork;

public class RTNetworkStatusInformer : MonoBehaviour
{
    public GameObject activeIcon;
    public GameObject connectionErrorIcon;
    public RTNetworkManager manager;
    public Text errorText;

    void Awake()
    {
        activeIcon.SetActive( false );
        connectionErrorIcon.SetActive( false );
    }

    public void Update()
    {
        activeIcon.SetActive(!manager.IsAllSent || manager.GetPollingStatus()== NetworkStatus.InProgress);

        if (errorText != null)
        {
            errorText.enabled = false;
        }

        // Until StartNetwork has looked up the receiver this is null, so the error icon stays
        // hidden as Awake left it.
        if (manager.receiver == null)
        {
            return;
        }

        bool isErrorState = (manager.GetPollingStatus() == NetworkStatus.FatalError) || 
                            (manager.receiver.Status == NetworkStatus.FatalError) || 
                            (manager.GetSendingStatus() == NetworkStatus.FatalError);
       
        connectionErrorIcon.SetActive( isErrorState );

        if (isErrorState && PlatformSpecificObject.IsDevBuild)
        {
            if (errorText != null)
            {
                errorText.enabled = true;
                errorText.text = string.Format("Poller:{0} Receiver:{1} Sender:{2}", manager.GetPollingStatus(), manager.receiver.Status, manager.GetSendingStatus());
            }
        }
        else
        {
            if (errorText != null)
            {
                errorText.enabled = false;
            }
        }
    }
}
