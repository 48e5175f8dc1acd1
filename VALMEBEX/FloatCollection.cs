/*
 * Wraps a private List<float> with range add, insert and remove, indexed reads and array export.
 * Each array returned is a new copy, so editing it never changes the collection.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class FloatCollection
    {
        private List<float> _List;

        public FloatCollection()
        {
            this._List = new List<float>();
        }

        public FloatCollection(float[] buffer)
        {
            // Copies the buffer's elements into a new list, so the caller's array stays
            // independent; null throws.
            this._List = new List<float>(buffer);
        }

        public int Count
        {
            get
            {
                return this._List.Count;
            }
        }

        public void Add(float b)
        {
            this._List.Add(b);
        }

        public void AddRange(float[] buffer)
        {
            this._List.AddRange(buffer);
        }

        /// <summary>
        /// Appends the other collection's current elements by reading its private list directly.
        /// </summary>
        public void AddRange(FloatCollection collection)
        {
            this._List.AddRange(collection._List);
        }

        /// <summary>
        /// Out-of-range index or count values make List throw; nothing is clamped.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            this._List.RemoveRange(index, count);
        }

        public void InsertRange(int index, float[] buffer)
        {
            this._List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, FloatCollection collection)
        {
            this._List.InsertRange(index, collection._List);
        }

        public float[] GetRange(int index, int count)
        {
            return this._List.GetRange(index, count).ToArray();
        }

        public float Get(int index)
        {
            return this._List[index];
        }

        public float[] ToArray()
        {
            return this._List.ToArray();
        }
    }
}
