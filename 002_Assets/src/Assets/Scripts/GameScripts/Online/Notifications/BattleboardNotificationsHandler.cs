/* BattleboardNotificationsHandler.cs
 */

using qualenia.notifications;

/// <summary>
/// Handles notifications for the online battle board. It accepts a notification only when that
/// notification belongs to the game currently loaded on the board.
/// </summary>
public class BattleboardNotificationsHandler : QualeniaNotificationHandler
{
    // Variables

    public override bool ReceiveNotification(QualeniaNotification notification)
    {
        // Starts as false, so a null notification or one without a GameId is rejected. When no
        // game is set up, GetGameId returns an empty string to compare against.
        bool ret = false;

        if (notification != null)
        {
            if (notification.GetUserData("GameId") != null &&
                notification.GetUserData("GameId") == NetworkBattleBoard.Instance.GetGameId())
                ret = true;
        }

        return ret;
    }

    public override bool ClickNotification(QualeniaNotification notification)
    {
        // Every click is reported as handled, whatever the notification holds.
        return true;
    }
}
