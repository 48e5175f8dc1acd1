/*
 * Wraps a private List<short> with range add, insert and remove, indexed reads and array export.
 * What it hands out are new arrays, so editing them never alters the stored values.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class ShortCollection
    {
        private List<short> _List;

        public ShortCollection()
        {
            this._List = new List<short>();
        }

        public ShortCollection(short[] buffer)
        {
            // Copies the buffer into a fresh list, so later changes to the array are not
            // reflected; a null buffer throws.
            this._List = new List<short>(buffer);
        }

        public int Count
        {
            get
            {
                return this._List.Count;
            }
        }

        public void Add(short b)
        {
            this._List.Add(b);
        }

        public void AddRange(short[] buffer)
        {
            this._List.AddRange(buffer);
        }

        /// <summary>
        /// Appends the other collection's current elements through direct access to its private
        /// list.
        /// </summary>
        public void AddRange(ShortCollection collection)
        {
            this._List.AddRange(collection._List);
        }

        /// <summary>
        /// Index and count must lie inside the list, or List throws.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            this._List.RemoveRange(index, count);
        }

        public void InsertRange(int index, short[] buffer)
        {
            this._List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, ShortCollection collection)
        {
            this._List.InsertRange(index, collection._List);
        }

        public short[] GetRange(int index, int count)
        {
            return this._List.GetRange(index, count).ToArray();
        }

        public short Get(int index)
        {
            return this._List[index];
        }

        public short[] ToArray()
        {
            return this._List.ToArray();
        }
    }
}
