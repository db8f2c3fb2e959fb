using UnityEngine;

// A line of the mission briefing's challenges page: the text of one of the mission's challenges.
public class AchievementLine : GuiLabel
{
}
