/*
 * Dispatches screen setup by name. The vault reward screen receives the raw parameter string, the
 * raid wait screen receives it parsed as a queue id, and any other screen name is ignored.
 */
using com.belvaro;
using UnityEngine;
using qualenia.uxml;

public class ArenaHeaderHandler : UxmlHeaderHandler
{
    protected override void ScreenSetup(string screenName, string parameters)
    {
        switch(screenName)
        {
            case "VaultRewardScreen":
                VaultAnimController.Setup(parameters);
                break;
            case "RaidWaitScreenUI":
                int queueId;
                // A non-numeric parameter is logged, and `RaidWaitScreenUI` is not initialized.
                if (int.TryParse(parameters, out queueId))
                {
                    RaidWaitScreenUI.Init(queueId, false);
                }
                else
                {
                    QualeniaLogger.LogError($"Improper queue id '{parameters}'");
                }
                break;
            default:
                break;
        }
    }
}
