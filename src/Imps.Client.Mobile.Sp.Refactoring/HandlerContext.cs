namespace Imps.Client.Mobile.Sp.Refactoring
{
}
