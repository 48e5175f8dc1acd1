// Stand-in for the Windows Runtime streams that CaltaZo's UWP flavour calls
// (Windows.Storage.Streams): buffers, DataWriter onto an output stream, DataReader over a message.
using System.Text;
using System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public enum UnicodeEncoding
    {
        Utf8 = 0
    }

    public interface IBuffer
    {
    }

    /// <summary>
    /// The stand-in's own buffer: bytes held in an array.
    /// </summary>
    internal sealed class ByteBuffer : IBuffer
    {
        internal ByteBuffer(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; private set; }
    }

    public interface IOutputStream
    {
        Task<uint> WriteAsync(IBuffer buffer);
    }

    /// <summary>
    /// Collects written text; StoreAsync writes it to the stream as one buffer and starts afresh.
    /// </summary>
    public sealed class DataWriter
    {
        private readonly IOutputStream m_stream;
        private readonly object m_lock = new object();
        private readonly System.IO.MemoryStream m_pending = new System.IO.MemoryStream();

        public DataWriter(IOutputStream outputStream)
        {
            m_stream = outputStream;
        }

        /// <summary>
        /// Returns the count of bytes added (UTF-8).
        /// </summary>
        public uint WriteString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            lock (m_lock)
                m_pending.Write(bytes, 0, bytes.Length);
            return (uint)bytes.Length;
        }

        public Task<uint> StoreAsync()
        {
            byte[] bytes;
            lock (m_lock)
            {
                bytes = m_pending.ToArray();
                m_pending.SetLength(0);
            }
            return m_stream.WriteAsync(new ByteBuffer(bytes));
        }
    }

    public sealed class DataReader : System.IDisposable
    {
        private readonly byte[] m_bytes;
        private int m_position;

        internal DataReader(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public UnicodeEncoding UnicodeEncoding { get; set; }

        public uint UnconsumedBufferLength { get { return (uint)(m_bytes.Length - m_position); } }

        /// <summary>
        /// Reads codeUnitCount bytes of UTF-8 text.
        /// </summary>
        public string ReadString(uint codeUnitCount)
        {
            if (codeUnitCount > UnconsumedBufferLength)
                throw new System.ArgumentOutOfRangeException("codeUnitCount", "Fewer bytes are left than asked for.");
            string value = Encoding.UTF8.GetString(m_bytes, m_position, (int)codeUnitCount);
            m_position += (int)codeUnitCount;
            return value;
        }

        public void Dispose()
        {
        }
    }
}
