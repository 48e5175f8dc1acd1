namespace VALMEBEX
{
    /// <summary>
    /// 无参数委托
    /// </summary>
    public delegate R EmptyFunction<R>();
}
