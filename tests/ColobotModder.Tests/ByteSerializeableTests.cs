/*
 * Checks that the base class's Serialize property round-trips a subclass through its own Size,
 * GetBytes and FromBytes. Reading the property should give an array of Size bytes, and assigning
 * that array to a new object should restore both fields.
 */
using System;
using Debugging;
using Xunit;

namespace ColobotModder.Tests
{
    public class ByteSerializeableTests
    {
        /// <summary>
        /// Packs two shorts into 4 bytes in BitConverter's machine byte order, with First at offset
        /// 0 and Second at offset 2. Size must match that layout.
        /// </summary>
        private class Pair : ByteSerializeable
        {
            public short First;
            public short Second;

            public override int Size
            {
                get { return 4; }
            }

            public override void GetBytes(ref byte[] aBytes, int aIndex)
            {
                BitConverter.GetBytes(First).CopyTo(aBytes, aIndex);
                BitConverter.GetBytes(Second).CopyTo(aBytes, aIndex + 2);
            }

            public override void FromBytes(byte[] aBytes, int aIndex)
            {
                First = BitConverter.ToInt16(aBytes, aIndex);
                Second = BitConverter.ToInt16(aBytes, aIndex + 2);
            }
        }

        [Fact]
        public void SerializeWritesSizeBytesAndReadsThemBack()
        {
            Pair lPair = new Pair();
            lPair.First = 7;
            lPair.Second = -2;
            byte[] lBytes = lPair.Serialize;
            Assert.Equal(4, lBytes.Length);

            Pair lCopy = new Pair();
            lCopy.Serialize = lBytes;
            Assert.Equal(7, lCopy.First);
            Assert.Equal(-2, lCopy.Second);
        }
    }
}
