/*
 * Reads and writes integers of 1 to 8 bytes, raw bytes, and byte blocks with a length prefix, all
 * through a wrapped File object. The LittleEndian property is passed to Binary on every multi-byte
 * write and decides where reads place bytes in the buffer that Binary decodes. Sequential methods
 * use File.Write and File.Read, while the ...To methods write at an absolute location through
 * File.WriteTo. Opaque writes put a prefix of the named bit width before the bytes, and the
 * ReadOpaque methods read that prefix and then that many bytes.
 */
using System;

namespace VALMEBEX
{
    public class FileStream
    {
        private File _File;

        public FileStream(File file)
        {
            this._File = file;
        }

        public File File { get { return this._File; } }
        /// <summary>
        /// Defaults to false and may change between calls; each read or write uses the value
        /// current at that moment.
        /// </summary>
        public bool LittleEndian { get; set; }

        /// <summary>
        /// Reads count bytes into a zeroed buffer of length bytes so that a narrow value can be
        /// decoded by a 32- or 64-bit routine. Little-endian mode places the bytes at the start and
        /// big-endian mode at the end: reading 01 02 03 for Read24 gives 01 02 03 00 or 00 01 02
        /// 03. Reading fewer than count bytes throws.
        /// </summary>
        private byte[] GetValue(int length, int count)
        {
            byte[] value = new byte[length];

            for (int i = 0; i < length; ++i)
            {
                value[i] = 0;
            }

            int read;

            if (this.LittleEndian)
            {
                read = this.File.Read(value, 0, count);
            }
            else
            {
                read = this.File.Read(value, length - count, count);
            }

            if (read != count)
            {
                throw new Exception("Cannot read value beyond end of File.");
            }

            return value;
        }

        private byte[] GetValue32(int count)
        {
            return this.GetValue(4, count);
        }

        private byte[] GetValue64(int count)
        {
            return this.GetValue(8, count);
        }

        public void Write(byte[] value)
        {
            this.File.Write(value, 0, value.Length);
        }

        /// <summary>
        /// The cast keeps the low 8 bits, so 256 is written as 0.
        /// </summary>
        public void Write8(int value)
        {
            this.Write(new byte[] { (byte)value });
        }

        public void Write16(int value)
        {
            this.Write(Binary.ToBytes16(value, this.LittleEndian));
        }

        public void Write24(int value)
        {
            this.Write(Binary.ToBytes24(value, this.LittleEndian));
        }

        public void Write32(long value)
        {
            this.Write(Binary.ToBytes32(value, this.LittleEndian));
        }

        public void Write40(long value)
        {
            this.Write(Binary.ToBytes40(value, this.LittleEndian));
        }

        public void Write48(long value)
        {
            this.Write(Binary.ToBytes48(value, this.LittleEndian));
        }

        public void Write56(long value)
        {
            this.Write(Binary.ToBytes56(value, this.LittleEndian));
        }

        public void Write64(long value)
        {
            this.Write(Binary.ToBytes64(value, this.LittleEndian));
        }

        /// <summary>
        /// Blocks must be at most 255 bytes, because the one-byte prefix keeps only the low 8 bits
        /// of the length.
        /// </summary>
        public void WriteOpaque8(byte[] value)
        {
            this.Write8(value.Length);
            this.Write(value);
        }

        public void WriteOpaque16(byte[] value)
        {
            this.Write16(value.Length);
            this.Write(value);
        }

        public void WriteOpaque24(byte[] value)
        {
            this.Write24(value.Length);
            this.Write(value);
        }

        public void WriteOpaque32(byte[] value)
        {
            this.Write32(value.Length);
            this.Write(value);
        }

        public void WriteOpaque40(byte[] value)
        {
            this.Write40(value.Length);
            this.Write(value);
        }

        public void WriteOpaque48(byte[] value)
        {
            this.Write48(value.Length);
            this.Write(value);
        }

        public void WriteOpaque56(byte[] value)
        {
            this.Write56(value.Length);
            this.Write(value);
        }

        public void WriteOpaque64(byte[] value)
        {
            this.Write64(value.Length);
            this.Write(value);
        }

        /// <summary>
        /// Unlike the fixed-width reads, a short read does not throw; the result is trimmed to the
        /// bytes actually read, so callers must check its length.
        /// </summary>
        public byte[] Read(int length)
        {
            byte[] value = new byte[length];
            int read = this.File.Read(value, 0, length);

            if (read != length)
            {
                value = BitAssistant.SubArray(value, 0, read);
            }

            return value;
        }

        /// <summary>
        /// Does not compare the count that File.Read reports, so a short read here does not throw.
        /// </summary>
        public int Read8()
        {
            byte[] value = new byte[1];
            this.File.Read(value, 0, 1);
            return value[0];
        }

