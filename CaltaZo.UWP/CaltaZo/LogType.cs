/*
 * Lists four log kinds, numbered 0 to 3 in declared order.
 */
using System;

namespace CaltaZo
{
    public enum LogType
    {
        Debug,
        Info,
        Error,
        Exception
    }
}
