/*
 * Decides an achievement by running Lua text from the XML node with MoonSharp, returning false
 * until a script is attached.
 */
using UnityEngine;
using System;
using System.Xml;
using com.belvaro;
using qualenia.Functional;
using MoonSharp.Interpreter;

public class LuaTracker : AchievementTracker
{
    public Func<GameState, bool> LuaIsAchieved = gs => false;

    public override bool IsAchieved(GameState game)
    {
        return LuaIsAchieved(game);
    }

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        // One Script per tracker is reused by every call, so globals persist between evaluations
        // while the chunk runs afresh each time.
        Script code = LuaScripting.CreateScript();
        if (n.InnerText != null)
        {
            new Option<string>(n.InnerText).MatchAction(s =>
             {
                 LuaIsAchieved = (GameState gs) =>
                  {
                      code.Globals["game"] = gs;
                      return code.DoString(s).Boolean;
                  };
             });
        }
    }
}
