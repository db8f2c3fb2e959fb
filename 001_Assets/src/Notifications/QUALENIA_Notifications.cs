/*
 * Coroutine contracts for notifications: a server takes device-token login and logout, and a
 * platform starts with a manager, logs in and out, and runs a main loop.
 */
using System.Collections;

namespace qualenia.notifications
{
    public interface INotificationServer
    {
        IEnumerator Login(string oldToken, string newToken);
        IEnumerator Logout(string deviceToken);
    }
    
    public interface INotificationPlatform
    {
        IEnumerator Start(QualeniaNotificationManager manager);
        IEnumerator Login();
        IEnumerator Logout();
        IEnumerator MainLoop();
    }
}
