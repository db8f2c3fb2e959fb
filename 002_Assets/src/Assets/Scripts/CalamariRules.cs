// The account this device last logged in with.
public static class CalamariRules
{
    public static string deviceId;
}
