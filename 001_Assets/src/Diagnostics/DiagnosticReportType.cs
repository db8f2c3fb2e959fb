/*
 * Kinds of diagnostic report content: log text, custom data or a file.
 */
namespace qualenia.diag
{
    public enum DiagnosticReportType
    {
        Log,
        CustomData,
        File
    }
}
