/*
 * Wraps a private List<byte> and exposes only appending, inserting, range removal, indexed reads
 * and array copies, so callers never get the list itself. GetRange and ToArray return new arrays,
 * and changing those arrays does not change the collection.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class ByteCollection
    {
        private List<byte> _List;

        public ByteCollection()
        {
            _List = new List<byte>();
        }

        public ByteCollection(byte[] buffer)
        {
            // The List constructor copies the array's elements, so later writes to buffer do not
            // reach this collection; a null buffer makes it throw.
            _List = new List<byte>(buffer);
        }

        public int Count
        {
            get { return _List.Count; }
        }

        public void Add(byte b)
        {
            _List.Add(b);
        }

        public void AddRange(byte[] buffer)
        {
            _List.AddRange(buffer);
        }

        public void AddRange(ByteCollection collection)
        {
            _List.AddRange(collection._List);
        }

        public void RemoveRange(int index, int count)
        {
            // Bounds follow List<byte>.RemoveRange: with Count 5, RemoveRange(3, 3) throws
            // ArgumentException, and a negative index or count throws ArgumentOutOfRangeException.
            _List.RemoveRange(index, count);
        }

        public void InsertRange(int index, byte[] buffer)
        {
            _List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, ByteCollection collection)
        {
            _List.InsertRange(index, collection._List);
        }

        public byte[] GetRange(int index, int count)
        {
            return _List.GetRange(index, count).ToArray();
        }

        public byte Get(int index)
        {
            return _List[index];
        }

        public byte[] ToArray()
        {
            return _List.ToArray();
        }
    }
}
