/*
 * Routes click command strings to the profile screen. Strings starting with "profile:" lose that
 * prefix, and the rest selects SyncPurchases, ManageAccount or Logout; any other profile command
 * is logged as an error.
 */
using System;
using com.belvaro;
using UnityEngine;

public class ProfileScreenClickHandler : MonoBehaviour
{

    [SerializeField]
    private UserProfileScreenUxml profileScreen;

    public void HandleClicks(string s)
    {
        // Strings without the prefix are ignored silently: "profile:logout" calls Logout, while
        // "logout" does nothing.
        if (s.StartsWith("profile:"))
        {
            string command = s.Substring("profile:".Length);

            switch(command)
            {
                case "syncpurchases":
                    profileScreen.SyncPurchases();
                    break;
                case "manageaccount":
                    profileScreen.ManageAccount();
                    break;
                case "logout":
                    profileScreen.Logout();
                    break;
                default:
                    QualeniaLogger.LogError($"Unknown onclick command {s}");
                    break;
                    
            }
        }

    }



}
