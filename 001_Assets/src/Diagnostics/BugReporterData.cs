using System.Collections.Generic;
using UnityEngine;

// What a scene adds to a bug report; each provider names itself in the report's "providers".
public abstract class BugReporterData : MonoBehaviour {
    public abstract Dictionary<string, object> AddData(Dictionary<string, object> data);

    protected void AddProviderName(Dictionary<string, object> data, string name) {
        if (!data.ContainsKey("providers")) {
            data.Add("providers", new List<string>());
        }
        ((List<string>)data["providers"]).Add(name);
    }
}
