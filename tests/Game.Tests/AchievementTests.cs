/*
 * Checks how achievement stars come out of a played game and out of achievement XML. GamePlay
 * drives a level through moves, ComputeAchievements turns the game's trackers into a star value,
 * and the static star1, star2 and star3 helpers read that value back. Star values from two games
 * are merged, and CheckAchievementProgress reports whether a new value adds to an old one. The XML
 * tests go through Parse, which hands ParseAchievements the root element.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class AchievementTests {
        /// <summary>
        /// The fragment is wrapped in an achievements root, and only that root element is passed
        /// on, so each test supplies just the star entries.
        /// </summary>
        static void Parse(string stars) {
            var doc = new XmlDocument();
            doc.LoadXml("<achievements>" + stars + "</achievements>");
            Achievements.Instance.ParseAchievements(doc.DocumentElement);
        }

        [Fact]
        public void StarsFollowTheirTrackersLimitsAndCombinations() {
            var play = new GamePlay("levels/test/trackers", 11);
            var trade = new int[2];
            var combat = new int[2];
            for (var turn = 0; turn < 2; turn++) {
                // The hand is copied first because Play takes cards out of the hand while the loop
                // runs.
                foreach (var card in play.Current.hand.ToList()) {
                    play.Play(card);
                }
                trade[turn] = play.Current.trade;
                combat[turn] = play.Current.combat;
                if (turn == 0) {
                    // Two ends of turn give the turn to the opponent and then back, so the second
                    // pass plays this player's next turn; the tracker then reads turn 3.
                    play.Execute(new EndTurnMove());
                    play.Execute(new EndTurnMove());
                }
            }
            Assert.Equal(3, play.Game.Tracker.Turn);

            // the turn in progress counts towards the best turn
            var stars = Achievements.Instance.ComputeAchievements(play.Game);
            Assert.True(AchievementData.star1(stars));
            // The expected stars come from the best of the two recorded turns, so the result holds
            // whatever cards the level deals.
            Assert.Equal(trade.Max() >= 4, AchievementData.star2(stars));
            Assert.Equal(trade.Max() + combat.Max() >= 6, AchievementData.star3(stars));
            Assert.Equal(3, Achievements.Instance.achievementDatas.Count);
            Assert.Equal("On turn 3 exactly", Achievements.Instance.achievementDatas[0].exp);
        }

        [Fact]
        public void StarsMergeWithThoseWonBefore() {
            var firstAndThird = AchievementData.GetStarIntFromBools(true, false, true);
            var secondOnly = AchievementData.GetStarIntFromBools(false, true, false);
            Assert.False(AchievementData.star1(secondOnly));
            Assert.True(AchievementData.star2(secondOnly));
            Assert.False(AchievementData.star3(secondOnly));
            // The merge holds every star won in either value; 3 is the merged value for stars 1
            // and 3 taken with star 2.
            Assert.Equal(3, AchievementData.MergeStarInts(firstAndThird, secondOnly));
            var old = firstAndThird;
            // With no new star the call returns false, but when the new value adds one it returns
            // true and writes the merged value back through the ref.
            Assert.False(Achievements.Instance.CheckAchievementProgress(old, ref firstAndThird));
            Assert.True(Achievements.Instance.CheckAchievementProgress(old, ref secondOnly));
            Assert.Equal(3, secondOnly);
        }

        // the player's two bases earn "Acquire 2 bases"; the computer's do not
        [Fact]
        public void OnlyThePlayersPurchasesCountByType() {
            var play = new GamePlay("levels/chapterone/mission2", 6);
            var human = play.Current;
            // Ending the first turn hands the move to the computer, so the bases bought next are
            // the computer's.
            play.Execute(new EndTurnMove());
            BuyBases(play, 2);
            Assert.False(AchievementData.star2(Achievements.Instance.ComputeAchievements(play.Game)));

            play.Execute(new EndTurnMove());
            Assert.Same(human, play.Current);
            BuyBases(play, 2);
            Assert.True(AchievementData.star2(Achievements.Instance.ComputeAchievements(play.Game)));
        }

        /// <summary>
        /// Trade is set to 200 so cost never stops a purchase. Non-base cards are bought only to
        /// turn over the row, and only bases count towards the total.
        /// </summary>
        static void BuyBases(GamePlay play, int count) {
            play.Game.SetTrade(play.Current, 200);
            for (var bought = 0; bought < count;) {
                var card = play.Game.CenterRowCardList.FirstOrDefault(c => c.def.IsBase) ?? play.Game.CenterRowCardList.First();
                play.Execute(new AcquireCardMove(card));
                bought += card.def.IsBase ? 1 : 0;
            }
        }

        [Fact]
        public void BadAchievementsAreRefused() {
            // A tracker with no limit and a tracker with an unknown name are refused with
            // UnityException, while a sum over two trackers with a limit parses.
            Assert.Throws<UnityException>(() => Parse("<a><turn/></a>"));
            Assert.Throws<UnityException>(() => Parse("<a><nosuch morethan=\"1\"/></a>"));
            Parse("<a><sum morethan=\"1\"><turn/><auth/></sum></a>");

            // a level with fewer than three stars earns none
            var play = new GamePlay("levels/test/twostars", 1);
            Assert.Equal(0, Achievements.Instance.ComputeAchievements(play.Game));
        }
    }
}
