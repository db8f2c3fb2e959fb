/*
 * Notification data passed to handlers. userData holds optional key/value extras, and a
 * badgeNumber of -1 means no badge change.
 */
using System.Collections;

/// <summary>
/// Static notification data passed to notification listeners.
/// </summary>
public class QualeniaNotification
{
    public string message;
    public IDictionary userData;
    public int badgeNumber = -1;
    public bool ShowAlert = true;

    public string GetUserData(string key)
    {
        if(userData == null)
        {
            return null;
        }
        else
        {
            if (userData.Contains(key))
            {
                // Values come back via ToString; a missing key or an absent dictionary returns
                // null.
                return userData[key].ToString();
                
            }
            return null;
        }
    }
}
