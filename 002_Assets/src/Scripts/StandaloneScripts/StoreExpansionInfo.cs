/// <summary>
/// Serializable pair naming a tile's package and its unlocking package.
/// </summary>
[System.Serializable]
public class StoreExpansionInfo
{
    public PackageNames expansionName;
    public PackageNames lockType;
}
