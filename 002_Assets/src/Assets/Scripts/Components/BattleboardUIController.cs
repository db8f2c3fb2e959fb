using UnityEngine;

// The battleboard's screen parts, for the code that hides or moves them.
public class BattleboardUIController : MonoBehaviour
{
    public static BattleboardUIController Instance { get; private set; }

    public BattleboardPanels panels;

    void Awake()
    {
        Instance = this;
    }
}
