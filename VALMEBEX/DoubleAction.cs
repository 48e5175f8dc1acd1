namespace VALMEBEX
{
    /// <summary>
    /// 双参数委托
    /// </summary>
    public delegate void DoubleAction<T1, T2>(T1 p1, T2 p2);
}
