/*
 * Holds the three parts of an encrypted string: a 16-byte IV, a 4-byte truncated HMAC and the
 * ciphertext. Create checks both lengths and returns a raised Exceptional instead of an instance
 * when either differs, and ToString joins the Base64 of each part with '#', the form
 * AesUtils.ParseAesString reads back.
 */
using System;
using System.Linq;
using qualenia.Functional;

namespace qualenia {
    public class AesString {

        AesString(Byte[] iniv, Byte[] inhmac, Byte[] incrypt) {
            Iv = iniv;
            Hmac = inhmac;
            Encrypted = incrypt;
        }

        public Byte[] Iv { get; private set; }
        public Byte[] Hmac { get; private set; }
        public Byte[] Encrypted { get; private set; }

        static Exceptional<Byte[]> CheckLength(Byte[] b,int check) {
            return (b.Length == check) ? new Exceptional<Byte[]>(b) : Exceptional<Byte[]>.Raise(new ArgumentException("Incorrect length"));
        }

        static public Exceptional<AesString> Create(Byte[] iniv, Byte[] inhmac, Byte[] incrypt) {
            return CheckLength(iniv, 16).SelectMany(v1 => CheckLength(inhmac, 4), (v1, v2) => new AesString(v1,v2,incrypt));
        }

        public override string ToString() {
            return Convert.ToBase64String(Iv) + "#" + Convert.ToBase64String(Hmac) + "#" + Convert.ToBase64String(Encrypted);
        }
    }
}
