using System;

namespace VALMEBEX
{
    public class StringAssistant
    {
        public StringAssistant()
        {
        }

        /// <summary>
        /// Determine if a string is null or consists of only whitespace characters.
        /// </summary>
        /// <param name="s">The string to check.</param>
        /// <returns>True if the string is null or consists of only whitespace characters.</returns>
        public static bool IsNullOrWhiteSpace(string s)
        {
            // Trim is used so that null, "" and "  " all return true.
            return (s == null || string.IsNullOrEmpty(s.Trim()));
        }

        /// <summary>
        /// Extract a sub-array.
        /// This method replaces the native ActionScript 3 Array method slice().
        /// </summary>
        /// <param name="array">The array to extract from.</param>
        /// <param name="offset">The offset to begin extracting from.</param>
        /// <returns>The sub-array.</returns>
        public static string[] SubArray(string[] array, int offset)
        {
            // Takes everything from offset to the end. For example, offset 2 of a 5-element array
            // gives 3 elements.
            return (SubArray(array, offset, array.Length - offset));
        }

        /// <summary>
        /// Extract a sub-array starting at a specified offset with a certain length.
        /// This method replaces the native ActionScript 3 Array method slice().
        /// </summary>
        /// <param name="array">The array to extract from.</param>
        /// <param name="offset">The offset to begin extracting from.</param>
        /// <param name="count">The length of the subarray to extract.</param>
        /// <returns>The sub-array.</returns>
        public static string[] SubArray(string[] array, int offset, int count)
        {
            // There is no bounds clamping, so offset plus count must not exceed the array length.
            string[] subarray = new string[count];
            for (int i = 0; i < count; i ++)
            {
                subarray[i] = array[offset + i];
            }

            return (subarray);
        }
    }
}
