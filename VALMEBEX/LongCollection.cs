/*
 * Wraps a private List<long> with range add, insert and remove, indexed reads and array export.
 * Every returned array is a separate copy of the elements.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class LongCollection
    {
        private List<long> _List;

        public LongCollection()
        {
            this._List = new List<long>();
        }

        public LongCollection(long[] buffer)
        {
            // Copies the buffer into a new list, so the caller's array and the collection stay
            // independent; null throws.
            this._List = new List<long>(buffer);
        }

        public int Count
        {
            get
            {
                return this._List.Count;
            }
        }

        public void Add(long b)
        {
            this._List.Add(b);
        }

        public void AddRange(long[] buffer)
        {
            this._List.AddRange(buffer);
        }

        /// <summary>
        /// Reads the other instance's private list directly and appends its current contents.
        /// </summary>
        public void AddRange(LongCollection collection)
        {
            this._List.AddRange(collection._List);
        }

        /// <summary>
        /// List throws on any index or count outside the current elements.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            this._List.RemoveRange(index, count);
        }

        public void InsertRange(int index, long[] buffer)
        {
            this._List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, LongCollection collection)
        {
            this._List.InsertRange(index, collection._List);
        }

        public long[] GetRange(int index, int count)
        {
            return this._List.GetRange(index, count).ToArray();
        }

        public long Get(int index)
        {
            return this._List[index];
        }

        public long[] ToArray()
        {
            return this._List.ToArray();
        }
    }
}
