/*
 * Lets tests run games with no scene: GamePlay owns a GameState and a RecordingView, deals either
 * a two-player game from a seed or a campaign level, and applies moves one at a time. After
 * dealing and after each move it drains the game's queued view actions into the RecordingView,
 * which keeps only the winner and the message titles, so tests can read the state straight after
 * each call. On top of Execute sit helpers that pick ability inputs by a fixed rule, play a card,
 * use an ability, resolve pending effects and play a whole turn by a greedy plan.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game.Tests {
    // A view that only records what the game tells it.
    public class RecordingView : IAppUi {
        /// <summary>
        /// Set by EndGame; null until the game ends.
        /// </summary>
        public GamePlayer Winner;
        /// <summary>
        /// Titles given to ShowMessage, in the order the game sent them.
        /// </summary>
        public List<string> Messages = new List<string>();

        public bool IsAnimating { get { return false; } }
        public void CardsMoved(List<CardMovedRecord> records, CardMovedReason reason) { }
        public void EndGame(GamePlayer winner, EndGameReason reason) { Winner = winner; }
        public void PlayerEffectChanged(GamePlayer player) { }
        public void PlayerTurnChanged(GamePlayer turnPlayer) { }
        public void PlayerVarChanged(GamePlayer player, PlayerVar playerVar, int newVal, int old, GameContext ctx) { }
        public void ShowMessage(string title, GameContext ctx, GameMessageType msgType) { Messages.Add(title); }
        public void ChangeCardFaction(GameCard card, StarRealmsFaction faction) { }
        public void ChangeCardOnTable(GameCard card, bool showFlip) { }
        public void CopyCardImage(GameCard card, GameCard copy, bool showFlip) { }
        public void ReplaceCard(GameCard oldCard, GameCard newCard) { }
        public void AnimateFoilCard(GameCard card) { }
        public void SetCardFoilOrDefault(GameCard card) { }
        public void RevealMission(GameCard card, bool animate) { }
        public void HideMissions() { }
        public void ShowLocalMissions(bool showBackdrop) { }
        public void ShowRemoteMissions(bool showBackdrop) { }
        public void NullInput() { }
        public void StandardInput() { }
        public void ResolveEffects() { }
    }

    // Deals core-set games and plays moves the way BaseGameController.ExecuteMove does.
    public class GamePlay {
        /// <summary>
        /// One GamePlay is one game: the state, view and move list are made with it and never
        /// replaced.
        /// </summary>
        public readonly GameState Game = new GameState();
        public readonly RecordingView View = new RecordingView();
        /// <summary>
        /// Each move run through Execute, in order.
        /// </summary>
        public readonly List<GameMove> Moves = new List<GameMove>();

        public GamePlay(int seed, GameMode mode = GameMode.PassAndPlay, string aiType = null) {
            // Both players get the same aiType and no expansions are selected. StartGameEvents
            // follows StartGame, and the Drain after it delivers the setup's view actions so the
            // view starts level with the state.
            Game.StartGame(mode, new[] { new InitGamePlayerInfo("First", "a", aiType), new InitGamePlayerInfo("Second", "b", aiType) }, new SelectedExpansions(), seed);
            Game.StartGameEvents();
            Drain();
        }

        // a campaign level, dealt as its mission deals it
        public GamePlay(string level, int seed) {
            // Deals the level at path level with the given seed, so the same seed gives a test the
            // same opening each run.
            Game.StartSinglePlayerLevel(level, new SinglePlayerNewGameInfo(), seed);
            Game.StartGameEvents();
            Drain();
        }

        public GamePlayer Current { get { return Game.CurrentPlayer; } }

        public void Execute(GameMove move) {
            // Logs, applies, records and then drains, so the view never lags the state; moves run
            // around Execute would leave their view actions queued until the next drain.
            GameLogScript.LogMove(move, Game);
            move.Execute(Game);
            Moves.Add(move);
            Drain();
        }

        void Drain() {
            // Replays each view action the game returns into the RecordingView, logging each
            // first.
            foreach (var action in Game.RetrieveViewActions()) {
                GameLogScript.LogViewAction(action);
                action.TakeAction(View);
            }
        }

        // the inputs a player gives: the first choice, the fewest targets allowed
        public CardAbilityInputMap Inputs(GameCard card, CardAbility ability, CardAbilityInputMap map, int choice = 0) {
            // Asks the map for the next input the ability needs until none is left, keeping the
            // map AddInput returns each time. An untargeted input gets the choice index; a
            // targeted one gets the first MinCount valid targets by CardId, so MinCount 1 with ids
            // 7 and 3 picks card 3, and MinCount 0 gives none.
            var ctx = new GameContext(card);
            CardAbility next;
            while ((next = map.GetNextInputRequired(ability, ctx)) != null) {
                var targeted = next as TargetedCardAbility;
                if (targeted == null) {
                    map = map.AddInput(next, new CardAbilityInput(choice));
                    continue;
                }
                var sel = targeted.GetSelection(ctx);
                map = map.AddInput(next, sel.ValidTargets.OrderBy(c => c.CardId).Take(sel.MinCount).Select(c => new CardAbilityInput(c)).ToArray());
            }
            return map;
        }

        public void Play(GameCard card, int choice = 0) {
            var holder = card.PlayAbilityHolder;
            // A card with no play ability is played with an empty input map.
            Execute(new PlayCardMove(card, holder == null ? CardAbilityInputMap.Empty : Inputs(card, holder.effect, CardAbilityInputMap.Empty, choice)));
        }

        public void Use(GameCard card, CardAbilityHolder holder, int choice = 0) {
            // CardAbilityHolderId tells the move which of the card's abilities to use.
            Execute(new UseAbilityMove(card, Inputs(card, holder.effect, CardAbilityInputMap.Empty, choice), holder.CardAbilityHolderId));
        }

        public void ResolveEffects() {
            // Resolves the first pending effect while the game waits on effect resolution and has
            // not ended. With no Source, inputs are taken for the first card in hand, then in
            // play, then the first explorer.
            while (!Game.IsEnded && Game.OnInput() == GameInputState.PlayerResolveEffect) {
                var effect = Current.abilityEffects[0];
                Execute(new ResolveEffectMove(Inputs(effect.Source ?? Current.hand.Concat(Current.played).FirstOrDefault() ?? Game.explorerRow[0], effect.Effect, CardAbilityInputMap.Empty)));
            }
        }

        // a whole turn: play the hand, use the abilities, buy the dearest cards, attack, end
        public void PlayTurn() {
            // Resolves leftover effects, then plays the hand from the front, resolving after each
            // card; each step checks IsEnded because a card can end the game.
            ResolveEffects();
            while (Current.hand.Count > 0 && !Game.IsEnded) {
                Play(Current.hand[0]);
                ResolveEffects();
            }
            // Iterates a copy of InPlay, since using abilities may change it; scrap abilities are
            // skipped so cards stay in play.
            foreach (var card in Current.InPlay.ToList()) {
                foreach (var action in Game.GetCardActions(card).Where(a => a.actionType == GameCardActionType.Ability && a.AbilityHolder.trigger != CardAbilityTrigger.Scrap)) {
                    if (!Game.IsEnded) {
                        Use(card, action.AbilityHolder);
                        ResolveEffects();
                    }
                }
            }
            GameCard buy;
            // Buys the dearest affordable card from the trade row and explorers until none is
            // affordable: with 5 trade and costs 4, 3 and 2 it buys the 4, leaving 1, and stops.
            while (!Game.IsEnded && (buy = Game.CenterRowCardList.Concat(Game.explorerRow).Where(c => Game.GetAcquireCost(c) <= Current.trade)
                .OrderByDescending(c => Game.GetAcquireCost(c)).FirstOrDefault()) != null) {
                Execute(new AcquireCardMove(buy));
                ResolveEffects();
            }
            while (!Game.IsEnded && Current.combat > 0) {
                // Attacks the first opponent's card the combat can reach, else the opponent if
                // allowed; if neither, combat stays unspent and the loop breaks, as it would
                // otherwise never end.
                var target = Game.GetAttackableCards(Game.NextPlayer, Current.combat).FirstOrDefault();
                if (target != null) {
                    Execute(new AttackCardMove(target));
                } else if (Game.IsPlayerAttackable(Game.NextPlayer)) {
                    Execute(new AttackCardMove(null));
                } else {
                    break;
                }
            }
            if (!Game.IsEnded) {
                Execute(new EndTurnMove());
            }
        }

        public GameCard Give(string name, CardLoc loc, GamePlayer owner = null) {
            // Creates the named card straight into loc for owner, the current player by default,
            // then drains so the view holds the card before the test goes on.
            owner = owner ?? Current;
            var card = Game.CreateCardIntoGame(name, owner, owner.GetCards(loc), loc);
            Drain();
            return card;
        }
    }
}
