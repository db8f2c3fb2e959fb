/*
 * Runs the AI difficulty screen with hard mode gated on owning the main package. A lock image
 * shows while it is locked, and clicking hard while locked opens the main package purchase screen
 * instead. The choice is persisted under `ai.difficulty` like the older screen. `StartGame` reads
 * that stored string rather than the buttons.
 */
using UnityEngine;

public class SelectAiDifficultyScreenUI : ScreenHelper
{
    public AiDifficultyButtonManager easyBtn;
    public AiDifficultyButtonManager medBtn;
    public AiDifficultyButtonManager hardBtn;
    public SelectedExpansionsScriptUI expansions;
    public UnityEngine.UI.Image lockImage;

    InitGamePlayerInfo easyAi = new InitGamePlayerInfo("Easy AI", "Viper", "Easy");
    InitGamePlayerInfo medAi = new InitGamePlayerInfo("Medium AI", "Corvette", "Medium");
    InitGamePlayerInfo hardAi = new InitGamePlayerInfo("Hard AI", "Brain World", "Hard");
    PrefBackedVar mDifficulty = new PrefBackedVar("ai.difficulty", "easy");

    private bool HardModeLocked
    {
        // Locked whenever the main package is not purchased, checked again on every read.
        get { return !Registration.Instance.IsPurchase(PackageNames.MainPackage); }
    }

    public void EasyClick()
    {
        easyBtn.SetStatus(true);
        medBtn.SetStatus(false);
        hardBtn.SetStatus(false);

        mDifficulty.Value = "easy";
    }

    public void MedClick()
    {
        easyBtn.SetStatus(false);
        medBtn.SetStatus(true);
        hardBtn.SetStatus(false);

        mDifficulty.Value = "med";
    }

    /// <summary>
    /// While locked, neither the buttons nor the stored value change. Only the purchase screen is
    /// opened.
    /// </summary>
    public void HardClick()
    {
        if (!HardModeLocked)
        {
            easyBtn.SetStatus(false);
            medBtn.SetStatus(false);
            hardBtn.SetStatus(true);

            mDifficulty.Value = "hard";
        }
        else
        {
            LoadMenu("BuyMainPackageScreen");
        }
    }

    new public void Start()
    {
        base.Start();

        lockImage.gameObject.SetActive(HardModeLocked);

        string difficulty = mDifficulty.Value;
        if (difficulty == "med") MedClick();
        else if (difficulty == "hard")
        {
            // A stored `hard` while locked is shown as medium, and `MedClick` overwrites the
            // stored value with `med`.
            if (HardModeLocked)
            {
                MedClick();
            }
            else
            {
                HardClick();
            }
        }
        else EasyClick();
    }

    public void StartGame()
    {
        InitGamePlayerInfo ai = easyAi;
        // Uses the stored value. `Start` and `HardClick` only leave `hard` stored when hard mode
        // is unlocked.
        string difficulty = mDifficulty.Value;
        if (difficulty == "med") ai = medAi;
        else if (difficulty == "hard") ai = hardAi;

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
