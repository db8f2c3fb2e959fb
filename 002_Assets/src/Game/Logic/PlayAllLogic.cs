/*
 * Decides which cards a "play all" action may play automatically. Each card is rated Play, Stay or
 * Block from its location, its type and the abilities it would trigger. When a card's abilities
 * rate differently, calcMax keeps the one with the highest numeric enum value, so the enum's order
 * sets precedence. GetPlayAllCards refuses the whole action, naming the card, if any hand card or
 * real base rates Block. Otherwise it returns the hand cards rated Play.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayAllLogic 
{
    public static PlayAllBehavior GetPlayAllBehavior(GameCard gc)
    {
        GameState game = gc.game;
        // A definition flagged playAllCheck blocks while it is in hand, whatever its abilities.
        if (gc.loc == CardLoc.Hand && gc.def.playAllCheck)
        {
            return PlayAllBehavior.Block;
        }
        else if (gc.loc == CardLoc.Base && gc.def.IsBase)
        {
            // A base in play blocks if any of its abilities would; a Stay from its abilities
            // collapses to Play here.
            return gc.Abilities.Any(h => GetPlayAllBehavior(game, gc, h) == PlayAllBehavior.Block) ? 
                PlayAllBehavior.Block : PlayAllBehavior.Play;
        }
        else if (gc.loc == CardLoc.Hand && gc.def.IsShip)
        {
            // A ship in hand is rated by its play ability holder alone; other cards fall through
            // to Play.
            return GetPlayAllBehavior(gc.game, gc, gc.PlayAbilityHolder);
        }
        return PlayAllBehavior.Play;
    }

    public static PlayAllBehavior GetPlayAllBehavior(GameState game, GameCard gc, CardAbilityHolder h)
    {
        if (h == null)
        {
            return PlayAllBehavior.Play;
        }
        // Only a usable holder with a Play, Action, Ally or PrePlay trigger is examined further;
        // anything else rates Play.
        if (h.IsUsable(game))
        {
            if (h.trigger == CardAbilityTrigger.Play || h.trigger == CardAbilityTrigger.Action || 
                h.trigger == CardAbilityTrigger.Ally || h.trigger == CardAbilityTrigger.PrePlay)
            {
                return GetPlayAllBehavior(game, gc, h.effect);
            }
        }
        return PlayAllBehavior.Play;
    }

    private static bool IsBlockAbility(CardAbility ab)
    {
        // Scrap-from-hand, scrap-and-redraw and recycle abilities count as blocking, but only once
        // they have valid targets.
        if (ab is ScrapHandAbility || ab is ScrapHandDiscardAbility || ab is ScrapAndRedrawAbility || ab is RecycleAbility)
        {
            return true;
        }
        return false;
    }

    public static PlayAllBehavior GetPlayAllBehavior(GameState game, GameCard gc, CardAbility ability)
    {
        // Rates every ability yielded by IterateAbilities and combines the ratings with calcMax. A
        // targeted ability without valid targets stays, a blocking one with targets blocks, and
        // other targeted ones stay. A current-player discard blocks, a choice stays, and anything
        // else plays.
        return calcMax(CardAbilityLogic.IterateAbilities(ability).Select(
            ab => 
            {
                if (ab is TargetedCardAbility)
                {
                    bool hasValid = (ab as TargetedCardAbility).HasValidTargets(new GameContext(gc));
                    if (!hasValid) 
                    {
                        return PlayAllBehavior.Stay;
                    }
                    else if(IsBlockAbility(ab))
                    {
                        return PlayAllBehavior.Block;
                    }
                    else
                    {
                        return PlayAllBehavior.Stay;
                    }
                }
                else if (ab is DiscardCurrentPlayerAbility)
                {
                    return PlayAllBehavior.Block;
                }
                else if (ab is ChoiceAbility)
                {
                    return PlayAllBehavior.Stay;
                }
                else
                    return PlayAllBehavior.Play;
            }));
    }

    public static PlayAllBehavior calcMax(IEnumerable<PlayAllBehavior> bs)
    {
        // Max throws on an empty sequence.
        int max = bs.Max(b => (int)b);
        return (PlayAllBehavior)max;
    }

    public static PlayAllResult GetPlayAllCards(IGameState game)
    {
        if (game.CurrentPlayer.hand.Count == 0)
        {
            return new PlayAllResult {error = "No cards in hand"};
        }

        // Hand cards are checked before bases, and the first blocking card found ends the check
        // with its name in the error.
        foreach(var c in game.CurrentPlayer.hand)
        {
            var b = GetPlayAllBehavior(c);
            if (b == PlayAllBehavior.Block)
            {
                return new PlayAllResult {error = "Play " + c.def.name + " first"};
            }
        }

        foreach(var c in game.CurrentPlayer.RealBases)
        {
            var b = GetPlayAllBehavior(c);
            if (b == PlayAllBehavior.Block)
            {
                return new PlayAllResult {error = "Activate " + c.def.name + " first"};
            }
        }

        // Cards rated Stay are left for the player to play manually.
        var cs = game.CurrentPlayer.hand.Where(c => GetPlayAllBehavior(c) == PlayAllBehavior.Play).ToList();
        if (cs.Count() == 0)
        {
            return new PlayAllResult { error = "Play the rest of the cards manually"};
        }
        return new PlayAllResult {cards = cs};
    }
}
