/*
 * Each test opens a Session, sends MessageReceiver lines as the host would, and reads the host
 * calls that come back from the session's activity log.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    // The start: the host gets unityReady after scenes 1 and 2 load, and MessageReceiver answers the
    // orientation and session messages.
    public class StartTests
    {
        [Fact]
        public void ReadyThenOrientationMessagesComeBack()
        {
            using (var s = new Session())
            {
                Assert.NotNull(UnityEngine.GameObject.Find("NUI"));
                Assert.NotNull(UnityEngine.GameObject.Find("VRManager"));
                s.Send("MessageReceiver Landscape");
                Assert.True(s.WaitFor("unityLandscape"));
                s.Send("MessageReceiver Portrait");
                Assert.True(s.WaitFor("unityProtrait"));
            }
        }

        [Fact]
        public void CloseRemoteSendsItsStateAndRejectsText()
        {
            using (var s = new Session())
            {
                // A state that is not a number sends nothing back. Five frames give the message
                // time to be handled before the log is checked.
                s.Send("MessageReceiver CloseRemote x");
                s.Frames(5);
                Assert.DoesNotContain(s.activity.calls, c => c.StartsWith("unityCloseRemote"));
                s.Send("MessageReceiver CloseRemote 0");
                Assert.True(s.WaitFor("unityCloseRemote"));
                // The reply carries the state as sent, so "0" comes back as "unityCloseRemote 0".
                Assert.Equal("unityCloseRemote 0", s.activity.calls.Last());
            }
        }
    }
}
