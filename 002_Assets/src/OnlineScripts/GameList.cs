/*
 * Flattens the server's activity reply into one list. It reads the four section arrays in fixed
 * order and wraps each entry as a MenuGameItem, so indexes run from queues first to finished games
 * last. A section that is absent or not an array is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

// The player's games as the server lists them: queues, challenges, games under way, games ended.
public class GameList
{
    static readonly string[] Sections = { "queues", "challenges", "activegames", "finishedgames" };

    readonly List<MenuGameItem> mItems = new List<MenuGameItem>();

    public GameList()
    {
    }

    public GameList(JObject activity)
    {
        foreach (var section in Sections)
        {
            var items = activity[section] as JArray;
            if (items != null)
            {
                mItems.AddRange(items.Select(i => new MenuGameItem(i)));
            }
        }
    }

    public int Count
    {
        get { return mItems.Count; }
    }

    public MenuGameItem this[int i]
    {
        get { return mItems[i]; }
    }

    public List<MenuGameItem> GetList()
    {
        // Returns the live list, so changes made through it show in Count and the indexer.
        return mItems;
    }
}
