/*
 * Turn-time button that flips a stored int between 1 and 2 on each click and relabels itself; 1
 * shows LongGameText and maps to OnlineGameTurnTime.Long, any other value shows ShortGameText and
 * maps to Realtime. The stored value starts at 1.
 */
using UnityEngine;

public class TurnTimeButtonScript : MonoBehaviour
{
    public GuiButton btn;

    private IntPrefBackedVar mVar = new IntPrefBackedVar("online.turntime", 1);

    public string ShortGameText = "3 Min (Beta)";
    public string LongGameText = "48 Hours";



    // Use this for initialization
    void Start()
    {
        RefreshTimeButton();
    }

    void RefreshTimeButton()
    {
        btn.text = (mVar.Value == 1) ? LongGameText : ShortGameText;
    }

    public void TimeButtonClick()
    {
        mVar.Value = (mVar.Value == 1) ? 2 : 1;
        RefreshTimeButton();
    }

    public OnlineGameTurnTime TurnTime
    {
        get
        {
            return mVar.Value == 1 ? OnlineGameTurnTime.Long : OnlineGameTurnTime.Realtime;
        }
    }

}
