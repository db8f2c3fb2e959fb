/*
 * Loads a level's achievement definitions from its XML resource, builds tracker objects for each
 * achievement, and turns their results into a star value saved per level. TrackAchievements calls
 * ComputeAchievements, which reparses the level through ParseAchievements before evaluating every
 * tracker. It then merges the result with the stored value through CheckAchievementProgress. The
 * singleton also holds Lua triggers that trackers read and set across evaluations.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using com.belvaro;
using Qualenia.Xml;

/// <summary>
/// An achievement is a combination of trackers.
/// - Each tracker must have something achieved for the achievement to be unlocked
/// </summary>
public class Achievements
{
    static Achievements instance;
    public List<AchievementData> achievementDatas;
    /// <summary>
    /// Keyed by script text, and only the presence of a key matters. Nothing here clears it, so a
    /// trigger stays set for the life of this instance.
    /// </summary>
    public Dictionary<string, bool> triggeredLuaAchievements;

    public static Achievements Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Achievements();
            }
            return instance;
        }
    }

    public Achievements()
    {
        triggeredLuaAchievements = new Dictionary<string, bool>();
    }

    public void SetTrigger(string luaCode)
    {
        if (!triggeredLuaAchievements.ContainsKey(luaCode))
        {
            triggeredLuaAchievements.Add(luaCode, true);
        }
    }

    public bool HasTrigger(string luaCode)
    {
        return triggeredLuaAchievements.ContainsKey(luaCode);
    }

    public void ParseAchievements(XmlElement achievementsNode)
    {
        if (achievementsNode == null) return;
        achievementDatas = new List<AchievementData>(3);
        QualeniaLogger.Log("Parsing achievements " + achievementDatas.Count);
        foreach (XmlElement e in achievementsNode.GetElements())
        {
            AchievementData data = new AchievementData();
            // A missing star attribute falls back to the 1-based position, so the third
            // achievement element gets star 3.
            data.star = e.GetIntAttribute("star", achievementDatas.Count + 1);
            data.exp = e.GetStringAttribute("exp", "--");
            QualeniaLogger.Log($"Achievement {data.star}:{data.exp}");
            foreach (XmlNode trackerNode in e.ChildNodes)
            {
                // Maps the XML element name to a tracker class by capitalising its first letter
                // and appending Tracker, so scrap becomes ScrapTracker and luaTrigger becomes
                // LuaTriggerTracker; the name is resolved without a namespace, and an unknown one
                // aborts the whole parse.
                string className = char.ToUpper(trackerNode.Name[0]) + trackerNode.Name.Substring(1) + "Tracker";
                System.Type t = System.Type.GetType(className);
                if (t == null)
                {
                    throw new UnityException("Unable to find " + className);
                }
                AchievementTracker tracker = System.Activator.CreateInstance(t) as AchievementTracker;
                tracker.Parse(trackerNode);
                data.trackers.Add(tracker);
            }
            achievementDatas.Add(data);
        }
        QualeniaLogger.Log("Achievements parsed total=" + achievementDatas.Count);
    }

    /// <summary>
    /// Computes the achievements - for each star, return true if achievement completed, returns star number 
    /// </summary>
    /// <param name="game">Game.</param>
    public int ComputeAchievements(GameState game)
    {
        TextAsset textAsset = (TextAsset)UnityEngine.Resources.Load(game.Tracker.Level);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        document.Normalize();

        XmlElement achievementsNode = document.SelectSingleNode("level/achievements") as XmlElement;
        if (achievementsNode == null)
        {
            QualeniaLogger.LogWarning("No achievements found");
            return 0;
        }
        // Replaces achievementDatas, so each call evaluates fresh tracker instances.
        ParseAchievements(achievementsNode);

        List<bool> achievements = new List<bool>();
        for (int i = 0; i < achievementDatas.Count; i++)
        {
            bool isAchieved = true;
            // The &= runs every tracker even after one fails, so each tracker's side effects, such
            // as raising stored maxima or recording triggers, happen on every evaluation; an
            // achievement with no trackers counts as achieved.
            achievementDatas[i].trackers.ForEach((AchievementTracker t) =>
            {
                isAchieved &= t.IsAchieved(game);
            });
            achievements.Add(isAchieved);
        }
        Debug.Log(string.Join(",", achievements));
        int stars = AchievementData.GetStarIntFromBools(achievements);
        Debug.Log(stars);
        return stars;
    }

    /// <summary>
    /// Merges the new stars into the old ones.
    /// </summary>
    /// <returns><c>true</c>, if star progress was advanced, <c>false</c> otherwise.</returns>
    /// <param name="oldStars">Old stars.</param>
    /// <param name="newStars">New stars.</param>
    public bool CheckAchievementProgress(int oldStars, ref int newStars)
    {
        // merge the new star 
        newStars = AchievementData.MergeStarInts(oldStars, newStars);
        // were any of the star progress achieved? 
        return !(oldStars == newStars);
    }

    /// <summary>
    /// Checks achievements.
    /// Updates the data manager if the merged stars differ from the stored ones.
    /// </summary>
    public int TrackAchievements(GameState game)
    {
        int computedStars = ComputeAchievements(game);
        // Captured before CheckAchievementProgress overwrites computedStars with the merged value,
        // so the caller gets this game's result rather than the stored total.
        int displayStars = computedStars;
        if (computedStars > 0)
        {
            // The first result for a level is stored as is; later results are merged with the
            // stored one and written only when the merge changes it.
            if (!DataManager.Instance.HasData(game.Tracker.Level + "_achievement"))
            {
                DataManager.Instance.SetData(game.Tracker.Level + "_achievement", computedStars);
            }
            else
            {
                int oldStars = DataManager.Instance.GetData<int>(game.Tracker.Level + "_achievement");
                if (CheckAchievementProgress(oldStars, ref computedStars))
                {
                    DataManager.Instance.SetData(game.Tracker.Level + "_achievement", computedStars);
                }
            }
        }
        return displayStars;
    }
}
