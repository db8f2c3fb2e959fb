// The campaign's screens in the menu scene: the chapter list and the mission briefing.
using UnityEngine;
using UnityEngine.UI;

namespace Host {
    public static class Campaign {
        public static void AddScreens(GameObject parent) {
            // a row for each chapter of the page, the pages before and after, Back
            var chapters = MainMenu.Screen<SelectChapterScreenUI>(parent, "SelectCampaignChapterMenuUI");
            chapters.rows = new ChapterManager[4];
            for (var i = 0; i < chapters.rows.Length; i++) {
                var row = chapters.rows[i] = MainMenu.Child(chapters.gameObject, "Chapter" + i).AddComponent<ChapterManager>();
                row.gameObject.AddComponent<Button>().onClick.AddListener(row.OnClick);
            }
            chapters.prevBtn = MainMenu.Button(chapters.gameObject, "Prev", chapters.ScrollPrev).gameObject;
            chapters.nextBtn = MainMenu.Button(chapters.gameObject, "Next", chapters.ScrollNext).gameObject;
            MainMenu.Button(chapters.gameObject, "Back", chapters.GoBack);
            // Save, or Sync once saved: the campaign's progress kept with the player's account
            chapters.syncButtonLabel = MainMenu.Label(MainMenu.Button(chapters.gameObject, "Sync", chapters.OnSyncGameData).gameObject, "Text", "Save");

            // the briefing: a button for each mission of the chapter, its pages before and after, the difficulty, accept, Back
            var briefing = MainMenu.Screen<MissionIntroScreen2>(parent, "MissionIntroScreenUI");
            var go = briefing.gameObject;
            briefing.buttonInfo = new[] { new MissionButtonInfo { buttonName = "mission" }, new MissionButtonInfo { buttonName = "boss" } };
            briefing.pages = new GuiElement[5];
            for (var i = 0; i < briefing.pages.Length; i++) {
                briefing.pages[i] = MainMenu.Child(go, "Page" + i).AddComponent<GuiElement>();
            }
            // the challenges page: a line for each of the mission's challenges
            briefing.achievementLines = new AchievementLine[3];
            for (var i = 0; i < briefing.achievementLines.Length; i++) {
                briefing.achievementLines[i] = MainMenu.Child(briefing.pages[4].gameObject, "Challenge" + i).AddComponent<AchievementLine>();
            }
            briefing.playerScreen = MainMenu.Child(go, "Player").AddComponent<MissionIntroPlayerScreen>();
            briefing.aiScreen = MainMenu.Child(go, "Ai").AddComponent<MissionIntroPlayerScreen>();
            briefing.missionButtonRow = MainMenu.Child(go, "Missions").AddComponent<GuiElement>();
            briefing.normalModeText = "Normal";
            briefing.hardModeText = "Hard";
            briefing.prevButton = MainMenu.ImguiButton(go, "Prev", "Prev", go, "PrevPage").gameObject;
            briefing.nextButton = MainMenu.ImguiButton(go, "Next", "Next", go, "NextPage").gameObject;
            briefing.difficultyButton = MainMenu.ImguiButton(go, "Difficulty", briefing.normalModeText, go, "ToggleDifficulty");
            briefing.acceptButton = MainMenu.ImguiButton(go, "Accept", "Accept", go, "AcceptMission");
            MainMenu.ImguiButton(go, "Back", "Back", go, "GoBack");
            // a mission's button: its stars won, lit or dimmed; its image is tinted while it is the one selected
            briefing.missionButtonPrefab = Engine.Prefab(() => {
                var button = new GameObject("MissionButton");
                button.AddComponent<GuiImage>();
                button.AddComponent<GuiButton>();
                var script = button.AddComponent<MissionButtonScript>();
                script.activeStar = new Sprite { name = "ActiveStar" };
                script.disabledStar = new Sprite { name = "DisabledStar" };
                script.stars = new Image[3];
                for (var i = 0; i < script.stars.Length; i++) {
                    script.stars[i] = MainMenu.Child(button, "Star" + i).AddComponent<Image>();
                }
                return button;
            });
        }
    }
}
