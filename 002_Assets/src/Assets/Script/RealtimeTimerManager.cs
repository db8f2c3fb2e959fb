/*
 * Drives the player and opponent clocks of a real-time battle. Only the clock for the side whose
 * turn it is stays visible, yet both clock values are always updated.
 */
using UnityEngine;

public class RealtimeTimerManager : MonoBehaviour
{

	public BattleboardClock PlayerTimer;
	public BattleboardClock OpponentTimer;



	public void SetTimer (int playerTimer, int opponentTimer, bool localPlayer)
	{
		this.PlayerTimer.gameObject.SetActive (localPlayer);
		this.OpponentTimer.gameObject.SetActive (!localPlayer);

		this.PlayerTimer.SetTimer (playerTimer);
		this.OpponentTimer.SetTimer (opponentTimer);		
	}

	public void AddTimer(int value, bool localPlayer) {
		this.PlayerTimer.gameObject.SetActive (localPlayer);
		this.OpponentTimer.gameObject.SetActive (!localPlayer);

		// The same number of seconds is added to both clocks, whichever one is visible.
		this.PlayerTimer.SetTimer (this.PlayerTimer.mDisplaySecs + value);
		this.OpponentTimer.SetTimer (this.OpponentTimer.mDisplaySecs + value);
	}

	/// <summary>
	/// The time-over action is attached only to the chosen side's clock; the other keeps its
	/// previous action.
	/// </summary>
	public void SetTimeOverAction (System.Action a, bool localPlayer)
	{
		if (localPlayer) {
			this.PlayerTimer.onTimeOverAction = a;
		}
		else {
			OpponentTimer.onTimeOverAction = a;
		}
	}

}
