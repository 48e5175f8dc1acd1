/*
 * Classifies string construction; Text and String alias Single and Double values.
 */
namespace VALMEBEX
{
    using System;

    /// <summary>
    /// 字符串构造分类
    /// </summary>
    internal enum StringType
    {
        None = 1,
        Single = 2,
        Double = 3,
        Text = Single,
        String = Double
    }
}
