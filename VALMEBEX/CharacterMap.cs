/*
 * A Dictionary from string keys to char values that adds nothing of its own.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class CharacterMap : Dictionary<string, char>
    {
        public CharacterMap()
        { }
    }
}
