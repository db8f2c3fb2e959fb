/*
 * Actions that carry game events to a user interface. Each subclass stores the event's data and,
 * in TakeAction, forwards it to the matching IAppUi method. Description, which ToString returns,
 * holds a readable log line. The base class does nothing in TakeAction. PlayerVarChangedAction
 * also works at construction: it builds a signed change message and calls the game's gained-value
 * callbacks for trade, combat or authority with the amount of change.
 */
using System;
using System.Collections.Generic;

public class ViewAction
{
    public ViewAction(string description)
    {
        Description = description;
    }

    public string Description;

    public virtual void TakeAction(IAppUi val)
    {
    }

    public override string ToString()
    {
        return Description;
    }
}

public class IAppUiViewAction : ViewAction
{
    /// <summary>
    /// Delegate supplied at construction; TakeAction invokes it with the UI each time it runs.
    /// </summary>
    Action<IAppUi> act;

    public IAppUiViewAction(string description, Action<IAppUi> a) : base(description)
    {
        act = a;
    }

    public override void TakeAction(IAppUi val)
    {
        act(val);
    }
}

public class CardsMovedAction : ViewAction
{
    public CardsMovedAction(List<CardMovedRecord> cards, CardMovedReason reason) : base("Move cards")
    {
        MoveRecords = cards;
        Reason = reason;
    }

    /// <summary>
    /// The single-record overload wraps the record in a new one-element list, so the UI receives a
    /// list from either constructor.
    /// </summary>
    public CardsMovedAction(CardMovedRecord card, CardMovedReason reason) : base("Move cards")
    {
        MoveRecords = new List<CardMovedRecord>();
        MoveRecords.Add(card);
        Reason = reason;
    }

    public List<CardMovedRecord> MoveRecords { get; set; }
    public CardMovedReason Reason { get; set; }

    public override void TakeAction(IAppUi val)
    {
        val.CardsMoved(MoveRecords, Reason);
    }
}

public class EndGameAction : ViewAction
{
    public EndGameAction(GamePlayer winner, EndGameReason reason) : base("Ending game")
    {
        Winner = winner;
        Reason = reason;
        // Replaces the base description with the winner's name, so winner must be non-null here.
        Description = string.Format("=== {0} has won the game. ===", winner.name);
    }

    public GamePlayer Winner { get; set; }
    public EndGameReason Reason { get; set; }

    public override void TakeAction(IAppUi val)
    {
        val.EndGame(Winner, Reason);
    }
}

public class PlayerEffectChangedAction : ViewAction
{
    public PlayerEffectChangedAction(GamePlayer player) : base("Player effect changed")
    {
        Player = player;
    }

    public GamePlayer Player { get; set; }

    public override void TakeAction(IAppUi val)
    {
        val.PlayerEffectChanged(Player);
    }
}

public class PlayerTurnChangedAction : ViewAction
{
    /// <summary>
    /// The turn number is read through the player's game at construction, so the text records the
    /// turn as it stood when the action was created.
    /// </summary>
    public PlayerTurnChangedAction(GamePlayer player) : base(string.Format("It is now {0}'s turn {1}", player.name, player.game.Tracker.Turn))
    {
        TurnPlayer = player;
    }

    public GamePlayer TurnPlayer { get; set; }

    public override void TakeAction(IAppUi val)
    {
        val.PlayerTurnChanged(TurnPlayer);
    }
}

public class PlayerVarChangedAction : ViewAction
{
    public PlayerVarChangedAction(GamePlayer player, PlayerVar pv, int newVal, int old, GameContext gc)
        : base("Player variable changed")
    {
        Player = player;
        CurrentPlayerVar = pv;
        Old = old;
        NewVal = newVal;
        Context = gc;
        Description = string.Empty;
        switch (CurrentPlayerVar)
        {
        case PlayerVar.Trade:
            Description = GetDescription(DeltaString(old, newVal, "Trade"));
            // Callbacks receive the difference, e.g. old 3 and new 7 give 4, and a drop gives a
            // negative amount. They run only when a context with a game is supplied.
            if (gc != null && gc.game != null)
            {
                foreach (var act in gc.game.TradeGainedActions)
                    act(newVal - old);
            }
            break;
        case PlayerVar.Combat:
            Description = GetDescription(DeltaString(old, newVal, "Combat"));
            if (gc != null && gc.game != null)
            {
                foreach (var act in gc.game.CombatGainedActions)
                    act(newVal - old);
            }
            break;
        case PlayerVar.Authority:
            // The player's stealth flag is passed as hideV, which shows the new authority total as
            // "?".
            Description = GetDescription(DeltaString(old, newVal, "Authority", Player.stealth));
            if (gc != null && gc.game != null)
            {
                foreach (var act in gc.game.AuthGainedActions)
                    act(newVal - old);
            }
            break;
        case PlayerVar.DiscardAtStart:
            // Only an increase is described with its amount, e.g. 0 to 2 gives "+2 Discard
            // (Discarding: 2)". An equal or lower value reads "no more cards to discard", and no
            // callbacks run for this variable.
            Description = newVal > old ? GetDescription(string.Format("+{0} Discard (Discarding: {1})", newVal - old, newVal)) : "no more cards to discard";
            break;
        default: throw new ArgumentOutOfRangeException();
        }
    }

    public GamePlayer Player { get; set; }
    public PlayerVar CurrentPlayerVar { get; set; }
    public int Old { get; set; }
    public int NewVal { get; set; }
    public GameContext Context { get; set; }
    public override void TakeAction(IAppUi val)
    {
        val.PlayerVarChanged(Player, CurrentPlayerVar, NewVal, Old, Context);
    }

    string GetDescription(string message)
    {
        // Without a context card, the message is prefixed only with the player's name.
        if (Context == null || Context.card == null)
            return Player.name + " - " + message;
        var sPrefix = string.Empty;
        if (Context.source == "ally")
            sPrefix = "Ally: ";
        else if (Context.source == "scrap")
            sPrefix = "Scrap: ";
        // The arrow shows whether the player is the game's current player. This needs Context.game
        // set whenever Context.card is.
        sPrefix += Player.name + (Player == Context.game.currentPlayer ? "  >  " : "  <  ");
        // Arguments are reordered so the prefix comes first, then the colored card name (the
        // original definition when present), then the message.
        return string.Format("{2}{0} {1}", GameLogScript.ColorCardString(Context.card.origDef ?? Context.card.def), message, sPrefix);
    }

    protected string DeltaString(int old, int v, string msg, bool hideV = false)
    {
        // A gain gets an explicit plus sign, while a loss already carries its minus from the
        // subtraction. For example, 5 to 2 gives "-3 Trade (Trade:2)" and no change gives "0 Trade
        // (Trade:5)".
        if (v > old)
        {
            return string.Format("+{0} {1} ({1}:{2})", v - old, msg, hideV ? "?" : v.ToString());
        }
        return string.Format("{0} {1} ({1}:{2})", v - old, msg, hideV ? "?" : v.ToString());
    }
}

public class ShowMessageAction : ViewAction
{
    public ShowMessageAction(string title, GameContext ctx, GameMessageType msgType) : base("ShowMessageAction")
    {
        Title = title;
        Context = ctx;
        this.msgType = msgType;
        // The description is overwritten with the title, so the log line shows the title itself.
        Description = title;
    }

    public string Title { get; set; }
    public GameMessageType msgType { get; set; }
    public GameContext Context { get; set; }

    public override void TakeAction(IAppUi val)
    {
        val.ShowMessage(Title, Context, msgType);
    }
}
