#define COSMIC
#define UNITED
using System;
using System.Collections.Generic;

public class SelectedExpansions
{
    public SelectedExpansions()
    {
    }

    public SelectedExpansions(string[] exps)
    {
        foreach (var exp in exps)
        {
            switch (exp)
            {
                case GAMBITS_SHIPS:
                    GambitsShipsOnly = true;
                    break;
                case GAMBITS_CARDS:
                    GambitsCardsOnly = true;
                    break;
                case CRISIS_BNB:
                    CrisisBasesAndShips = true;
                    break;
                case EVENTS:
                    CrisisEvents = true;
                    break;
                case FLEETS:
                    CrisisFleets = true;
                    break;
                case HEROES:
                    CrisisHeroes = true;
                    break;
                case COLONYWARS:
                    ColonyWars = true;
                    break;
                case CORESET:
                    CoreSet = true;
                    break;
#if COSMIC
                case COSMIC_GAMBITS:
                    CosmicGambitsOnly = true;
                    break;
                case COSMIC_SHIPS:
                    CosmicShipsOnly = true;
                    break;
#endif
#if UNITED
                case UNITED_ASSAULT:
                    UnitedAssault = true;
                    break;
                case UNITED_COMMAND:
                    UnitedCommand = true;
                    break;
                case UNITED_HEROES:
                    UnitedHeroes = true;
                    break;
                case UNITED_MISSIONS:
                    UnitedMissions = true;
                    break;
#endif
            }
        }
    }

    public SelectedExpansions(int bits)
    {
        if ((bits & 1) == 1)
            Gambits = true;
        if ((bits & 2) == 2)
            GambitsCardsOnly = true;
        if ((bits & 4) == 4)
            GambitsShipsOnly = true;
        if ((bits & 8) == 8)
            CrisisBasesAndShips = true;
        if ((bits & 16) == 16)
            CrisisEvents = true;
        if ((bits & 32) == 32)
            CrisisFleets = true;
        if ((bits & 64) == 64)
            CrisisHeroes = true;
        if ((bits & ANY) == ANY)
            ColonyWars = true;
#if COSMIC
        if ((bits & 256) == 256)
            Cosmic = true;
        if ((bits & 512) == 512)
            CosmicGambitsOnly = true;
        if ((bits & 1024) == 1024)
            CosmicShipsOnly = true;
#endif
#if UNITED
        if ((bits & 2048) == 2048)
            UnitedAssault = true;
        if ((bits & 4096) == 4096)
            UnitedCommand = true;
        if ((bits & 8192) == 8192)
            UnitedHeroes = true;
        if ((bits & 16384) == 16384)
            UnitedMissions = true;
#endif
    }

    public int BitField
    {
        get
        {
            int bits = 0;
            if (Gambits)
                bits += 1;
            if (GambitsCardsOnly)
                bits += 2;
            if (GambitsShipsOnly)
                bits += 4;
            if (CrisisBasesAndShips)
                bits += 8;
            if (CrisisEvents)
                bits += 16;
            if (CrisisFleets)
                bits += 32;
            if (CrisisHeroes)
                bits += 64;
            if (ColonyWars)
                bits += ANY;
#if COSMIC
            if (Cosmic)
                bits += 256;
            if (CosmicGambitsOnly)
                bits += 512;
            if (CosmicShipsOnly)
                bits += 1024;
#endif
#if UNITED
            if (UnitedAssault)
                bits += 2048;
            if (UnitedCommand)
                bits += 4096;
            if (UnitedHeroes)
                bits += 8192;
            if (UnitedMissions)
                bits += 16384;
#endif
            return bits;
        }
    }

    public void SetExpansion(StarRealmsExpansion exp, bool set)
    {
        switch (exp)
        {
            case StarRealmsExpansion.CrisisBasesAndShips:
                CrisisBasesAndShips = set;
                break;
            case StarRealmsExpansion.GambitCardsOnly:
                GambitsCardsOnly = set;
                break;
            case StarRealmsExpansion.GambitShipsOnly:
                GambitsShipsOnly = set;
                break;
            case StarRealmsExpansion.CrisisEvents:
                CrisisEvents = set;
                break;
            case StarRealmsExpansion.CrisisFleets:
                CrisisFleets = set;
                break;
            case StarRealmsExpansion.CrisisHeroes:
                CrisisHeroes = set;
                break;
            case StarRealmsExpansion.ColonyWars:
                ColonyWars = set;
                break;
            case StarRealmsExpansion.CoreSet:
                CoreSet = set;
                break;
            case StarRealmsExpansion.CosmicGambitsOnly:
                CosmicGambitsOnly = set;
                break;
            case StarRealmsExpansion.CosmicShipsOnly:
                CosmicShipsOnly = set;
                break;
            case StarRealmsExpansion.UnitedAssault:
                UnitedAssault = set;
                break;
            case StarRealmsExpansion.UnitedCommand:
                UnitedCommand = set;
                break;
            case StarRealmsExpansion.UnitedHeroes:
                UnitedHeroes = set;
                break;
            case StarRealmsExpansion.UnitedMissions:
                UnitedMissions = set;
                break;
            default:
                throw new Exception("SetExpansion(): " + exp);
        }
    }

