// The "gameboard2" scene: the battleboard, its controllers, the scrollers of each place and the card prefab.
using UnityEngine;
using UnityEngine.UI;

namespace Host {
    public static class Gameboard {
        static readonly (string name, CardLoc loc, SrScrollerPlayer player)[] Places = {
            ("HandScroller", CardLoc.Hand, SrScrollerPlayer.Local),
            ("PlayedScroller", CardLoc.Played, SrScrollerPlayer.Local),
            ("BasesScroller", CardLoc.Base, SrScrollerPlayer.Local),
            ("Player.Discard", CardLoc.Discard, SrScrollerPlayer.Local),
            ("DeckScroller", CardLoc.Deck, SrScrollerPlayer.Local),
            ("MissionsScroller", CardLoc.Missions, SrScrollerPlayer.Local),
            ("OppHandScroller", CardLoc.Hand, SrScrollerPlayer.Remote),
            ("OppPlayedScroller", CardLoc.Played, SrScrollerPlayer.Remote),
            ("OppBasesScroller", CardLoc.Base, SrScrollerPlayer.Remote),
            ("OppDiscardScroller", CardLoc.Discard, SrScrollerPlayer.Remote),
            ("OppDeckScroller", CardLoc.Deck, SrScrollerPlayer.Remote),
            ("OppMissionsScroller", CardLoc.Missions, SrScrollerPlayer.Remote),
            ("CenterRow", CardLoc.CenterRow, SrScrollerPlayer.Any),
            ("ExplorerRow", CardLoc.ExplorerRow, SrScrollerPlayer.Any),
            ("MainDeckScroller", CardLoc.MainDeck, SrScrollerPlayer.Any),
        };

        public static void Register() {
            Engine.RegisterScene("gameboard2", Build);
        }

        static GameObject Child(GameObject parent, string name, bool active = true) {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        static void Build() {
            var root = new GameObject("AppUi");
            var ui = root.AddComponent<AppUi>();
            root.AddComponent<QualeniaAnimController>();
            root.AddComponent<AiGameController>();
            root.AddComponent<PassAndPlayGameController>();
            root.AddComponent<BattleboardUIController>();

            var cards = Child(root, "CardSystem");
            ui.cardSystem = cards.AddComponent<QualeniaCardSystem>();
            ui.scrollerInfos = new SrScrollerInfo[Places.Length];
            for (var i = 0; i < Places.Length; i++) {
                var scroller = Child(cards, Places[i].name).AddComponent<QualeniaBaseScroller>();
                ui.scrollerInfos[i] = new SrScrollerInfo { Loc = Places[i].loc, Player = Places[i].player, Scroller = scroller };
            }
            ui.localMissions = ui.cardSystem.GetScroller("MissionsScroller").gameObject;
            ui.remoteMissions = ui.cardSystem.GetScroller("OppMissionsScroller").gameObject;

            // popups and end screens wait hidden
            Child(root, "CardsListZoomer", false).AddComponent<CardsListZoomer>();
            ui.wonScreen = Child(root, "WonScreen", false);
            ui.lostScreen = Child(root, "LostScreen", false);
            ui.achievementButton = Child(root, "AchievementButton", false);

            // the stars of a campaign mission won: a star and a dimmed star with the challenge's text, each
            var achievements = Child(root, "AchievementPanel").AddComponent<AchievementPanel>();
            achievements.panel = Child(achievements.gameObject, "Panel", false);
            achievements.backdrop = Child(achievements.gameObject, "Backdrop", false).AddComponent<Image>();
            achievements.nostars = new GameObject[3];
            achievements.stars = new GameObject[3];
            achievements.text = new Text[3];
            achievements.sounds = new AudioSource[3];
            for (var i = 0; i < 3; i++) {
                achievements.nostars[i] = Child(achievements.panel, "NoStar" + i);
                achievements.nostars[i].AddComponent<RawImage>();
                achievements.stars[i] = Child(achievements.panel, "Star" + i);
                achievements.stars[i].AddComponent<RawImage>();
                achievements.text[i] = Child(achievements.panel, "Text" + i).AddComponent<Text>();
                achievements.sounds[i] = achievements.stars[i].AddComponent<AudioSource>();
            }

            ui.cardPrefab = Engine.Prefab(() => {
                var card = new GameObject("Card");
                var cs = card.AddComponent<CardScript>();
                cs.cardRenderer = card.AddComponent<MeshRenderer>();
                card.AddComponent<Collider>();
                card.AddComponent<qualenia.cardsystem.FlexEventTrigger>();
                cs.GlowHolder = Child(card, "GlowHolder").AddComponent<PrefabManager>();
                return card;
            });
        }
    }
}
