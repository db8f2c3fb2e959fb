using System;

// The look of a mission button, found by the button name a chapter's level gives.
[Serializable]
public class MissionButtonInfo
{
    public string buttonName;
}
