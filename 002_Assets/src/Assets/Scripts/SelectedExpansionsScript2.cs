/*
 * Creates one toggle button per configured expansion and reads or displays the selection through
 * those buttons. Awake instantiates the prefab for each ExpansionButtonInfo, copies its textures
 * and label and ties it to a preference key, but only in play mode. GetSelectedExpansions and
 * ShowSelected pair buttons with buttonInfo by index, so they depend on Awake having filled
 * buttons.
 */
using System;
using UnityEngine;

[Serializable]
public class ExpansionButtonInfo
{
	public StarRealmsExpansion expansion;
	public string text;
	public Texture deselectedTexture;
	public Texture selectedTexture;
	public Sprite deselectedImage;
	public Sprite selectedImage;
	public Sprite eitherImage;
	public PackageNames lockType;
}

[ExecuteInEditMode]
public class SelectedExpansionsScript2 : GuiElement
{
	public GameObject buttonPrefab;
	public ExpansionButtonInfo[] buttonInfo;

	public string prefPrefix = "selexp.";

	[NonSerialized]
	public ExpansionToggleButton[] buttons;

	public void Awake()
	{
		if (Application.isPlaying)
		{
			buttons = new ExpansionToggleButton[buttonInfo.Length];

			for (int i = 0; i < buttonInfo.Length; ++i)
			{
				var expansionInfo = buttonInfo[i];
				var g = GameObject.Instantiate(buttonPrefab);
				var e = g.GetComponent<ExpansionToggleButton>();
				e.offImage.texture = expansionInfo.deselectedTexture;
				e.offLabel.text = expansionInfo.text;
				e.onImage.texture = expansionInfo.selectedTexture;
				e.onLabel.text = expansionInfo.text;
				e.lockType = expansionInfo.lockType;
				// An empty prefix gives each button an empty pref key; otherwise the key is the
				// prefix plus the enum name, such as "selexp." followed by the expansion name.
				if (string.IsNullOrEmpty(prefPrefix))
				{
					e.SetPref(string.Empty);
				}
				else
				{
					e.SetPref(prefPrefix + expansionInfo.expansion.ToString());
				}
				// Buttons split the width equally in relative units: with 4 entries colWidth is
				// 0.25, and button 2 starts at x 0.5.
				var colWidth = 1f / buttonInfo.Length;
				var x = i * colWidth;
				e.location = new Rect(x, 0, colWidth, 1);
				g.transform.parent = transform;
				buttons[i] = e;
			}
		}
	}

	public SelectedExpansions GetSelectedExpansions()
	{
		var expansions = new SelectedExpansions();
		for (int i = 0; i < buttonInfo.Length; ++i)
		{
			expansions.SetExpansion(buttonInfo[i].expansion, buttons[i].Toggled);
		}
		return expansions;
	}

	public void ShowSelected(SelectedExpansions sel)
	{
		for (int i = 0; i < buttonInfo.Length; ++i)
		{
			buttons[i].SetGuiDepth(guiDepth);
			// The button becomes a read-only view of sel: its pref key and lock type are cleared,
			// and Toggled shows whether sel contains that expansion.
			buttons[i].SetPref(string.Empty);
			buttons[i].lockType = PackageNames.None;
			buttons[i].ReadOnly = true;
			buttons[i].Toggled = sel.HasExpansion(buttonInfo[i].expansion);
		}
	}

	private void OnGUI()
	{
		BaseDraw();
	}
}
