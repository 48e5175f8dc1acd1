/*
 * Lists internal JSON checker modes as fixed values from 1 to 5.
 */
namespace VALMEBEX
{
    using System;

    /// <summary>
    /// Json解析
    /// </summary>
    internal enum JsonCheckerMode
    {
        Array = 1,
        Done = 2,
        Key = 3,
        Object = 4,
        String = 5
    }
}
