/*
 * Static helpers for byte-level work: casts and bit shifts, byte-array comparison, slicing,
 * copying and filling, and conversion between bytes and hex or binary text. The network methods
 * turn numbers into byte arrays and back. Integer widths delegate to Binary with its flag false,
 * while float and double go through BitConverter and then reverse the bytes. Decoders read from a
 * start index in the caller's array, and SubArray always returns a new array.
 */
using System;
using System.Text;

namespace VALMEBEX
{
    public class BitAssistant
    {
        public static bool IsLittleEndian()
        {
            return BitConverter.IsLittleEndian;
        }

        /// <summary>
        /// Keeps only the low 8 bits in the default unchecked context, so 300 becomes 44 and -1
        /// becomes 255.
        /// </summary>
        public static byte CastByte(int value)
        {
            return (byte)value;
        }

        /// <summary>
        /// Zero-extends, here and in CastLong, so every byte maps to 0..255 and never to a negative
        /// number.
        /// </summary>
        public static int CastInteger(byte value)
        {
            return value;
        }

        public static long CastLong(byte value)
        {
            return value;
        }

        /// <summary>
        /// The shift runs on the byte promoted to int, and the cast drops the bits above bit 7, so
        /// LeftShift(0x81, 1) is 0x02; counts from 8 to 31 yield 0.
        /// </summary>
        public static byte LeftShift(byte value, int count)
        {
            return (byte)(value << count);
        }

        /// <summary>
        /// Bits above bit 15 are dropped and the sign can flip: 0x4000 shifted by 1 becomes 0x8000,
        /// which is -32768.
        /// </summary>
        public static short LeftShiftShort(short value, int count)
        {
            return (short)(value << count);
        }

        /// <summary>
        /// The language masks the shift count to its low 5 bits here and to 6 bits for long, so
        /// shifting an int by 33 shifts it by 1.
        /// </summary>
        public static int LeftShiftInteger(int value, int count)
        {
            return value << count;
        }

        public static long LeftShiftLong(long value, int count)
        {
            return value << count;
        }

        /// <summary>
        /// Bytes are unsigned, so this shift already fills with zeros.
        /// </summary>
        public static byte RightShift(byte value, int count)
        {
            return (byte)(value >> count);
        }

        /// <summary>
        /// Casting to ushort first makes the shift logical rather than arithmetic: -2 (0xFFFE)
        /// shifted by 1 gives 0x7FFF, 32767, not -1.
        /// </summary>
        public static short RightShiftShort(short value, int count)
        {
            return (short)((ushort)value >> count);
        }

        /// <summary>
        /// Logical shift through uint: -8 shifted by 1 gives 0x7FFFFFFC (2147483644), where an int
        /// &gt;&gt; would give -4.
        /// </summary>
        public static int RightShiftInteger(int value, int count)
        {
            return (int)((uint)value >> count);
        }

        /// <summary>
        /// Same logical shift through ulong, so the sign bit is never copied downward.
        /// </summary>
        public static long RightShiftLong(long value, int count)
        {
            return (long)((ulong)value >> count);
        }

