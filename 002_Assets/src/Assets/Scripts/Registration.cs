using CodeStage.AntiCheat.ObscuredTypes;

// What the player owns. The free package is owned; any other only once bought.
public class Registration
{
    static readonly Registration sInstance = new Registration();

    public static Registration Instance
    {
        get { return sInstance; }
    }

    static string Key(PackageNames package)
    {
        return "purchased." + package;
    }

    public bool IsPurchase(PackageNames package)
    {
        return package == PackageNames.None || (ObscuredPrefs.HasKey(Key(package)) && ObscuredPrefs.GetInt(Key(package)) == 1);
    }

    public void SetPurchased(PackageNames package, bool purchased)
    {
        ObscuredPrefs.SetInt(Key(package), purchased ? 1 : 0);
    }

    // the packages the server has on record for this account
    public void SyncPurchases(string[] purchases)
    {
        foreach (var p in purchases)
        {
            try
            {
                SetPurchased((PackageNames)System.Enum.Parse(typeof(PackageNames), p, true), true);
            }
            catch (System.ArgumentException)
            {
                com.belvaro.QualeniaLogger.LogWarning("Unknown purchase " + p);
            }
        }
    }
}
