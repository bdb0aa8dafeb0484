using System;
using System.Collections.Generic;
using System.IO;

namespace BrineLia
{
    /// <summary>
    /// Reads DER elements (identifier, definite length, contents) one at a time.
    /// </summary>
    public static class Asn
    {
        public enum BerClass
        {
            Universal = 0,
        }

        public enum BerPC
        {
            Primitive = 0,
            Constructed = 1,
        }

        public enum BerTag
        {
            BitString = 0x03,
            Sequence = 0x10,
        }

        public class DataElement
        {
            public BerClass Class { get; set; }
            public BerPC PC { get; set; }
            public BerTag Tag { get; set; }
            public byte[] Content { get; set; }
        }

        public static IEnumerable<DataElement> ReadAsn1Elements(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                foreach (var element in ReadAsn1Elements(ms))
                    yield return element;
            }
        }

        /// <summary>
        /// Yields the elements until the stream ends; each is read only when asked for.
        /// </summary>
        /// <exception cref="ArgumentException">An element is cut short or its length is not definite.</exception>
        public static IEnumerable<DataElement> ReadAsn1Elements(Stream stream)
        {
            int identifier;
            while ((identifier = stream.ReadByte()) >= 0)
            {
                var element = new DataElement
                {
                    Class = (BerClass)(identifier >> 6),
                    PC = (BerPC)((identifier >> 5) & 1),
                    Tag = (BerTag)(identifier & 0x1F),
                };

                int length = ReadByte(stream);
                if (length > 0x7F)
                {
                    int count = length & 0x7F;
                    KeyFormatter.VerifyFormat(count > 0 && count <= 4);
                    length = 0;
                    for (int i = 0; i < count; i++)
                        length = (length << 8) | ReadByte(stream);
                    KeyFormatter.VerifyFormat(length >= 0);
                }

                element.Content = new byte[length];
                int read = 0, n;
                while (read < length && (n = stream.Read(element.Content, read, length - read)) > 0)
                    read += n;
                KeyFormatter.VerifyFormat(read == length);

                yield return element;
            }
        }

        private static int ReadByte(Stream stream)
        {
            int value = stream.ReadByte();
            KeyFormatter.VerifyFormat(value >= 0);
            return value;
        }
    }
}
