namespace Imps.Client.IMCore
{
    /// <summary>
    /// 通讯录下载进度通知。
    /// </summary>
    public delegate void OnDownLoadAddressBookNotify(object sender, AddressBookArgs args);
}
