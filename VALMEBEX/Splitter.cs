using System;
using System.Collections.Generic;

namespace VALMEBEX
{
    /// <summary>
    /// A C# split algorithm that is compatible with ActionScript 3.
    /// </summary>
    public class Splitter
    {
        public Splitter()
        {
        }

        /// <summary>
        /// Split string based on a delimiter.
        /// </summary>
        /// <param name="str">The string to split.</param>
        /// <param name="delimiter">The delimiter to split on.</param>
        /// <returns>The string's components based on the delimiter.</returns>
        public static string[] Split(string str, string delimiter)
        {
            // Null input is rejected rather than treated as empty, so callers must check before
            // splitting.
            if (str == null)
            {
                throw (new Exception("str cannot be null."));
            }

            if (delimiter == null)
            {
                throw (new Exception("delimiter cannot be null."));
            }

            // An empty delimiter returns the whole string as a single token instead of splitting
            // per character.
            if (delimiter.Length == 0)
            {
                return(new string[] { str });
            }

            int tokenIndexStart = 0;
            int delimeterIndex = 0;

            List<string> tokens = new List<string>();

            for (int i = 0; i < str.Length; i ++)
            {
                char strChar = str[i];
                char delimChar = delimiter[delimeterIndex];

                if (strChar == delimChar)
                {
                    if (delimeterIndex == delimiter.Length - 1)
                    {
                        // The token ends where the delimiter began, which is i minus the matched
                        // length less one.
                        tokens.Add(str.Substring(tokenIndexStart, (i - delimeterIndex) - tokenIndexStart));
                        tokenIndexStart = i + 1;
                        delimeterIndex = 0;
                    }
                    else
                    {
                        delimeterIndex ++;
                    }
                }
                else
                {
                    // Rescan from one past where the partial match began, so "xaaby" split on
                    // "ab" still finds the "ab".
                    i -= delimeterIndex;
                    delimeterIndex = 0;
                }
            }

            // The trailing token is always added. For example, "a,,b," split on "," gives "a", "",
            // "b" and "". An empty input gives one empty token.
            tokens.Add(str.Substring(tokenIndexStart));

            return(tokens.ToArray());
        }
    }
}
