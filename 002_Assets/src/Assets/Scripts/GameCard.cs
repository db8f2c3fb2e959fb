/*
 * Represents one card in a game: its definition, its own ability instances, its owner and its
 * current location. NullLoc takes the card out of the container its loc names, before it is placed
 * elsewhere. Temporary turn changes come from AddTempFaction (added factions) and StealthCopy (a
 * borrowed definition). EndTurn undoes both and resets every ability. Faction queries combine
 * printed factions with added ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualenia.Functional;
using System.Collections;

public class GameCard {
    public int CardId;
    public GameState game;
    public GamePlayer owner;
    public CardLoc loc;
    public UnityEngine.GameObject gameObject;
    public GameCardDef def;
    public GameCardDef origDef;
    public CardAbilityHolder[] Abilities;
    public CardAbilityHolder[] origAbilities;
    public bool scrapOnDiscard;
    public int discountCounters;
    public HashSet<StarRealmsFaction> addFactions = new HashSet<StarRealmsFaction>();

    /// <summary>
    /// Each card gets fresh ability instances from its definition, so per-turn ability state is not
    /// shared between cards of the same def.
    /// </summary>
    public GameCard(GameState agame, int aid, GamePlayer aowner, GameCardDef def) {
        CardId = aid;
        game = agame;
        owner = aowner;
        this.def = def;
        Abilities = def.Abilities.Select(x => x.CreateInstance(agame)).ToArray();
    }

    /// <summary>
    /// Copies only id, game, owner, location and def. Abilities stays null and addFactions starts
    /// empty.
    /// </summary>
    public GameCard(GameCard copy) {
        CardId = copy.CardId;
        game = copy.game;
        owner = copy.owner;
        loc = copy.loc;
        def = copy.def;
    }

    /// <summary>
    /// A faction the card already prints is ignored. Otherwise it is recorded on the card, shown
    /// through the ActionTaker and added to the game's global allies. By default it is also counted
    /// as played this turn.
    /// </summary>
    public void AddTempFaction(StarRealmsFaction fac, bool incrementFactionsPlayed = true) {
        if (def.factions.Contains(fac))
            return;
        addFactions.Add(fac);
        game.ActionTaker.ChangeCardFaction(this, fac);
        game.GlobalAlly.Add(fac);
        if (incrementFactionsPlayed)
            game.IncrementPlayedFactionCountThisTurn(fac);
    }

    public bool HasFaction(StarRealmsFaction fact) {
        if (def.IsFaction(fact))
            return true;
        return addFactions.Contains(fact);
    }

    public bool HasAllyFaction(StarRealmsFaction fact) {
        if (HasFaction(fact))
            return true;
        if (def.HasAllyFaction(fact))
            return true;
        return false;
    }

    /// <summary>
    /// With no ally factions and nothing added, this returns the printed main factions. Otherwise
    /// it yields every main faction the card has or allies with. Only main factions appear in
    /// either case.
    /// </summary>
    public IEnumerable<StarRealmsFaction> AllAllyFactions {
        get {
            if (def.allyFactions == null && this.addFactions.Count == 0) {
                foreach (StarRealmsFaction fac in def.factions) {
                    if (fac.IsMainFaction)
                        yield return fac;
                }
            }
            else {
                foreach (StarRealmsFaction fac in StarRealmsFaction.MAIN_FACTIONS) {
                    if (HasAllyFaction(fac))
                        yield return fac;
                }
            }
        }
    }

    /// <summary>
    /// True when any printed or added faction of this card is a printed or added faction of opp.
    /// </summary>
    public bool IsSameFaction(GameCard opp) {
        if (def.factions.Any(f => opp.HasFaction(f)))
            return true;
        if (addFactions.Any(f => opp.HasFaction(f)))
            return true;
        return false;
    }

    public int CardHealth(IGameState game) {
        // A null game gives the printed health. Otherwise the campaign's extra health is added, so
        // health 5 with a bonus of 2 gives 7.
        return def.health + (game == null ? 0 : game.Campaign.BaseExtraHealth(this));
    }

    public CardAbilityHolder PlayAbilityHolder {
        // The first ability triggered by Play, PrePlay or Purchased, or null when there is none.
        get { return Abilities.FirstOrDefault(h => h.trigger == CardAbilityTrigger.Play || h.trigger == CardAbilityTrigger.PrePlay || h.trigger == CardAbilityTrigger.Purchased); }
    }

    public Option<CardAbilityHolder> PlayAbilityHolderSafe {
        get { return Option.Return(PlayAbilityHolder); }
    }

    /// <summary>
    /// The index within the center row or the owner's mission list. It is -1 for any other
    /// location, a missing owner, or a card not found.
    /// </summary>
    public int LocIdx {
        get {
            switch (loc) {
                case CardLoc.CenterRow:
                    for (int i = 0; i < game.centerRow.Length; ++i)
                        if (game.centerRow[i] == this)
                            return i;
                    return -1;
                case CardLoc.Missions:
                    if (owner == null)
                        return -1;
                    for (int i = 0; i < owner.mMissions.Count; ++i)
                        if (owner.mMissions[i] == this)
                            return i;
                    return -1;
                default:
                    return -1;
            }
        }
    }

    /// <summary>
    /// A card in the center row leaves a null slot instead of shifting the row, so other cards keep
    /// their LocIdx. Throws for an unknown loc or when the card is not where loc says. On success
    /// loc becomes Null.
    /// </summary>
    public void NullLoc() {
        bool found = false;
        switch (loc) {
            case CardLoc.Null:
                break;
            case CardLoc.Base:
                found = owner.mPermanents.Remove(this);
                break;
            case CardLoc.Hand:
                found = owner.hand.Remove(this);
                break;
            case CardLoc.Played:
                found = owner.played.Remove(this);
                break;
            case CardLoc.Discard:
                found = owner.discard.Remove(this);
                break;
            case CardLoc.ExplorerRow:
                found = game.explorerRow.Remove(this);
                break;
            case CardLoc.Deck:
                found = owner.deck.Remove(this);
                break;
            case CardLoc.MainDeck:
                found = game.mainDeck.Remove(this);
                break;
            case CardLoc.CenterRow:
                for (int i = 0; i < game.centerRow.Length; ++i)
                    if (game.centerRow[i] == this) {
                        game.centerRow[i] = null;
                        found = true;
                        break;
                    }
                break;
            case CardLoc.Missions:
                found = owner.mMissions.Contains(this);
                break;
            default:
                throw new InvalidOperationException("Unknown loc " + loc.ToString());
        }
        if (!found)
            throw new InvalidOperationException(string.Format("Unable to find {0} in {1}", def.name, loc.ToString()));
        loc = CardLoc.Null;
    }

    /// <summary>
    /// Takes on another card's definition with fresh ability instances. The originals are kept in
    /// origDef and origAbilities for EndTurn to restore.
    /// </summary>
    public void StealthCopy(GameCard copy) {
        origDef = def;
        origAbilities = Abilities;
        def = copy.def;
        Abilities = def.Abilities.Select(a => a.CreateInstance(game)).ToArray();
    }

    /// <summary>
    /// For Draw5Or20Combat, the first ability's effect is followed by a choice of drawing 5 or
    /// gaining 20 combat. Other non-default values are only logged.
    /// </summary>
    public void SetFinalMissionReward() {
        if (!string.IsNullOrEmpty(owner.altMissionReward) && owner.altMissionReward != "default") {
            switch (owner.altMissionReward) {
                case "Draw5Or20Combat":
                    Abilities[0].effect = new SeqAbility(Abilities[0].effect, new ChoiceAbility(
                        new ChoiceItem(new DrawCardAbility(5)), new ChoiceItem(new AddCombatAbility(20))));
                    break;
                default:
                    com.belvaro.QualeniaLogger.LogError(string.Format("Unexpected alternate mission reward type: '{0}'", owner.altMissionReward));
                    break;
            }
        }
    }

    /// <summary>
    /// Restores a borrowed definition before the reset loop, so Reset and EndTurn run on the card's
    /// own abilities. The faction display goes back to Unaligned only when a copy or added faction
    /// changed it.
    /// </summary>
    public void EndTurn() {
        if (origDef != null) {
            def = origDef;
            Abilities = origAbilities;
            origDef = null;
            origAbilities = null;
            game.ActionTaker.ChangeCardFaction(this, StarRealmsFaction.Unaligned);
        }
        else if (addFactions.Count > 0) {
            game.ActionTaker.ChangeCardFaction(this, StarRealmsFaction.Unaligned);
        }
        addFactions.Clear();
        foreach (var ah in Abilities) {
            ah.Reset();
            ah.EndTurn();
        }
    }

    public void ResetForPlay() {
        EndTurn();
    }

    public override string ToString() {
        return def.name + "(" + CardId + ") loc:" + loc;
    }

    /// <summary>
    /// Uses an exact, case-sensitive name match. Keeps list order and returns an empty array when
    /// nothing matches.
    /// </summary>
    public static GameCard[] Find(IEnumerable<GameCard> list, string name) {
        var res = new List<GameCard>();
        foreach (var c in list) {
            if (c.def.name == name)
                res.Add(c);
        }
        return res.ToArray();
    }
}