        /// <summary>
        /// GetValue32 pads the 2 bytes to 4 so that FromBytes32 can decode them; Read24 does the
        /// same with 3 bytes.
        /// </summary>
        public int Read16()
        {
            return (int)Binary.FromBytes32(this.GetValue32(2), 0, this.LittleEndian);
        }

        public int Read24()
        {
            return (int)Binary.FromBytes32(this.GetValue32(3), 0, this.LittleEndian);
        }

        /// <summary>
        /// Values of four bytes and wider are padded to 8 bytes and decoded as 64-bit, so these
        /// reads return long.
        /// </summary>
        public long Read32()
        {
            return Binary.FromBytes64(this.GetValue64(4), 0, this.LittleEndian);
        }

        public long Read40()
        {
            return Binary.FromBytes64(this.GetValue64(5), 0, this.LittleEndian);
        }

        public long Read48()
        {
            return Binary.FromBytes64(this.GetValue64(6), 0, this.LittleEndian);
        }

        public long Read56()
        {
            return Binary.FromBytes64(this.GetValue64(7), 0, this.LittleEndian);
        }

        public long Read64()
        {
            return Binary.FromBytes64(this.GetValue64(8), 0, this.LittleEndian);
        }

        /// <summary>
        /// Reads the one-byte length and then that many bytes; Read may return fewer if the file
        /// ends early.
        /// </summary>
        public byte[] ReadOpaque8()
        {
            int length = this.Read8();

            if (length < 0)
            {
                return null;
            }
            else
            {
                return this.Read(length);
            }
        }

        public byte[] ReadOpaque16()
        {
            int length = this.Read16();

            if (length < 0)
            {
                return null;
            }
            else
            {
                return this.Read(length);
            }
        }

        public byte[] ReadOpaque24()
        {
            int length = this.Read24();

            if (length < 0)
            {
                return null;
            }
            else
            {
                return this.Read(length);
            }
        }

        /// <summary>
        /// A length whose cast to int is negative returns null instead of reading.
        /// </summary>
        public byte[] ReadOpaque32()
        {
            int length = (int)this.Read32();

            if (length < 0)
            {
                return null;
            }
            else
            {
                return this.Read(length);
            }
        }

        /// <summary>
        /// Writes at an absolute location through File.WriteTo rather than at the current position.
        /// </summary>
        public void WriteTo(int location, byte[] value)
        {
            this.File.WriteTo(location, value, 0, value.Length);
        }

        public void Write8To(int location, int value)
        {
            this.WriteTo(location, new byte[] { (byte)value });
        }

        public void Write16To(int location, int value)
        {
            this.WriteTo(location, Binary.ToBytes16(value, this.LittleEndian));
        }

        public void Write24To(int location, int value)
        {
            this.WriteTo(location, Binary.ToBytes24(value, this.LittleEndian));
        }

        public void Write32To(int location, long value)
        {
            this.WriteTo(location, Binary.ToBytes32(value, this.LittleEndian));
        }

        public void Write40To(int location, long value)
        {
            this.WriteTo(location, Binary.ToBytes40(value, this.LittleEndian));
        }

        public void Write48To(int location, long value)
        {
            this.WriteTo(location, Binary.ToBytes48(value, this.LittleEndian));
        }

        public void Write56To(int location, long value)
        {
            this.WriteTo(location, Binary.ToBytes56(value, this.LittleEndian));
        }

        public void Write64To(int location, long value)
        {
            this.WriteTo(location, Binary.ToBytes64(value, this.LittleEndian));
        }

        /// <summary>
        /// The data goes right after the prefix, since the offsets of 1 to 8 in these methods match
        /// each prefix width: WriteOpaque16To(10, five bytes) writes the prefix at 10-11 and the
        /// data at 12-16.
        /// </summary>
        public void WriteOpaque8To(int location, byte[] value)
        {
            this.Write8To(location, value.Length);
            this.WriteTo(location + 1, value);
        }

        public void WriteOpaque16To(int location, byte[] value)
        {
            this.Write16To(location, value.Length);
            this.WriteTo(location + 2, value);
        }

        public void WriteOpaque24To(int location, byte[] value)
        {
            this.Write24To(location, value.Length);
            this.WriteTo(location + 3, value);
        }

        public void WriteOpaque32To(int location, byte[] value)
        {
            this.Write32To(location, value.Length);
            this.WriteTo(location + 4, value);
        }

        public void WriteOpaque40To(int location, byte[] value)
        {
            this.Write40To(location, value.Length);
            this.WriteTo(location + 5, value);
        }

        public void WriteOpaque48To(int location, byte[] value)
        {
            this.Write48To(location, value.Length);
            this.WriteTo(location + 6, value);
        }

        public void WriteOpaque56To(int location, byte[] value)
        {
            this.Write56To(location, value.Length);
            this.WriteTo(location + 7, value);
        }

        public void WriteOpaque64To(int location, byte[] value)
        {
            this.Write64To(location, value.Length);
            this.WriteTo(location + 8, value);
        }
    }
}
