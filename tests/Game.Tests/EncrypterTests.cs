/*
 * Checks that the AES encrypter, built from a password and salt, hides a 400-move text and
 * decrypts it back unchanged.
 */
using System.Linq;
using Xunit;

namespace Game.Tests {
    public class EncrypterTests {
        [Fact]
        public void AesEncrypterRoundTripsATextLongerThanABlock() {
            var encrypter = new QualeniaAesEncrypter("password", "saltsalt");
            var text = string.Join(";", Enumerable.Range(0, 400).Select(i => "move " + i));

            var encrypted = encrypter.Encrypt(text);

            Assert.DoesNotContain("move 1", encrypted);
            Assert.Equal(text, encrypter.Decrypt(encrypted));
        }
    }
}
