namespace VALMEBEX
{
    /// <summary>
    /// 单参数委托
    /// </summary>
    public delegate void SingleAction<T>(T p);
}
