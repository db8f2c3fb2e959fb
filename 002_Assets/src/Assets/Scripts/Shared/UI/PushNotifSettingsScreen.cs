using Newtonsoft.Json;
using Rotorz.ReorderableList.Examples;
using UnityEngine;
using UnityEngine.UI;

public class PushNotifSettingsScreen : StartMenuScreen
{
 
}
