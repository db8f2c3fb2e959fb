/// <summary>
/// The purchasable content packages; Registration treats None as always owned.
/// </summary>
public enum PackageNames
{
    None,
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
    UnitedMissions
}
