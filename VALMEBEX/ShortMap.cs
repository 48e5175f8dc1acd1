/*
 * String-keyed Dictionary of shorts under its own name, adding no members.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    public class ShortMap : Dictionary<string, short>
    {
    }
}
