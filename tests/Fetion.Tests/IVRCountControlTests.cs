using Imps.Client.Mobile.Sp.Refactoring;
using Xunit;

namespace Fetion.Tests
{
    public class IVRCountControlTests
    {
        [Fact]
        public void AtMostThreeVoiceInvitesAMinute()
        {
            IVRCountControl control = IVRCountControl.GetIVRCountingInstance();
            Assert.False(control.IsExcessIVRCount());
            Assert.False(control.IsExcessIVRCount());
            Assert.False(control.IsExcessIVRCount());
            Assert.True(control.IsExcessIVRCount());
        }
    }
}