    public bool HasExpansion(StarRealmsExpansion exp)
    {
        switch (exp)
        {
            case StarRealmsExpansion.CrisisBasesAndShips:
                return CrisisBasesAndShips;
            case StarRealmsExpansion.GambitCardsOnly:
                return GambitsCardsOnly;
            case StarRealmsExpansion.GambitShipsOnly:
                return GambitsShipsOnly;
            case StarRealmsExpansion.CrisisEvents:
                return CrisisEvents;
            case StarRealmsExpansion.CrisisHeroes:
                return CrisisHeroes;
            case StarRealmsExpansion.CrisisFleets:
                return CrisisFleets;
            case StarRealmsExpansion.CoreSet:
                return CoreSet || !ColonyWars;
            case StarRealmsExpansion.ColonyWars:
                return ColonyWars;
            case StarRealmsExpansion.CosmicGambitsOnly:
                return CosmicGambitsOnly;
            case StarRealmsExpansion.CosmicShipsOnly:
                return CosmicShipsOnly;
            case StarRealmsExpansion.UnitedAssault:
                return UnitedAssault;
            case StarRealmsExpansion.UnitedCommand:
                return UnitedCommand;
            case StarRealmsExpansion.UnitedHeroes:
                return UnitedHeroes;
            case StarRealmsExpansion.UnitedMissions:
                return UnitedMissions;
        }
        return false;
    }

    // properties
    public StarRealmsExpansion[] Expansions
    {
        get
        {
            var list = new List<StarRealmsExpansion>();
            foreach (StarRealmsExpansion exp in Enum.GetValues(typeof(StarRealmsExpansion)))
            {
                if (HasExpansion(exp))
                    list.Add(exp);
            }
            return list.ToArray();
        }
    }

    public string[] ExpansionsArray => ToString().Split(';');

    public override string ToString()
    {
        List<string> states = new List<string>();
        if (HasExpansion(StarRealmsExpansion.CrisisBasesAndShips))
            states.Add(CRISIS_BNB);
        if (HasExpansion(StarRealmsExpansion.CrisisEvents))
            states.Add(EVENTS);
        if (HasExpansion(StarRealmsExpansion.CrisisFleets))
            states.Add(FLEETS);
        if (HasExpansion(StarRealmsExpansion.CrisisHeroes))
            states.Add(HEROES);
        if (HasExpansion(StarRealmsExpansion.GambitShipsOnly))
            states.Add(GAMBITS_SHIPS);
        if (HasExpansion(StarRealmsExpansion.GambitCardsOnly))
            states.Add(GAMBITS_CARDS);
        if (HasExpansion(StarRealmsExpansion.ColonyWars))
            states.Add(COLONYWARS);
        if (HasExpansion(StarRealmsExpansion.CoreSet))
            states.Add(CORESET);
#if COSMIC
        if (HasExpansion(StarRealmsExpansion.CosmicGambitsOnly))
            states.Add(COSMIC_GAMBITS);
        if (HasExpansion(StarRealmsExpansion.CosmicShipsOnly))
            states.Add(COSMIC_SHIPS);
#endif
#if UNITED
        if (HasExpansion(StarRealmsExpansion.UnitedAssault))
            states.Add(UNITED_ASSAULT);
        if (HasExpansion(StarRealmsExpansion.UnitedCommand))
            states.Add(UNITED_COMMAND);
        if (HasExpansion(StarRealmsExpansion.UnitedHeroes))
            states.Add(UNITED_HEROES);
        if (HasExpansion(StarRealmsExpansion.UnitedMissions))
            states.Add(UNITED_MISSIONS);
#endif

        return string.Join(";", states.ToArray());
    }

    public bool Gambits;
    public bool GambitsCardsOnly;
    public bool GambitsShipsOnly;
    public bool CrisisBasesAndShips;
    public bool CrisisEvents;
    public bool CrisisHeroes;
    public bool CrisisFleets;
    public bool ColonyWars;
    public bool CoreSet;
    public bool Cosmic;
    public bool CosmicGambitsOnly;
    public bool CosmicShipsOnly;
    public bool UnitedAssault;
    public bool UnitedCommand;
    public bool UnitedHeroes;
    public bool UnitedMissions;

    public const int ANY = 128;
    public const string CRISIS_BNB = "crisis_bnb";
    public const string EVENTS = "events";
    public const string FLEETS = "fleets";
    public const string HEROES = "heroes";
    public const string GAMBITS_SHIPS = "gambits_ships";
    public const string GAMBITS_CARDS = "gambits_cards";
    public const string COLONYWARS = "colonywars";
    public const string CORESET = "coreset";
    public const string COSMIC_GAMBITS = "cosmic_gambits";
    public const string COSMIC_SHIPS = "cosmic_ships";
    public const string UNITED_ASSAULT = "united_assault";
    public const string UNITED_COMMAND = "united_command";
    public const string UNITED_HEROES = "united_heroes";
    public const string UNITED_MISSIONS = "united_missions";
}
