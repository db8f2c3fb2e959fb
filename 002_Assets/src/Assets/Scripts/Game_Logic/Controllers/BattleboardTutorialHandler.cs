/*
 * Starts a scripted tutorial level: the constructor loads the level state and its script from
 * Resources, and StartGame binds both to the scene's tutorial controller.
 */
using System;
using com.belvaro;
using UnityEngine;

public class BattleboardTutorialHandler : BattleBoardEventHandler
{
	GameState mGame;
	TutorialScript mScript;
    int uiSeed;
	
	/// <summary>
	/// The UI seed is a weighted sum of character codes, each multiplied by its 1-based position;
	/// level "1a" gives 1*49 + 2*97 = 243.
	/// </summary>
	public BattleboardTutorialHandler(string level)
    {
        var seed = 0;
        for (int i = 0; i < level.Length; i++)
        {
            seed += (i + 1) * level[i];
        }
        uiSeed = seed;
		mGame = new GameState();
        GameStateInitializer.StartSinglePlayerLevel(mGame, "tutorial/level_" + level, new SinglePlayerNewGameInfo(), 0, string.Empty);
        
		var filename = "tutorial/" + level;
		var text = Resources.Load<TextAsset>(filename).text;
		mScript = TutorialScript.Parse(text);
	}
	
	public override void StartGame(AppUi ui)
    {
        base.StartGame(ui);
        BattleboardUIController.Instance.panels.gameMenu.SetMenuButtons(true, false, false);
        ui.SetupGame(mGame, mGame.HumanPlayer, uiSeed);
		var tgc = UnityEngine.Object.FindObjectOfType<TutorialGameController>();
		tgc.Setup(mGame, ui);
		tgc.tutorialScript = mScript;
		ui.gameController = tgc;
        ui.ResetUi(true);
        ui.gameController.StartGame();
    }
	
}
