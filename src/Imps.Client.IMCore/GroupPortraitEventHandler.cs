namespace Imps.Client.IMCore
{
    /// <summary>
    /// 群头像已取得（PGGroup.ThumbNail 已设置）。
    /// </summary>
    public delegate void GroupPortraitEventHandler(object sender, string groupUri);
}
