namespace Imps.Client.Mobile.Sp.Refactoring
{
    public enum NewsInfoMenuType
    {
        Unknow,
        NewsInfoCatalog,
        NewsInfoTitle,
        NewsInfoContent
    }
}
