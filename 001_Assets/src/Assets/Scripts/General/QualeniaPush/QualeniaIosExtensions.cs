using UnityEngine;

/// <summary>
/// Extension methods for managing iOS push data.
/// </summary>
public class QualeniaIosExtensions
{
    /// <summary>
    /// Sets the badge number shown. Set to -1 to clear it.
    /// </summary>
    public static void SetBadgeNumber(int num)
    {
        // Only logs the number; no badge is changed here.
        Debug.Log("Ignoring SetBadgeNumber " + num);
    }
}
