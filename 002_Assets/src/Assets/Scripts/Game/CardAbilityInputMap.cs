/*
 * Records the inputs given to abilities as an immutable list keyed by ability instance id, so each
 * AddInput returns a new map and leaves the old one unchanged. GetInput turns records back into
 * CardAbilityInput objects, resolving stored card ids through the game. GetNextInputRequired walks
 * an ability tree and returns the first ability still waiting for input. Serialize and Deserialize
 * expose and rebuild the raw record list.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Collections.Generic;
using com.belvaro;


public class CardAbilityInputMap
{
    ImmutableList<CardAbilityInputRec> mInputRecs;
    QualeniaLog mLog = QualeniaLogger.GetLog("CardAbilityInputMap");

    /// <summary>
    /// Because adding input always builds a new map, this shared instance is never altered by
    /// AddInput.
    /// </summary>
    public static CardAbilityInputMap Empty = new CardAbilityInputMap();
    public CardAbilityInputMap()
    {
        mInputRecs = ImmutableList<CardAbilityInputRec>.Empty;
    }

    private CardAbilityInputMap(ImmutableList<CardAbilityInputRec> inp)
    {
        mInputRecs = inp;
    }

    public bool HasInput( CardAbility ab )
    {
        return mInputRecs.Any(r => r.AbilityId == ab.AbilityInstanceId);
    }

    public CardAbilityInput[] GetInput( CardAbility ab, IGameState game )
    {
        // Records with SelectedCardId -1 become index-only inputs; the others look the card up by
        // id and keep the stored index.
        CardAbilityInput[] inp = mInputRecs.Where(rec => rec.AbilityId == ab.AbilityInstanceId)
                .Select(rec => rec.SelectedCardId == -1 ? new CardAbilityInput(rec.SelectedIndex) : new CardAbilityInput(game.FindCard(rec.SelectedCardId)) { SelectedIndex = rec.SelectedIndex })
                .ToArray();
        // A single record with both values -1 is the marker written by AddInput(ab), so it reads
        // back as an empty array; for example AddInput(ab, new CardAbilityInput[0]) stores that
        // marker and GetInput then returns length 0.
        if( inp.Length == 1 && inp[0].SelectedCard==null && inp[0].SelectedIndex == -1 )
            return new CardAbilityInput[0];
        else
            return inp;
    }

    public CardAbility GetNextInputRequired(CardAbility ab, GameContext ctx)
    {
        mLog.Log(ctx.card + " inputfor=" + ab );
        if(!ab.condition.IsMet( ctx.game ))
        {
            mLog.Log(ctx.card + " inputfor=" + ab + " !Available" );
            return null;
        }

        // Select is lazy, so child abilities are visited in order and the search stops at the
        // first one that needs input.
        if (ab is SeqAbility)
            return (ab as SeqAbility).Abilities.Select(ab2 => GetNextInputRequired(ab2, ctx)).FirstOrDefault(a => a != null);
        // Choices are checked before HasInput: with no stored choice the choice itself is
        // returned, otherwise the search follows the chosen index into that choice's ability.
        if( ab is ChoiceAbility )
        {
            ChoiceAbility ch = ab as ChoiceAbility;
            CardAbilityInput[] input = GetInput(ab, ctx.game);
            if (input.Length == 0)
                return ab;
            else
                return GetNextInputRequired(ch.Choices[input[0].SelectedIndex].Ability, ctx);
        }
        if (HasInput(ab))
        {
            mLog.Log(ctx.card + " inputfor=" + ab + " Input already available");
            return null;
        }
        // Targeted abilities need input when valid targets exist; BuyFromDiscard and
        // ScrapAcquireExplorer ask for input even without them.
        if (ab is TargetedCardAbility)
        {
            if ((ab as TargetedCardAbility).HasValidTargets(ctx)) 
                return ab;
            if (ab is BuyFromDiscardAbility )
                return ab;
            if (ab is ScrapAcquireExplorerAbility )
                return ab;
        }
        mLog.Log(ctx.card + " inputfor=" + ab + " no inputs required");
        return null;
    }

    // no input for the ability: a record that says so
    public CardAbilityInputMap AddInput(CardAbility ab)
    {
        return new CardAbilityInputMap(mInputRecs.Add(new CardAbilityInputRec { AbilityId = ab.AbilityInstanceId, SelectedIndex = -1, SelectedCardId = -1 }));
    }

    public CardAbilityInputMap AddInput(CardAbility ab, CardAbilityInput input)
    {
        // A card is stored by its CardId and resolved again in GetInput; the index is always kept.
        var rec = new CardAbilityInputRec { AbilityId = ab.AbilityInstanceId, SelectedIndex = input.SelectedIndex, SelectedCardId = -1 };
        if (input.SelectedCard != null)
            rec.SelectedCardId = input.SelectedCard.CardId;
        return new CardAbilityInputMap(mInputRecs.Add(rec));
    }

    public CardAbilityInputMap AddInput(CardAbility ab, CardAbilityInput[] inputs)
    {
        // An empty array stores the no-input marker; otherwise one record is added per input, each
        // through a new map.
        return inputs.Length == 0 ? AddInput(ab) : inputs.Aggregate(this, (m, i) => m.AddInput(ab, i));
    }

    public IEnumerable<CardAbilityInputRec> Serialize()
    {
        return mInputRecs;
    }

    public static CardAbilityInputMap Deserialize(IEnumerable<CardAbilityInputRec> recs)
    {
        return new CardAbilityInputMap( recs.ToImmutableList() );
    }
}
