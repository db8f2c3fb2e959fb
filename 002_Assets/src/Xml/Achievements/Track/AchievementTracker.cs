/*
 * Base achievement condition: reads nothing from XML and is never achieved unless a subclass
 * overrides it.
 */
using UnityEngine;
using System.Xml;
public class AchievementTracker
{
    public virtual bool IsAchieved(GameState game)
    {
        return false;
    }

    public virtual void Parse(XmlNode n)
    {

    }
}
