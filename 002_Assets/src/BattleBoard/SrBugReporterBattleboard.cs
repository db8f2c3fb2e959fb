/*
 * Adds the battle board's provider name, an empty "customdata" dictionary and a "gameid" to a bug
 * report. Any of these keys already set by earlier providers are kept.
 */
using System.Collections.Generic;

public class SrBugReporterBattleboard : BugReporterData {
    public override Dictionary<string, object> AddData(Dictionary<string, object> data) {
        AddProviderName(data, "SrBugReporterBattleboard");
        if (!data.ContainsKey("customdata")) {
            data.Add("customdata", new Dictionary<string, object>());
        }

        if (!data.ContainsKey("gameid")) {
            if (NetworkBattleBoard.Instance != null && NetworkBattleBoard.Instance.GetGameId() != null) {
                data.Add("gameid", NetworkBattleBoard.Instance.GetGameId());
            }
            else {
                // Used when there is no network board instance or it has no game id.
                data.Add("gameid", "local");
            }
        }
        return data;
    }
}
