// A mission of a chapter: its level resource, the level to complete first (none for the first), its button.
public class LevelInfo
{
    public string level;
    public string prereq;
    public string buttonName;
}
