using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace BrineLia
{
    /// <summary>
    /// Provides utility methods for the RSAPublicKey and RSAPrivateKey formats. (RSA only)
    /// <para>http://tools.ietf.org/html/rfc3447#appendix-A.1.1</para>
    /// <para>http://tools.ietf.org/html/rfc3447#appendix-A.1.2</para>
    /// </summary>
    public static class RsaPkcs1
    {
        /// <summary>
        /// Reads the PKCS-1 RSA public or private key core from the specified <see cref="Stream"/>.
        /// </summary>
        public static RSAParameters ReadCore(Stream stream)
        {
            // Only the first top-level element is read; any bytes after it in the stream are
            // ignored.
            var data = Asn.ReadAsn1Elements(stream).First();

            KeyFormatter.VerifyFormat(
                data.Class == Asn.BerClass.Universal &&
                data.PC == Asn.BerPC.Constructed &&
                data.Tag == Asn.BerTag.Sequence);

            List<Asn.DataElement> list;

            using (var ms = new MemoryStream(data.Content))
            {
                list = Asn.ReadAsn1Elements(ms).ToList();
            }

            // The element count tells the two forms apart: 2 integers (modulus, public exponent)
            // is RSAPublicKey, and 9 (a version, then eight integers) is RSAPrivateKey. Any other
            // count is rejected.
            switch (list.Count)
            {
                case 2:
                    return new RSAParameters
                    {
                        Modulus = list[0].Content,
                        Exponent = list[1].Content
                    };

                case 9:
                    // The version must be a single zero byte. Any other version value is refused.
                    KeyFormatter.VerifyFormat(
                        list[0].Content.Length == 1 &&
                        list[0].Content[0] == 0x00,
                        "Unsupported version.");

                    return new RSAParameters
                    {
                        Modulus = list[1].Content,
                        Exponent = list[2].Content,
                        D = list[3].Content,
                        P = list[4].Content,
                        Q = list[5].Content,
                        DP = list[6].Content,
                        DQ = list[7].Content,
                        InverseQ = list[8].Content,
                    };

                default:
                    throw KeyFormatter.FailFormat();
            }
        }

        /// <summary>
        /// Reads the PKCS-1 RSA public or private key from the specified <see cref="Stream"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The key is in an invalid format.</exception>
        public static RSAParameters Read(Stream stream)
        {
            // DER adds a leading 0x00 byte to a positive integer whose top bit is set, so a
            // 2048-bit modulus arrives as 257 bytes. ReadCore returns the contents with that byte
            // still present.
            return KeyFormatter.TrimLeadingZeros(ReadCore(stream));
        }

        /// <summary>
        /// Reads the PKCS-1 RSA public or private key from the specified byte array.
        /// </summary>
        /// <exception cref="ArgumentException">The key is in an invalid format.</exception>
        public static RSAParameters Read(byte[] keyBlob)
        {
            // The whole blob is held in memory, and the stream is disposed after the key is
            // parsed.
            using (var ms = new MemoryStream(keyBlob))
            {
                return RsaPkcs1.Read(ms);
            }
        }
    }
}
