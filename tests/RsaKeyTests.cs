/*
 * Reads an RSA key from DER files in the test Data folder, both as PKCS#1 and as
 * SubjectPublicKeyInfo. The public parts must agree, and an encrypt-then-decrypt round trip across
 * them must work. Input that is not a key, or is the wrong key format, must be refused.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using BrineLia;
using Xunit;

namespace VisualLibrary.Tests
{
    public class RsaKeyTests
    {
        static byte[] Data(string name) => File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));

        [Fact]
        public void ReadsPkcs1AndSpkiToTheSameKey()
        {
            var priv = RsaPkcs1.Read(Data("rsa_private_pkcs1.der"));
            var pub = RsaPkcs1.Read(Data("rsa_public_pkcs1.der"));
            var spki = X509SubjectPublicKeyInfoFormatter.Read(Data("rsa_public_spki.der"));

            Assert.Equal(128, priv.Modulus.Length);
            // {1, 0, 1} is the big-endian exponent 65537.
            Assert.Equal(new byte[] { 1, 0, 1 }, priv.Exponent);
            Assert.Equal(priv.Modulus, pub.Modulus);
            Assert.Equal(priv.Modulus, spki.Modulus);
            Assert.Equal(priv.Exponent, spki.Exponent);
            // SubjectPublicKeyInfo holds only public parts, so D stays null.
            Assert.Null(spki.D);

            using (var encryptor = new RSACryptoServiceProvider())
            using (var decryptor = new RSACryptoServiceProvider())
            {
                encryptor.ImportParameters(spki);
                decryptor.ImportParameters(priv);
                var secret = new byte[] { 1, 2, 3 };
                // Encrypting with the SPKI public key and decrypting with the PKCS#1 private key
                // only round-trips if both files hold the same key pair.
                Assert.Equal(secret, decryptor.Decrypt(encryptor.Encrypt(secret, false), false));
            }
        }

        [Fact]
        public void RefusesWhatIsNotAKey()
        {
            // These inputs do not start with a DER SEQUENCE (0x30), or they state a length of 5
            // with only two bytes after it.
            Assert.Throws<ArgumentException>(() => RsaPkcs1.Read(new byte[] { 0x04, 0x02, 0x01, 0x02 }));
            Assert.Throws<ArgumentException>(() => RsaPkcs1.Read(new byte[] { 0x30, 0x05, 0x02, 0x01 }));
            // A PKCS#1 public key lacks the SubjectPublicKeyInfo wrapper, so this reader must
            // reject it.
            Assert.Throws<ArgumentException>(() => X509SubjectPublicKeyInfoFormatter.Read(Data("rsa_public_pkcs1.der")));
        }
    }
}
