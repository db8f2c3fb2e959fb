/// <summary>
/// Card sets a game can use, including partial sets; CoreSet is the zero, default value.
/// </summary>
public enum StarRealmsExpansion
{
    CoreSet,
    Gambits,
    GambitCardsOnly,
    GambitShipsOnly,
    CrisisBasesAndShips,
    CrisisEvents,
    CrisisFleets,
    CrisisHeroes,
    ColonyWars,
    CosmicGambitsOnly,
    CosmicShipsOnly,
    UnitedAssault,
    UnitedCommand,
    UnitedHeroes,
    UnitedMissions
}
