// Stand-in for the AMS launcher library (a vendor's home screen for Windows Mobile): the data supplier object
// Fetion hands to it.
namespace Imps.Client.Mobile.CoreInterface
{
    /// <summary>
    /// What Fetion supplies to the AMS home screen (the AMS asks Fetion through its IM_AMSNotify* calls; the
    /// stand-in library asks nothing back).
    /// </summary>
    public class ImpsSupply
    {
    }
}
