namespace Imps.Client.IMCore
{
    /// <summary>
    /// 连接与登录阶段变化的处理。
    /// </summary>
    public delegate void RegistrationStageEventHandler(object sender, RegistrationStageEventArgs e);
}