        /// <summary>
        /// Two null arrays count as equal and one null as unequal; otherwise the lengths must match
        /// and the scan stops at the first differing byte.
        /// </summary>
        public static bool SequencesAreEqual(byte[] array1, byte[] array2)
        {
            if (array1 == null && array2 == null)
            {
                return true;
            }

            if (array1 == null || array2 == null)
            {
                return false;
            }

            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int i = 0; i < array1.Length; i++)
            {
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares length bytes starting at each offset. It returns false when either range would
        /// run past the end of its array, and true for a length of 0 with two non-null arrays. Two
        /// nulls are equal whatever the offsets.
        /// </summary>
        public static bool SequencesAreEqual(byte[] array1, int offset1, byte[] array2, int offset2, int length)
        {
            if (array1 == null && array2 == null)
            {
                return true;
            }

            if (array1 == null || array2 == null)
            {
                return false;
            }

            if (array1.Length < offset1 + length || array2.Length < offset2 + length)
            {
                return false;
            }

            for (int i = 0; i < length; i++)
            {
                if (array1[offset1 + i] != array2[offset2 + i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same null and length rules as SequencesAreEqual, but once the lengths match the loop
        /// visits every byte and only records a mismatch in result instead of returning early.
        /// </summary>
        public static bool SequencesAreEqualConstantTime(byte[] array1, byte[] array2)
        {
            if (array1 == null && array2 == null)
            {
                return true;
            }

            if (array1 == null || array2 == null)
            {
                return false;
            }

            if (array1.Length != array2.Length)
            {
                return false;
            }

            bool result = true;

            for (int i = 0; i < array1.Length; i++)
            {
                if (array1[i] != array2[i])
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Range form of the above: the null and range checks still return early, then all length
        /// bytes are compared without a break.
        /// </summary>
        public static bool SequencesAreEqualConstantTime(byte[] array1, int offset1, byte[] array2, int offset2, int length)
        {
            if (array1 == null && array2 == null)
            {
                return true;
            }

            if (array1 == null || array2 == null)
            {
                return false;
            }

            if (array1.Length < offset1 + length || array2.Length < offset2 + length)
            {
                return false;
            }

            bool result = true;

            for (int i = 0; i < length; i++)
            {
                if (array1[offset1 + i] != array2[offset2 + i])
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies from offset to the end; an offset equal to the array length gives an empty array.
        /// </summary>
        public static byte[] SubArray(byte[] array, int offset)
        {
            return BitAssistant.SubArray(array, offset, array.Length - offset);
        }

        /// <summary>
        /// Always allocates, so changes to the result never touch the source; Buffer.BlockCopy
        /// throws if offset + count exceeds the source length.
        /// </summary>
        public static byte[] SubArray(byte[] array, int offset, int count)
        {
            byte[] value = new byte[count];
            BitAssistant.Copy(array, offset, value, 0, count);
            return value;
        }

        public static void Reverse(byte[] array)
        {
            Array.Reverse(array);
        }

        public static void Copy(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
        {
            Buffer.BlockCopy(source, sourceIndex, destination, destinationIndex, length);
        }

        public static void CopyFloats(float[] source, int sourceIndex, float[] destination, int destinationIndex, int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        /// <summary>
        /// A zero value goes through Array.Clear; any other value is written one element at a time
        /// over index..index+length-1.
        /// </summary>
        public static void Set(byte[] array, int index, int length, byte value)
        {
            if (value == 0)
            {
                Array.Clear(array, index, length);
            }
            else
            {
                for (int i = index; i < index + length; i++)
                {
                    array[i] = value;
                }
            }
        }

        public static string GetHexString(byte[] array)
        {
            return GetHexString(array, 0, array.Length);
        }

        /// <summary>
        /// Emits two lowercase hex digits per byte, so {0x0A, 0xFF} becomes "0aff"; the builder is
        /// pre-sized to exactly that length.
        /// </summary>
        public static string GetHexString(byte[] array, int offset, int length)
        {
            StringBuilder sb = new StringBuilder(length * 2);

            for (int i = offset; i < offset + length; i++)
            {
                sb.Append(array[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Inverse of GetHexString, taking either letter case: "0aff" gives {0x0A, 0xFF}. An
        /// odd-length string returns an empty array rather than throwing, while a non-hex pair
        /// makes Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] GetHexBytes(string s)
        {
            if (s.Length % 2 == 0)
            {
                byte[] buffer = new byte[s.Length / 2];
                int count = 0;
                int index = 0;

                while (count < buffer.Length)
                {
                    buffer[count] = Convert.ToByte(s.Substring(index, 2), 16);
                    count++;
                    index += 2;
                }

                return buffer;
            }

            return new byte[0];
        }

        public static string GetBinaryString(byte[] array)
        {
            return GetBinaryString(array, 0, array.Length);
        }

        /// <summary>
        /// Each byte becomes exactly eight characters, most significant bit first, zero-padded on
        /// the left: 5 gives "00000101".
        /// </summary>
        public static string GetBinaryString(byte[] array, int offset, int length)
        {
            StringBuilder sb = new StringBuilder(length * 8);

            for (int i = offset; i < offset + length; i++)
            {
                sb.Append(Convert.ToString(array[i], 2).PadLeft(8, '0'));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads eight characters per byte; a length not divisible by 8 returns an empty array, and
        /// characters other than 0 and 1 make Convert.ToByte throw.
        /// </summary>
        public static byte[] GetBinaryBytes(string s)
        {
            if (s.Length % 8 == 0)
            {
                byte[] buffer = new byte[s.Length / 8];
                int count = 0;
                int index = 0;

                while (count < buffer.Length)
                {
                    buffer[count] = Convert.ToByte(s.Substring(index, 8), 2);
                    count++;
                    index += 8;
                }

                return buffer;
            }

            return new byte[0];
        }

        /// <summary>
        /// BitConverter yields host byte order and the reversal is unconditional, so on a
        /// little-endian host the result starts with the most significant byte: 1.0f gives 3F 80 00
        /// 00 there.
        /// </summary>
        public static byte[] GetFloatBytesNetwork(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            BitAssistant.Reverse(bytes);
            return bytes;
        }

        public static byte[] GetDoubleBytesNetwork(double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            BitAssistant.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// The integer encoders pass false to Binary, the same argument FileStream passes when its
        /// LittleEndian property is off.
        /// </summary>
        public static byte[] GetShortBytesNetwork(short value)
        {
            return Binary.ToBytes16(value, false);
        }

        public static byte[] GetShortBytesFromIntegerNetwork(int value)
        {
            return Binary.ToBytes16(value, false);
        }

        public static byte[] GetIntegerBytesNetwork(int value)
        {
            return Binary.ToBytes32(value, false);
        }

        public static byte[] GetIntegerBytesFromLongNetwork(long value)
        {
            return Binary.ToBytes32(value, false);
        }

        public static byte[] GetLongBytesNetwork(long value)
        {
            return Binary.ToBytes64(value, false);
        }

        /// <summary>
        /// SubArray copies the four bytes first, so reversing them leaves the caller's array
        /// untouched; fewer than four bytes after startIndex throws.
        /// </summary>
        public static float ToFloatNetwork(byte[] value, int startIndex)
        {
            byte[] bytes = BitAssistant.SubArray(value, startIndex, 4);
            Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        public static double ToDoubleNetwork(byte[] value, int startIndex)
        {
            byte[] bytes = BitAssistant.SubArray(value, startIndex, 8);
            Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        /// The cast keeps the low 16 bits of what Binary.FromBytes16 returns, whereas
        /// ToIntegerFromShortNetwork returns that value uncast; ToIntegerNetwork and
        /// ToLongFromIntegerNetwork differ in the same way for 32 bits.
        /// </summary>
        public static short ToShortNetwork(byte[] value, int startIndex)
        {
            return (short)Binary.FromBytes16(value, startIndex, false);
        }

        public static int ToIntegerFromShortNetwork(byte[] value, int startIndex)
        {
            return Binary.FromBytes16(value, startIndex, false);
        }

        public static int ToIntegerNetwork(byte[] value, int startIndex)
        {
            return (int)Binary.FromBytes32(value, startIndex, false);
        }

        public static long ToLongFromIntegerNetwork(byte[] value, int startIndex)
        {
            return Binary.FromBytes32(value, startIndex, false);
        }

        public static long ToLongNetwork(byte[] value, int startIndex)
        {
            return Binary.FromBytes64(value, startIndex, false);
        }
    }
}
