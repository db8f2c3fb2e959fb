// The saved game of each mode.
public static class SaveGameManager
{
    public static readonly SaveGameManagerFile Campaign = new SaveGameManagerFile("campaign.sav");
    public static readonly SaveGameManagerFile VsAi = new SaveGameManagerFile("vsai.sav");
    public static readonly SaveGameManagerFile PassPlay = new SaveGameManagerFile("passplay.sav");
}
