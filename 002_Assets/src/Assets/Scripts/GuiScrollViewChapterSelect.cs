/*
 * Draws chapter buttons inside a scroll view and adds touch-style drag scrolling with an inertial
 * fling. Each OnGUI pass renders every button's image and runs its click check; for lockable
 * buttons it greys the image and draws the lock icon. Then, once per frame, it reads mouse input
 * to move mScrollPos directly and to decay a release velocity over inertia seconds. Start forwards
 * initialisation to each button's GuiLockButton so the lock state is ready before drawing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiScrollViewChapterSelect : GuiElement
{
    public GuiButton[] values;
    public Texture2D[] Chapters;
    Vector2 mScrollPos = Vector2.zero;
    public int selectedIndex = -1;
    public string buttonStyle = "button_scrollview";
    public string selectedButtonStyle = "button_scrollview_selected";
    public string bkgStyle = "scrollview";
    public string vertScrollStyle = "verticalscrollbar";
    public GameObject target;
    public string targetMessage;

    Vector2 lastMousePosition = Vector2.zero;
    Vector2 deltaPos = Vector2.zero;
    float scrollVelocity;
    float timeTouchPhaseEnded;
    public float inertia = 1;
    float lastTime;
    float deltaTime;
    bool isDragging;
    int lastFrame = -1;


    void OnGUI()
    {
        Rect rect = BaseDraw();

        GUI.skin = skin;
        GUI.skin.scrollView = GUIStyle.none;

        // Content is 80% of the view width and twice its height, so only vertical scrolling has
        // room to move.
        mScrollPos = GUI.BeginScrollView(rect, mScrollPos, new Rect(rect.x, rect.y, rect.width*.8f, rect.height * 2),
            false, false, skin.horizontalScrollbar, skin.GetStyle(vertScrollStyle));


        var bstyle = skin.GetStyle(buttonStyle);

        for (int i = 0; i < values.Length; i++)
        {
            GUI.depth = guiDepth + 1;

            values[i].GetComponentInChildren<GuiImage>().OnGUI();
            values[i].CheckClick();

            if (values[i].GetComponentInChildren<GuiLockIcon>() != null)
            {
                if (values[i].GetComponent<GuiLockButton>().IsLocked)
                {
                    // Disabling the lock icon stops Unity from calling its OnGUI by itself; it is
                    // drawn here instead, inside the scroll view, so it scrolls with the button.
                    values[i].GetComponentInChildren<GuiLockIcon>().enabled = false;
                    values[i].GetComponentInChildren<GuiLockIcon>().OnGUI();
                    values[i].transform.Find("Image").GetComponent<GuiImage>().GuiColor = Color.grey;
                }
                else
                {
                    values[i].transform.Find("Image").GetComponent<GuiImage>().GuiColor = Color.white;
                }

            }
        }

        GUI.EndScrollView();

        // Unity calls OnGUI several times per frame for different events; this guard keeps the
        // drag and inertia maths to one run per frame.
        if (lastFrame == Time.frameCount)
        {
            return;
        }
        lastFrame = Time.frameCount;

        if (Input.GetMouseButtonDown(0))
        {
            lastMousePosition = Input.mousePosition;
            lastTime = Time.time;
            isDragging = false;
        }

        if (Input.GetMouseButton(0))
        {
            var mousePosition = (Vector2)Input.mousePosition;
            deltaPos = mousePosition - lastMousePosition;
            lastMousePosition = mousePosition;

            mScrollPos.y += deltaPos.y;

            var time = Time.time;
            deltaTime = time - lastTime;
            lastTime = time;

            if (deltaPos.y != 0)
            {
                isDragging = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Only a last movement of at least 10 pixels starts a fling: 20 px over 0.02 s gives a
            // velocity of 1000, truncated to a whole number.
            if (Mathf.Abs(deltaPos.y) >= 10)
            {
                scrollVelocity = (int)(deltaPos.y / deltaTime);
            }
            timeTouchPhaseEnded = Time.time;
        }

        if (!Input.GetMouseButton(0) && scrollVelocity != 0)
        {
            // Speed falls linearly to zero over inertia seconds; with inertia 1 and velocity 1000,
            // half a second after release the list moves at 500 units per second.
            float t = (Time.time - timeTouchPhaseEnded) / inertia;
            float speed = Mathf.Lerp(scrollVelocity, 0, t);
            mScrollPos.y += speed * Time.deltaTime;

            if (t >= 1)
            {
                scrollVelocity = 0;
            }
        }
    }

    public void Start()
    {
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i].GetComponent<GuiLockButton>() != null)
            {
                values[i].GetComponent<GuiLockButton>().Start();
            }
        }
    }
}
