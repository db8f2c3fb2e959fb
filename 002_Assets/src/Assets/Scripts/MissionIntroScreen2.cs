/*
 * Drives a chapter's mission-select and briefing screen. Start reads the chapter resource named by
 * ChapterName and the stored difficulty, then SetHardMode picks the normal or hard level list, and
 * LoadChapter rebuilds one button per level. Each button sends its index to SelectMissionLevel,
 * which loads that level's XML through LoadMissionLevel. That parse fills the story and rules text
 * and the player and AI decks, and rebuilds mScenes, the ordered list that NextPage and PrevPage
 * step through with wrap-around. AcceptMission then starts the selected level.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Networking;


using UnityExtensions;
using com.belvaro;
using CGRandom = System.Random; // Avoid confusion with UnityEngine.Random class.

public class MissionIntroScreen2 : StartMenuScreen
{
    /// <summary>
    /// Read only in Start, so it must hold the wanted chapter before this screen starts; it also
    /// keys the stored hard-mode flag.
    /// </summary>
    public static string ChapterName = "chapterone";

    private ChapterInfo mChapterInfo;

    /// <summary>
    /// Levels of the current difficulty, refilled by LoadChapter; button indexes and mSelLevelIdx
    /// index into this array.
    /// </summary>
    private LevelInfo[] mLevels;

    public MissionButtonInfo[] buttonInfo;
    public GameObject missionButtonPrefab;
    public GuiElement missionButtonRow;

    private int mSelPageIdx;

    private int mSelSceneIdx;

    /// <summary>
    /// Flat list of briefing steps in display order: one entry per story paragraph, one per rules
    /// paragraph, then a final page-4 entry. It is replaced on every level load and also handed to
    /// the player screens in SetupPlayerScreen.
    /// </summary>
    private List<MissionIntroScene> mScenes = new List<MissionIntroScene>();

    // Card pages
    private string[] mStoryText;
    private int mSelStoryIdx;

    private string[] mRulesText;
    private int mSelRulesIdx;

    public GuiElement[] pages;

    public MissionIntroPlayerScreen playerScreen;
    public MissionIntroPlayerScreen aiScreen;

    public GuiElement mainBox;

    // Intro Page

    public GuiLabel chatperTitleLabel;

    public GuiLabel headerLabel;
    public GuiLabel header2Label;
    public GuiLabel screen2SubHeader;
    public GuiLabel synopsisLabel;

    public GuiLabel storyLabel;
    public GuiLabel rulesLabel;
    public GuiLabel aiLabel;

    public GuiButton rulesScroller;

    public GameObject nextButton;
    public GameObject prevButton;
    public GuiButton acceptButton;

    public GuiImage lockIcon;
    public GuiLabel lockLabel;

    public GuiButton difficultyButton;
    public GuiElement[] coloredElements;
    public string normalModeText;
    public string hardModeText;
    public string normalModeStyle;
    public string hardModeStyle;
    public Color selectedButtonTint = Color.white;
    public Color normalColor = Color.blue;
    public Color hardColor = Color.red;

    public GuiLabel achievementsHeader;
    public AchievementLine[] achievementLines;

    private GameObject[] mMissionButtons;

    public GuiLabel subheadText;

    private int mSelLevelIdx;

    /// <summary>
    /// Created in Start with a default of false; its Value decides which level list LoadChapter
    /// uses.
    /// </summary>
    private BoolPrefBackedVar mHardMode;

    public AudioSource narratorAudio;

    /// <summary>
    /// A request for hard mode is turned into normal mode when the main package purchase is
    /// missing. The result is stored before the visuals and level list are switched.
    /// </summary>
    private void SetHardMode(bool v, bool selectHighest)
    {
        // Don't allow toggling unless the purchase has been installed.
        if (v && !Registration.Instance.IsPurchase(PackageNames.MainPackage))
        {
            v = false;
        }

        mHardMode.Value = v;
        if (mHardMode.Value)
        {
            difficultyButton.text = hardModeText;
            difficultyButton.guiStyleName = hardModeStyle;
            subheadText.OverrideColor = hardColor;
            Array.ForEach(coloredElements, (c) =>
            {
                c.GuiColor = hardColor;
            });
        }
        else
        {
            difficultyButton.text = normalModeText;
            difficultyButton.guiStyleName = normalModeStyle;
            subheadText.OverrideColor = normalColor;
            Array.ForEach(coloredElements, (c) =>
            {
                c.GuiColor = normalColor;
            });
        }
        // The level list depends on mHardMode, so the buttons are rebuilt after every difficulty
        // change.
        LoadChapter(selectHighest);
    }

    private void ToggleDifficulty()
    {
        // Passing true reselects the highest unlocked level, because the previous index refers to
        // the other difficulty's list.
        SetHardMode(!mHardMode.Value, true);
    }

    // ================================================================================================
    // Navigation Code

    private void SelectPage(int idx)
    {
        // Hides every page first, so exactly one page in pages is active afterwards.
        for (int i = 0; i < pages.Length; ++i)
        {
            pages[i].gameObject.SetActive(false);
        }
        mSelPageIdx = idx;
        pages[mSelPageIdx].gameObject.SetActive(true);
    }

    private void SelectScene(int idx)
    {
        // Wraps a step before the start to the end: with 5 scenes, PrevPage from 0 gives -1, then
        // 5 + -1 = 4, the last scene.
        if (idx < 0)
        {
            idx = mScenes.Count + idx;
        }
        // Wraps past the end: with 5 scenes, NextPage from 4 gives 5 % 5 = 0.
        idx %= mScenes.Count;
        mSelSceneIdx = idx;

        var scene = mScenes[mSelSceneIdx];
        SelectPage(scene.page);
        // Page 0 shows story paragraphs, page 1 rules paragraphs, pages 2 and 3 the player and AI
        // deck screens. Page 4 only needs its page activated, so it has no case.
        switch (scene.page)
        {
            case 0:
                SelectStoryPage(scene.subpage);
                break;
            case 1:
                SelectRulesPage(scene.subpage);
                break;
            case 2:
                playerScreen.SelectPage(scene.subpage);
                break;
            case 3:
                aiScreen.SelectPage(scene.subpage);
                break;
        }
    }

    /// <summary>
    /// Overload for string parameters such as GUI button messages; text that does not parse as an
    /// integer is ignored.
    /// </summary>
    private void SelectScene(string idx)
    {
        int i;
        if (int.TryParse(idx, out i))
        {
            SelectScene(i);
        }
    }

    public void NextPage()
    {
        SelectScene(mSelSceneIdx + 1);
    }

    public void PrevPage()
    {
        SelectScene(mSelSceneIdx - 1);
    }

    /// <summary>
    /// Joins the inner text of every node with newlines and no trailing newline; an empty list
    /// gives an empty string.
    /// </summary>
    private string catstr(XmlNodeList l)
    {
        string s = string.Empty;
        foreach (XmlNode n in l)
        {
            if (s.Length > 0)
            {
                s += "\n";
            }
            s += n.InnerText;
        }
        return s;
    }

    private string[] strarr(XmlNodeList l)
    {
        var s = new List<string>();
        foreach (XmlNode n in l)
        {
            s.Add(n.InnerText);
        }
        return s.ToArray();
    }

    private void SelectStoryPage(int idx)
    {
        mSelStoryIdx = idx;
        storyLabel.text = mStoryText[mSelStoryIdx];
    }

    private void NextStory()
    {
        // The modulo wraps from the last paragraph back to the first.
        SelectStoryPage((mSelStoryIdx + 1) % mStoryText.Length);
    }

    private bool HasMoreStory()
    {
        return mSelStoryIdx < mStoryText.Length - 1;
    }

    private void SelectRulesPage(int idx)
    {
        mSelRulesIdx = idx;
        rulesLabel.text = mRulesText[mSelRulesIdx];
        // The scroller is switched off whenever a rules paragraph is shown.
        rulesScroller.enabled = false;
    }

    private void NextRules()
    {
        SelectRulesPage((mSelRulesIdx + 1) % mRulesText.Length);
    }

    private bool HasMoreRules()
    {
        return mSelRulesIdx < mRulesText.Length - 1;
    }

    // Level info loading

    private MissionButtonInfo GetBtnInfo(string s)
    {
        foreach (var b in buttonInfo)
        {
            if (b.buttonName == s)
            {
                return b;
            }
        }
        QualeniaLogger.LogWarning("Unable to find btninfo=" + s);
        return null;
    }

    /// <summary>
    /// True only for the chapter names "chapterthree" and "chapterfour".
    /// </summary>
    private bool IsGambitsSelectableFor(string chapter)
    {
        return chapter.Equals("chapterthree") || chapter.Equals("chapterfour");
    }

    private CardPage LoadCardPage(string name, XmlNodeList nodes)
    {
        List<CardQty> cards = new List<CardQty>();
        foreach (XmlNode n in nodes)
        {
            // Each card node needs both a qty and a name attribute; qty must parse as an integer.
            cards.Add(new CardQty() { qty = Convert.ToInt32(n.Attributes["qty"].Value), card = n.Attributes["name"].Value });
        }
        return new CardPage
        {
            pageName = name,
            cards = cards.ToArray()
        };
    }

    private void SetupPlayerScreen(XmlElement player, MissionIntroPlayerScreen screen, int pagenum)
    {
        // Authority falls back to 50 when the attribute is absent.
        screen.authLabel.text = XmlUtils.GetIntAttr(player, "authority", 50).ToString();
        // Reuses the part of the level header before its first colon as a prefix, for example
        // "Mission 1" from "Mission 1: Ambush".
        string headerPrefix = headerLabel.text.Split(':')[0];
        screen.playerNameLabel.text = String.Format("{0}: {1} Starting Deck", headerPrefix, player.Attributes["name"].Value);
        var avatarName = XmlUtils.GetXmlAttr(player, "avatar", "Brain World");
        Texture2D playerLogo = Resources.Load("avatar/" + avatarName) as Texture2D;
        screen.avatarImage.texture = playerLogo.ToGuiTexture();
        var pages = new List<CardPage>();
        // Three deck cases: no deck element gives the built-in two-card-type starting deck; a deck
        // with cards lists them; an empty deck element gives an empty "Special Deck" page.
        if (player.SelectSingleNode("deck") == null)
        {
            pages.Add(new CardPage
            {
                pageName = "Starting Deck",
                cards = new CardQty[]
                {
                    new CardQty() { qty = 2, card = "Viper" },
                    new CardQty() { qty = 8, card = "Scout" }
                }
            });
        }
        else if (player.SelectNodes("deck/card").Count > 0)
        {
            pages.Add(LoadCardPage("Starting Deck", player.SelectNodes("deck/card")));
        }
        else
        {
            pages.Add(new CardPage
            {
                pageName = "Special Deck",
                cards = new CardQty[0]
            });
        }
        // Cards already in play are an optional second page, taken from the bases element.
        if (player.SelectSingleNode("bases") != null)
        {
			pages.Add(LoadCardPage("Cards in Play", player.SelectNodes("bases/card")));
        }

        // pagenum tells the screen which mScenes page number it serves: 2 for the player, 3 for
        // the AI.
        screen.SetPages(pages.ToArray(), mScenes, pagenum);
    }

    private void LoadMissionLevel(string level, bool accessible)
    {
        QualeniaLogger.Log("Loading mission level " + level);

        // Starts a fresh scene list; the loops below append in story, rules, final order.
        mScenes = new List<MissionIntroScene>();

        var levelXml = AppUtils.LoadTextResource(level, "xml");

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(levelXml);
        doc.Normalize();

        mStoryText = strarr(doc.SelectNodes("level/cutscene/story/p"));
        for (int i = 0; i < mStoryText.Length; ++i)
        {
            mScenes.Add(new MissionIntroScene()
            {
                page = 0,
                subpage = i
            });
        }
        // Shows the first story paragraph up front; a level with no story paragraphs adds no
        // page-0 scenes.
        SelectStoryPage(0);

        mRulesText = strarr(doc.SelectNodes("level/cutscene/rules/p"));
        // A level without rules paragraphs still gets one rules page, using the standard-rules
        // text.
        if (mRulesText.Length == 0)
        {
            mRulesText = new string[] { "Standard Star Realms rules apply. Defeat your opponent to advance." };
        }
        for (int i = 0; i < mRulesText.Length; ++i)
        {
            mScenes.Add(new MissionIntroScene()
            {
                page = 1,
                subpage = i
            });
        }
        SelectRulesPage(0);

        synopsisLabel.text = catstr(doc.SelectNodes("level/cutscene/synopsis/li"));
        headerLabel.text = doc.SelectSingleNode("level/cutscene").Attributes["header"].Value;
        // Split returns an array that fills String.Format's argument list, so {0} is the first
        // header segment: "Mission 1: Ambush" becomes "Mission 1: MISSON BRIEFING".
        header2Label.text = String.Format("{0}: MISSON BRIEFING", headerLabel.text.Split(':'));
        // Takes the text after the first colon, leading space included, so the header must contain
        // a colon.
        screen2SubHeader.text = headerLabel.text.Split(':')[1];
        // The AI player is the player element with an ai attribute; the human player is the one
        // without.
        var aiPlayer = doc.SelectSingleNode("level/player[@ai]");

        aiLabel.text = aiPlayer.Attributes["name"].Value;

        SetupPlayerScreen(doc.SelectSingleNode("level/player[not(@ai)]") as XmlElement, playerScreen, 2);
        SetupPlayerScreen(aiPlayer as XmlElement, aiScreen, 3);

        string narratorClip = XmlUtils.GetXmlAttr(doc.SelectSingleNode("level/cutscene"), "narrator", null);
        QualeniaLogger.Log("Playing narclip " + narratorClip);
        // Narration plays only for unlocked levels that name a clip.
        if (narratorClip != null && accessible)
        {
            AudioClip clip = Resources.Load(narratorClip) as AudioClip;
            if (clip == null)
            {
                QualeniaLogger.LogWarning("Unable to load " + narratorClip);
            }
            else
            {
                // Comparing clip names keeps a clip that is already loaded from restarting when
                // the same level is selected again.
                if ((narratorAudio.clip == null) || (narratorAudio.clip.name != clip.name))
                {
                    narratorAudio.Stop();
                    narratorAudio.clip = clip;
                    narratorAudio.Play();
                }
            }
        }

        XmlNode achievementsNode = doc.SelectSingleNode("level/achievements");
        Achievements.Instance.ParseAchievements(achievementsNode as XmlElement);

        achievementsHeader.text = headerLabel.text.Split(':')[0] + ": CHALLENGES";
        // Each line reads the achievement entry at the same index, so the parsed achievements must
        // have at least as many entries as achievementLines.
        for (int i = 0; i < achievementLines.Length; ++i)
        {
            achievementLines[i].text = Achievements.Instance.achievementDatas[i].exp;
        }

        // The final page-4 step follows the rules pages in mScenes.
        mScenes.Add(new MissionIntroScene()
        {
            page = 4,
            subpage = 0
        });
        mainBox.gameObject.SetActive(true);

        // Every level load begins the briefing at its first step.
        SelectScene(0);
    }

    // UI

    private bool IsLevelAccessible(int i)
    {
        // A level is unlocked when it has no prerequisite or its prerequisite level is complete.
        return ((mLevels[i].prereq == null) || LevelManager.IsLevelComplete(mLevels[i].prereq));
    }

    private void SelectMissionLevel(string istr)
    {
        // The index comes from a button's targetParam or from LoadChapter, both as decimal
        // strings.
        mSelLevelIdx = Convert.ToInt32(istr);

        string levelName = mLevels[mSelLevelIdx].level;
        bool accessible = IsLevelAccessible(mSelLevelIdx);

        // The level is loaded even when locked, so its briefing can still be read behind the lock.
        LoadMissionLevel(levelName, accessible);

        if (accessible)
        {
            lockIcon.enabled = false;
            lockLabel.enabled = false;
            acceptButton.enabled = true;
            storyLabel.OverrideColor = Color.white;
            nextButton.SetActive(true);
            prevButton.SetActive(true);
        }
        else
        {
            lockIcon.enabled = true;
            lockLabel.enabled = true;
            // A locked first level gets the normal-mode message; any other locked level gets the
            // previous-mission message.
            if (mSelLevelIdx == 0)
            {
                lockLabel.text = "Complete normal mode to unlock.";
            }
            else
            {
                lockLabel.text = "Complete the previous mission to unlock.";
            }
            nextButton.SetActive(false);
            prevButton.SetActive(false);
            acceptButton.enabled = false;
            storyLabel.OverrideColor = Color.gray;
        }

        // Clears every button tint, then highlights only the selected one.
        foreach (var mb in mMissionButtons)
        {
            mb.GetComponent<GuiImage>().GuiColor = Color.white;
        }
        mMissionButtons[mSelLevelIdx].GetComponent<GuiImage>().GuiColor = selectedButtonTint;
    }

    private void LoadChapter(bool selectHighest)
    {
        // ToArray copies the chosen list into the array that buttons and mSelLevelIdx index into.
        mLevels = (mHardMode.Value ? mChapterInfo.HardLevels : mChapterInfo.NormalLevels).ToArray();
        // Buttons from an earlier load are destroyed before the array is replaced, so switching
        // difficulty leaves no stale buttons.
        if (mMissionButtons != null)
        {
            foreach (var button in mMissionButtons)
            {
                Destroy(button);
            }
        }
        mMissionButtons = new GameObject[mLevels.Length];
        int highestAvailable = -1;
        for (int i = 0; i < mLevels.Length; ++i)
        {
            var missionButton = GameObject.Instantiate(missionButtonPrefab);
            missionButton.transform.parent = this.missionButtonRow.gameObject.transform;
            // Star count comes from the level's "_achievement" data entry; a level with no entry
            // shows zero stars.
            if (DataManager.Instance.HasData(mLevels[i].level + "_achievement"))
            {
                missionButton.GetComponent<MissionButtonScript>().SetStars(DataManager.Instance.GetData<int>(mLevels[i].level + "_achievement"));
            }
            else
            {
                missionButton.GetComponent<MissionButtonScript>().SetStars(0);
            }
            mMissionButtons[i] = missionButton;
            // Loops in ascending order, so this ends as the last unlocked index. For example, with
            // unlock flags true, true, false it is 1.
            if (IsLevelAccessible(i))
            {
                highestAvailable = i;
            }

            var b = GetBtnInfo(mLevels[i].buttonName);
            var button = missionButton.GetComponent<GuiButton>();
            // Each button calls SelectMissionLevel on this object with its own index as a string.
            button.target = gameObject;
            button.targetMessage = "SelectMissionLevel";
            button.targetParam = i.ToString();
        }

        if (selectHighest)
        {
            // If no level is unlocked, index 0 is selected and shown locked.
            SelectMissionLevel(highestAvailable < 0 ? "0" : highestAvailable.ToString());
        }
        else
        {
            // Keeps the current index, so the same position stays selected after a rebuild.
            SelectMissionLevel(mSelLevelIdx.ToString());
        }
    }

    private void AcceptMission()
    {
        string levelName = mLevels[mSelLevelIdx].level;
        // The chapter title is passed along with the level resource name before the gameboard
        // loads.
        AppUi.StartNewSinglePlayerLevel(levelName, mChapterInfo.title);

        LoadGameboard();
    }

    public override void GoBack()
    {
        base.GoBack();

    }

    void Start()
    {
        base.Start();

        var chapterRes = "chapters/" + ChapterName;
        QualeniaLogger.Log("Loading " + chapterRes);
        var chapterText = Resources.Load<TextAsset>(chapterRes).text;
        mChapterInfo = new ChapterInfo(chapterText);
        // The title comes from the parsed chapter text, before the difficulty is applied.
        chatperTitleLabel.text = mChapterInfo.title;

        mHardMode = new BoolPrefBackedVar(ChapterName + ".hardmode", false);
        // Runs the first full build: difficulty visuals, mission buttons and the highest unlocked
        // level.
        SetHardMode(mHardMode.Value, true);
    }

    /// <summary>
    /// Marks every level of the current difficulty complete and rebuilds, so all of them show as
    /// unlocked.
    /// </summary>
    public void UnlockAll()
    {
        foreach (var level in mLevels)
        {
            LevelManager.Instance.MarkComplete(level.level);
        }
        SetHardMode(mHardMode.Value, true);
    }
}
