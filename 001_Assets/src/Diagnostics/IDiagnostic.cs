/*
 * Defines the IDiagnostic contract and the report it returns. A DiagnosticReport carries a name
 * plus either an array of log lines or a dictionary of values, depending on the constructor, and
 * the other of the two stays null. The two-argument constructors leave ReportType at its default
 * value.
 */
using System.Collections.Generic;
using com.belvaro;
using UnityEngine;

namespace qualenia.diag {
    public interface IDiagnostic {
        DiagnosticReport GetReport();
    }

    public class DiagnosticReport {
        public DiagnosticReport(string name, string[] logs) {
            this.Name = name;
            this.Logs = logs;
        }
        
        public DiagnosticReport(string name, Dictionary<string, object> values) {
            this.Name = name;
            this.Values = values;
        }
        
        public DiagnosticReport(string name, string[] logs, DiagnosticReportType reportType)
        {
            this.Name = name;
            this.Logs = logs;
            this.ReportType = reportType;
        }
        
        public DiagnosticReport(string name, Dictionary<string, object> values, DiagnosticReportType reportType)
        {
            this.Name = name;
            this.Values = values;
            this.ReportType = reportType;
        }
        
        public string Name { get; private set; }
        // for logs
        public string[] Logs { get; private set; }
        // for anything else: custom values, states, etc
        public Dictionary<string, object> Values { get; private set; }
        public DiagnosticReportType ReportType { get; private set; }
    }
}
