/*
 * String-keyed Dictionary of longs under its own name, adding no members.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class LongMap : Dictionary<string, long>
    {
    }
}
