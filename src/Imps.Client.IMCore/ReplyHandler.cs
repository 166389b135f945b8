namespace Imps.Client.IMCore
{
    /// <summary>
    /// 收到某个请求的应答时（在网络线程上）调用。
    /// </summary>
    public delegate void ReplyHandler(ServerLine reply);
}
