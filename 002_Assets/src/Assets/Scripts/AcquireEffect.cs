/*
 * Describes a pending effect on a player's next acquisition: which kind of card it applies to and
 * where that card goes. AcquireEffectLogic checks a GameCard against the filter and builds the
 * player-facing text. AcquireEffect is an immutable value: With returns a modified copy, and
 * equality compares both fields.
 */
using System;

public static class AcquireEffectLogic {
    /// <summary>
    /// Any accepts every card, and ShipOrBase accepts a card of either type. A filter value outside
    /// the four cases throws.
    /// </summary>
    public static bool IsApplicable(AcquireEffectFilter filter, GameCard gc) {
        switch (filter) {
            case AcquireEffectFilter.Any:
                return true;
            case AcquireEffectFilter.Base:
                return gc.def.IsBase;
            case AcquireEffectFilter.Ship:
                return gc.def.IsShip;
            case AcquireEffectFilter.ShipOrBase:
                return gc.def.IsBase || gc.def.IsShip;
            default:
                throw new InvalidOperationException();
        }
    }

    public static string GetDescription(AcquireEffectFilter filter) {
        switch (filter) {
            case AcquireEffectFilter.Any:
                return "card";
            case AcquireEffectFilter.Base:
                return "base";
            case AcquireEffectFilter.Ship:
                return "ship";
            case AcquireEffectFilter.ShipOrBase:
                return "ship or base";
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Base and Deck get custom wording. Any other location uses its lowercased enum name, so Hand
    /// becomes "hand".
    /// </summary>
    public static string GetDescription(CardLoc loc) {
        if (loc == CardLoc.Base)
            return "play";
        if (loc == CardLoc.Deck)
            return "top of deck";
        return loc.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// With filter Ship and destination Deck, this yields "Next ship to top of deck".
    /// </summary>
    public static string GetDescription(AcquireEffect eff) {
        return string.Format("Next {0} to {1}", GetDescription(eff.Filter), GetDescription(eff.Destination));
    }
}

public class AcquireEffect {
    AcquireEffectFilter mFilter;
    CardLoc mDestination;

    public AcquireEffect(AcquireEffectFilter filter, CardLoc destination) {
        this.mFilter = filter;
        this.mDestination = destination;
    }

    public AcquireEffectFilter Filter { get { return mFilter; } }
    public CardLoc Destination { get { return mDestination; } }

    /// <summary>
    /// A null argument keeps the current value, so With(destination: CardLoc.Hand) changes only the
    /// destination and leaves this instance untouched.
    /// </summary>
    public AcquireEffect With(AcquireEffectFilter? filter = null, CardLoc? destination = null) {
        return new AcquireEffect(filter.HasValue ? filter.Value : mFilter, destination.HasValue ? destination.Value : mDestination);
    }

    public override bool Equals(object o) {
        var other = o as AcquireEffect;
        if (other == null)
            return false;
        return mFilter == other.Filter && mDestination == other.Destination;
    }

    public override int GetHashCode() {
        // Multiplication binds tighter than ^, so hash codes 1 and 2 give 3 ^ 10 = 9. Effects that
        // are Equals get the same hash.
        return mFilter.GetHashCode() * 3 ^ mDestination.GetHashCode() * 5;
    }

    public override string ToString() {
        return string.Format("[AcquireEffect: Filter={0}, Destination={1}]", this.Filter, this.Destination);
    }
}
