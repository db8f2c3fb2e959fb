// Stand-in for UnityEngine.Analytics: nothing is sent; each event is written to standard output.
namespace UnityEngine.Analytics {
    public enum AnalyticsResult {
        Ok
    }

    public static class Analytics {
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) {
            System.Console.Out.WriteLine("Analytics: Transaction " + productId + " " + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}
