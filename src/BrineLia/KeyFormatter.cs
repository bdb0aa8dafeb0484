using System;
using System.Linq;
using System.Security.Cryptography;

namespace BrineLia
{
    /// <summary>
    /// Checks and trimming shared by the RSA key readers.
    /// </summary>
    public static class KeyFormatter
    {
        /// <summary>
        /// The encoded value of the object identifier rsaEncryption, 1.2.840.113549.1.1.1.
        /// </summary>
        public static readonly byte[] RsaEncryptionObjectIdentifier = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

        public static Exception FailFormat()
        {
            return new ArgumentException("The key is in an invalid format.");
        }

        /// <exception cref="ArgumentException"><paramref name="condition"/> is false.</exception>
        public static void VerifyFormat(bool condition)
        {
            if (!condition)
                throw FailFormat();
        }

        /// <exception cref="ArgumentException"><paramref name="condition"/> is false.</exception>
        public static void VerifyFormat(bool condition, string message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }

        public static bool BufferEqual(byte[] left, byte[] right)
        {
            return left != null && right != null && left.SequenceEqual(right);
        }

        /// <summary>
        /// Drops a first zero byte, such as the sign byte of a DER integer; null stays null.
        /// </summary>
        public static byte[] TrimLeadingZero(byte[] buffer)
        {
            return buffer != null && buffer.Length > 1 && buffer[0] == 0x00 ? buffer.Skip(1).ToArray() : buffer;
        }

        public static RSAParameters TrimLeadingZeros(RSAParameters parameters)
        {
            return new RSAParameters
            {
                Modulus = TrimLeadingZero(parameters.Modulus),
                Exponent = TrimLeadingZero(parameters.Exponent),
                D = TrimLeadingZero(parameters.D),
                P = TrimLeadingZero(parameters.P),
                Q = TrimLeadingZero(parameters.Q),
                DP = TrimLeadingZero(parameters.DP),
                DQ = TrimLeadingZero(parameters.DQ),
                InverseQ = TrimLeadingZero(parameters.InverseQ),
            };
        }

        public static RSAParameters PublicKeyFilter(RSAParameters parameters)
        {
            return new RSAParameters
            {
                Modulus = parameters.Modulus,
                Exponent = parameters.Exponent,
            };
        }
    }
}
