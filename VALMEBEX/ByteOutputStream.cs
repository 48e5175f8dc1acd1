/*
 * Gathers written bytes, in order, in a growable ByteCollection. ToArray and WriteTo each take a
 * copy of everything written so far, and Reset swaps in an empty store, so Size goes back to 0.
 */
namespace VALMEBEX
{
    public class ByteOutputStream
    {
        private ByteCollection Bytes = new ByteCollection();

        public ByteOutputStream()
        { }

        public void Reset()
        {
            Bytes = new ByteCollection();
        }

        public int Size
        {
            get { return Bytes.Count; }
        }

        public byte[] ToArray()
        {
            return Bytes.ToArray();
        }

        public void WriteBuffer(byte[] buffer)
        {
            Bytes.AddRange(buffer);
        }

        public void WriteBuffer(byte[] buffer, int offset, int length)
        {
            Bytes.AddRange(BitAssistant.SubArray(buffer, offset, length));
        }

        public void Write(byte value)
        {
            Bytes.Add(value);
        }

        /// <summary>
        /// Appends this stream's bytes to stream, and this stream keeps its own contents.
        /// </summary>
        public void WriteTo(ByteOutputStream stream)
        {
            stream.WriteBuffer(Bytes.ToArray());
        }
    }
}
