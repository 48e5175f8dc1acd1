/*
 * Wraps a private List<double> in a small growable-array API that adds, inserts and removes
 * ranges, reads by index and copies out to arrays. Every array it returns is a fresh copy, so
 * editing one leaves the collection unchanged.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class DoubleCollection
    {
        private List<double> _List;

        public DoubleCollection()
        {
            this._List = new List<double>();
        }

        /// <summary>
        /// The List constructor copies the buffer's elements, so later changes to the buffer do not
        /// show up here; a null buffer throws.
        /// </summary>
        public DoubleCollection(double[] buffer)
        {
            this._List = new List<double>(buffer);
        }

        public int Count
        {
            get
            {
                return this._List.Count;
            }
        }

        public void Add(double b)
        {
            this._List.Add(b);
        }

        public void AddRange(double[] buffer)
        {
            this._List.AddRange(buffer);
        }

        /// <summary>
        /// Reads the other instance's private list directly and appends its current elements.
        /// </summary>
        public void AddRange(DoubleCollection collection)
        {
            this._List.AddRange(collection._List);
        }

        /// <summary>
        /// An index or count outside the list makes List throw rather than clamp.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            this._List.RemoveRange(index, count);
        }

        public void InsertRange(int index, double[] buffer)
        {
            this._List.InsertRange(index, buffer);
        }

        public void InsertRange(int index, DoubleCollection collection)
        {
            this._List.InsertRange(index, collection._List);
        }

        public double[] GetRange(int index, int count)
        {
            return this._List.GetRange(index, count).ToArray();
        }

        public double Get(int index)
        {
            return this._List[index];
        }

        public double[] ToArray()
        {
            return this._List.ToArray();
        }
    }
}
