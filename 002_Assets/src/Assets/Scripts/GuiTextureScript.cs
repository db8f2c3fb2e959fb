using UnityEngine;

[ExecuteInEditMode]
public class GuiTextureScript : MonoBehaviour 
{
    public Texture2D texture;
    public Rect location = new Rect(0, 0, 0.2f, 0.2f);
    public int guiDepth = 10;
    public float angle = 0;
    public float anglePerUpdate = 0;
    public bool centered = false;

    // Update is called once per frame
    void Update () 
    {
        if (Application.isPlaying)
        {
            // The angle advances per frame, not per second, and stays in [0, 360).
            angle = Mathf.Repeat(angle + anglePerUpdate, 360);
        }
    }

    void OnGUI()
    {
        if (null == texture)
        {
            return;
        }

        GUI.depth = guiDepth;

        // A 200x100 texture with height 0.2 and width 0 on a 1000x800 screen gives width 2 * 160 /
        // 1000 = 0.32.
        int height = Screen.height;

        // Get width of the texture in screen coordinates. If specified texture width is 0, calculate it based on the aspect ratio of the texture and the specified height of the texture.
        float width = (location.width != 0.0f) ? location.width : (((float)texture.width / (float)texture.height) * (height * location.height) / (float)Screen.width);

        // Get height of the texture in screen coordinates. If specified texture height is 0, calculate it based on the aspect ratio of the texture and the specified width of the texture.
        float realHeight = (location.height != 0.0f) ? location.height : (((float)texture.height / (float)texture.width) * (Screen.width * location.width) / (float)Screen.height);

        // Get texture rect. Add relative location offsets to specified location.
        Rect textureGuiRect = new Rect(location.x * Screen.width ,location.y  * Screen.height, width * Screen.width, realHeight * Screen.height);

        // Center texture on location if requested
        if (centered)
        {
            textureGuiRect.x -= textureGuiRect.width / 2;
            textureGuiRect.y -= textureGuiRect.height / 2;
        }

        Vector2 pivot = new Vector2(textureGuiRect.xMin + (textureGuiRect.width * 0.5f), textureGuiRect.yMin + (textureGuiRect.height * 0.5f));

        // Restoring the matrix keeps the rotation from applying to GUI drawn later in this pass.
        Matrix4x4 backupMatrix = GUI.matrix;
        GUIUtility.RotateAroundPivot(angle, pivot);

        GUI.DrawTexture(textureGuiRect, texture);

        GUI.matrix = backupMatrix;
    }
}
