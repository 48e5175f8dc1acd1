/*
 * String-keyed Dictionary of ints under its own name, adding no members.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class IntegerMap : Dictionary<string, int>
    {
    }
}
