using UnityEngine;

// Text kept on this device, encrypted with a key made from the device.
public static class SecurityUtils
{
    static readonly QualeniaAesEncrypter sEncrypter = new QualeniaAesEncrypter(SystemInfo.deviceUniqueIdentifier, "securityutils");

    public static string Encrypt(string txt)
    {
        return sEncrypter.Encrypt(txt);
    }

    public static string Decrypt(string txt)
    {
        return sEncrypter.Decrypt(txt);
    }
}
