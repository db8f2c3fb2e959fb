using System.Collections.Generic;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;

namespace qualenia.diag {
    // A bug report, made when the console shows the reporter: the reports of the scene's diagnostic
    // providers and the data its BugReporterData add, written to the log.
    public class BugReporter : MonoBehaviour {
        void Start() {
            var data = new Dictionary<string, object>();
            foreach (var provider in FindObjectsOfType<DiagnosticProvider>()) {
                var report = provider.GetReport();
                if (report != null) {
                    data[report.Name] = report.Logs != null ? (object)report.Logs : report.Values;
                }
            }
            foreach (var reporterData in FindObjectsOfType<BugReporterData>()) {
                data = reporterData.AddData(data);
            }
            QualeniaLogger.Log("Bug report: " + JsonConvert.SerializeObject(data));
        }
    }
}
