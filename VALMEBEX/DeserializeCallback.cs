namespace VALMEBEX
{
    /// <summary>
    /// 反序列化回调
    /// </summary>
    /// <param name="target">目标对象</param>
    /// <param name="key">属性名</param>
    /// <param name="valueJson">仍为JSON编码的属性值</param>
    public delegate void DeserializeCallback<T>(T target, string key, string valueJson);
}
