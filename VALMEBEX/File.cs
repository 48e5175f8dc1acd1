namespace VALMEBEX
{
    /// <summary>
    /// A file on disk read and written in sequence from its start. Each call opens the file, works
    /// at the tracked position and closes it again, so no handle stays open between calls.
    /// </summary>
    public class File
    {
        private string _Path;
        private long _Position;

        public File(string path)
        {
            _Path = path;
        }

        /// <summary>
        /// Reads up to count bytes at the current position into buffer at offset and moves past
        /// them. Returns the count read, which is short (or 0) at the end of the file.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (!System.IO.File.Exists(_Path))
            {
                return 0;
            }

            using (System.IO.FileStream stream = new System.IO.FileStream(_Path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                stream.Position = _Position;

                int total = 0;
                int read;
                while (total < count && (read = stream.Read(buffer, offset + total, count - total)) > 0)
                {
                    total += read;
                }

                _Position += total;
                return total;
            }
        }

        /// <summary>
        /// Writes count bytes at the current position, creating the file if needed, and moves past
        /// them.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            WriteAt(_Position, buffer, offset, count);
            _Position += count;
        }

        /// <summary>
        /// Writes count bytes at the absolute location; the current position does not move.
        /// </summary>
        public void WriteTo(int location, byte[] buffer, int offset, int count)
        {
            WriteAt(location, buffer, offset, count);
        }

        private void WriteAt(long location, byte[] buffer, int offset, int count)
        {
            using (System.IO.FileStream stream = new System.IO.FileStream(_Path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
            {
                stream.Position = location;
                stream.Write(buffer, offset, count);
            }
        }
    }
}
