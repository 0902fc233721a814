using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// RunCommand, the delegate that runs the updater's commands in a local /bin/bash (on a device,
    /// for the local updater). Only harmless commands are run here.
    /// </summary>
    public class RunCommandTests
    {
        /// <summary>
        /// Commands that write more to standard error than a pipe holds still end, and what they
        /// write there is given back with their output.
        /// </summary>
        [Fact]
        public void CommandsThatWriteMuchToStandardErrorEndAndTheirErrorOutputIsGivenBack()
        {
            List<string> response = null;
            Task run = Task.Run(() => new RunCommand().RunCommands(new[] { "echo 'no such file' >&2", "head -c 200000 /dev/zero >&2", "echo >&2", "echo $?" }, out response));

            Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "The commands did not end.");
            Assert.Contains("no such file", response);
            Assert.Equal("0", response[response.Count - 1]);
        }
    }
}
