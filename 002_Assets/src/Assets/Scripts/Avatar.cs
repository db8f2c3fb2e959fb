// A picture a player may show: named after its card, locked until earned.
public class Avatar
{
    public string name;
    public string text;
    public bool isLocked;
    public bool isSelected;
}
