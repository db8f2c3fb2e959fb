/*
 * Swaps the object's main texture for hover, press and release, and on release sends targetMessage
 * to an optional target; Visible shows or hides the button and turns its clicks on or off with it.
 */
using com.belvaro;
using UnityEngine;

public class ButtonScript : MonoBehaviour
{
    public Texture2D NormalTexture;
    public Texture2D HoverTexture;
    public Texture2D ClickTexture;

    public GameObject target;
    public string targetMessage;

    public void OnMouseDown()
    {
        gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", ClickTexture);
    }

    public bool Visible
    {
        set
        {
            // Turning off the collider as well stops the mouse events, so a hidden button cannot
            // be hovered or clicked.
            GetComponent<Collider>().enabled = value;
            GetComponent<Renderer>().enabled = value;
        }
    }

    public void OnMouseEnter()
    {
        gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", HoverTexture);
    }

    public void OnMouseExit()
    {
        gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", NormalTexture);
    }

    public void OnMouseUp()
    {
        gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", NormalTexture);
        // With no target assigned, releasing the mouse only restores the normal texture.
        if (target != null)
        {
            target.SendMessage(targetMessage);
        }
    }
}
