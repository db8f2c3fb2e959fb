/*
 * Sets up a GameState for a new match. StartSinglePlayerLevel builds it from a level XML resource,
 * and StartGame builds it from player info and chosen expansions; both seed state.rand, prepare
 * the campaign setter, fill mainDeck and the explorer row, place two players and deal the center
 * row from the front of mainDeck. ParseScenario only seeds, wires rules, parses players and the
 * trade deck onto a state it is given. SetupRules turns Lua text found in the XML into delegates
 * on mCampaignSetting, all sharing one script whose "game" global is the state.
 */
using System.Linq;
using System;
using System.Xml;
using Qualenia.Object;
using MoonSharp.Interpreter;
using Qualenia.Xml;
using qualenia.Functional;

public static class GameStateInitializer
{
    public static void StartSinglePlayerLevel(this GameState state, string level, SinglePlayerNewGameInfo start, int seed, string chapter="")
    {
        state.StartLevel = level;
        state.StartChapter = chapter;

        var xmldoc = new System.Xml.XmlDocument();
        // The level name is loaded as an "xml" text resource; a malformed document throws here,
        // after only StartLevel and StartChapter have been set.
        xmldoc.LoadXml(AppUtils.LoadTextResource(level, "xml"));

        // Game
        state.Tracker.Turn = 1;
        state.LevelStr = level; // level indicator for stats
        state.rand = new com.belvaro.QualeniaRandom(seed);
        state.mGameMode = GameMode.SinglePlayer;
        state.mCampaignSetting = null;

        // Rules
        string xmlsetting = state.GetXmlAttr(xmldoc.SelectSingleNode("level"), "setting", null);
        // With no setting attribute a default CampaignSetter is used; otherwise one is created
        // from the attribute string through ObjectExtensions.CreateFromString.
        if (xmlsetting != null)
        {
            state.mCampaignSetting = ObjectExtensions.CreateFromString<CampaignSetter>(xmlsetting);
        }
        else
        {
            state.mCampaignSetting = new CampaignSetter();
        }
        // Card definitions are set up before any trade deck or explorer cards are created below.
        state.mCampaignSetting.SetupCardDefs();

        var deckNode = xmldoc.SelectSingleNode("level/tradedeck");
        // A missing tradedeck element, or one with maindeck="true", selects the generated trade
        // deck. Equals is case-sensitive, so only the exact string "true" switches a flag on and
        // "True" counts as false.
        bool maindeck = (deckNode == null || state.GetXmlAttr(deckNode, "maindeck", "false").Equals("true"));
        if (maindeck)
        {
            // Every expansion flag starts off and is set only by its "true" attribute; deckNode is
            // null-checked because this branch is also taken when the element is absent.
            var exp = new SelectedExpansions();

            if (deckNode != null && state.GetXmlAttr(deckNode, "promos1", "false").Equals("true"))
            {
                exp.GambitsShipsOnly = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "promos2", "false").Equals("true"))
            {
                exp.CrisisBasesAndShips = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "events", "false").Equals("true"))
            {
                exp.CrisisEvents = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "fleets", "false").Equals("true"))
            {
                exp.CrisisFleets = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "heroes", "false").Equals("true"))
            {
                exp.CrisisHeroes = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "colonywars", "false").Equals("true"))
            {
                exp.ColonyWars = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "cosmic", "false").Equals("true"))
            {
                exp.CosmicShipsOnly = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "unitedassault", "false").Equals("true"))
            {
                exp.UnitedAssault = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "unitedcommand", "false").Equals("true"))
            {
                exp.UnitedCommand = true;
            }

            if (deckNode != null && state.GetXmlAttr(deckNode, "unitedheroes", "false").Equals("true"))
            {
                exp.UnitedHeroes = true;
            }

            var excludeFactions = new StarRealmsFaction[0];
            if (deckNode != null)
            {
                var excludeFactionsString = state.GetXmlAttr(deckNode, "excludefactions", string.Empty);
                if (!string.IsNullOrEmpty(excludeFactionsString))
                {
                    // Entries are trimmed before parsing, so "A, B" and "A,B" give the same
                    // factions.
                    excludeFactions = excludeFactionsString.Split(',').Select(s => StarRealmsFaction.Parse(s.Trim())).ToArray();
                }
            }

            state.mCampaignSetting.CreateTradeDeck(state, state.mainDeck, exp, excludeFactions);
        }
        else
        {
            // deckNode cannot be null here, since a null node forces maindeck to true. Each card
            // element needs qty and name: a missing attribute fails when .Value is read, and a
            // non-numeric qty makes int.Parse throw.
            foreach (System.Xml.XmlNode cardnode in deckNode.SelectNodes("card"))
            {
                int qty = int.Parse(cardnode.Attributes["qty"].Value);
                string name = cardnode.Attributes["name"].Value;
                state.CreateCards(null, state.mainDeck, qty, name, CardLoc.MainDeck);
            }

            // Any shuffle value other than "true" keeps the listed order, so mainDeck[0] is then
            // the first card of the first card element.
            string shuffle = state.GetXmlAttr(deckNode, "shuffle", "true");
            if (shuffle == "true")
            {
                state.mainDeck.Shuffle(state.rand);
            }
        }
        
        // Two Explorer cards go into the explorer row with no owner.
        state.CreateCards(null, state.explorerRow, 2, "Explorer", CardLoc.ExplorerRow);

        // Parse Ai
        var levelNode = xmldoc.DocumentElement;
        // pid is the slot the first player element lands in; a missing or unknown startplayer
        // leaves it at 0. "random" consumes one rand.Range(2) draw and moves to slot 1 when that
        // draw is 0.
        int pid = 0;
        var xmlstartplayer = levelNode.GetStringAttribute("startplayer");
        if ("random".Equals(xmlstartplayer))
        {
            if (state.rand.Range(2) == 0)
            {
                pid = 1;
            }
        }
        else if ("player".Equals(xmlstartplayer))
        {
            pid = 0;
        }
        else if ("ai".Equals(xmlstartplayer))
        {
            pid = 1;
        }
        state.mLogger.Log("firstPlayer {0} idx {1}", xmlstartplayer, pid);

        // Player elements fill slots alternately from pid: with startplayer="ai" the first element
        // goes to players[1] and the second to players[0]. Only slots 0 and 1 are ever used.
        foreach (var playernode in levelNode.GetElements("player"))
        {
            var player = state.parseCampaignPlayer(playernode);
            player.PlayerId = pid;

            if (playernode.Attributes["draw"] != null)
            {
                player.StartGameDraw(playernode.GetIntAttribute("draw"));
            }
            else
            {
                // Without a draw attribute, slot 0 draws 3 and slot 1 draws 5, the same numbers
                // StartGame uses.
                player.StartGameDraw(pid == 0 ? 3 : 5);
            }

            state.players[pid] = player;
            state.mLogger.Log("players[{0}] = {1}", pid, player.name);
            pid = (pid == 1 ? 0 : 1);
        }

        // Deals one card into each center-row slot from the front of mainDeck, so the deck must
        // hold at least centerRow.Length cards when this runs.
        for (int i = 0; i < state.centerRow.Length; i ++)
        {
            state.centerRow[i] = state.mainDeck[0];
            state.mainDeck.RemoveAt(0);
            state.centerRow[i].loc = CardLoc.CenterRow;
        }

        // Slot 0 always moves first; startplayer works only by deciding which player element lands
        // in slot 0.
        state.currentPlayer = state.players[0];

        // Rules are wired before OnGameCreated, so any hook delegates are already set when it
        // runs.
        SetupRules(state, xmldoc);
        state.mCampaignSetting.OnGameCreated(state);
    }

    public static GameState ParseScenario(string xmlstring, int seed, GameState startState)
    {
        var doc = new System.Xml.XmlDocument();
        // Load failures are logged and rethrown as a plain Exception carrying only the message, so
        // callers see neither the original type nor its stack.
        try
        {
            doc.LoadXml(xmlstring);
        }
        catch(Exception e)
        {
            com.belvaro.QualeniaLogger.LogException(e);
            throw new Exception("Error loading scenario: " + e.Message);
        }

        try
        {
            // Only randomness, setter, rules, players and trade deck are replaced; other fields of
            // startState are kept and the same object is returned.
            startState.rand = new com.belvaro.QualeniaRandom(seed);
            startState.mCampaignSetting = new CampaignSetter();
            startState.IsScenario = true;

            SetupRules(startState, doc);

            var firstPlayer = doc.DocumentElement.GetElements("player").FirstOrDefault();
            if (firstPlayer != null)
            {
                // Both slots are parsed from the same first player element; with no player element
                // the existing players stay.
                for (int i = 0; i < 2; i++)
                {
                    startState.players[i] = startState.ParseRaidPlayer(firstPlayer);
                }
            }

            var tradeDeck = doc.DocumentElement.GetChildElement("tradedeck");
            if (tradeDeck != null)
            {
                startState.ParseScenarioDeckTradeDeck(tradeDeck);
            }

            // LevelStr becomes the inner text of every scenario/ingametext/p element, each
            // followed by a newline; the path starts at a root named scenario, and with no matches
            // LevelStr stays empty.
            startState.LevelStr = string.Empty;
            foreach (System.Xml.XmlNode p in doc.SelectNodes("scenario/ingametext/p"))
            {
                startState.LevelStr += p.InnerText + "\n";
            }
            return startState;
        }
        catch(Exception e)
        {
            com.belvaro.QualeniaLogger.LogException(e);
            throw new Exception("Error loading scenario: " + e.Message);
        }
    }

    public static void SetupRules(this GameState state, XmlDocument xmldoc)
    {
        // One script instance backs every hook, so globals such as card, dest, reason and faction
        // set by one call stay visible to later calls of any hook.
        var script = LuaScripting.CreateScript();
        script.Globals["game"] = state;
        
        // A missing element skips MatchAction and leaves the setter's delegate as it was. The
        // stored Lua text is run again by DoString on every call.
        GameState.GetElementText(xmldoc, "luaStartGame").MatchAction(s => {
            state.mCampaignSetting.StartGameAction = (GameState gs) =>
            {
                script.DoString(s);
            };
        });

        GameState.GetElementText(xmldoc, "luaStartTurn").MatchAction(s => {
            state.mCampaignSetting.StartTurnAction = (GameState gs) =>
            {
                script.DoString(s);
            };
        });

        GameState.GetElementText(xmldoc, "luaCardStartTurn").MatchAction(s => {
            state.mCampaignSetting.StartTurnCardAction = (GameCard gc) =>
            {
                // The card global is set first so the Lua text reads the card passed to this call.
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });

        GameState.GetElementText(xmldoc, "luaEndTurn").MatchAction(s => {
            state.mCampaignSetting.EndTurnAction = (GameState gs) =>
            {
                script.DoString(s);
            };
        });

        GameState.GetElementText(xmldoc, "luaPlayCard").MatchAction(s => {
            state.mCampaignSetting.PostPlayCardAction = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        
        GameState.GetElementText(xmldoc, "luaScrapCard").MatchAction(s => {
            state.mCampaignSetting.PostScrapCardAction = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });

        GameState.GetElementText(xmldoc, "luaScrapFromPlay").MatchAction(s => {
            state.mCampaignSetting.PostScrapFromPlayAction = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });

        GameState.GetElementText(xmldoc, "luaDestroyBase").MatchAction(s => {
            state.mCampaignSetting.PostDestroyBaseAction = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        
        GameState.GetElementText(xmldoc, "luaSelfScrapCard").MatchAction(s => {
            state.mCampaignSetting.PostSelfScrapCardAction = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        
        // The overridden flag is set whenever the element exists, together with the delegate.
        var scrapOverrideScript = GameState.GetElementText(xmldoc, "luaScrapCardOverride");
        if (scrapOverrideScript.IsSome)
        {
            state.mCampaignSetting.ScrapCardOverridden = true;
            scrapOverrideScript.MatchAction(s => 
            {
                state.mCampaignSetting.ScrapCardOverrideAction = (GameState gs, GameCard gc) =>
                {
                    script.Globals["card"] = gc;
                    script.DoString(s);
                };
            });
        }
        
        var playallbtnOverrideScript = GameState.GetElementText(xmldoc, "luaPlayAllBtnOverride");
        if (playallbtnOverrideScript.IsSome)
        {
            state.mCampaignSetting.PlayAllBtnOverridden = true;
            playallbtnOverrideScript.MatchAction(s => 
            {
                state.mCampaignSetting.PlayAllBtnOverride = (GameState gs) =>
                {
                    var result = script.DoString(s);
                    return result.Boolean;
                };
            });
        }

        // Unlike the scrap and play-all overrides, no flag is set here; only AcquireOverrideAction
        // is assigned.
        var acquireOverrideScript = GameState.GetElementText(xmldoc, "luaAcquireOverride");
        if (acquireOverrideScript.IsSome)
        {
            acquireOverrideScript.MatchAction(s => 
            {
                // Card, destination and reason are placed in the card, dest and reason globals
                // before the script runs.
                state.mCampaignSetting.AcquireOverrideAction = (GameState gs, GameCard gc, CardLoc d, CardMovedReason r) =>
                {
                    script.Globals["card"] = gc;
                    script.Globals["dest"] = d;
                    script.Globals["reason"] = r;
                    script.DoString(s);
                };
            });
        }

        GameState.GetElementText(xmldoc, "luaPostAcquire").MatchAction(s => {
            state.mCampaignSetting.PostAcquireCardAction = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        
        GameState.GetElementText(xmldoc, "luaIsAcquireToTopDeck").MatchAction(s => {
            state.mCampaignSetting.IsAcquireToTopDeck = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                var result = script.DoString(s);
                return result.Boolean;
            };
        });
        
        GameState.GetElementText(xmldoc, "luaIsAcquireToHand").MatchAction(s => {
            state.mCampaignSetting.IsAcquireToHand = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                var result = script.DoString(s);
                var acquireToHand = result.Boolean;

                // AcquireToHandUsedThisTurn is set only when the script returns true and
                // IsAcquireToHandAlly is false for the card.
                if (acquireToHand && !state.IsAcquireToHandAlly(gc))
                {
                    state.mCampaignSetting.AcquireToHandUsedThisTurn = true;
                }

                return acquireToHand;
            };
        });

        GameState.GetElementText(xmldoc, "luaIsPreventAllyAbility").MatchAction(s => {
            state.mCampaignSetting.IsPreventAllyAbility = (StarRealmsFaction f) =>
            {
                script.Globals["faction"] = f;
                var result = script.DoString(s);
                return result.Boolean;
            };
        });
        
        GameState.GetElementText(xmldoc, "luaIsPlayerAttackable").MatchAction(s => {
            state.mCampaignSetting.IsPlayerAttackable = () =>
            {
                var result = script.DoString(s);
                return result.Boolean;
            };
        });

        GameState.GetElementText(xmldoc, "luaBaseIsOutpost").MatchAction(s => {
            state.mCampaignSetting.BaseIsOutpost = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                var result = script.DoString(s);
                return result.Boolean;
            };
        });

        GameState.GetElementText(xmldoc, "luaBaseExtraHealth").MatchAction(s => {
            state.mCampaignSetting.BaseExtraHealth = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                var result = script.DoString(s);
                // CastToNumber gives a nullable double, which is truncated to int, so 1.9 becomes
                // 1; a result that cannot be read as a number makes .Value throw
                // InvalidOperationException.
                return (int)result.CastToNumber().Value;
            };
        });

        GameState.GetElementText(xmldoc, "luaAcquireDiscount").MatchAction(s => {
            state.mCampaignSetting.AcquireDiscount = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                var result = script.DoString(s);
                return (int)result.CastToNumber().Value;
            };
        });

        // This assigns the same AcquireDiscount delegate as luaAcquireDiscount and runs after it,
        // so when both elements exist this one wins. Each call also sets AcquireMinCost to 0
        // before the script runs.
        GameState.GetElementText(xmldoc, "luaAcquireDiscountAllowFree").MatchAction(s => {
            state.mCampaignSetting.AcquireDiscount = (GameCard gc) =>
            {
                script.Globals["card"] = gc;
                state.mCampaignSetting.AcquireMinCost = 0;
                var result = script.DoString(s);
                return (int)result.CastToNumber().Value;
            };
        });
        
        GameState.GetElementText(xmldoc, "luaDiscardAtEndOfTurn").MatchAction(s => {
            state.mCampaignSetting.DiscardAtEndOfTurn = (GameState gs) =>
            {
                var result = script.DoString(s);
                return result.Boolean;
            };
        });

        // The draw count is truncated to int the same way as the other numeric hooks.
        GameState.GetElementText(xmldoc, "luaDrawCount").MatchAction(s => {
            state.mCampaignSetting.DrawCount = (GameState gs) =>
            {
                var result = script.DoString(s);
                return (int)result.CastToNumber().Value;
            };
        });
    }

    public static void StartGame(this GameState state, GameMode mode, InitGamePlayerInfo[] initplayers, SelectedExpansions exp, int seed)
    {
        state.Tracker.Turn = 1;
        state.mGameMode = mode;
        state.rand = new com.belvaro.QualeniaRandom(seed);
        // An existing setter and a non-empty mainDeck are kept, so whatever a caller put there
        // first, such as ParseScenario's setter, survives.
        state.mCampaignSetting = state.mCampaignSetting ?? new CampaignSetter();
        state.mCampaignSetting.SetupCardDefs();

        if (state.mainDeck.Count == 0)
        {
            state.mCampaignSetting.CreateTradeDeck(state, state.mainDeck, exp);
        }
        state.CreateCards(null, state.explorerRow, 2, "Explorer", CardLoc.ExplorerRow);

        // StartExpansions is a separate SelectedExpansions built from the ';'-separated string
        // form of exp.
        state.StartExpansions = new SelectedExpansions(exp.ToString().Split(';'));

        // Exactly two players are prepared, so initplayers needs at least two entries; existing
        // player objects in the slots are reused.
        for (int pidx = 0; pidx < 2; pidx ++)
        {
            state.players[pidx] = state.players[pidx] ?? new GamePlayer();
            state.players[pidx].PlayerId = pidx;
            state.players[pidx].game = state;
            state.players[pidx].name = initplayers[pidx].Name;
            state.players[pidx].avatar = initplayers[pidx].Avatar;
            state.players[pidx].specialEffects = initplayers[pidx].cosmetics.ToList();

            if (initplayers[pidx].aiType != null)
            {
                state.players[pidx].aiType = initplayers[pidx].aiType;
                // If both entries have an aiType, LevelStr ends up with the second one.
                state.LevelStr = "VsAi-" + initplayers[pidx].aiType;
            }
        }

        // Slot 0 draws 3 and slot 1 draws 5; slot 0 is made current below.
        state.players[0].StartGame(3);
        state.players[1].StartGame(5);

        for (int i = 0; i < state.centerRow.Length; i ++)
        {
            state.centerRow[i] = state.mainDeck[0];
            state.mainDeck.RemoveAt(0);
            state.centerRow[i].loc = CardLoc.CenterRow;
        }

        state.currentPlayer = state.players[0];
        // Gambits and missions start last, after the center row is dealt and the current player
        // set.
        state.StartGambits(exp);
        state.StartMissions(exp);
    }
}
