namespace qualenia.diag
{
    public enum DiagnosticReportType
    {
        Log,
        CustomData,
        File
    }

    public interface IDiagnostic
    {
        DiagnosticReport GetReport();
    }
}
