/*
 * Wraps a private List<char> and exposes only appending, inserting, range removal, indexed reads
 * and array copies, so callers never get the list itself. GetRange and ToArray return new arrays,
 * and changing those arrays does not change the collection.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class CharacterCollection
    {
        private List<char> _List;

        public CharacterCollection()
        {
            _List = new List<char>();
        }

        public CharacterCollection(char[] buffer)
        {
            // The List constructor copies the array's elements, so later writes to buffer do not
            // reach this collection; a null buffer makes it throw.
            _List = new List<char>(buffer);
        }

        public int Count
        {
            get { return _List.Count; }
        }

        public void Add(char b)
        {
            _List.Add(b);
        }

        public void AddRange(char[] buffer)
        {
            _List.AddRange(buffer);
        }

        public void AddRange(CharacterCollection collection)
        {
            _List.AddRange(collection._List);
        }

        public void RemoveRange(int index, int count)
        {
            // Bounds follow List<char>.RemoveRange: with Count 5, RemoveRange(3, 3) throws
            // ArgumentException, and a negative index or count throws ArgumentOutOfRangeException.
            _List.RemoveRange(index, count);
        }

        public void InsertRange(int index, char[] buffer)
        {
            _List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, CharacterCollection collection)
        {
            _List.InsertRange(index, collection._List);
        }

        public char[] GetRange(int index, int count)
        {
            return _List.GetRange(index, count).ToArray();
        }

        public char Get(int index)
        {
            return _List[index];
        }

        public char[] ToArray()
        {
            return _List.ToArray();
        }
    }
}
