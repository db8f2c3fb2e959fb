using UnityEngine;

public class BattleboardPanels : MonoBehaviour
{
    public GameObject screenButtons;
    public GameMenuUI gameMenu;
    public GameObject timers;

    // a list of cards covers the board: the timers step aside
    public void TimerCardsListMode(bool listShown)
    {
        timers.SetActive(!listShown);
    }
}
