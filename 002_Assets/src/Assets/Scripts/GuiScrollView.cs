/*
 * Lays out a vertically scrolling list of text buttons inside the element's rectangle and
 * highlights the entry at selectedIndex. The clicked entry's index is sent to a target object via
 * SendMessage.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiScrollView : GuiElement
{
    public string[] values;
    Vector2 mScrollPos = Vector2.zero;
    /// <summary>
    /// -1 highlights nothing; this class never changes it, so the highlight moves only if something
    /// else sets the field.
    /// </summary>
    public int selectedIndex = -1;
    public string buttonStyle = "button_scrollview";
    public string selectedButtonStyle = "button_scrollview_selected";
    public string bkgStyle = "scrollview";
    public string vertScrollStyle = "verticalscrollbar";
    public GameObject target;
    public string targetMessage;

    void OnGUI()
    {
        Rect rect = BaseDraw();

        GUI.skin = skin;
        GUILayout.BeginArea(rect);

        // The scroll offset is kept in mScrollPos between GUI passes, so the list stays where the
        // user left it.
        mScrollPos =
            GUILayout.BeginScrollView(mScrollPos, false, false, skin.horizontalScrollbar, skin.GetStyle(vertScrollStyle),
                skin.GetStyle(bkgStyle));

        var bstyle = skin.GetStyle(buttonStyle);

        for (int i = 0; i < values.Length; i++)
        {
            GUI.depth = guiDepth + 1;

            var style = i == selectedIndex ? skin.GetStyle(selectedButtonStyle) : bstyle;

            if (GUILayout.Button(values[i], style))
            {
                target.SendMessage(targetMessage, i);
            }
       }

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }
}
