namespace Imps.Client.IMCore
{
    /// <summary>
    /// 通讯录上传进度通知。
    /// </summary>
    public delegate void OnUploadAddressBookNotify(object sender, AddressBookArgs args);
}
