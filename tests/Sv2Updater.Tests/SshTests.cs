using System.Collections.Generic;
using Matrox.Ssh;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// The SSH path of legacy devices, where no device is needed: no SSH server is contacted.
    /// </summary>
    public class SshTests
    {
        /// <summary>
        /// A host that cannot be reached (a name that never resolves) gives NoConnection, so that
        /// detection can go on to the next kind of device.
        /// </summary>
        [Fact]
        public void RunCommandsOnAHostThatCannotBeReachedGivesNoConnection()
        {
            SshCommunication ssh = new SshCommunication("sv2-no-device.invalid", "root", "password");

            Assert.Equal(SshConnectionResult.NoConnection, ssh.RunCommands(new[] { "true" }, out List<string> response, 1000));
        }
    }
}
