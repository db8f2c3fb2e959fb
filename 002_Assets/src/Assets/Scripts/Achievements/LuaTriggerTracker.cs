/*
 * Makes a Lua condition sticky. Once the condition returns true, its script text is recorded on
 * the Achievements singleton, and later calls report true even if the script no longer does.
 */
using UnityEngine;
using System.Xml;
using com.belvaro;
using qualenia.Functional;
using MoonSharp.Interpreter;

public class LuaTriggerTracker : LuaTracker
{
    public string luaCode;

    public override bool IsAchieved(GameState game)
    {
        if (LuaIsAchieved(game))
        {
            Achievements.Instance.SetTrigger(luaCode);
            return true;
        }
        return Achievements.Instance.HasTrigger(luaCode);
    }

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        luaCode = n.InnerText;
    }
}
