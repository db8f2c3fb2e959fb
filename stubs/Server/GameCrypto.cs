// The stand-in game server's copy of the game's move encryption, so that it reads and writes what the client sends.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace StubServer {
    // The game's network encryption (qualenia.AesUtils with SrConfig.networkKey.Salt(gameId)):
    // text = b64(iv) # b64(first 4 bytes of HMACSHA256(key, plaintext)) # b64(AES-128-CBC/PKCS7 cipher).
    public static class GameCrypto {
        // Aes128Key(0,0,0,0).Salt(gameId): each of the four int parts xor gameId, each written little-endian.
        public static byte[] GameKey(int gameId) {
            var parts = new[] { 0 ^ gameId, 0 ^ gameId, 0 ^ gameId, 0 ^ gameId };
            return parts.SelectMany(p => new[] { (byte)p, (byte)(p >> 8), (byte)(p >> 16), (byte)(p >> 24) }).ToArray();
        }

        public static string Encrypt(int gameId, string plainText) {
            var key = GameKey(gameId);
            var plain = Encoding.UTF8.GetBytes(plainText);
            using var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.GenerateIV();
            byte[] cipher;
            using (var enc = aes.CreateEncryptor()) {
                cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
            }
            var mac = HMACSHA256.HashData(key, plain).Take(4).ToArray();
            return Convert.ToBase64String(aes.IV) + "#" + Convert.ToBase64String(mac) + "#" + Convert.ToBase64String(cipher);
        }

        // The plaintext, or null when the text is malformed, does not decrypt or fails its HMAC.
        public static string Decrypt(int gameId, string text) {
            if (string.IsNullOrEmpty(text)) {
                return null;
            }
            var parts = text.Split('#');
            if (parts.Length != 3) {
                return null;
            }
            try {
                var key = GameKey(gameId);
                var iv = Convert.FromBase64String(parts[0]);
                var mac = Convert.FromBase64String(parts[1]);
                var cipher = Convert.FromBase64String(parts[2]);
                using var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = iv;
                byte[] plain;
                using (var dec = aes.CreateDecryptor()) {
                    plain = dec.TransformFinalBlock(cipher, 0, cipher.Length);
                }
                if (!HMACSHA256.HashData(key, plain).Take(4).SequenceEqual(mac)) {
                    return null;
                }
                return Encoding.UTF8.GetString(plain);
            } catch (FormatException) {
                return null;
            } catch (CryptographicException) {
                return null;
            }
        }
    }
}
