using System.IO;
using Xunit;

namespace Game.Tests
{
    public class HostTests : HostTest
    {
        [Fact]
        public void CommandsFileRunsToItsEnd()
        {
            var host = NewHost();
            host.Start();
            host.Run(new StringReader("wait 1\nscreen\nquit\nwait 5\n"));

            Assert.Equal(60, UnityEngine.Time.frameCount);
        }
    }
}
