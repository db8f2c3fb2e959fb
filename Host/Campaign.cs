// The campaign's screens in the menu scene: the chapter list and the mission briefing.
using UnityEngine;
using UnityEngine.UI;

namespace Host {
    public static class Campaign {
        public static void AddScreens(GameObject parent) {
            var chapters = MainMenu.Screen<SelectChapterScreenUI>(parent, "SelectCampaignChapterMenuUI");
            chapters.rows = new ChapterManager[4];
            for (var i = 0; i < chapters.rows.Length; i++) {
                chapters.rows[i] = MainMenu.Child(chapters.gameObject, "Chapter" + i).AddComponent<ChapterManager>();
            }

            var briefing = MainMenu.Screen<MissionIntroScreen2>(parent, "MissionIntroScreenUI");
            briefing.buttonInfo = new[] { new MissionButtonInfo { buttonName = "mission" }, new MissionButtonInfo { buttonName = "boss" } };
            briefing.pages = new GuiElement[5];
            for (var i = 0; i < briefing.pages.Length; i++) {
                briefing.pages[i] = MainMenu.Child(briefing.gameObject, "Page" + i).AddComponent<GuiElement>();
            }
            briefing.playerScreen = MainMenu.Child(briefing.gameObject, "Player").AddComponent<MissionIntroPlayerScreen>();
            briefing.aiScreen = MainMenu.Child(briefing.gameObject, "Ai").AddComponent<MissionIntroPlayerScreen>();
            briefing.missionButtonPrefab = Engine.Prefab(() => {
                var button = new GameObject("MissionButton");
                var script = button.AddComponent<MissionButtonScript>();
                script.stars = new Image[3];
                for (var i = 0; i < script.stars.Length; i++) {
                    script.stars[i] = MainMenu.Child(button, "Star" + i).AddComponent<Image>();
                }
                return button;
            });
        }

        // an IMGUI button: a click sends the message to the target
        public static GuiButton ImguiButton(GameObject parent, string name, string text, GameObject target, string message) {
            var button = MainMenu.Child(parent, name).AddComponent<GuiButton>();
            button.text = text;
            button.target = target;
            button.targetMessage = message;
            return button;
        }
    }
}
