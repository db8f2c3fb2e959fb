/*
 * Encrypts strings with AES in CBC mode with PKCS7 padding under a freshly generated IV, attaching
 * the first 4 bytes of an HMAC-SHA256 of the plaintext keyed with the AES key, and decodes that
 * form again. EncodeAesString builds an AesString; DecodeAes128String splits its '#'-joined Base64
 * text, decrypts, then compares the HMAC prefix with one computed over the decrypted bytes.
 * Decoding steps are chained through Exceptional values, and the split count, length and HMAC
 * checks raise an error value instead of throwing.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using qualenia.Functional;

namespace qualenia {
    public static class AesUtils {

        static Exceptional<Byte[]> DecodeAes128(Byte[] key, Byte[] iv, Byte[] encText) {
            return Exceptional.From(() => {
                using (var aesAlg = Aes.Create()) {
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.BlockSize = 128; // 16 bytes for AES128
                    aesAlg.Key = key;
                    aesAlg.IV = iv;
                    using (var decryptor = aesAlg.CreateDecryptor()) {
                        using (var msDecrypt = new MemoryStream()) {
                            // The CryptoStream is disposed before ToArray so the final block is
                            // processed and the padding stripped.
                            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write)) {
                                csDecrypt.Write(encText, 0, encText.Length);
                            }
                            return msDecrypt.ToArray();
                        }
                    }
                }
            });
        }


        public static AesString EncodeAesString(Aes128Key key, string plainText) {
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            using (var aesAlg = Aes.Create()) {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.BlockSize = 128; // 16 bytes for AES128
                aesAlg.Key = key.Bytes;
                aesAlg.GenerateIV();
                using (var encryptor = aesAlg.CreateEncryptor()) {
                    using (var msEncrypt = new MemoryStream()) {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
                            csEncrypt.Write(plainBytes, 0, plainBytes.Length);
                        }
                        var encText = msEncrypt.ToArray();
                        // Only the first 4 bytes of the HMAC are kept, matching the 4-byte length
                        // AesString.Create requires.
                        var exc = AesString.Create(aesAlg.IV, hmacHash(key, plainBytes).Take(4).ToArray(), encText);
                        // A failed creation is rethrown, so this method throws instead of
                        // returning an Exceptional.
                        return exc.Match(
                            s => s,
                            ex => { throw ex; });
                    }
                }
            }
        }


        static Exceptional<Byte[]> ParseBase64(string txt) {
            return Exceptional.From(() => Convert.FromBase64String(txt));
        }

        static Exceptional<int> SafeIndexOf(this string s, string find) {
            var idx = s.IndexOf(find);
            return (idx >= 0) ? new Exceptional<int>(idx) : Exceptional<Int32>.Raise(new ArgumentException(find + " not found"));

        }

        static Exceptional<string[]> SafeStringSplit(this string s, char splitchar, int count) {
            var r = s.Split(splitchar);
            // Exactly count pieces are required; Base64 contains no '#', so valid input has
            // exactly two separators.
            return r.Length == count ? new Exceptional<string[]>(r) : Exceptional<String[]>.Raise(new ArgumentException("Incorrect split count"));
        }

        static Exceptional<AesString> ParseAesString(string encText) {
            // part 1 = iv in b64, 2 = hmac, 3 = encrypted
            var splitexc = encText.SafeStringSplit('#', 3);
            var iv = splitexc.SelectMany(arr => ParseBase64(arr[0]), (arr, s1) => new { arr, s1 });
            var hmac = iv.SelectMany(a => ParseBase64(a.arr[1]), (a, s2) => new { a, s2 });
            var encrypted = hmac.SelectMany(a => ParseBase64(a.a.arr[2]), (a, s3) => new { a, s3 });
            // Each step carries earlier results in nested anonymous objects, so a.a.a.s1 is the
            // IV, a.a.s2 the HMAC and a.s3 the ciphertext.
            return encrypted.SelectMany(a => AesString.Create(a.a.a.s1, a.a.s2, a.s3), (a, s) => s);

        }

        static byte[] hmacHash(Aes128Key key, byte[] text) {
            return new HMACSHA256(key.Bytes).ComputeHash(text);
        }

        static bool hmacVerify(Byte[] hmac, Aes128Key key, byte[] text) {
            // A stored HMAC of any length other than 4 never matches, since SequenceEqual also
            // compares lengths.
            return hmacHash(key, text).Take(4).SequenceEqual(hmac);
        }

        public static Exceptional<string> DecodeAes128String(string encText, Aes128Key key) {
            var plain = ParseAesString(encText)
                .SelectMany(s => DecodeAes128(key.Bytes, s.Iv, s.Encrypted), (s, decrypt) => new { Decrypted = decrypt, s.Hmac });
            // The HMAC was computed over the plaintext, so it can only be checked after
            // decryption; the bytes are decoded as UTF-8 only when it matches.
            return plain.SelectMany(v => hmacVerify(v.Hmac, key, v.Decrypted) ? new Exceptional<string>(Encoding.UTF8.GetString(v.Decrypted))
                                : Exceptional<string>.Raise(new CryptographicException("HMAC failed")));
        }
    }
}
