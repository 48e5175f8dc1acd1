/*
 * Wraps a private List<bool> and exposes only appending, inserting, range removal, indexed reads
 * and array copies, so callers never get the list itself. GetRange and ToArray return new arrays,
 * and changing those arrays does not change the collection.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class BooleanCollection
    {
        private List<bool> _List;

        public BooleanCollection()
        {
            _List = new List<bool>();
        }

        public BooleanCollection(bool[] buffer)
        {
            // The List constructor copies the array's elements, so later writes to buffer do not
            // reach this collection; a null buffer makes it throw.
            _List = new List<bool>(buffer);
        }

        public int Count
        {
            get { return _List.Count; }
        }

        public void Add(bool b)
        {
            _List.Add(b);
        }

        public void AddRange(bool[] buffer)
        {
            _List.AddRange(buffer);
        }

        public void AddRange(BooleanCollection collection)
        {
            _List.AddRange(collection._List);
        }

        public void RemoveRange(int index, int count)
        {
            // Bounds follow List<bool>.RemoveRange: with Count 5, RemoveRange(3, 3) throws
            // ArgumentException, and a negative index or count throws ArgumentOutOfRangeException.
            _List.RemoveRange(index, count);
        }

        public void InsertRange(int index, bool[] buffer)
        {
            _List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, BooleanCollection collection)
        {
            _List.InsertRange(index, collection._List);
        }

        public bool[] GetRange(int index, int count)
        {
            return _List.GetRange(index, count).ToArray();
        }

        public bool Get(int index)
        {
            return _List[index];
        }

        public bool[] ToArray()
        {
            return _List.ToArray();
        }
    }
}
