using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using Zenlatec.Hurricane.Lib.Mta.Core;
using Zenlatec.Hurricane.Lib.Mta.Core.Data;

namespace Zenlatec.Hurricane.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void RoundTripWithTheInstallationId()
        {
            // Encrypt without a password uses this id, so the results below match only for
            // "install-1".
            TestHost.SetValue(MtaInfo.HurricaneRegPath, "InstallationID", "install-1");
            var encrypted = Encryption.Encrypt("secret key");
            Assert.NotEqual("secret key", encrypted);
            Assert.Equal("secret key", Encryption.Decrypt(encrypted));
            Assert.Equal(encrypted, Encryption.Encrypt("install-1", "secret key"));
            Assert.NotEqual(encrypted, Encryption.Encrypt("NONE", "secret key"));
        }

        [Fact]
        public void RoundTripWithAPassword()
        {
            var encrypted = Encryption.Encrypt("pw", "ünïcode data");
            Assert.Equal("ünïcode data", Encryption.Decrypt("pw", encrypted));
            string wrong;
            // A wrong password may throw or may give other text; either passes.
            try
            {
                wrong = Encryption.Decrypt("other", encrypted);
            }
            catch (CryptographicException)
            {
                wrong = null;
            }
            Assert.NotEqual("ünïcode data", wrong);
        }

        [Fact]
        public void FastAndHexForms()
        {
            var bytes = Encoding.UTF8.GetBytes("data");
            // The fast form is only the Base64 of the UTF-8 bytes and ignores the password: "data"
            // gives "ZGF0YQ==".
            Assert.Equal(Convert.ToBase64String(bytes), Encryption.Encrypt("ignored", "data", true));
            Assert.Equal("data", Encryption.Decrypt("other", Encryption.Encrypt("ignored", "data", true), true));
            // Fast and hex together give the UTF-8 bytes in hex: "data" gives 64617461.
            Assert.Equal("64617461", Encryption.Encrypt("pw", "data", true, true));
            // The hex form holds the same bytes as the Base64 form.
            Assert.Equal(Encryption.HexStr(Convert.FromBase64String(Encryption.Encrypt("pw", "data"))), Encryption.Encrypt("pw", "data", false, true));
            // Two upper-case digits per byte.
            Assert.Equal("0AFF", Encryption.HexStr(new byte[] { 0x0A, 0xFF }));
        }
    }
}
