/*
 * String-keyed Dictionary of floats under its own name, adding no members.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class FloatMap : Dictionary<string, float>
    {
    }
}
