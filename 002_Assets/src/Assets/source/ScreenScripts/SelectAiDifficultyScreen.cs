/*
 * Runs the AI difficulty screen. Three toggle buttons act as a radio group, and the choice is
 * persisted as `easy`, `med` or `hard` under `ai.difficulty`. `Start` restores the stored choice.
 * `StartGame` picks the matching AI info, starts a game against it (or AI versus AI while V is
 * held), and loads the gameboard.
 */
using UnityEngine;

public class SelectAiDifficultyScreen : StartMenuScreen
{
    public GuiToggleButton easyBtn;
    public GuiToggleButton medBtn;
    public GuiToggleButton hardBtn;
    public SelectedExpansionsScript2 expansions;

    InitGamePlayerInfo easyAi = new InitGamePlayerInfo("Easy AI", "Viper", "Easy");
    InitGamePlayerInfo medAi = new InitGamePlayerInfo("Medium AI", "Corvette", "Medium");
    InitGamePlayerInfo hardAi = new InitGamePlayerInfo("Hard AI", "Brain World", "Hard");
    public PrefBackedVar mDifficulty = new PrefBackedVar("ai.difficulty", "easy");

    public void EasyClick()
    {
        easyBtn.Toggled = true;
        medBtn.Toggled = false;
        hardBtn.Toggled = false;

        mDifficulty.Value = "easy";
    }

    public void MedClick()
    {
        easyBtn.Toggled = false;
        medBtn.Toggled = true;
        hardBtn.Toggled = false;

        mDifficulty.Value = "med";
    }

    public void HardClick()
    {
        easyBtn.Toggled = false;
        medBtn.Toggled = false;
        hardBtn.Toggled = true;

        mDifficulty.Value = "hard";
    }

    /// <summary>
    /// Hides the base `Start` with `new` and calls it explicitly first. Any stored value other than
    /// `med` or `hard` falls back to easy.
    /// </summary>
    new public void Start()
    {
        base.Start();

        string difficulty = mDifficulty.Value;
        if (difficulty == "med") MedClick();
        else if (difficulty == "hard") HardClick();
        else EasyClick();
    }

    public void StartGame()
    {
        // Reads the toggles, not the stored string. Each click sets both, so the two agree.
        InitGamePlayerInfo ai = easyAi;
        if (medBtn.Toggled) ai = medAi;
        else if (hardBtn.Toggled) ai = hardAi;

        // Holding V at the moment of starting runs AI versus AI with the selected AI type instead
        // of a human game.
        if (Input.GetKey(KeyCode.V))
        {
            AppUi.StartAiVsAi(ai.aiType, expansions.GetSelectedExpansions());
        }
        else
        {
            AppUi.StartNewVsAi(ai, expansions.GetSelectedExpansions());
        }

        LoadGameboard();
    }
}
