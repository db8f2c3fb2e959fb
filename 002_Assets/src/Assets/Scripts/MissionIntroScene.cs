// A step of the mission briefing: the page shown and which of its subpages.
public class MissionIntroScene
{
    public int page;
    public int subpage;
}
