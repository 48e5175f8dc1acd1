/*
 * A Dictionary from string keys to bool values that adds nothing of its own.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class BooleanMap : Dictionary<string, bool>
    {
        public BooleanMap()
        { }
    }
}
