namespace VALMEBEX
{
    /// <summary>
    /// 参数委托
    /// </summary>
    public delegate R SingleFunction<T, R>(T p);
}
