/*
 * Defines the five factions as shared static instances, the six two-faction pairings, and
 * conversions between text and factions. Parse maps case-insensitive aliases to a single faction.
 * ParseDual also accepts pairing names. GetDualFactionName goes the other way and names the
 * pairing for two factions. Most checks compare instances by reference, while Equals and
 * GetHashCode work on the display text, so the two kinds of comparison agree only because the
 * instances are fixed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using com.belvaro;

/// <summary>
/// Represents one of the factions in the Star Realms CCG
/// </summary>
public class StarRealmsFaction
{
    public static StarRealmsFaction Trade_Federation = new StarRealmsFaction("Federation");
    public static StarRealmsFaction Blob = new StarRealmsFaction("Blob");
    public static StarRealmsFaction Star_Empire = new StarRealmsFaction("Star Empire");
    public static StarRealmsFaction Machine_Cult = new StarRealmsFaction("Machine Cult");
    public static StarRealmsFaction Unaligned = new StarRealmsFaction("Unaligned");

    /// <summary>
    /// ParseDual returns these arrays themselves, so every caller gets the same array instance
    /// rather than a fresh one.
    /// </summary>
    public static StarRealmsFaction[] Alliance = { Trade_Federation, Star_Empire };
    public static StarRealmsFaction[] Coalition = { Trade_Federation, Machine_Cult };
    public static StarRealmsFaction[] Pact = { Trade_Federation, Blob };
    public static StarRealmsFaction[] Alignment = { Star_Empire, Machine_Cult };
    public static StarRealmsFaction[] Union = { Star_Empire, Blob };
    public static StarRealmsFaction[] Unity = { Machine_Cult, Blob };

    public static StarRealmsFaction[] MAIN_FACTIONS = { Trade_Federation, Blob, Star_Empire, Machine_Cult };

    public string mFaction;

    /// <summary>
    /// Outside code cannot create factions, so the static fields are the only instances and
    /// reference checks such as IsMainFaction hold.
    /// </summary>
    private StarRealmsFaction(string s)
    {
        mFaction = s;
    }

    /// <summary>
    /// True for every faction except Unaligned.
    /// </summary>
    public bool IsMainFaction => !ReferenceEquals(this, Unaligned);

    public static StarRealmsFaction Parse(string s)
    {
        // Lowercasing makes the aliases case-insensitive; for example, "Star" and "EMPIRE" both
        // give Star_Empire. A null argument throws here before any match.
        s = s.ToLower();
        if (s == "blob")
            return Blob;
        if (s == "federation" || s == "trade federation")
            return Trade_Federation;
        if (s == "machine cult" || s == "cult" || s == "machine")
            return Machine_Cult;
        if (s == "star empire" || s == "star" || s == "empire")
            return Star_Empire;
        if (s == "unaligned")
            return Unaligned;
        // Text that matches none of the aliases, including an empty string, ends here with an
        // exception.
        throw new ArgumentException("StarRealmsFaction:Unable to parse " + s);
    }

    public static StarRealmsFaction[] ParseDual(string s)
    {
        s = s.ToLower();
        switch (s)
        {
            case "alliance":
                return Alliance;
            case "coalition":
                return Coalition;
            case "pact":
                return Pact;
            case "alignment":
                return Alignment;
            case "union":
                return Union;
            case "unity":
                return Unity;
            default:
                // Any other text is read as a single faction and wrapped in a one-element array,
                // so unknown names throw from Parse.
                return new[] { Parse(s) };
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        // Any object whose text equals the faction name counts as equal; for example, the string
        // "Blob" equals Blob. GetHashCode uses the same string, so the two stay consistent.
        return obj.ToString() == mFaction;
    }

    public override int GetHashCode()
    {
        return mFaction.GetHashCode();
    }

    public override string ToString()
    {
        return mFaction;
    }

    public static string GetDualFactionName(StarRealmsFaction fac1, StarRealmsFaction fac2)
    {
        // A missing argument is logged and falls back to the Unaligned name instead of throwing.
        if (fac1 == null || fac2 == null)
        {
            QualeniaLogger.LogWarning("[StarRealmsFaction] Improper faction arguments: GetDualFactionName({0}, {1})", fac1,
                fac2);
            return Unaligned.ToString();
        }

        // Identical factions give their own name, and Unaligned paired with another faction gives
        // that faction's name; for example, (Unaligned, Blob) gives "Blob".
        if (ReferenceEquals(fac1, fac2))
            return fac1.ToString();
        if (ReferenceEquals(fac1, Unaligned))
            return fac2.ToString();
        if (ReferenceEquals(fac2, Unaligned))
            return fac1.ToString();
        // Putting both factions in a list makes argument order irrelevant; for example, (Blob,
        // Star_Empire) skips the Federation branch, enters the Star Empire branch and returns
        // "Union".
        var facs = new List<StarRealmsFaction> { fac1, fac2 };
        if (facs.Contains(Trade_Federation))
        {
            if (facs.Contains(Star_Empire))
                return "Alliance";
            if (facs.Contains(Machine_Cult))
                return "Coalition";
            if (facs.Contains(Blob))
                return "Pact";
        }
        else if (facs.Contains(Star_Empire))
        {
            if (facs.Contains(Machine_Cult))
                return "Alignment";
            if (facs.Contains(Blob))
                return "Union";
        }
        else if (facs.Contains(Machine_Cult) && facs.Contains(Blob))
            return "Unity";

        // When no pairing matched, the combination is logged and the Unaligned name is returned.
        QualeniaLogger.LogWarning("[StarRealmsFaction] Unknown faction arguments: GetDualFactionName({0}, {1})", fac1, fac2);
        return Unaligned.ToString();
    }
}
