/*
 * Turns game events into view actions appended to the game's Actions list, in the order the events
 * arrive. Most methods add one action. That action is either a typed record (moved cards, a player
 * variable, an effect, a turn change, a message or the end of the game) or a UI callback with
 * optional log text. CardsMoved also refreshes foil effects for every player and queues
 * card-material actions for acquired or created cards. Several input and effect hooks queue
 * nothing.
 */
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Linq;


public class ViewActionTaker
{
    public ViewActionTaker(GameState state)
    {
        game = state;
    }

    public GameState game { get; set; }

    public bool IsAnimating { get; private set; }

    public void CardsMoved(IEnumerable<GameCard> cards, CardMovedReason reason)
    {
        foreach (var pl in game.players)
            pl.ProcessFoilEffects();
        // For acquisitions, the material actions are queued before the move record and animated.
        // For Create, they come after the record and are not animated.
        if (reason == CardMovedReason.Acquire ||
            reason == CardMovedReason.AcquireToHand ||
            reason == CardMovedReason.AcquireTopDeck ||
            reason == CardMovedReason.AcquireToPlay)
        {
            SetCardMaterials(cards, true);
        }
        var r = cards.Select(gc => new CardMovedRecord(gc)).ToList();
        game.Actions.Add(new CardsMovedAction(r, reason));
        if (reason == CardMovedReason.Create)
        {
            SetCardMaterials(cards);
        }
    }

    public void SetCardMaterials(IEnumerable<GameCard> cards, bool animate = false, GamePlayer player = null)
    {
        // Without an explicit player, the current player's foil collection decides which cards get
        // foil actions.
        if (player == null)
            player = game.currentPlayer;
        // First pass: each card with an origDef gets a callback that, when it runs, re-scans the
        // batch for the first card with the same def and copies that card's image without a flip.
        // That card can be c itself.
        game.Actions.AddRange(cards
            .Aggregate(ImmutableList<IAppUiViewAction>.Empty, (l, c) =>
            {
                if (c.origDef != null)
                {
                    return l.Add(new IAppUiViewAction("", ui =>
                    {
                        var b = cards.Where(cc => cc.def == c.def).FirstOrDefault();
                        if (b != null)
                            ui.CopyCardImage(c, b, false);
                    }));
                }
                return l;
            })
            .Select(v => (ViewAction)v));
        // Second pass: a card gets a foil action only if the player has its foil available or the
        // card is already foil. The animate flag then picks the animated foil over simply setting
        // foil or default.
        game.Actions.AddRange(cards
            .Aggregate(ImmutableList<IAppUiViewAction>.Empty, (l, c) =>
            {

                if (!player.FoilCardAvailable(c.def.name) && !player.CardIsFoil(c))
                    return l;
                return l.Add(new IAppUiViewAction("Set " + c.def.name + " foil material", ui =>
                {
                    if (animate)
                        ui.AnimateFoilCard(c);
                    else
                        ui.SetCardFoilOrDefault(c);
                }));
            })
            .Select(v => (ViewAction)v));
    }

    public void ChangeCardFaction(GameCard c, StarRealmsFaction faction)
    {
        // The log names the card by origDef when it has one, so a changed card is reported under
        // its original definition.
        game.Actions.Add(new IAppUiViewAction("Changed " + (c.origDef ?? c.def).name + " to " + faction.ToString(), ui =>
        {
            ui.ChangeCardFaction(c, faction);
        }));
    }

    public void ChangeCardOnTable(GameCard c, bool showFlip = true, bool logMessage = true)
    {
        // Passing logMessage false gives the action null text.
        game.Actions.Add(new IAppUiViewAction(logMessage ? "Changed " + (c.origDef ?? c.def).name + " to on-table image" : null, ui =>
        {
            ui.ChangeCardOnTable(c, showFlip);
        }));
    }

    public void CopyCardImage(GameCard c, GameCard copy, bool showFlip = true)
    {
        game.Actions.Add(new IAppUiViewAction("Changed " + (c.origDef ?? c.def).name + " to " + copy.def.name, ui =>
        {
            ui.CopyCardImage(c, copy, showFlip);
        }));
    }

    public void ReplaceCard(GameCard c1, GameCard c2)
    {
        game.Actions.Add(new IAppUiViewAction("Replaced " + c1.def.name, ui =>
        {
            ui.ReplaceCard(c1, c2);
        }));
    }

    public void RevealMission(GameCard c, bool animate)
    {
        // Only an animated reveal carries log text.
        game.Actions.Add(new IAppUiViewAction(animate ? ("Revealed " + c.def.name) : null, ui =>
        {
            ui.RevealMission(c, animate);
        }));
    }

    public void HideMissions()
    {
        game.Actions.Add(new IAppUiViewAction(null, ui =>
        {
            ui.HideMissions();
        }));
    }

    public void ShowRemoteMissions(bool showBackdrop)
    {
        game.Actions.Add(new IAppUiViewAction(null, ui =>
        {
            ui.ShowRemoteMissions(showBackdrop);
        }));
    }

    public void ShowLocalMissions(bool showBackdrop)
    {
        game.Actions.Add(new IAppUiViewAction(null, ui =>
        {
            ui.ShowLocalMissions(showBackdrop);
        }));
    }

    public void CardMoved(GameCard gc, CardMovedReason reason, CardLoc prevLoc, int prevIdx)
    {
        game.Actions.Add(new CardsMovedAction(new CardMovedRecord(gc), reason));
    }

    public void PlayerVarChanged(GamePlayer player, PlayerVar playerVar, int newVal, int old, GameContext ctx)
    {
        game.Actions.Add(new PlayerVarChangedAction(player, playerVar, newVal, old, ctx));
    }

    public void PlayerEffectChanged(GamePlayer pl)
    {
        game.Actions.Add(new PlayerEffectChangedAction(pl));
    }

    public void PlayerTurnChanged(GamePlayer turnPlayer)
    {
        game.Actions.Add(new PlayerTurnChangedAction(turnPlayer));
    }

    public void ShowMessage(string title)
    {
        // Shorthand with no context and the Normal message type.
        ShowMessage(title, null);
    }

    public void ShowMessage(string title, GameContext ctx, GameMessageType msgType = GameMessageType.Normal)
    {
        game.Actions.Add(new ShowMessageAction(title, ctx, msgType));
    }

    public void EndGame(GamePlayer winner, EndGameReason message)
    {
        game.Actions.Add(new EndGameAction(winner, message));
    }

    /// <summary>
    /// NullInput, StandardInput and ResolveEffects are empty and add no action.
    /// </summary>
    public void NullInput()
    {
    }

    public void StandardInput()
    {
    }

    public void ResolveEffects()
    {
    }
}
