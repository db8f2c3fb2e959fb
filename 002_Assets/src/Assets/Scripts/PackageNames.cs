public enum PackageNames
{
    None,
    Main,
    MainPackage,
    GambitsExpansion,
    CrisisBasesAndShips,
    CrisisEvents,
    CrisisFleets,
    CrisisHeroes,
    ColonyWars,
    CosmicExpansion,
    UnitedAssault,
    UnitedCommand,
    UnitedHeroes,
    UnitedMissions,
    Monster
}
