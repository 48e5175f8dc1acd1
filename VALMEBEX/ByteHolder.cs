/*
 * A mutable box for one byte, so a value can be shared and changed through a reference.
 */
namespace VALMEBEX
{
    public class ByteHolder
    {
        public ByteHolder()
        { }

        public ByteHolder(byte value)
        {
            Value = value;
        }

        public byte Value { get; set; }
    }
}
