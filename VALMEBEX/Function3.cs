namespace VALMEBEX
{
    /// <summary>
    /// 参数委托
    /// </summary>
    /// <param name="p1">参数1</param>
    /// <param name="p2">参数2</param>
    /// <param name="p3">参数3</param>
    public delegate R Function3<T1, T2, T3, R>(T1 p1, T2 p2, T3 p3);
}
