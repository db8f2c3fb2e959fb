/*
 * Returns the report of the first component on this GameObject that implements IDiagnostic, in
 * GetComponents order, or null when none does.
 */
using com.belvaro;
using UnityEngine;

namespace qualenia.diag {
    public class DiagnosticProvider : MonoBehaviour {
        public DiagnosticReport GetReport() {
            var ourComponents = gameObject.GetComponents<MonoBehaviour>();
            foreach (var ourComponent in ourComponents) {
                if (ourComponent is IDiagnostic) {
                    return (ourComponent as IDiagnostic).GetReport();
                }
            }
            return null;
        }
    }
}
