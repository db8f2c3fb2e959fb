/*
 * Builds card definitions from an XML string in which each child of the root element is one card.
 * Each card gets its type and other attributes, a quantity recorded under its expansion, and one
 * ability holder per child element. Each holder's effect is parsed recursively into sequence,
 * choice and push-effect trees, and its Lua snippets become delegates that run on each call. Parse
 * fills expCards with every expansion before reading cards, so a second Parse on the same parser
 * fails on the existing keys.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using qualenia.Functional;
using Qualenia.Object;
using Qualenia.Xml;
using com.belvaro;

class CardParser
{
    public List<GameCardDef> cards = new List<GameCardDef>();
    public Dictionary<StarRealmsExpansion, Dictionary<GameCardDef, int>> expCards = new Dictionary<StarRealmsExpansion, Dictionary<GameCardDef, int>>();

    public CardParser() { }

    CardAbility ParseAbility(XmlElement e)
    {
        // The element name selects the ability type, and the element's attributes then fill its
        // fields.
        CardAbility ab = e.Name.CreateFromString<CardAbility>();
        ab.SetAttributesFromXml(e);
        if (ab is SeqAbility)
        {
            // Child elements become the sequence's abilities, parsed recursively in document
            // order.
            var abilities = e.GetElements().Select(x => ParseAbility(x));
            (ab as SeqAbility).Abilities = abilities.ToArray();
        }
        if (ab is ChoiceAbility)
        {
            // Each child is parsed and wrapped in its own ChoiceItem, so choice indices follow
            // document order.
            var abilities = e.GetElements().Select(x => new ChoiceItem(ParseAbility(x)));
            (ab as ChoiceAbility).Choices = abilities.ToArray();
        }
        if (ab is PushEffectAbility)
        {
            PushEffectAbility push = ab as PushEffectAbility;
            List<XmlElement> abilities = e.GetElements().ToList();
            // One child sets only the current effect; two children set the current effect and then
            // the other effect; any other count throws.
            if (abilities.Count == 1)
            {
                push.currentEffect = ParseAbility(abilities[0]);
            }
            else if (abilities.Count == 2)
            {
                push.currentEffect = ParseAbility(abilities[0]);
                push.otherEffect = ParseAbility(abilities[1]);
            }
            else throw new ArgumentException("PushAbilityEffect: Invalid number of child elements " + abilities.Count);
        }
        return ab;
    }

    StarRealmsFaction[] ParseFactions(string s)
    {
        // Splits on commas and trims each part, so "Blob, Machine Cult" yields two factions.
        return s.Split(',').Select(x => StarRealmsFaction.Parse(x.Trim())).ToArray();
    }

    CardAbilityHolder ParseAbilityHolder( XmlElement e )
    {
        CardAbilityHolder ab = new CardAbilityHolder();
        ab.SetAttributesFromXml(e);
        
        if( e.HasElement("lua") )
            ab.lua = e.GetChildElement("lua").InnerText;
        if (!string.IsNullOrEmpty(ab.lua) )
        {
            ab.hasLuaCondition = true;
            // Each snippet gets its own script. Every call writes the current objects into that
            // script's globals, re-runs the whole snippet with DoString, and reads the Boolean of
            // its result.
            Script script = LuaScripting.CreateScript();
            new Option<string>(ab.lua).MatchAction(s => 
            {
                ab.luaCondition = (GameState gs) => 
                {
                    script.Globals["game"] = gs;
                    return script.DoString(s).Boolean;
                };
            });
        }
        if (e.HasElement("luaPlayCard") )
            ab.luaPlayCard = e.GetChildElement("luaPlayCard").InnerText;
        if (!string.IsNullOrEmpty(ab.luaPlayCard) )
        {
            ab.hasLuaPlayCardCondition = true;
            Script script = LuaScripting.CreateScript();
            new Option<string>(ab.luaPlayCard).MatchAction(s =>
            {
                ab.luaPlayCardCondition = (GameCard gc) => 
                {
                    script.Globals["game"] = gc.game;
                    script.Globals["card"] = gc;
                    return script.DoString(s).Boolean;
                };
            });
        }
        if (e.HasElement("luaUseAbility"))
            ab.luaUseAbility = e.GetChildElement("luaUseAbility").InnerText;
        if (!string.IsNullOrEmpty(ab.luaUseAbility) )
        {
            ab.hasLuaUseAbilityCondition = true;
            Script script = LuaScripting.CreateScript();
            new Option<string>(ab.luaUseAbility).MatchAction(s =>
            {
                ab.luaUseAbilityCondition = (GameState gs, CardAbilityHolder a) => 
                {
                    script.Globals["game"] = gs;
                    script.Globals["effect"] = a;
                    return script.DoString(s).Boolean;
                };
            });
        }
        if (e.HasElement("luaTrigger"))
            ab.luaTrigger = e.GetChildElement("luaTrigger").InnerText;
        if (!string.IsNullOrEmpty(ab.luaTrigger) )
        {
            ab.hasLuaTrigger = true;
            Script script = LuaScripting.CreateScript();
            // The trigger snippet's result is discarded; it is run only for what it does to game
            // and ability.
            new Option<string>(ab.luaTrigger).MatchAction(s =>
            {
                ab.luaTriggerInit = (GameState gs, CardAbilityHolder a) => 
                {
                    script.Globals["game"] = gs;
                    script.Globals["ability"] = a;
                    script.DoString(s);
                };
            });
        }

        // The ability definition must be the last child element of the holder.
        ab.effect = ParseAbility(e.LastChildElement());

        // Other triggers leave allies null.
        if (ab.trigger == CardAbilityTrigger.Ally)
        {
            ab.allies = ParseFactions(e.GetRequiredAttribute("allies"));
        }
            
        return ab;
    }

    void ParseCard(XmlElement e)
    {
        GameCardDef def = new GameCardDef();
        // Presetting None lets a card whose XML gives no type be rejected right after attributes
        // are applied.
        def.cardType = CardType.None;
        def.SetAttributesFromXml(e);
        if( def.cardType == CardType.None )
            throw new ArgumentException("Unable to parse cardType " + def.name );
        try
        {
            // The quantity defaults to 0 and is keyed by the definition object inside its
            // expansion's dictionary.
            expCards[def.expansion][def] = e.GetIntAttribute("qty", 0);
            var abilities = e.GetElements().Select(x => ParseAbilityHolder(x));
            def.Abilities = abilities.ToArray();
        }
        catch( Exception ex )
        {
            // The card name is added to any parsing error, and the card is then not added to
            // cards.
            throw new Exception( "Error parsing " + def.name, ex );
        }     
        cards.Add(def);
    }

    public void Parse(string xmldoc)
    {
        // One quantity dictionary is created per expansion value before any card is read, so
        // indexing by expansion in ParseCard finds its key.
        foreach(StarRealmsExpansion exp in Enum.GetValues(typeof(StarRealmsExpansion)))
        {
            expCards.Add(exp, new Dictionary<GameCardDef, int>());
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmldoc);
        foreach (XmlElement e in doc.DocumentElement.GetElements())
            ParseCard(e);
    }
}
