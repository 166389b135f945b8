/*
 * Lists call-record filters: called, unAccepted and accepted take 0 to 2, and all takes 3.
 */
namespace Imps.Client.Mobile.Sp.History
{
    public enum CalledType
    {
        all = 3,
        called = 0,
        unAccepted = 1,
        accepted = 2
    }
}
