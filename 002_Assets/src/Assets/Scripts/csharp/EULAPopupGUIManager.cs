/*
 * Shows the EULA text in a scroll view with an accept toggle and a Continue button drawn with
 * IMGUI. Continue works only after the user agrees; it then opens the create-account form and
 * stops the EULA drawing. A separate animated scroll, driven by Update, takes priority over user
 * scrolling while it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EULAPopupGUIManager : GuiElement
{
    [SerializeField]
    public GameObject createAccoutForm;
    string _eulaText;
    bool _eulaAgreed;
    bool _continueClicked;
    Vector2 mScrollPos = new Vector2(0f, 0f);
    public float scrollViewWidth = .9f;
    public float scrollTime = .5f;
    public float scrollDelta = 50f;
    private float mAnimScrollDestY = -1;
    private float mAnimScrollStartY = -1;
    private float mAnimScrollStartTime = -1;

    private void OnEnable()
    {
        if (string.IsNullOrEmpty(_eulaText))
        {
            // The text is loaded only once and kept across re-enables.
            _eulaText=Resources.Load<TextAsset>("EULA").ToString();
        }
        if (_continueClicked)
        {
            createAccoutForm.SetActive(true);
        }
    }

    private bool IsScrolling {
		get { return mAnimScrollStartTime >= 0; }
	}

	private void Update() {
		if (IsScrolling) {
			// sd is the fraction of scrollTime gone, and the lerp moves from start to destination.
			// When sd reaches 1, the start time becomes -1, which ends the animation.
			var sd = (Time.time - mAnimScrollStartTime)/scrollTime;
			mScrollPos.y = Mathf.Lerp(mAnimScrollStartY,mAnimScrollDestY,sd);
			if (sd >= 1.0f) {
				mAnimScrollStartTime = -1;
			}
		}
	}

	private void Scroll(float delt) {
		// delt is a fraction of screen height: 0.5 on a 1080-pixel screen moves 540 pixels from
		// the current position.
		mAnimScrollDestY = mScrollPos.y + delt * Screen.height;
		mAnimScrollStartY = mScrollPos.y;
		mAnimScrollStartTime = Time.time;
	}

    public void OnGUI()
    {
        if (_continueClicked)
        {
            return;
        }
        GUI.depth = guiDepth;
		GUI.skin = skin;
		// The GUI matrix scales a virtual height of GuiScaleH to the real screen. The rect's x and
		// width divide by ds to stay in virtual units.
		var ds = ((float)Screen.height)/GuiScaleH;
		Matrix4x4 TRS = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ds,ds,1.0f));
		GUI.matrix = TRS;
		GUI.color = GuiColor;

		var scrnw = location.width;
		var scrnh = location.height;

		Rect screenRect = new Rect(location.x*Screen.width/ds,location.y*GuiScaleH,scrnw * Screen.width/ds,scrnh*GuiScaleH);


        GUILayout.BeginArea(screenRect);
        GUILayout.BeginVertical(skin.box);

        GUILayout.Space(20f);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        Vector2 eulaScroll = GUILayout.BeginScrollView(mScrollPos, false, false, skin.horizontalScrollbar, skin.verticalScrollbar, GUILayout.Width(scrollViewWidth * screenRect.width));
		// During an animation the user's scroll input is ignored, so it can't override the lerped
		// position.
		if (!IsScrolling) {
			mScrollPos = eulaScroll;
		}
        GUILayout.Label(_eulaText, skin.label);
        GUILayout.EndScrollView();
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUILayout.Space(20f);
        GUILayout.BeginHorizontal();
        _eulaAgreed = GUILayout.Toggle(_eulaAgreed, string.Empty, skin.toggle);
        // Clicking the label text toggles agreement just like the checkbox.
        if (GUILayout.Button(" I accept the terms of the License Agreement", skin.label))
        {
            _eulaAgreed = !_eulaAgreed;
        }
        GUILayout.FlexibleSpace();
        Color tempColor = GUI.color;
        if (!_eulaAgreed)
            GUI.color = new Color(1f, 1f, 1f, 0.5f);
        // The button is dimmed to half alpha until the user agrees, and a click only counts after
        // that. GUI.color is restored afterwards so later controls aren't dimmed.
        if (GUILayout.Button("Continue", skin.button, GUILayout.Width(300), GUILayout.Height(100)) && _eulaAgreed)
        {
            _continueClicked = true;
            createAccoutForm.SetActive(true);
        }
        GUI.color = tempColor;
        GUILayout.EndHorizontal();
        GUILayout.Space(20f);

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
