/*
 * Adds image and label references for the off and on states to GuiToggleButton.
 */
using UnityEngine;

public class ExpansionToggleButton : GuiToggleButton {

	public GuiImage offImage;
	public GuiLabel offLabel;
	public GuiImage onImage;
	public GuiLabel onLabel;
}
