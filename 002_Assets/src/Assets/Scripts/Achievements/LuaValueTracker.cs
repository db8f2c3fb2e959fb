/*
 * Supplies a tracked value computed by Lua text from the XML node, defaulting to 0 until a script
 * is attached.
 */
using UnityEngine;
using System;
using System.Xml;
using com.belvaro;
using qualenia.Functional;
using MoonSharp.Interpreter;

public class LuaValueTracker : ValueTracker
{
    public Func<GameState, int> LuaGetTrackedValue = gs => 0;

    public override int GetTrackedValue(GameState game)
    {
        return LuaGetTrackedValue(game);
    }

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        Script code = LuaScripting.CreateScript();
        if (n.InnerText != null)
        {
            new Option<string>(n.InnerText).MatchAction(s =>
            {
                LuaGetTrackedValue = (GameState gs) =>
                 {
                     code.Globals["game"] = gs;
                     // The result is cast to a nullable number and truncated, so 3.9 gives 3; a
                     // result that cannot become a number leaves null, and reading Value then
                     // throws.
                     return (int)code.DoString(s).CastToNumber().Value;
                 };
            });
        }
    }
}
