/*
 * Builds one ToggleLockButton for each ExpansionButtonInfo entry and converts between their toggle
 * states and a SelectedExpansions set. Awake also runs in edit mode, but it creates buttons only
 * while playing. buttons[i] always pairs with buttonInfo[i]. GetSelectedExpansions and
 * ShowSelected rely on that order and on Awake having filled the array.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SelectedExpansionsScript3 : MonoBehaviour
{
	public GameObject buttonPrefab;
	public ExpansionButtonInfo[] buttonInfo;
	public GridLayoutGroup container;
	[System.NonSerialized]
	public ToggleLockButton[] buttons;

	public string prefPrefix = "selexp.";

	public void Awake()
	{
		if (Application.isPlaying) {
			buttons = new ToggleLockButton[buttonInfo.Length];
			for (int i = 0; i < buttonInfo.Length; i++) {
				ExpansionButtonInfo info = buttonInfo [i];
				GameObject btn = GameObject.Instantiate (buttonPrefab) as GameObject;
				ToggleLockButton script = btn.GetComponent<ToggleLockButton> ();
				// With the default prefix, the stored state is read from "selexp." followed by the
				// expansion name.
				script.SetButtonInfo (info, prefPrefix);
				btn.transform.SetParent (this.gameObject.transform, false);
				buttons [i] = script;
			}
		}
	}
			
	public SelectedExpansions GetSelectedExpansions()
	{
		SelectedExpansions list = new SelectedExpansions ();
		for (int i = 0; i < buttonInfo.Length; i++) {
			list.SetExpansion (this.buttonInfo [i].expansion, this.buttons [i].Toggled);
		}
		return list;
	}
	public void ShowSelected(SelectedExpansions sel)
	{
		for(int i=0; i<buttonInfo.Length; i++) {
			// Buttons become read-only, so a shown selection cannot be changed by tapping.
			this.buttons [i].ReadOnly = true;
			this.buttons [i].Toggled = sel.HasExpansion (this.buttonInfo [i].expansion);

		}
	}
}
