using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace BrineLia
{
    /// <summary>
    /// Provides utility methods for the SubjectPublicKeyInfo format.(RSA only)
    /// <para>http://tools.ietf.org/html/rfc3280#section-4.1</para>
    /// </summary>
    public static class X509SubjectPublicKeyInfoFormatter
    {
        /// <summary>
        /// Reads the X509 SubjectPublicKeyInfo RSA public key core from the specified <see cref="Stream"/>.
        /// </summary>
        private static RSAParameters ReadCore(Stream stream)
        {
            // The outer element must be the SubjectPublicKeyInfo SEQUENCE.
            var data = Asn.ReadAsn1Elements(stream).First();

            if (data.Class != Asn.BerClass.Universal ||
                data.PC != Asn.BerPC.Constructed ||
                data.Tag != Asn.BerTag.Sequence)
            {
                throw new ArgumentException();
            }

            // Exactly two children are expected: the AlgorithmIdentifier SEQUENCE and the
            // subjectPublicKey BIT STRING.
            var rootChildren = Asn.ReadAsn1Elements(data.Content).ToList();

            if (rootChildren.Count != 2 ||
                rootChildren[0].Class != Asn.BerClass.Universal ||
                rootChildren[0].PC != Asn.BerPC.Constructed ||
                rootChildren[0].Tag != Asn.BerTag.Sequence)
            {
                throw new ArgumentException();
            }

            // Only the first element of AlgorithmIdentifier, the OID, is checked. Its parameters
            // are not examined.
            var algorithmOid = Asn.ReadAsn1Elements(rootChildren[0].Content).First();

            if (!KeyFormatter.BufferEqual(KeyFormatter.RsaEncryptionObjectIdentifier, algorithmOid.Content))
            {
                throw new ArgumentException(); // unexpected object identifier
            }

            // The first content byte of a BIT STRING counts the unused trailing bits. It must be
            // 0, because the key occupies whole bytes.
            if (rootChildren[1].Class != Asn.BerClass.Universal ||
                rootChildren[1].PC != Asn.BerPC.Primitive ||
                rootChildren[1].Tag != Asn.BerTag.BitString ||
                rootChildren[1].Content[0] != 0x00)
            {
                throw new ArgumentException();
            }

            // The bytes after the unused-bits byte are expected to hold a PKCS-1 RSAPublicKey.
            return KeyFormatter.PublicKeyFilter(RsaPkcs1.Read(KeyFormatter.TrimLeadingZero(rootChildren[1].Content)));
        }

        /// <summary>
        /// Reads the X509 SubjectPublicKeyInfo RSA public key from the specified <see cref="Stream"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The key is in an invalid format.</exception>
        public static RSAParameters Read(Stream stream)
        {
            return KeyFormatter.TrimLeadingZeros(ReadCore(stream));
        }

        /// <summary>
        /// Reads the X509 SubjectPublicKeyInfo RSA public key from the specified byte array.
        /// </summary>
        /// <exception cref="ArgumentException">The key is in an invalid format.</exception>
        public static RSAParameters Read(byte[] keyBlob)
        {
            using (var ms = new MemoryStream(keyBlob))
            {
                return X509SubjectPublicKeyInfoFormatter.Read(ms);
            }
        }
    }
}
