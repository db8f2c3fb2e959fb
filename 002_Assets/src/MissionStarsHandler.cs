/*
 * Spreads the missions' states across the star icons in list order. First comes one lit star per
 * used mission, then one blinking star per mission that is usable now on its owner's turn, and the
 * rest stay unlit. Each change is queued on the app's animation controller rather than applied at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MissionStarsHandler : MonoBehaviour
{
	public List<MissionStarIcon> stars;

	public List<GameCard> mMissions;

	public void SetMissions(List<GameCard> missions)
	{
		mMissions = missions;
		Refresh();
	}

	public void Refresh(bool forceOff = false)
	{
		if (forceOff || mMissions == null || mMissions.Count == 0)
		{
			stars.ForEach(delegate(MissionStarIcon s)
			{
				s.gameObject.SetActive(false);
			});
			return;
		}
		// Example: 2 used and 1 usable mission with 4 stars gives stars 0–1 on, star 2 blinking
		// and star 3 off. Counts beyond the star list are dropped.
		int usedCount = mMissions.Count((GameCard m) => m.Abilities[0].IsUsed);
		int usableCount = mMissions.Count((GameCard m) => !m.Abilities[0].IsUsed && m.Abilities[0].IsUsable(m.game) && m.owner == m.game.currentPlayer);
		foreach (MissionStarIcon star in stars)
		{
			if (usedCount > 0)
			{
				AppUi.Instance.animController.Add(() => star.TurnOn());
				usedCount--;
			}
			else if (usableCount > 0)
			{
				AppUi.Instance.animController.Add(() => star.Blink());
				usableCount--;
			}
			else
			{
				AppUi.Instance.animController.Add(() => star.TurnOff());
			}
		}
	}

	public void DeactivateStars()
	{
		Refresh(forceOff: true);
	}
}
