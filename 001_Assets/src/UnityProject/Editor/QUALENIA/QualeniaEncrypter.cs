/// <summary>
/// Encrypt and Decrypt each map one string to another string.
/// </summary>
public interface QualeniaEncrypter {
    string Encrypt(string txt);
    string Decrypt(string txt);
}
