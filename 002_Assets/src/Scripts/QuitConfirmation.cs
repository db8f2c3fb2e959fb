/*
 * Shows or hides a panel by setting its active state; both methods are private.
 */
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;

public class QuitConfirmation : MonoBehaviour
{
    public GameObject panel;
 
    private void Show()
    {
        panel.SetActive(true);
    }

    private void Hide()
    {
        panel.SetActive(false);
    }   
}
