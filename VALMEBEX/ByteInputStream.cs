/*
 * Reads forward through a byte array that it holds without copying, tracking a current position
 * and one marked position. Mark saves the position and Reset returns to it; both start at the
 * constructor's offset, so a Reset before any Mark rewinds to that offset. Single-byte Read
 * returns -1 once the array is used up.
 */
namespace VALMEBEX
{
    public class ByteInputStream
    {
        private byte[] Bytes;
        private int Position;
        private int MarkedPosition;

        public ByteInputStream(byte[] bytes)
            : this(bytes, 0)
        {
        }

        public ByteInputStream(byte[] bytes, int offset)
        {
            Bytes = bytes;
            Position = offset;
            MarkedPosition = offset;
        }

        public int Available
        {
            get { return Bytes.Length - Position; }
        }

        public void Mark()
        {
            MarkedPosition = Position;
        }

        public int Read()
        {
            if (Available >= 1)
            {
                var b = Bytes[Position++];
                if (b < 0)
                    return 256 + b;
                return b;
            }
            return -1;
        }

        public int Read(byte[] buffer, int offset, int length)
        {
            // The request is clamped to the bytes left: with 10 bytes at position 7, asking for 5
            // copies 3 and returns 3.
            if (length >= Available)
                length = Available;
            BitAssistant.Copy(Bytes, Position, buffer, offset, length);
            Position += length;
            return length;
        }

        public void Reset()
        {
            Position = MarkedPosition;
        }

        public int Skip(int n)
        {
            // Skip stops at the end of the array: with 10 bytes at position 8, Skip(5) moves to 10
            // and returns 2.
            var newPosition = MathAssistant.Min(Bytes.Length, Position + n);
            var skipped = newPosition - Position;
            Position = newPosition;
            return skipped;
        }
    }
}
