using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;

// The game log: what the moves and the view actions say, for the log panel.
public class GameLogScript : MonoBehaviour
{
    static readonly List<string> Entries = new List<string>();

    public Text logText;

    // the log panel opens on what the game has said so far
    public void Show()
    {
        logText.text = string.Join("\n", Entries.ToArray());
        gameObject.SetActive(true);
    }

    public static void LogEntry(string entry)
    {
        Entries.Add(entry);
        QualeniaLogger.Log("[GameLog] " + entry);
    }

    public static void Clear()
    {
        Entries.Clear();
    }

    public static string ColorCardString(GameCardDef def)
    {
        return string.Format("<color=white>{0}</color>", def.DisplayName);
    }

    public static void LogMove(GameMove move, GameState game)
    {
        LogEntry(move.GetDescription(game));
    }

    public static IEnumerable<string> GetViewActionDescription(ViewAction action)
    {
        if (!string.IsNullOrEmpty(action.Description))
        {
            yield return action.Description;
        }
    }

    public static void LogViewAction(ViewAction action)
    {
        foreach (var description in GetViewActionDescription(action))
        {
            LogEntry(description);
        }
    }
}
