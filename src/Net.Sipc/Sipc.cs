namespace Net.Sipc
{
    /// <summary>
    /// 旧 SIP-C 协议层的命名空间（界面只引用它，不使用其中的类型）。
    /// </summary>
    internal static class Sipc
    {
    }
}
