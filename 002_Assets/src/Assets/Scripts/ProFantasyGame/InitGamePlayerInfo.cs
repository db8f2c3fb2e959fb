/*
 * Serializable set-up data for one player: name, avatar, AI type and cosmetic effects.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class InitGamePlayerInfo
{
    public string Name;
    public string Avatar;
    public string aiType;
    public SpecialEffect[] cosmetics;
    
    
    public InitGamePlayerInfo()
    {}
    
    /// <summary>
    /// The cosmetics array starts empty, not null. aiType stays null, and GamePlayer's IsAi treats
    /// a null aiType as a human player.
    /// </summary>
    public InitGamePlayerInfo(string aname, string avatar)
    {
        Name = aname;
        Avatar = avatar;
        aiType = null;
        cosmetics = new SpecialEffect[] { };
    }

    public InitGamePlayerInfo(string aname, string avatar, SpecialEffect[] cosmetics)
    {
        Name = aname;
        Avatar = avatar;
        aiType = null;
        // The given array is stored as it is, including null.
        this.cosmetics = cosmetics;
    }

    public InitGamePlayerInfo(string aname, string avatar, string aityp)
    {
        Name = aname;
        Avatar = avatar;
        aiType = aityp;
        cosmetics = new SpecialEffect[] { };
    }
}
