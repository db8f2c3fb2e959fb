using System;
using System.Linq;

namespace qualenia {
    // A 128-bit AES key made of four ints, each four bytes little-endian.
    public class Aes128Key {
        readonly int[] mParts;

        public Aes128Key(int a, int b, int c, int d) {
            mParts = new[] { a, b, c, d };
        }

        public Byte[] Bytes {
            get { return mParts.SelectMany(p => new[] { (byte)p, (byte)(p >> 8), (byte)(p >> 16), (byte)(p >> 24) }).ToArray(); }
        }

        // the key for one game: each part xor the salt
        public Aes128Key Salt(int salt) {
            return new Aes128Key(mParts[0] ^ salt, mParts[1] ^ salt, mParts[2] ^ salt, mParts[3] ^ salt);
        }
    }
}
