/*
 * Reads the server's restore reply into stored purchases and returns a result string for the
 * network screen.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class MainMenuScreen
{
    // the purchases the server has on record: {"result":"ok","purchases":[...]}
    string OnRestoreCompleted(PerformNetworkScript script, JObject result)
    {
        // A reply without a purchases key counts as an empty list rather than throwing.
        var purchases = result["purchases"] == null ? new string[0] : result["purchases"].Select(p => p.ToString()).ToArray();
        // With nothing on record, the stored purchases are left untouched.
        if (purchases.Length == 0)
        {
            return "m:No purchases found";
        }
        Registration.Instance.SyncPurchases(purchases);
        return "b:1";
    }
}
