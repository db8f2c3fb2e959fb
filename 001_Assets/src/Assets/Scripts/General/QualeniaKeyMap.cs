/*
 * Maps keyboard keys to UnityEvents set in the inspector, scanning the list on each frame a key
 * goes down.
 */
using System.Collections.Generic;
using com.belvaro;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class KeyMapItem
{
    public UnityEngine.KeyCode key;
    public UnityEvent action;
}

public class QualeniaKeyMap : MonoBehaviour
{
    public List<KeyMapItem> inputKeyItems;

    private void Update()
    {
        // Skips the list scan on frames where no key was newly pressed.
        if (Input.anyKeyDown)
        {
            CheckInput();
        }
    }

    void CheckInput()
    {
        foreach (KeyMapItem keyItem in inputKeyItems)
        {
            if (Input.GetKeyDown(keyItem.key))
            {
                QualeniaLogger.Log("FireAction for key '{0}'", keyItem.key);
                keyItem.action.Invoke();
                // Only the first matching entry in list order fires per frame, even if several
                // mapped keys went down together.
                break;
            }
        }
    }
}
