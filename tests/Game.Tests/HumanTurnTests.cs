/*
 * Plays the human's side of a game against a Hard AI through the real board UI. Most tests start a
 * new game, wait for the human's turn, add cards with Board.Give, then click cards and press
 * buttons found by path under the board. Results are checked in the game state, such as locations,
 * trade, combat and authority, and in the scene, where In confirms a card's object is both
 * parented to and listed by the named scroller. One test drives an animation sequence directly
 * instead, to check where a card stands between moves.
 */
using System.Linq;
using qualenia.cardsystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    // The human's turn against the computer, played by clicking the board's cards and buttons as the start's
    // scene wires them to AppUiCardActions and the input modes.
    public class HumanTurnTests {
        /// <summary>
        /// Path prefixes under the board for the target-selection popup, the yes/no prompt and the
        /// discard input; tests append the button's name.
        /// </summary>
        const string Select = "InputModes/SelectCardPreInputMode/Popup/";
        const string Prompt = "InputModes/MessageBoxInputMode/Popup/";
        const string Discard = "DiscardCardInputMode/DiscardInput/";

        /// <summary>
        /// Shortcuts to the board's players and state; they hold only after StartTurn has started a
        /// game.
        /// </summary>
        static GamePlayer Human { get { return Board.Ui.LocalPlayer; } }
        static GamePlayer Computer { get { return Board.Ui.RemotePlayer; } }
        static GameState Game { get { return Board.Ui.game; } }

        static void StartTurn() {
            // Starts a game against the Hard AI with no expansions and returns once the human is
            // to move.
            Board.Start(() => AppUi.StartNewVsAi(new InitGamePlayerInfo("Hard AI", "Brain World", "Hard"), new SelectedExpansions()));
            Assert.True(Board.Tick(() => Board.HumanToMove));
        }

        static GameObject Find(string path) {
            // Transform.Find returns null for a wrong path, so .gameObject then throws and the
            // test fails at the path.
            return Board.Ui.transform.Find(path).gameObject;
        }

        static bool In(GameCard card, string scroller) {
            var s = Board.Ui.cardSystem.GetScroller(scroller);
            // Checks both the parent and the scroller's element list, so a card that is listed but
            // not moved, or moved but not listed, fails.
            return card.gameObject.transform.parent == s.transform && s.elements.Contains(card.gameObject);
        }

        // a card of the hand opens its menu, whose button plays it
        static void Play(GameCard card) {
            Board.Click(card);
            Board.Press("InputModes/CardMenuInput/Menu/Play");
        }

        static void Acquire(GameCard card) {
            Board.Click(card);
            // Also checks that the acquire menu shows the card's current acquire cost, so a
            // discounted cost must appear on the menu.
            Assert.Equal(Game.GetAcquireCost(card).ToString(), Find("InputModes/CardMenuInputAcquire/Menu/Cost").GetComponent<Text>().text);
            Board.Press("InputModes/CardMenuInputAcquire/Menu/Acquire");
        }

        // the card of the choice, as the choice handler lays them out
        static void Choose(int idx) {
            // Needs the image choice handler; the cast throws otherwise, and idx must point to a
            // choice that is showing.
            var images = (ChoiceHandlerImages)AppUiCardActions.Instance.imagesChoiceInputMode;
            Assert.True(images.choices[idx].activeInHierarchy);
            Board.Click(images.choices[idx]);
        }

        [Fact]
        public void CardsFromTheHandArePlayedOneByOneWithEachChoiceOrAllAtOnce() {
            StartTurn();
            // Scout adds 1 trade when played. Each Patrol Mech offers a choice, and taking choice
            // 0 on one and 1 on the other gives 3 trade and 5 combat in all.
            var scout = Board.Give("Scout", CardLoc.Hand);
            var trade = Human.trade;
            Play(scout);
            Assert.Equal(CardLoc.Played, scout.loc);
            Assert.Equal(trade + 1, Human.trade);
            Assert.True(In(scout, "PlayedScroller"));

            var mechs = new[] { Board.Give("Patrol Mech", CardLoc.Hand), Board.Give("Patrol Mech", CardLoc.Hand) };
            trade = Human.trade;
            var combat = Human.combat;
            Play(mechs[0]);
            Choose(0);
            Play(mechs[1]);
            Choose(1);
            Assert.Equal(trade + 3, Human.trade);
            Assert.Equal(combat + 5, Human.combat);
            Assert.All(mechs, m => Assert.True(In(m, "PlayedScroller")));

            // End Turn shows only once the hand is empty; PlayAll empties it and gives way to End
            // Turn.
            Assert.Null(Board.Button("EndTurn"));
            Board.Press("PlayAll");
            Assert.Empty(Human.hand);
            Assert.True(Board.CardsInTheirScrollers());
            Assert.Null(Board.Button("PlayAll"));
            Assert.NotNull(Board.Button("EndTurn"));
        }

        [Fact]
        public void AbilitiesOfCardsInPlayAreUsedAndCardsScrappedForTheirScrapAbility() {
            StartTurn();
            // A Blob Wheel placed among the human's bases; clicking it and taking choice 0 uses
            // its ability for 1 combat.
            var wheel = Board.Give("Blob Wheel", CardLoc.Base);
            var combat = Human.combat;
            Board.Click(wheel);
            Choose(0);
            Assert.Equal(combat + 1, Human.combat);

            // the zoomed base offers its scrap ability as a button
            var scrap = Game.GetCardActions(wheel).Single(a => a.AbilityHolder.trigger == CardAbilityTrigger.Scrap);
            var trade = Human.trade;
            // The extra Click argument opens the base's zoom panel instead of acting on the card.
            Board.Click(wheel, true);
            Assert.True(Find("BaseZoomPanel").activeSelf);
            // the button of a choice, by the text it shows
            Host.Program.Deliver("click " + scrap.Description);
            // Settle lets the UI catch up before the choice; the scrap gives 3 trade, takes the
            // card out of the game, destroys its object and closes the panel.
            Board.Settle();
            Choose(0);
            Assert.Equal(trade + 3, Human.trade);
            Assert.Equal(CardLoc.Null, wheel.loc);
            Assert.Null(wheel.gameObject);
            Assert.False(Find("BaseZoomPanel").activeSelf);

            // An Explorer is played, then clicked again in play and scrapped for 2 combat, leaving
            // the game.
            var explorer = Board.Give("Explorer", CardLoc.Hand);
            Play(explorer);
            combat = Human.combat;
            Board.Click(explorer);
            Choose(0);
            Assert.Equal(combat + 2, Human.combat);
            Assert.Equal(CardLoc.Null, explorer.loc);
            Assert.True(Board.CardsInTheirScrollers());
        }

        // the zoomed card's buttons stand in its panel's layout at the layout's scale
        [Fact]
        public void AZoomedBasesButtonsTakeTheScaleOfTheirScaledLayout() {
            StartTurn();
            var wheel = Board.Give("Blob Wheel", CardLoc.Base);
            var layout = Find("BaseZoomPanel/Buttons").GetComponent<PrefabManager>().target.transform;
            // The layout is scaled unevenly before the panel opens, so a button not taking the
            // layout's scale would show a different lossyScale; the last child is the button added
            // last.
            layout.localScale = new Vector3(2f, 0.5f, 1f);
            Board.Click(wheel, true);
            Assert.True(layout.childCount > 0);
            Assert.Equal(layout.lossyScale, layout.GetChild(layout.childCount - 1).lossyScale);
        }

        // two moves of a card queued one after the other: the second starts where the first ended
        [Fact]
        public void TwoMovesOfACardInASequenceEachStartWhereTheCardStands() {
            // Runs without a board: after Engine.Reset the sequence is advanced by Engine.Step and
            // Tick until it ends. x must never go back, as it would if the second move started
            // from x 0, where the card stood when the sequence was built, instead of x 2; it ends
            // at 3.
            Engine.Reset();
            var card = new GameObject("Card");
            var moves = AnimationExtensions.Sequential(
                card.TransformAnim(0.1f, new TransformStruct(card.transform) { position = new Vector3(2f, 0f, 0f) }),
                card.TransformAnim(0.2f, new TransformStruct(card.transform) { position = new Vector3(3f, 0f, 0f) }));
            moves.Start();
            var x = 0f;
            while (!moves.IsEnded) {
                Engine.Step();
                moves.Tick();
                Assert.True(card.transform.position.x >= x);
                x = card.transform.position.x;
            }
            Assert.Equal(3f, x);
        }

        [Fact]
        public void TargetedAbilitiesTakeThePickedTargetsOrAreCancelled() {
            StartTurn();
            var popup = Board.Ui.GetComponentInChildren<SelectCardPreInputPopup>(true);
            var outpost = Board.Give("Trading Post", CardLoc.Base, Computer);
            var mech = Board.Give("Missile Mech", CardLoc.Hand);
            Play(mech);
            // The Missile Mech's popup: Cancel returns it to the hand and leaves the computer's
            // Trading Post; clicking the outpost then Ok plays the mech and sends the outpost to
            // the computer's discard.
            Assert.Equal(new DestroyTargetBaseAbility().GetDescription(), popup.description.text);
            Board.Press(Select + "Cancel");
            Assert.Equal(CardLoc.Hand, mech.loc);
            Assert.True(In(mech, "HandScroller"));
            Assert.Equal(CardLoc.Base, outpost.loc);

            Play(mech);
            Board.Click(outpost);
            Board.Press(Select + "Ok");
            Assert.Equal(CardLoc.Played, mech.loc);
            Assert.Equal(CardLoc.Discard, outpost.loc);
            Assert.True(In(outpost, "OppDiscardScroller"));

            // Battle Pod scraps the clicked row card; the row still holds 5 afterwards, so the
            // emptied slot has been filled.
            var pod = Board.Give("Battle Pod", CardLoc.Hand);
            var row = Game.CenterRowCardList[2];
            Play(pod);
            Assert.Equal("Scrap a card in the Trade Row", popup.description.text);
            Board.Click(row);
            Board.Press(Select + "Ok");
            Assert.DoesNotContain(row, Game.CenterRowCardList);
            Assert.Null(row.gameObject);
            Assert.Equal(5, Game.CenterRowCardList.Count);

            // Trade Bot scraps a card from hand: the chosen card leaves all the human's cards and
            // its object is destroyed.
            var bot = Board.Give("Trade Bot", CardLoc.Hand);
            var junk = Human.hand.First(c => c != bot);
            Play(bot);
            Board.Click(junk);
            Board.Press(Select + "Ok");
            Assert.DoesNotContain(junk, Human.AllCards);
            Assert.Null(junk.gameObject);
            Assert.True(Board.CardsInTheirScrollers());
        }

        // the discard pile opens as a list to pick from; a card scrapped from it leaves the pile, which is picked from again
        [Fact]
        public void ACardScrappedFromTheDiscardPilesListLeavesThePile() {
            StartTurn();
            var discarded = new[] { Board.Give("Scout", CardLoc.Discard), Board.Give("Viper", CardLoc.Discard), Board.Give("Scout", CardLoc.Discard) };
            // Each pass plays a Supply Bot, clicks the last discarded card to open the pile list,
            // picks another card there and scraps it; after closing, the scroller's count must
            // equal the pile's, and only discarded[2] remains.
            foreach (var scrapped in discarded.Take(2)) {
                Play(Board.Give("Supply Bot", CardLoc.Hand));
                Board.Click(discarded[2]);
                Assert.True(Find("CardsListZoomer").activeSelf);
                Board.Click(scrapped);
                Board.Press(Select + "Ok");
                Assert.Null(scrapped.gameObject);
                Board.Press("CardsListZoomer/Close");
                Assert.True(Board.CardsInTheirScrollers());
                Assert.Equal(Human.discard.Count, Board.Ui.cardSystem.GetScroller("Player.Discard").elements.Count);
            }
            Assert.Equal(new[] { discarded[2] }, Human.discard);
        }

        [Fact]
        public void CardsAreAcquiredAndAnOutpostThenABaseThenTheOpponentAttacked() {
            StartTurn();
            // Trade and combat are set to 20 so each purchase and attack below is affordable; the
            // expected trade is worked out before buying, such as 20 - 3 - 2 = 15 for costs of 3
            // and 2.
            Board.Arrange(g => {
                g.SetTrade(Human, 20);
                g.SetCombat(Human, 20);
            });
            var row = Game.CenterRowCardList[0];
            var explorer = Game.explorerRow[0];
            var trade = Human.trade - Game.GetAcquireCost(row) - Game.GetAcquireCost(explorer);
            Acquire(row);
            Acquire(explorer);
            Assert.Equal(trade, Human.trade);
            Assert.All(new[] { row, explorer }, c => Assert.True(c.owner == Human && In(c, "Player.Discard")));

            // the Stealth Needle asks while no ship is in play; declined, it goes back to the hand
            var needle = Board.Give("Stealth Needle", CardLoc.Hand);
            Play(needle);
            // With no ship in play, the needle asks first and No sends it back to the hand; once a
            // Scout is in play, the needle played on it gives the Scout's 1 trade.
            Assert.True(Find(Prompt).activeInHierarchy);
            Board.Press(Prompt + "No");
            Assert.True(In(needle, "HandScroller"));
            var scout = Board.Give("Scout", CardLoc.Hand);
            Play(scout);
            trade = Human.trade;
            Play(needle);
            Board.Click(scout);
            Board.Press(Select + "Ok");
            Assert.Equal(trade + 1, Human.trade);
            Assert.True(In(needle, "PlayedScroller"));

            var outpost = Board.Give("Trading Post", CardLoc.Base, Computer);
            var station = Board.Give("Barter World", CardLoc.Base, Computer);
            // While the computer holds the Trading Post, AttackOpponent is absent and clicking the
            // station leaves it in place.
            Assert.Null(Board.Button("AttackOpponent"));
            Board.Click(station);
            Assert.Equal(CardLoc.Base, station.loc);

            // an ability at hand that destroys bases asks before combat is spent
            Board.Give("Missile Mech", CardLoc.Hand);
            // No keeps the outpost; Yes destroys it, and the needle stays in the played scroller
            // throughout.
            Board.Click(outpost);
            Assert.True(Find(Prompt).activeInHierarchy);
            Board.Press(Prompt + "No");
            Assert.Equal(CardLoc.Base, outpost.loc);
            Assert.True(In(needle, "PlayedScroller"));
            Board.Click(outpost);
            Board.Press(Prompt + "Yes");
            Assert.False(Find(Prompt).activeInHierarchy);
            Assert.True(In(outpost, "OppDiscardScroller"));

            Board.Click(station);
            Board.Press(Prompt + "Yes");
            Assert.True(In(station, "OppDiscardScroller"));
            // After the station falls, attacking the opponent spends all the combat, lowering its
            // authority by exactly that amount and leaving 0.
            var authority = Computer.authority - Human.combat;
            Board.Press("AttackOpponent");
            Assert.Equal(authority, Computer.authority);
            Assert.Equal(0, Human.combat);
        }

        [Fact]
        public void WhileTheComputerPlaysTheBoardTakesNoInputThenThePlayerMakesTheDiscardItCalledFor() {
            StartTurn();
            // The computer gets an Imperial Fighter for its turn; the later checks expect a
            // discard the human must make.
            Board.Give("Imperial Fighter", CardLoc.Hand, Computer);
            Board.Press("PlayAll");
            Board.Press("EndTurn");

            // the computer's turn: a card of the hand is only looked at, the discard pile listed
            Assert.Same(Computer, Game.CurrentPlayer);
            // During the computer's turn a hand card only opens a view-only zoom and stays in the
            // hand, and the discard pile opens as a list.
            var card = Human.hand[0];
            Board.Click(card);
            Assert.Equal(CardLoc.Hand, card.loc);
            Assert.True(Find("ZoomCardViewOnly").activeSelf);
            Board.Press("ZoomCardViewOnly/Close");
            Board.Click(Human.discard[0]);
            Assert.True(Find("CardsListZoomer").activeSelf);
            Board.Press("CardsListZoomer/Close");

            // Waits for the human's turn: the pending discard is a single ability effect, trade
            // reads 0, and Ok is absent until a card is clicked; after discarding, the hand holds
            // 4 and PlayAll is back.
            Assert.True(Board.Tick(() => Board.HumanToMove, 120));
            Assert.Equal("0", Board.Ui.localTrade.text);
            Assert.Single(Human.abilityEffects);
            Assert.Equal("Discard a card", Find(Discard + "Description").GetComponent<Text>().text);
            Assert.Null(Board.Button(Discard + "Ok"));
            var discarded = Human.hand[1];
            Board.Click(discarded);
            Board.Press(Discard + "Ok");
            Assert.Empty(Human.abilityEffects);
            Assert.Equal(CardLoc.Discard, discarded.loc);
            Assert.True(In(discarded, "Player.Discard"));
            Assert.Equal(4, Human.hand.Count);
            Assert.NotNull(Board.Button("PlayAll"));
        }

        [Fact]
        public void PilesAreListedAndCardsZoomed() {
            StartTurn();
            var zoomer = Board.Ui.GetComponentInChildren<CardsListZoomer>(true);
            var discarded = new[] { Board.Give("Scout", CardLoc.Discard), Board.Give("Viper", CardLoc.Discard) };
            Board.Click(discarded[1]);
            Assert.True(zoomer.IsOpened);
            // The grid holds the pile's own card objects; ordering by CardId makes the comparison
            // independent of the grid's layout order.
            Assert.Equal(discarded.Select(c => c.gameObject), zoomer.gridScroller.elements.OrderBy(go => go.GetGameCard().CardId));
            Board.Press("CardsListZoomer/Close");
            Assert.False(zoomer.IsOpened);
            Assert.True(Board.CardsInTheirScrollers());

            // the deck is shown as copies, as many as it holds
            Board.Click(Human.deck[0]);
            Assert.Equal(Human.deck.Count, zoomer.gridScroller.elements.Count);
            // None of the grid's objects is a deck card's own object, so the deck is shown only as
            // copies.
            Assert.DoesNotContain(zoomer.gridScroller.elements, go => Human.deck.Any(c => c.gameObject == go));
            Board.Press("CardsListZoomer/Close");

            // the opponent's base is zoomed to be looked at
            var wheel = Board.Give("Blob Wheel", CardLoc.Base, Computer);
            Board.Click(wheel);
            Assert.True(Find("BaseZoomPanel").activeSelf);
            // Close is the only button, so the human gets no action on the opponent's base.
            Assert.DoesNotContain(Find("BaseZoomPanel").GetComponentsInChildren<Button>(), b => b.name != "Close");
            Board.Press("BaseZoomPanel/Close");
            Assert.False(Find("BaseZoomPanel").activeSelf);

            // a card of the hand is zoomed with what can be done with it
            var scout = Human.hand.First(c => c.def.name == "Scout");
            Board.Click(scout, true);
            Assert.True(Find("ShipZoomPanel").activeSelf);
            Board.Press("Play");
            Assert.Equal(CardLoc.Played, scout.loc);
            Assert.False(Find("ShipZoomPanel").activeSelf);
        }
    }
}
