/*
 * Pass-and-play setup screen. StartGame checks that both names are non-empty and differ, saves
 * them, and starts a two-player board with the selected expansions; otherwise it shows the warning
 * box.
 */
using UnityEngine;

public class PassAndPlayScreen : StartMenuScreen
{
    public GuiTextField p1;
    public GuiTextField p2;
    public GuiButton resumeBtn;
    public SelectedExpansionsScript2 expansions;
    public GameObject warningBox;

    public void StartGame()
    {
        if (p1.text.Length > 0 && p2.text.Length > 0 && p1.text != p2.text)
        {
            p1.SavePrefs();
            p2.SavePrefs();
            SelectedExpansions e = expansions.GetSelectedExpansions();

            // Random.Range with int arguments excludes the upper bound, so this yields 0 or 1, and
            // the two names reach the handler in either order with even odds.
            if (UnityEngine.Random.Range(0, 2) == 0)
                AppUi.SetStartup(new BattleboardPassAndPlayHandler(p1.text, p2.text, e, SaveGameManager.PassPlay));
            else
                AppUi.SetStartup(new BattleboardPassAndPlayHandler(p2.text, p1.text, e, SaveGameManager.PassPlay));

            LoadGameboard();
        }
        else
        {
            warningBox.SetActive(true);
        }
    }

    private void WarningOk()
    {
        warningBox.SetActive(false);
    }

    /// <summary>
    /// Swaps only the field texts; nothing is saved until StartGame.
    /// </summary>
    public void Swap()
    {
        string tmp = p1.text;
        p1.text = p2.text;
        p2.text = tmp;
    }

    public new void Start()
    {
        base.Start();
    }

    public void ResumeGame()
    {
        LoadGameboard();
    }
}
