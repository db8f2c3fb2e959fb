/*
 * Builds a SelectedExpansions value from three toggles. Gambits is true when either gambit toggle
 * is on, and each toggle also sets its own narrower field.
 */
using UnityEngine;

public class SelectedExpansionsScript : GuiElement
{
	public GuiToggleButton gambitBtn_bases;
	public GuiToggleButton gambitBtn_gambits;
	public GuiToggleButton crisis_basesAndShips;

	public SelectedExpansions GetSelectedExpansions()
	{
		return new SelectedExpansions
		{
			Gambits = (gambitBtn_bases.Toggled || gambitBtn_gambits.Toggled),
			GambitsCardsOnly = gambitBtn_gambits.Toggled,
			GambitsShipsOnly = gambitBtn_bases.Toggled,
			CrisisBasesAndShips = crisis_basesAndShips.Toggled
		};
	}
}
