/*
 * Wraps a private List<int> with range add, insert and remove, indexed reads and array export.
 * Arrays handed out are fresh copies, so changing them leaves the collection intact.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class IntegerCollection
    {
        private List<int> _List;

        public IntegerCollection()
        {
            this._List = new List<int>();
        }

        public IntegerCollection(int[] buffer)
        {
            // The new list copies the buffer, so later edits to the array are not seen; a null
            // buffer throws.
            this._List = new List<int>(buffer);
        }

        public int Count
        {
            get
            {
                return this._List.Count;
            }
        }

        public void Add(int b)
        {
            this._List.Add(b);
        }

        public void AddRange(int[] buffer)
        {
            this._List.AddRange(buffer);
        }

        /// <summary>
        /// Appends whatever the other collection holds now, read through its private list.
        /// </summary>
        public void AddRange(IntegerCollection collection)
        {
            this._List.AddRange(collection._List);
        }

        /// <summary>
        /// List throws when index or count fall outside its bounds.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            this._List.RemoveRange(index, count);
        }

        public void InsertRange(int index, int[] buffer)
        {
            this._List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, IntegerCollection collection)
        {
            this._List.InsertRange(index, collection._List);
        }

        public int[] GetRange(int index, int count)
        {
            return this._List.GetRange(index, count).ToArray();
        }

        public int Get(int index)
        {
            return this._List[index];
        }

        public int[] ToArray()
        {
            return this._List.ToArray();
        }
    }
}
