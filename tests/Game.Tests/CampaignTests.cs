/*
 * Drives the campaign through its menus and through games dealt straight from mission levels. It
 * checks the chapter list, the mission briefings, difficulty switching, saving and resuming, and
 * how mission rules change costs, where a bought card goes, and authority. The menu tests reach
 * screens by clicking named buttons and waiting with Menu.To. They compare what the screens show
 * with data read straight from the chapter and level resources through Chapter and Header. The
 * rule tests build a GamePlay from a level path and a seed and run moves on its GameState with no
 * UI.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class CampaignTests {
        /// <summary>
        /// Parses the chapter definition stored as a text asset under chapters/ in Resources, so
        /// the expected mission counts, titles and level paths come from the data instead of being
        /// written into the tests.
        /// </summary>
        static ChapterInfo Chapter(string name) {
            return new ChapterInfo(Resources.Load<TextAsset>("chapters/" + name).text);
        }

        /// <summary>
        /// Reads the header attribute of the level's cutscene element from the level's XML
        /// resource; a briefing's header label is expected to equal it, which is how the tests tell
        /// which mission a briefing shows. SelectSingleNode returns null when the attribute is
        /// absent, so .Value would throw for such a level.
        /// </summary>
        static string Header(string level) {
            var doc = new XmlDocument();
            doc.LoadXml(AppUtils.LoadTextResource(level, "xml"));
            return doc.SelectSingleNode("level/cutscene/@header").Value;
        }

        // the chapter list, from the main menu
        static SelectChapterScreenUI Chapters() {
            // It clicks Campaign first, so it must be called while the main menu is up; the
            // Menu.To assertion stops a failed navigation here instead of at a later null screen.
            Menu.Click("Campaign");
            Assert.True(Menu.To("SelectCampaignChapterMenuUI"));
            return Menu.Screen<SelectChapterScreenUI>();
        }

        // the briefing of the chapter in that row of the list
        static MissionIntroScreen2 Briefing(int row) {
            // Goes through Chapters, so it also needs the main menu; row is zero-based and becomes
            // the button name's suffix, so row 0 clicks Chapter0.
            Chapters();
            Menu.Click("Chapter" + row);
            Assert.True(Menu.To("MissionIntroScreenUI"));
            return Menu.Screen<MissionIntroScreen2>();
        }

        static GameObject MissionButton(MissionIntroScreen2 briefing, int idx) {
            // Mission buttons are the row's children in order, so idx counts the current
            // difficulty's missions from zero; GetChild throws for an index at or past childCount.
            return briefing.missionButtonRow.transform.GetChild(idx).gameObject;
        }

        static void Select(MissionIntroScreen2 briefing, int idx) {
            // Clicks the button's GuiButton as a player would, which changes the briefing's
            // selected mission and so its header.
            Board.Click(MissionButton(briefing, idx).GetComponent<GuiButton>());
        }

        /// <summary>
        /// Plays chapter one's first mission end to end: it checks the unlock chain in the data,
        /// that the locked second mission can't be started, wins the first by making the human's
        /// moves, and then checks the stars saved and shown and that the second mission has opened.
        /// </summary>
        [Fact]
        public void AMissionPickedByItsButtonAndWonRecordsItsStarsShownOnItsButtonAndOpensTheNext() {
            var chapter = Chapter("chapterone");
            var mission = chapter.NormalLevels[0];
            var next = chapter.NormalLevels[1];
            // The data must chain the two missions: the first has no prerequisite, the second
            // needs the first, and that is not yet complete, so the second starts locked.
            Assert.Null(mission.prereq);
            Assert.Equal(mission.level, next.prereq);
            Assert.False(LevelManager.IsLevelComplete(next.prereq));

            Menu.StartFresh();
            var briefing = Briefing(0);
            Assert.Equal(chapter.title, briefing.chatperTitleLabel.text);
            Assert.Equal(chapter.NormalLevels.Count, briefing.missionButtonRow.transform.childCount);
            // Selecting the locked mission must not throw; it still updates the header but leaves
            // Accept disabled.
            Assert.Empty(Board.ExceptionsIn(() => Select(briefing, 1)));
            Assert.Equal(Header(next.level), briefing.headerLabel.text);
            Assert.False(briefing.acceptButton.enabled);
            // the locked mission's Accept is not drawn: its line starts nothing
            Host.Program.Deliver("click Accept");
            // Tick returning false means no game UI appeared within the limit it was given.
            Assert.False(Board.Tick(() => AppUi.Instance != null, 2));
            Select(briefing, 0);
            Assert.Equal(Header(mission.level), briefing.headerLabel.text);
            Board.Click(briefing.acceptButton);
            // Accepting the open mission starts its game; the campaign save exists during play and
            // is expected to be gone after the win.
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null));
            Assert.Equal(mission.level, Board.Ui.game.LevelStr);
            Assert.True(SaveGameManager.Campaign.Exists);

            var panel = Object.FindObjectOfType<AchievementPanel>();
            // Makes the human's move whenever it is the human's turn and otherwise lets the
            // computer play, until the achievement panel shows or the limit of 180 passed to Tick
            // runs out.
            Assert.True(Board.Tick(() => {
                if (Board.HumanToMove) {
                    Board.HumanMove();
                }
                return panel.IsShowing;
            }, 180));

            Assert.Same(Board.Ui.LocalPlayer, Board.Ui.game.Winner);
            Assert.False(SaveGameManager.Campaign.Exists);
            // Winning completes the first mission, which is next's prerequisite, and gives exactly
            // one Political Maneuver gambit.
            Assert.True(LevelManager.IsLevelComplete(next.prereq));
            Assert.Equal(1, LevelManager.Instance.GetOwnedGambitCount("Political Maneuver"));
            // The stars are kept as one int under the level path plus _achievement and unpacked by
            // AchievementData: star 1 for the win, star 2 for ending with 30 authority or more,
            // star 3 for winning by turn 12, as the challenge texts read.
            var stars = DataManager.Instance.GetData<int>(mission.level + "_achievement");
            Assert.True(AchievementData.star1(stars));
            Assert.Equal(Board.Ui.game.HumanPlayer.authority >= 30, AchievementData.star2(stars));
            Assert.Equal(Board.Ui.game.Tracker.Turn <= 12, AchievementData.star3(stars));
            var shown = new[] { AchievementData.star1(stars), AchievementData.star2(stars), AchievementData.star3(stars) };
            // Each won star shows its active object and each lost star its empty one, so stars and
            // nostars must be exact opposites.
            Assert.Equal(shown, panel.stars.Select(s => s.activeSelf));
            Assert.Equal(shown, panel.nostars.Select(s => !s.activeSelf));
            Assert.Equal("Win the mission", panel.text[0].text);

            // the panel's OK leaves the board; the mission list shows the stars won, and the next mission opens
            Board.Press("AchievementPanel/Panel/Ok");
            Assert.True(Menu.To("MainMenu"));
            // Reopening the briefing shows the saved result: the won button's star sprites match
            // its stars, while the unplayed button shows only disabled stars.
            briefing = Briefing(0);
            var won = MissionButton(briefing, 0).GetComponent<MissionButtonScript>();
            Assert.Equal(shown, won.stars.Select(s => s.sprite == won.activeStar));
            var unplayed = MissionButton(briefing, 1).GetComponent<MissionButtonScript>();
            Assert.All(unplayed.stars, s => Assert.Same(unplayed.disabledStar, s.sprite));
            Assert.NotSame(won.stars[0].sprite, unplayed.stars[0].sprite);
            Select(briefing, 1);
            // The second mission, locked before the win, can now be accepted.
            Assert.True(briefing.acceptButton.enabled);
            // the won mission is played again by its button
            Select(briefing, 0);
            Board.Click(briefing.acceptButton);
            // Checking LevelStr waits for the replayed mission, not just for any game to be up.
            Assert.True(Board.Tick(() => AppUi.Instance != null && AppUi.Instance.game != null && AppUi.Instance.game.LevelStr == mission.level));
        }

        [Fact]
        public void TheChapterListPagesGoesBackAndSendsALockedChapterToItsPackagesBuyScreen() {
            Menu.StartFresh();
            var chapters = Chapters();
            Assert.Equal("Chapter One:\nFirst Command", chapters.rows[0].label.text);
            Assert.False(chapters.prevBtn.activeSelf);
            Menu.Click("Next");
            Assert.Equal("Chapter Five:\nSupernova", chapters.rows[0].label.text);
            Assert.True(chapters.prevBtn.activeSelf);
            Menu.Click("Prev");
            Assert.Equal("Chapter One:\nFirst Command", chapters.rows[0].label.text);
            Menu.Click("Back");
            Assert.True(Menu.To("MainMenu"));

            // Chapter Two is the main package's
            chapters = Chapters();
            // Rows are zero-based, so rows[1] and the button Chapter1 are the second chapter; on a
            // fresh start it shows its lock, and clicking it opens the buy screen instead of a
            // briefing.
            Assert.True(chapters.rows[1].lockObject.activeSelf);
            Menu.Click("Chapter1");
            Assert.True(Menu.To("BuyMainPackageScreen"));
        }

        [Fact]
        public void HardModeToggledWithTheLastNormalMissionSelectedShowsAHardMission() {
            var chapter = Chapter("chapterone");
            Menu.StartFresh();
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            var briefing = Briefing(0);
            Assert.Equal("Normal", briefing.difficultyButton.text);
            Select(briefing, chapter.NormalLevels.Count - 1);
            Assert.Equal(Header(chapter.NormalLevels.Last().level), briefing.headerLabel.text);

            Board.Click(briefing.difficultyButton);
            Assert.Equal("Hard", briefing.difficultyButton.text);
            Assert.Equal(Header(chapter.HardLevels[0].level), briefing.headerLabel.text);
            // The header changes at once, but the button count is checked only after an engine
            // step has run, here and again after switching back.
            Engine.Step();
            Assert.Equal(chapter.HardLevels.Count, briefing.missionButtonRow.transform.childCount);
            Select(briefing, chapter.HardLevels.Count - 1);
            Assert.Equal(Header(chapter.HardLevels.Last().level), briefing.headerLabel.text);

            Board.Click(briefing.difficultyButton);
            Assert.Equal("Normal", briefing.difficultyButton.text);
            Engine.Step();
            Assert.Equal(chapter.NormalLevels.Count, briefing.missionButtonRow.transform.childCount);
        }

        // Hold the Line, open once the mission before it is won: its story, then its rules
        [Fact]
        public void TheBriefingsNextPageShowsTheMissionsRule() {
            Menu.StartFresh();
            // Only the completion record is set, so this test does not depend on winning a game.
            LevelManager.Instance.MarkComplete("levels/chapterone/mission2");
            var briefing = Briefing(0);
            Board.Click(briefing.nextButton.GetComponent<GuiButton>());
            Assert.True(briefing.pages[1].gameObject.activeSelf);
            Assert.Equal("Survive until turn 20.", briefing.rulesLabel.text);
        }

        // the first mission's challenges, on the page before its story
        [Fact]
        public void TheBriefingsChallengesPageShowsTheMissionsChallenges() {
            Menu.StartFresh();
            var briefing = Briefing(0);
            // Prev from the opening page goes to pages[4], whose AchievementLine texts list the
            // three star conditions in order.
            Board.Click(briefing.prevButton.GetComponent<GuiButton>());
            Assert.True(briefing.pages[4].gameObject.activeSelf);
            Assert.Equal(new[] { "Win the mission", "Win with 30 Authority or more", "Win by turn 12" },
                briefing.pages[4].GetComponentsInChildren<AchievementLine>().Select(l => l.text));
        }

        /// <summary>
        /// Plays fifteen human moves of chapter one's second mission, takes the serialized state at
        /// the next human turn, then loads the campaign save into a new board and checks that the
        /// state, the level and every card's scroller come back.
        /// </summary>
        [Fact]
        public void ASavedMissionResumesAtTheSameState() {
            var chapter = Chapter("chapterone");
            // Started directly, not through the menus; the test relies on this still writing the
            // save that LoadCampaign reads.
            Board.Start(() => AppUi.StartNewSinglePlayerLevel(chapter.NormalLevels[1].level, chapter.title));
            for (var i = 0; i < 15; i++) {
                Assert.True(Board.Tick(() => Board.HumanToMove));
                Board.HumanMove();
            }
            // The state is taken when the human is to move, so no move is half done when the two
            // serializations are compared whole.
            Assert.True(Board.Tick(() => Board.HumanToMove));
            var state = Board.Ui.game.Serialize();

            Board.Start(AppUi.LoadCampaign);
            // Waits for the loaded board to stop animating before comparing, so the cards have
            // reached their scrollers.
            Assert.True(Board.Tick(() => !Board.Ui.IsAnimating));
            Assert.Equal(state, Board.Ui.game.Serialize());
            Assert.Equal(chapter.NormalLevels[1].level, Board.Ui.game.LevelStr);
            Assert.True(Board.CardsInTheirScrollers());
        }

        // Level33: the first Machine Cult card of the human's turn is free, and the first Blob card of the computer's
        [Fact]
        public void AMissionRuleChangesTheCost() {
            // Seed 3 fixes the deal; First throws unless the deck and trade row hold a Machine
            // Cult card and a Blob card with a nonzero cost.
            var play = new GamePlay("levels/chapterthree/mission3", 3);
            var cards = play.Game.mainDeck.Concat(play.Game.CenterRowCardList).ToList();
            var bot = cards.First(c => c.def.IsFaction(StarRealmsFaction.Machine_Cult) && c.def.tradeCost > 0);
            var blob = cards.First(c => c.def.IsFaction(StarRealmsFaction.Blob) && c.def.tradeCost > 0);
            Assert.Same(play.Game.HumanPlayer, play.Current);
            // On the human's first turn the Machine Cult card costs nothing while the Blob card
            // costs its printed trade cost.
            Assert.Equal(0, play.Game.GetAcquireCost(bot));
            Assert.Equal(blob.def.tradeCost, play.Game.GetAcquireCost(blob));

            // Trade 2 is set so the explorer can be bought; after that purchase the Machine Cult
            // card is back at full cost.
            play.Game.SetTrade(play.Current, 2);
            play.Execute(new AcquireCardMove(play.Game.explorerRow[0]));
            Assert.Equal(bot.def.tradeCost, play.Game.GetAcquireCost(bot));

            // After the turn passes, the computer's Blob card is free and the Machine Cult
            // discount does not carry over.
            play.Execute(new EndTurnMove());
            Assert.Equal(0, play.Game.GetAcquireCost(blob));
            Assert.Equal(bot.def.tradeCost, play.Game.GetAcquireCost(bot));
        }

        // CWChapter1Mission5: the trade row's first card costs 1 less; in the hard mission the fifth too
        [Fact]
        public void AMissionRuleChangesTheCostByPlaceInTheTradeRow() {
            // Runs the normal and the _hard variant with seed 4. Every row card costs more than 1,
            // so a discount of 1 always shows: the printed minus acquire cost is {1,0,0,0,0} in
            // normal and {1,0,0,0,1} in hard.
            foreach (var hard in new[] { false, true }) {
                var play = new GamePlay("levels/chapternine/mission4" + (hard ? "_hard" : ""), 4);
                var row = play.Game.centerRow;
                Assert.All(row, c => Assert.True(c.def.tradeCost > 1));
                Assert.Equal(new[] { 1, 0, 0, 0, hard ? 1 : 0 }, row.Select(c => c.def.tradeCost - play.Game.GetAcquireCost(c)));
            }
        }

        // Level26: what is acquired goes to the hand, but an Explorer
        [Fact]
        public void AMissionRuleChangesWhereAnAcquiredCardGoes() {
            // Trade 20 covers any row card; the first row card bought lands in the hand, while the
            // explorer bought next lands in the discard pile.
            var play = new GamePlay("levels/chapterthree/mission1", 5);
            play.Game.SetTrade(play.Current, 20);
            var card = play.Game.CenterRowCardList.First();
            play.Execute(new AcquireCardMove(card));
            Assert.Equal(CardLoc.Hand, card.loc);
            Assert.Contains(card, play.Current.hand);

            var explorer = play.Game.explorerRow[0];
            play.Execute(new AcquireCardMove(explorer));
            Assert.Equal(CardLoc.Discard, explorer.loc);
        }

        // CWChapter1Mission1: the human gains 2 authority at the end of each of its turns
        [Fact]
        public void AMissionRuleActsAtTheEndOfATurn() {
            var play = new GamePlay("levels/chapternine/mission1", 1);
            var human = play.Current;
            var before = human.authority;
            // Ending the human's turn adds 2 authority and still draws a hand of 5; ending the
            // computer's turn changes neither total, so the rule applies only to the human's
            // turns.
            play.Execute(new EndTurnMove());
            Assert.Equal(before + 2, human.authority);
            Assert.Equal(5, human.hand.Count);

            var ai = play.Current;
            var aiBefore = ai.authority;
            play.Execute(new EndTurnMove());
            Assert.Equal(aiBefore, ai.authority);
            Assert.Equal(before + 2, human.authority);
        }

        // Level32: the computer cannot heal, and only a lethal attack harms it
        [Fact]
        public void AMissionRuleVetoesAnAuthorityChange() {
            var play = new GamePlay("levels/chapterthree/mission4", 2);
            var ai = play.Game.AiPlayer;
            var start = ai.authority;
            // Raising the computer to start+5 is refused; an attack of start-1 leaves it unharmed
            // and the game running, while an attack of exactly start, which brings it to zero,
            // ends the game with the human as winner.
            play.Game.SetAuthority(ai, start + 5);
            Assert.Equal(start, ai.authority);

            play.Game.SetCombat(play.Current, start - 1);
            play.Execute(new AttackCardMove(null));
            Assert.Equal(start, ai.authority);
            Assert.False(play.Game.IsEnded);

            play.Game.SetCombat(play.Current, start);
            play.Execute(new AttackCardMove(null));
            Assert.Same(play.Game.HumanPlayer, play.Game.Winner);
        }

        // CWChapter2Mission3: each player gains 2 combat at the start of its turn
        [Fact]
        public void AMissionRuleActsAtTheStartOfATurn() {
            var play = new GamePlay("levels/chaptertwo/mission3", 4);
            // Each current player holds 2 combat: on the human's first turn, on the computer's
            // after one EndTurnMove, and on the human's next after a second.
            Assert.Equal(2, play.Current.combat);
            play.Execute(new EndTurnMove());
            Assert.Same(play.Game.AiPlayer, play.Current);
            Assert.Equal(2, play.Current.combat);
            play.Execute(new EndTurnMove());
            Assert.Equal(2, play.Current.combat);
        }
    }
}
