/*
 * A Dictionary from string keys to byte values that adds nothing of its own.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class ByteMap : Dictionary<string, byte>
    {
        public ByteMap()
        { }
    }
}
