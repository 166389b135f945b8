namespace Imps.Client.IMCore.CallbackManager
{
    /// <summary>
    /// 界面文件引用了这个命名空间，但不使用其中的类型。
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
