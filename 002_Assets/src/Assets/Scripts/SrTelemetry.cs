using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

// What the game reports about itself.
public class SrTelemetry
{
    public static readonly SrTelemetry Instance = new SrTelemetry();

    public void SaveException(Exception ex, string where)
    {
        QualeniaLogger.LogError(where + ": " + ex.Message);
        QualeniaLogger.LogException(ex);
    }

    // the exception and where it came from also go to the server's traces
    public void SaveExceptionWithTrace(Exception ex, string where)
    {
        SaveException(ex, where);
        TelemetrySaver.SaveTraceOnServer(ex.Message, ex.StackTrace, where, false);
    }

    public void SaveEventOnServer(string name, Dictionary<string, string> tags, Dictionary<string, double> metrics)
    {
        QualeniaLogger.Log("[Telemetry] " + name + " " + string.Join(",", tags.Select(t => t.Key + "=" + t.Value)) + " " + string.Join(",", metrics.Select(m => m.Key + "=" + m.Value)));
    }
}
