using UnityEngine;

// A line of the mission briefing's challenges page.
public class AchievementLine : MonoBehaviour
{
}
