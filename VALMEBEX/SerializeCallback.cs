namespace VALMEBEX
{
    using System.Collections.Generic;

    /// <summary>
    /// 序列化回调
    /// </summary>
    /// <param name="source">源数据</param>
    /// <param name="jsonObject">序列化后的数据</param>
    public delegate void SerializeCallback<T>(T source, Dictionary<string, string> jsonObject);
}
