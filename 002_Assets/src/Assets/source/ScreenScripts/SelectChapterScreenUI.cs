/*
 * Lists the campaign chapters as a paged set of rows. `Start` builds the chapter list, skipping
 * packages that are unavailable and marking unpurchased ones as locked. It then restores the page
 * offset and fills the rows. Scrolling moves the offset by four, and `RefreshButtons` rewrites
 * every row, saves the offset and toggles the arrows. `LoadChapter` sends locked chapters to a
 * purchase screen and opens unlocked ones in the mission intro.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using com.belvaro;

public class SelectChapterScreenUI : ScreenHelper 
{
    /// <summary>
    /// The index of the chapter shown in `rows[0]`. It is restored from `campaign_scrollidx` and
    /// written back on each refresh.
    /// </summary>
    private int mScrollIdx;
    private List<CampaignChapter> campaignChapters = new List<CampaignChapter>();
    public ChapterManager[] rows;
    public GameObject prevBtn;
    public GameObject nextBtn;
    public TextMeshProUGUI syncButtonLabel;

    /// <summary>
    /// Chapters whose package is unavailable are left out entirely, so later chapters move up a
    /// slot. Chapters from `PackageNames.None` are never locked.
    /// </summary>
    private void AddNewChapter(string name, string text, PackageNames package, float aspectRatio = 1)
    {
        if (!StarRealmsPackageAvailability.IsAvailable[package])
            return;

        CampaignChapter thisCampaignChapter = new CampaignChapter();
        thisCampaignChapter.name = name;
        thisCampaignChapter.text = text;
        thisCampaignChapter.package = package;
        thisCampaignChapter.aspectRatio = aspectRatio;

        if (package == PackageNames.None)
        {
            thisCampaignChapter.isLocked = false;
        }
        else
        {
            thisCampaignChapter.isLocked = !Registration.Instance.IsPurchase(package);
        }
        campaignChapters.Add(thisCampaignChapter);
    }

    new public void Start () {

        base.Start();
        
        // The label reads `Sync` only when the stored flag is exactly 1, and `Save` otherwise.
        if (PlayerPrefs.GetInt("campaign_synced", 0) == 1)
        {
            syncButtonLabel.text = "Sync";
        }
        else
        {
            syncButtonLabel.text = "Save";
        }

        // Restored without checking it against the chapter count. A stored 8 with only 6 chapters
        // leaves every row empty and only the previous arrow visible.
        mScrollIdx = PlayerPrefs.GetInt("campaign_scrollidx", 0);

        // Order here is display order. The eighth and eleventh entries pass an aspect ratio of 2,
        // and the rest use the default of 1.
        AddNewChapter("chapterone", "Chapter One:\nFirst Command", PackageNames.None); 
        AddNewChapter("chaptertwo", "Chapter Two:\nRise to Power", PackageNames.MainPackage);
        AddNewChapter("chapterthree", "Chapter Three:\nBetrayed", PackageNames.GambitsExpansion);
        AddNewChapter("chapterfour", "Chapter Four:\nFinal Gambit", PackageNames.GambitsExpansion);
        AddNewChapter("chapterfive", "Chapter Five:\nSupernova", PackageNames.CrisisBasesAndShips);
        AddNewChapter("chaptersix", "Chapter Six:\nAsset Control", PackageNames.CrisisEvents);
        AddNewChapter("chapterseven", "Chapter Seven:\nRedemption", PackageNames.CrisisHeroes);
        AddNewChapter("chaptereight", "Chapter Eight:\nFor the Empire!", PackageNames.CrisisFleets, 2);
        AddNewChapter("chapternine", "Chapter Nine:\nBeyond the Nebula", PackageNames.ColonyWars);
        AddNewChapter("chapterten", "Chapter Ten:\nColony Wars", PackageNames.ColonyWars);
        AddNewChapter("chaptereleven", "Chapter Eleven:\nCosmic Gambit", PackageNames.CosmicExpansion, 2);
        AddNewChapter("chaptertwelve", "Chapter Twelve:\nStrange Alliances", PackageNames.CosmicExpansion);
        AddNewChapter("chapterthirteen", "Chapter Thirteen:\nCoalition Victory", PackageNames.UnitedCommand);
        AddNewChapter("chapterfourteen", "Chapter Fourteen:\nA Time For Heroes", PackageNames.UnitedHeroes);
        AddNewChapter("chapterfifteen", "Chapter Fifteen:\nCommand Execution", PackageNames.UnitedAssault);
        AddNewChapter("chaptersixteen", "Chapter Sixteen:\nA Costly Mission", PackageNames.UnitedMissions);

        RefreshButtons();
    }

    private void RefreshButtons()
    {
        // With 4 rows, an offset of 4 and 10 chapters, the rows show chapters 4 to 7. Both arrows
        // are then active, since 4 + 4 < 10 and 4 > 0.
        for (int i = 0; i < rows.Length; i++)
        {
            int thisIdx = i + mScrollIdx;
            if (thisIdx >= campaignChapters.Count)
            {
                // Rows past the end of the list get a null chapter.
                rows[i].Chapter = null;
            }
            else
            {
                rows[i].Chapter = campaignChapters[thisIdx];
            }
        }

        PlayerPrefs.SetInt("campaign_scrollidx", mScrollIdx);

        // The next arrow shows only while chapters remain beyond the last row, and the previous
        // arrow only when the offset is above zero.
        nextBtn.SetActive((mScrollIdx + rows.Length) < campaignChapters.Count);
        prevBtn.SetActive(mScrollIdx > 0);
    }

    public void LoadChapter(CampaignChapter chapter)
    {
        // For a locked chapter, the source is recorded as `chapterSelect` before routing. The main
        // package goes to its own buy screen, and any other package is passed to the expansion buy
        // screen through `InitPackage`.
        if (chapter.isLocked)
        {
            StoreScreenUI.prevScreen = "chapterSelect";
            StoreScreenUI.RecordPrevScreen(chapter.package, false);
            if (chapter.package == PackageNames.MainPackage)
            {
                LoadMenu("BuyMainPackageScreen");
            }
            else
            {
                BuyExpansionScreenUI.InitPackage = chapter.package;
                LoadMenu("BuyExpansionScreenUI");
            }

            return;
        }
        // The chapter name is handed to the mission intro through a static field before the menu
        // loads.
        MissionIntroScreen2.ChapterName = chapter.name;
        LoadMenu("MissionIntroScreenUI");
    }

    public void ScrollNext()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
        // Moves a fixed four chapters regardless of `rows.Length`. Bounds come only from which
        // arrows `RefreshButtons` leaves visible.
        mScrollIdx += 4;

        RefreshButtons();
    }

    public void ScrollPrev()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
        mScrollIdx -= 4;

        RefreshButtons();
    }
}
