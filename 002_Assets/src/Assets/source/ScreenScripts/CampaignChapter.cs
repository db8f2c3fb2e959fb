// A chapter of the campaign as the chapter list shows it.
public class CampaignChapter
{
    public string name;
    public string text;
    public PackageNames package;
    public float aspectRatio;
    public bool isLocked;
}
