/*
 * Subclasses supply Size and index-based writing and reading; the overloads here default the index
 * to 0, and GetBytes() allocates exactly Size bytes before filling them.
 */
namespace Debugging
{
    public abstract class ByteSerializeable
    {
        public abstract int Size { get; }
        public abstract void GetBytes(ref byte[] aBytes, int aIndex);
        public abstract void FromBytes(byte[] aBytes, int aIndex);

        public virtual byte[] GetBytes()
        {
            byte[] buffer = new byte[Size];
            GetBytes(ref buffer, 0);
            return buffer;
        }

        public virtual void GetBytes(ref byte[] aBytes)
        {
            GetBytes(ref aBytes, 0);
        }

        public virtual void FromBytes(byte[] aBytes)
        {
            FromBytes(aBytes, 0);
        }

        public byte[] Serialize
        {
            get { return GetBytes(); }
            // Setting Serialize reads fields from the array starting at index 0.
            set { FromBytes(value, 0); }
        }
    }
}
