/*
 * Achievement condition that holds when it has at least one child condition and every child holds;
 * an empty list counts as not achieved.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;


public class AndTracker : AchievementTracker
{
    public List<AchievementTracker> conditions = new List<AchievementTracker>();

	public override bool IsAchieved(GameState game)
	{
	    if (conditions.Count == 0)
	        return false;

        // FALSE
        // ANY condition is false

        bool result = true;
	    // Every child is evaluated, even after one has already failed.
	    foreach(var condition in conditions)
	    {
	        if(!condition.IsAchieved(game))
	        {
	            result = false;
	        }
	    }

	    return result;
	}

	public override void Parse(XmlNode n)
	{
	    foreach (XmlNode cn in n.ChildNodes)
	    {
	        // An element named turn becomes the type name TurnTracker; a name with no matching
	        // type throws, and each created tracker parses its own element.
	        string s = char.ToUpper(cn.Name[0]) + cn.Name.Substring(1) + "Tracker";
	        Type t = Type.GetType(s);
	        if (t == null)
	            throw new UnityException("Unable to find " + s);
	        AchievementTracker tracker = Activator.CreateInstance(t) as AchievementTracker;
            tracker.Parse(cn);
	        conditions.Add(tracker);
	    }
	}
}
