/*
 * Pass-and-play setup using TextMeshPro fields. Start restores the last two names from
 * PlayerPrefs. StartGame validates them, saves them under the same keys and starts a pass-and-play
 * board; invalid names open a warning popup instead.
 */
using com.belvaro;
using qualenia.Functional;
using System;
using UnityEngine;

public class PassAndPlayScreenUI : ScreenHelper
{
    public TMPro.TMP_InputField p1;
    public TMPro.TMP_InputField p2;
    public SelectedExpansionsScriptUI expansions;
    public MessageBoxInputPopup warningBox;

    public void StartGame()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        // Both names must be non-empty and differ. The comparison is exact, so "Ann" and "ann"
        // pass.
        if (p1.text.Length > 0 && p2.text.Length > 0 && p1.text != p2.text)
        {
            PlayerPrefs.SetString("PassAndPlay.P1", p1.text);
            PlayerPrefs.SetString("PassAndPlay.P2", p2.text);

            SelectedExpansions e = expansions.GetSelectedExpansions();

            // Range(0, 2) returns 0 or 1, so which name is passed first is a coin flip.
            if (UnityEngine.Random.Range(0, 2) == 0)
                AppUi.SetStartup(new BattleboardPassAndPlayHandler(p1.text, p2.text, e, SaveGameManager.PassPlay));
            else
                AppUi.SetStartup(new BattleboardPassAndPlayHandler(p2.text, p1.text, e, SaveGameManager.PassPlay));

            LoadGameboard();
        }
        else
        {
            warningBox.InitUI("Name fields cannot be empty or the same!", "OK", Option.None<String>(), MessageBoxInputPopupAnchor.CenterAnchor);
            // Assigned with = so repeated failures replace the OK handler rather than adding more.
            warningBox.onYesClick = (o, e) => warningBox.gameObject.SetActive(false);
            warningBox.gameObject.SetActive(true);           
        }
    }

    public new void Start()
    {
        base.Start();

        // The defaults apply only until a game has been started and the names saved.
        p1.text = PlayerPrefs.GetString("PassAndPlay.P1", "PlayerOne");
        p2.text = PlayerPrefs.GetString("PassAndPlay.P2", "PlayerTwo");

    }
}
