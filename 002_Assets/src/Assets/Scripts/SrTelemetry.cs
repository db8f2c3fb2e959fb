using System;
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
}
