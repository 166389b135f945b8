/*
 * Open is an alias of Unknow, so both have value 0 and compare equal.
 */
namespace Imps.Client.Mobile.Sp.Refactoring
{
    public enum NewsInfoMenuType
    {
        Unknow,
        Open = Unknow,
        NewsInfoCatalog,
        NewsInfoTitle,
        NewsInfoContent
    }
}
