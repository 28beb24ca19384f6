/*
 * Tests the RSA wrapper's encrypt and decrypt round trips with keys loaded from a file path, an
 * XmlReader or a web-application path. Each test gets a new 1024-bit key pair, whose private XML
 * is written to a temp file that Dispose deletes. The tests also check the null and error results
 * for public-only keys, bad input, and instances that are unloaded or disposed.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;
using Mint.Common.Security;
using SPP.Tests.Support;
using Xunit;

namespace SPP.Tests.MintCommon
{
    [Collection(WebContextCollection.Name)]
    public class RSACryptographyTests : IDisposable
    {
        private readonly string _keyFile = Path.GetTempFileName();
        private readonly string _keyXml;

        public RSACryptographyTests()
        {
            // ToXmlString(true) also exports the private parameters, which decryption needs.
            using (var rsa = new RSACryptoServiceProvider(1024))
                _keyXml = rsa.ToXmlString(true);
            File.WriteAllText(_keyFile, _keyXml);
        }

        public void Dispose()
        {
            File.Delete(_keyFile);
        }

        [Fact]
        public void KeyFromFileEncryptsAndDecryptsStringsAndBytes()
        {
            using (var crypto = new RSACryptography(_keyFile))
            {
                string cipher = crypto.Encrypt("secret text");
                Assert.NotEqual("secret text", cipher);
                // This throws unless the cipher text is valid Base64, so the call itself is the
                // check.
                Convert.FromBase64String(cipher);
                Assert.Equal("secret text", crypto.Decrypt(cipher));

                byte[] data = { 1, 2, 3, 250 };
                // The value 250 checks that bytes above 127 survive the round trip.
                Assert.Equal(data, crypto.Decrypt(crypto.Encrypt(data)));
            }
        }

        [Fact]
        public void KeyFromXmlReaderDecryptsWhatTheSameKeyEncrypted()
        {
            string cipher;
            using (var fromFile = new RSACryptography(_keyFile))
                cipher = fromFile.Encrypt("hello");

            // A separate instance loaded from the same XML must decrypt it, so the cipher cannot
            // depend on the instance that produced it.
            using (var crypto = new RSACryptography(XmlReader.Create(new StringReader(_keyXml))))
                Assert.Equal("hello", crypto.Decrypt(cipher));
        }

        [Fact]
        public void PublicOnlyKeyEncryptsButDecryptReturnsNull()
        {
            string publicXml;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(_keyXml);
                // false exports only the public modulus and exponent.
                publicXml = rsa.ToXmlString(false);
            }
            using (var crypto = new RSACryptography(XmlReader.Create(new StringReader(publicXml))))
            {
                string cipher = crypto.Encrypt("hello");
                Assert.NotNull(cipher);
                // Without the private key, both Decrypt overloads return null instead of throwing.
                Assert.Null(crypto.Decrypt(cipher));
                Assert.Null(crypto.Decrypt(Convert.FromBase64String(cipher)));
            }
        }

        [Fact]
        public void DecryptRefusesNullAndGivesNullForTextThatIsNotBase64()
        {
            using (var crypto = new RSACryptography(_keyFile))
            {
                Assert.Throws<ArgumentNullException>(() => crypto.Decrypt((string)null));
                // Null is refused with an exception, but text that is not Base64 gives null.
                Assert.Null(crypto.Decrypt("not base64!"));
            }
        }

        [Fact]
        public void EncryptRefusesMoreThanTheKeyCanHold()
        {
            using (var crypto = new RSACryptography(_keyFile))
            {
                // For the 1024-bit key made in the constructor, 117 bytes is the largest input
                // accepted, and one byte more must throw.
                Assert.NotNull(crypto.Encrypt(new byte[117]));
                Assert.Throws<CryptographicException>(() => crypto.Encrypt(new byte[118]));
            }
        }

        [Fact]
        public void UseBeforeLoadingOrAfterDisposeThrowsInvalidOperation()
        {
            var crypto = new RSACryptography();
            Assert.Throws<InvalidOperationException>(() => crypto.Encrypt("x"));

            // LoadFromXml is given a file path here, the same input the path constructor takes.
            crypto.LoadFromXml(_keyFile);
            string cipher = crypto.Encrypt("x");
            crypto.Dispose();
            Assert.Throws<InvalidOperationException>(() => crypto.Decrypt(cipher));
        }

        [Fact]
        public void MissingFileThrowsFileNotFound()
        {
            var e = Assert.Throws<FileNotFoundException>(() => new RSACryptography(_keyFile + ".missing"));
            Assert.Equal(_keyFile + ".missing", e.FileName);
        }

        [Fact]
        public void TildePathInsideWebApplicationResolvesAgainstTheApplicationRoot()
        {
            using (var app = new FakeWebApp())
            {
                // Inside a web application, "~/" resolves against the FakeWebApp root, where the
                // key file was just written.
                app.Write("keys/rsa.xml", _keyXml);
                using (var crypto = new RSACryptography("~/keys/rsa.xml"))
                    Assert.Equal("in app", crypto.Decrypt(crypto.Encrypt("in app")));
            }
        }

        [Fact]
        public void TildePathOutsideWebApplicationThrowsConfigurationException()
        {
            // This relies on tests in the same collection clearing HttpContext.Current when they
            // finish, as EngineTests does in Dispose.
            Assert.Null(HttpContext.Current);
            Assert.Throws<ConfigurationException>(() => new RSACryptography("~/keys/rsa.xml"));
        }
    }
}
