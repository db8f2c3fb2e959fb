/*
 * A start-menu screen type that adds no members of its own.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PushNotifSettingsScreen : StartMenuScreen
{
 
}
