using com.belvaro;

// Reports a trace to the server's telemetry; an error is logged here too.
public static class TelemetrySaver
{
    public static void SaveTraceOnServer(string message, string stackTrace, string source, bool isError)
    {
        if (isError)
        {
            QualeniaLogger.LogError(source + ": " + message);
        }
        WwwJsonSaver.SaveTraceOnServer(message, stackTrace, source);
    }
}
