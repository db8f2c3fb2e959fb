/*
 * Holds one card ability together with when it fires and whether it may be used now. IsUsable
 * combines the XML condition, the Lua flag, the mission and ally rules and the used state. Use,
 * TriggerAlly and Reset change that state, and EndTurn clears the Lua flag. The Lua flag is raised
 * by CheckLuaPlayCard, CheckLuaUseAbility or TriggerLuaCondition, or by LuaConditionsMet itself
 * when the holder has none of the three specific Lua hooks.
 */
using System;
using System.Linq;
using MoonSharp.Interpreter;
using Qualenia.Xml;
using com.belvaro;

public class CardAbilityHolder
{
    [FromXmlAttribute]
    public CardAbilityTrigger trigger;
    [FromXmlAttribute]
    public string replace;
    [FromXmlAttribute]
    public bool IsContinuous;
    /// <summary>
    /// Filled by the parser only when trigger is Ally; IsAllyTrigger reads it only in that case.
    /// </summary>
    public StarRealmsFaction[] allies;
    public CardAbility effect;
    [FromXmlAttribute]
    public string menuPostfix;
    [FromXmlAttribute]
    public CardAbilityCondition condition;
    // These are member instance variables
    public int CardAbilityHolderId = -1;
    bool mIsUsed = false;
    bool mAllyTriggered = false;

    public string lua;
    public bool hasLuaCondition = false;
    public string luaPlayCard;
    public bool hasLuaPlayCardCondition = false;
    public string luaUseAbility;
    public bool hasLuaUseAbilityCondition = false;
    public string luaTrigger;
    public bool hasLuaTrigger = false;

    public CardAbilityHolder() { }
    public CardAbilityHolder(CardAbilityTrigger trigger, CardAbility effect)
    {
        this.trigger = trigger;
        this.effect = effect;
    }
    public bool IsUsed { get { return mIsUsed; } }
    public bool IsAllyTriggered { get { return mAllyTriggered; } }
    public CardAbilityHolder CreateInstance(GameState game)
    {
        // MemberwiseClone is shallow, so the copy shares allies, the Lua delegates and the strings
        // with the template, and it also takes over the used, ally and Lua flags; only the effect
        // is replaced by its own instance.
        CardAbilityHolder p = base.MemberwiseClone() as CardAbilityHolder;
        p.CardAbilityHolderId = game.NextAbilityInstanceId();
        p.effect = effect.CreateInstance(game);
        return p;
    }
    public bool IsAllyTrigger(StarRealmsFaction ally)
    {
        return trigger == CardAbilityTrigger.Ally && allies.Contains(ally);
    }
    public bool IsUsable(IGameState game)
    {
        // Mission abilities are blocked once a mission was activated this turn, Purchased
        // abilities are never usable here, and Ally abilities need TriggerAlly first.
        return condition.IsMet(game) && LuaConditionsMet(game as GameState) &&
            (trigger != CardAbilityTrigger.Mission || trigger == CardAbilityTrigger.Mission && !game.missionActivatedThisTurn) &&
            (IsContinuous || !IsUsed) &&
            trigger != CardAbilityTrigger.Purchased &&
            (trigger != CardAbilityTrigger.Ally || trigger == CardAbilityTrigger.Ally && IsAllyTriggered);
    }

    public void CheckLuaPlayCard(GameCard card)
    {
        if (hasLuaPlayCardCondition)
        {
            // The play-card hook can only raise the flag, and the general Lua condition can then
            // only lower it; with the default delegates both return true.
            luaConditionsMet |= luaPlayCardCondition(card);
        }
        if (hasLuaCondition)
        {
            luaConditionsMet &= luaCondition(card.game);
        }
    }

    public void CheckLuaUseAbility(GameState game, CardAbilityHolder effect)
    {
        if (hasLuaUseAbilityCondition)
        {
            luaConditionsMet |= luaUseAbilityCondition(game, effect);
        }
        if (hasLuaCondition)
        {
            luaConditionsMet &= luaCondition(game);
        }
    }

    public bool LuaConditionsMet(GameState game)
    {
        // Holders without play, use or trigger hooks evaluate the general condition on each call
        // and OR it into the flag, so once true it stays true until EndTurn.
        if (!hasLuaPlayCardCondition && !hasLuaUseAbilityCondition && !hasLuaTrigger)
        {
            luaConditionsMet |= luaCondition(game);
        }
        return luaConditionsMet;
    }

    bool luaConditionsMet = false;
    public void EndTurn()
    {
        luaConditionsMet = false;
    }

    public Func<GameState, bool> luaCondition = gs => true;
    public Func<GameCard, bool> luaPlayCardCondition = gc => true;
    public Func<GameState, CardAbilityHolder, bool> luaUseAbilityCondition = (gs, a) => true;
    public Action<GameState, CardAbilityHolder> luaTriggerInit = (gs, a) => { };
    public void Use()
    {
        mIsUsed = true;
    }
    public void TriggerAlly()
    {
        mAllyTriggered = true;
    }
    public void Reset()
    {
        // Mission abilities stay used across a reset, while the ally trigger is always cleared.
        if (trigger != CardAbilityTrigger.Mission)
            mIsUsed = false;
        mAllyTriggered = false;
    }
    public override string ToString()
    {
        return string.Format("[CardAbilityHolder] id = {0}, effect = {1}, IsUsed = {2}, IsContinuous = {3}", CardAbilityHolderId, effect, IsUsed, IsContinuous);
    }

    public void TriggerLuaCondition()
    { 
        luaConditionsMet = true;
    }
}
