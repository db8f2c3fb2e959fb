/*
 * Checks the game rules through GamePlay, each test built on a seed-dealt game. Some tests play
 * whole turns. Others place named cards with Give, set trade or combat directly on the Game, and
 * then run moves through Execute, Play or Use. A move the rules refuse comes back as an
 * InvalidOperationException from Execute. Card definitions parsed from inline XML are put into the
 * shared CardDefs.Instance registry, so a test can deal cards the base set does not have.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests {
    public class RulesTests {
        [Fact]
        public void CoreSetGamePlaysFromTheDealToAWinner() {
            // With this seed the first player starts with 3 cards and the second with 5, and the
            // trade row is filled to 5.
            var play = new GamePlay(1234);
            Assert.Equal(3, play.Game.players[0].hand.Count);
            Assert.Equal(5, play.Game.players[1].hand.Count);
            Assert.Equal(5, play.Game.CenterRowCardList.Count);

            // The 200-turn cap keeps a game that never ends from hanging the test; the later
            // assert then fails instead.
            for (var turn = 0; turn < 200 && !play.Game.IsEnded; turn++) {
                play.PlayTurn();
            }

            Assert.True(play.Game.IsEnded);
            Assert.NotNull(play.View.Winner);
            // The view and the game must report the same player object, and that player's opponent
            // must have been brought to 0 authority or below.
            Assert.Same(play.Game.Winner, play.View.Winner);
            Assert.True(play.Game.GetOppPlayer(play.View.Winner).authority <= 0);
        }

        [Fact]
        public void AcquiringChargesTradeMovesTheCardToDiscardAndRefillsTheTradeRow() {
            var play = new GamePlay(7);
            // Taking the cheapest card and setting trade to its cost plus one makes the leftover
            // trade a fixed 1, whatever the seed deals.
            var card = play.Game.CenterRowCardList.OrderBy(c => c.def.tradeCost).First();
            var deckBefore = play.Game.mainDeck.Count;
            play.Game.SetTrade(play.Current, card.def.tradeCost + 1);

            play.Execute(new AcquireCardMove(card));

            Assert.Equal(1, play.Current.trade);
            Assert.Equal(CardLoc.Discard, card.loc);
            Assert.Same(play.Current, card.owner);
            Assert.Contains(card, play.Current.discard);
            Assert.Equal(5, play.Game.CenterRowCardList.Count);
            Assert.DoesNotContain(card, play.Game.CenterRowCardList);
            // The card that fills the emptied trade-row slot comes off the main deck, so the row
            // stays at 5 and the deck shrinks by exactly one.
            Assert.Equal(deckBefore - 1, play.Game.mainDeck.Count);
        }

        [Fact]
        public void AcquiringWithoutEnoughTradeIsRefused() {
            var play = new GamePlay(7);
            // A freshly dealt game has given the player no trade, so any card with a cost above 0
            // is out of reach.
            var card = play.Game.CenterRowCardList.First(c => c.def.tradeCost > 0);
            // GetCardActions offers nothing for the card, and Execute still checks on its own and
            // throws.
            Assert.Empty(play.Game.GetCardActions(card));
            Assert.Throws<InvalidOperationException>(() => play.Execute(new AcquireCardMove(card)));
        }

        [Fact]
        public void EndOfTurnDiscardsWhatWasPlayedAndDrawsFive() {
            var play = new GamePlay(8);
            var first = play.Current;
            var played = first.hand.ToList();
            // The hand is copied first because Play moves each card out of hand, and looping over
            // the live list would change it mid-iteration.
            foreach (var card in played) {
                play.Play(card);
            }

            play.Execute(new EndTurnMove());

            Assert.Empty(first.played);
            Assert.Equal(5, first.hand.Count);
            // Every card played this turn ends in the discard pile. The five new cards are drawn,
            // and trade and combat are reset before play passes to the other player.
            Assert.All(played, c => Assert.Contains(c, first.discard));
            Assert.Equal(0, first.trade);
            Assert.Equal(0, first.combat);
            Assert.NotSame(first, play.Current);
        }

        [Fact]
        public void OutpostsMustBeDestroyedBeforeOtherBasesAndThePlayer() {
            var play = new GamePlay(9);
            var opp = play.Game.NextPlayer;
            var outpost = play.Give("Trading Post", CardLoc.Base, opp);
            var basecard = play.Give("Barter World", CardLoc.Base, opp);
            play.Game.SetCombat(play.Current, 10);

            // With 10 combat both bases are in reach by strength. Only the outpost is offered, and
            // attacking the other base or the player (a null target) is refused while it stands.
            Assert.Equal(new[] { outpost }, play.Game.GetAttackableCards(opp, 10));
            Assert.False(play.Game.IsPlayerAttackable(opp));
            Assert.Throws<InvalidOperationException>(() => play.Execute(new AttackCardMove(basecard)));
            Assert.Throws<InvalidOperationException>(() => play.Execute(new AttackCardMove(null)));

            play.Execute(new AttackCardMove(outpost));

            Assert.Contains(outpost, opp.discard);
            // 10 combat less the 6 left means destroying the outpost used 4.
            Assert.Equal(6, play.Current.combat);
            Assert.Equal(new[] { basecard }, play.Game.GetAttackableCards(opp, 6));
            Assert.True(play.Game.IsPlayerAttackable(opp));
            // A null target attacks the player; the remaining 6 combat takes authority to 44.
            play.Execute(new AttackCardMove(null));
            Assert.Equal(44, opp.authority);
        }

        [Fact]
        public void AllyAbilitiesFireOnlyWithAnAllyInPlay() {
            var play = new GamePlay(10);
            var shuttle = play.Give("Federation Shuttle", CardLoc.Hand);
            var fighter = play.Give("Blob Fighter", CardLoc.Hand);
            var cutter = play.Give("Cutter", CardLoc.Hand);

            // Shuttle and Fighter share no faction, so neither ally ability fires and authority
            // stays at 50.
            play.Play(shuttle);
            play.Play(fighter);
            Assert.Equal(50, play.Current.authority);

            // The Cutter is what makes the ally abilities fire, adding 8 authority and bringing
            // combat to 7.
            play.Play(cutter);
            Assert.Equal(58, play.Current.authority);
            Assert.Equal(7, play.Current.combat);
        }

        [Fact]
        public void ScrapAbilitiesRemoveTheCard() {
            var play = new GamePlay(11);
            var explorer = play.Give("Explorer", CardLoc.Hand);
            play.Play(explorer);
            // Single also asserts that the played Explorer offers exactly one scrap action.
            var scrap = play.Game.GetCardActions(explorer).Single(a => a.AbilityHolder.trigger == CardAbilityTrigger.Scrap);

            play.Use(explorer, scrap.AbilityHolder);

            // Scrapping takes the card out of the game entirely, with location Null and absent
            // from every pile, while its combat of 2 still counts.
            Assert.Equal(CardLoc.Null, explorer.loc);
            Assert.Equal(2, play.Current.combat);
            Assert.DoesNotContain(explorer, play.Current.AllCards);
        }

        [Fact]
        public void ALuaConditionFromTheXmlDecides() {
            var play = new GamePlay(12);
            var parser = new CardParser();
            parser.Parse("<cards><card name='Lua Test Base' cardType='Base' factions='Blob' tradeCost='3' health='5'>" +
                "<ability trigger='Action'><lua>return game.CurrentPlayer.trade &gt;= 3</lua><AddCombatAbility value='5'/></ability></card></cards>");
            // The parsed definition is written into the shared registry under the card's name, and
            // Give can only deal it after this line.
            CardDefs.Instance.cardDefs["Lua Test Base"] = parser.cards[0];
            play.Give("Lua Test Base", CardLoc.Base);
            var viper = play.Give("Viper", CardLoc.Hand);
            var scouts = Enumerable.Range(0, 3).Select(i => play.Give("Scout", CardLoc.Hand)).ToList();

            play.Play(viper);
            // Only the Viper's 1 combat counts here, because the base's condition is still false
            // with no trade.
            Assert.Equal(1, play.Current.combat);

            scouts.ForEach(s => play.Play(s));
            // After the three Scouts the condition holds, and the base's 5 combat is added to the
            // Viper's 1.
            Assert.Equal(6, play.Current.combat);
        }

        // a discard from the last four cards of a hand of three; a discard from the XML with no such limit
        [Theory]
        [InlineData("<DiscardCurrentPlayerAbility Value='1' lastCardsOnly='4'/>")]
        [InlineData("<SelfDiscardAbility Value='1'/>")]
        public void ADiscardFromTheHandOffersEveryCardItMayTake(string discard) {
            var play = new GamePlay(14);
            var parser = new CardParser();
            parser.Parse("<cards><card name='Last Cards Test' cardType='Ship' factions='Blob' tradeCost='3'>" +
                "<ability trigger='Play'>" + discard + "</ability></card></cards>");
            CardDefs.Instance.cardDefs["Last Cards Test"] = parser.cards[0];
            var card = play.Give("Last Cards Test", CardLoc.Hand);
            // The hand apart from the test card holds the 3 cards any discard may choose from.
            var hand = play.Current.hand.Where(c => c != card).ToList();
            Assert.Equal(3, hand.Count);

            play.Play(card);
            // ResolveEffects settles the pending discard. Exactly one of the three earlier cards
            // must reach the discard pile, which leaves 2 in hand.
            play.ResolveEffects();

            Assert.Equal(2, play.Current.hand.Count);
            Assert.Single(hand, c => play.Current.discard.Contains(c));
        }

        [Fact]
        public void AChoiceCardTakesTheChosenAbility() {
            var play = new GamePlay(13);
            var mech = play.Give("Patrol Mech", CardLoc.Hand);

            // The 1 selects the second option of the Patrol Mech's choice, which gives 5 combat
            // and no trade.
            play.Play(mech, 1);

            Assert.Equal(5, play.Current.combat);
            Assert.Equal(0, play.Current.trade);
        }

        // an input that names both a choice and a card gives back both
        [Fact]
        public void AnInputWithAChoiceAndACardGivesBackBoth() {
            var play = new GamePlay(15);
            var card = play.Current.hand[0];
            var ability = card.PlayAbilityHolder.effect;

            // Input stored for an ability is read back through GetInput; Single asserts that
            // exactly one input came back for that ability.
            var input = CardAbilityInputMap.Empty.AddInput(ability, new CardAbilityInput(1, card)).GetInput(ability, play.Game).Single();

            Assert.Equal(1, input.SelectedIndex);
            Assert.Same(card, input.SelectedCard);
        }

        [Fact]
        public void SerializedMovesReplayOnAGameDealtFromTheSameSeed() {
            // Twelve turns give a move history long enough to cover several turn changes before it
            // is saved.
            var play = new GamePlay(4321);
            for (var turn = 0; turn < 12; turn++) {
                play.PlayTurn();
            }
            var serializer = new GameMoveJsonSerializer();
            var saved = play.Moves.Select(serializer.Serialize).ToList();

            // A new game dealt from the same seed, replaying the deserialized moves in order, must
            // end in the same serialized state and the same authority for each player.
            var replay = new GamePlay(4321);
            foreach (var json in saved) {
                replay.Execute(serializer.Deserialize(json));
            }

            Assert.Equal(play.Game.Serialize(), replay.Game.Serialize());
            Assert.Equal(play.Game.players.Select(p => p.authority), replay.Game.players.Select(p => p.authority));
        }
    }
}
