/*
 * Two static lookup tables, built once in the static constructor, give each expansion a display
 * name and a server identifier. The tables do not cover the same keys. Names has an entry for
 * Gambits but ServerNames does not, so an indexer lookup of Gambits in ServerNames throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

public class StarRealmsExpansionNames
{
    /// <summary>
    /// Display names may repeat across keys, e.g. Gambits and GambitCardsOnly both map to
    /// "Gambits".
    /// </summary>
    static public Dictionary<StarRealmsExpansion, string> Names;
    /// <summary>
    /// Lowercase identifiers, one per listed expansion, with no two keys sharing a value.
    /// </summary>
    static public Dictionary<StarRealmsExpansion, string> ServerNames;

    static StarRealmsExpansionNames()
    {
        // The collection initializer calls Add, so a repeated key would throw during type
        // initialization, and every later use of the class would then fail with
        // TypeInitializationException.
        Names = new Dictionary<StarRealmsExpansion, string>
        {
            { StarRealmsExpansion.CoreSet, "Core Set" },
            { StarRealmsExpansion.Gambits, "Gambits" },
            { StarRealmsExpansion.GambitCardsOnly, "Gambits" },
            { StarRealmsExpansion.GambitShipsOnly, "Year One Promos" },
            { StarRealmsExpansion.CrisisBasesAndShips, "Bases & Battleships" },
            { StarRealmsExpansion.CrisisEvents, "Events" },
            { StarRealmsExpansion.CrisisHeroes, "Heroes" },
            { StarRealmsExpansion.CrisisFleets, "Fleets & Fortresses" },
            { StarRealmsExpansion.ColonyWars, "Colony Wars" },
            { StarRealmsExpansion.CosmicGambitsOnly, "Cosmic Gambits" },
            { StarRealmsExpansion.CosmicShipsOnly, "Year Two Promos" },

            { StarRealmsExpansion.UnitedCommand, "United: Command" },
            { StarRealmsExpansion.UnitedHeroes, "United: Heroes" },
            { StarRealmsExpansion.UnitedAssault, "United: Assault" },
            { StarRealmsExpansion.UnitedMissions, "United: Missions" }
        };

        ServerNames = new Dictionary<StarRealmsExpansion, string>
        {
            { StarRealmsExpansion.CoreSet, "coreset" },
            { StarRealmsExpansion.GambitCardsOnly, "gambits_cards" },
            { StarRealmsExpansion.GambitShipsOnly, "gambits_ships" },
            { StarRealmsExpansion.CrisisBasesAndShips, "crisis_bnb" },
            { StarRealmsExpansion.CrisisEvents, "events" },
            { StarRealmsExpansion.CrisisHeroes, "heroes" },
            { StarRealmsExpansion.CrisisFleets, "fleets" },
            { StarRealmsExpansion.ColonyWars, "colonywars" },
            { StarRealmsExpansion.UnitedCommand, "united_command" },
            { StarRealmsExpansion.UnitedHeroes, "united_heroes" },
            { StarRealmsExpansion.UnitedAssault, "united_assault" },
            { StarRealmsExpansion.UnitedMissions, "united_missions" },
            { StarRealmsExpansion.CosmicGambitsOnly, "cosmic_gambits" },
            { StarRealmsExpansion.CosmicShipsOnly, "cosmic_ships" }
        };
    }
}
