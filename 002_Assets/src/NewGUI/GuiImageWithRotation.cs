/*
 * Calls RotateAroundPivot with angle around the transform's x and y position, then runs GuiImage's
 * drawing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiImageWithRotation : GuiImage
{

	void Start ()
	{
        t = transform;
	}

    public float angle = 0.0f;
    Transform t;
	void OnGUI ()
	{
    	GUIUtility.RotateAroundPivot(angle, new Vector2(transform.position.x, transform.position.y));

        base.OnGUI();
	}
}
