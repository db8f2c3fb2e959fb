/*
 * Implements QualeniaEncrypter with Rijndael in ECB mode, using a 16-byte key that is either given
 * directly or derived with Rfc2898DeriveBytes from a password and a UTF-8 salt. The byte methods
 * prefix the plaintext with its length as 8 ASCII hex digits, so Decrypt can return the exact
 * bytes even though the last block is zero-padded. The string methods use UTF-8 and produce Base64
 * IV, then "###", then Base64 ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;


public class QualeniaAesEncrypter : QualeniaEncrypter {
    private byte[] mKey;

    public QualeniaAesEncrypter(string pwd, string salt) {
        // Uses the default iteration count of Rfc2898DeriveBytes; the byte-array constructor lets
        // the caller choose it.
        mKey = new Rfc2898DeriveBytes(pwd, Encoding.UTF8.GetBytes(salt)).GetBytes(16);
    }

    public QualeniaAesEncrypter(byte[] pwd, string salt, int iters = 1000) {
        mKey = new Rfc2898DeriveBytes(pwd, Encoding.UTF8.GetBytes(salt), iters).GetBytes(16);
    }

    /// <summary>
    /// The caller's array is stored as is; its length must be a valid AES key size when the
    /// encryptor is created.
    /// </summary>
    public QualeniaAesEncrypter(byte[] key) {
        mKey = key;
    }

    public byte[] Encrypt(byte[] plainText, byte[] iv) {
        var aes128 = new RijndaelManaged {
            Mode = CipherMode.ECB,
            Padding = PaddingMode.Zeros
        };
        var aes = aes128.CreateEncryptor(mKey, iv);

        byte[] encrypted;
        // Example: a 300-byte plaintext gives "0000012C", written as 8 ASCII bytes before the
        // data.
        var plainTextLength = plainText.Length.ToString("X8");
        var plainTextLengthBytes = Encoding.ASCII.GetBytes(plainTextLength);
        using (var ms = new MemoryStream()) {
            using (var encryptor = new CryptoStream(ms, aes, CryptoStreamMode.Write)) {
                encryptor.Write(plainTextLengthBytes, 0, plainTextLengthBytes.Length);
                encryptor.Write(plainText, 0, plainText.Length);
                // The last block is zero-padded: 8 header bytes plus 300 data bytes make 308,
                // which becomes 320 bytes of ciphertext.
                encryptor.FlushFinalBlock();
            }
            encrypted = ms.ToArray();
        }

        return encrypted;
    }

    public byte[] Decrypt(byte[] cipherTextBytes, byte[] iv) {
        var aes128 = new RijndaelManaged {
            Mode = CipherMode.ECB,
            Padding = PaddingMode.None
        };
        var aes = aes128.CreateDecryptor(mKey, iv);

        using (var ms = new MemoryStream(cipherTextBytes)) {
            using (var decryptor = new CryptoStream(ms, aes, CryptoStreamMode.Read)) {
                var lengthBytes = new byte[8];
                // ReadExactly throws EndOfStreamException if the ciphertext ends before the
                // requested bytes.
                decryptor.ReadExactly(lengthBytes, 0, 8); // read plain text length
                var lengthStr = Encoding.ASCII.GetString(lengthBytes);
                // A header that is not hexadecimal makes int.Parse throw FormatException.
                var plainTextLength = int.Parse(lengthStr, NumberStyles.HexNumber);
                var plainBytes = new byte[plainTextLength];
                decryptor.ReadExactly(plainBytes, 0, plainTextLength);
                return plainBytes;
            }
        }
    }

    public string Encrypt(string txt) {
        // This instance only supplies a random IV; Encrypt(byte[], byte[]) does the actual work.
        var aes128 = new RijndaelManaged { Mode = CipherMode.ECB, Padding = PaddingMode.None };

        aes128.GenerateIV();
        var iv = aes128.IV;

        var txtbytes = Encoding.UTF8.GetBytes(txt);
        var encrypt = Convert.ToBase64String(Encrypt(txtbytes, iv));
        var ivstr = Convert.ToBase64String(iv);
        return ivstr + "###" + encrypt;
    }

    public string Decrypt(string txt) {
        var split = txt.IndexOf("###");
        if (split < 0) {
            throw new CryptographicException("Unable to parse");
        }
        var ivstr = txt.Substring(0, split);
        var iv = Convert.FromBase64String(ivstr);
        // Skips the 3-character separator; a malformed Base64 part makes FromBase64String throw
        // FormatException.
        var txtbytes = Convert.FromBase64String(txt.Substring(split + 3));
        return Encoding.UTF8.GetString(Decrypt(txtbytes, iv));
    }
}
