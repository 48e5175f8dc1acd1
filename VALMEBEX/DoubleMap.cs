/*
 * String-keyed Dictionary of doubles under its own name, adding no members.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class DoubleMap : Dictionary<string, double>
    {
    }
}
