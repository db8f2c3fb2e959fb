using UnityEngine;

public class BattleboardPanels : MonoBehaviour
{
    public GameObject screenButtons;
    public GameObject gameMenu;
    public GameObject timers;

    // a list of cards covers the board: the timers step aside
    public void TimerCardsListMode(bool listShown)
    {
        timers.SetActive(!listShown);
    }
}
