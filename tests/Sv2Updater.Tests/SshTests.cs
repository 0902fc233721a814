using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Matrox;
using Matrox.Ssh;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// The SSH path of legacy devices, where no device is needed: no SSH server is contacted, and
    /// the device's shell is played by answers given here.
    /// </summary>
    public class SshTests
    {
        private const string NoDevice = "sv2-no-device.invalid";

        /// <summary>
        /// A device shell: each command is recorded and answered through the given function.
        /// </summary>
        private sealed class Shell
        {
            public readonly List<string> Commands = new List<string>();
            private readonly Func<string, IEnumerable<string>> answer;

            public Shell(Func<string, IEnumerable<string>> answer)
            {
                this.answer = answer;
            }

            public int RunCommands(IEnumerable<string> commands, out List<string> response)
            {
                response = new List<string>();
                foreach (string command in commands)
                {
                    Commands.Add(command);
                    response.AddRange(answer(command));
                }
                return 0;
            }
        }

        /// <summary>
        /// The lines of hexdump's default format for the data: an offset and eight 16-bit
        /// little-endian words a line, a line equal to the one before given as "*" unless verbose,
        /// then the final offset.
        /// </summary>
        private static IEnumerable<string> Hexdump(byte[] data, bool verbose)
        {
            string previous = null;
            bool starred = false;
            for (int offset = 0; offset < data.Length; offset += 16)
            {
                string words = string.Empty;
                for (int i = offset; i < offset + 16; i += 2)
                {
                    words += " " + (data[i] | data[i + 1] << 8).ToString("x4");
                }
                if (!verbose && words == previous)
                {
                    if (!starred)
                    {
                        yield return "*";
                    }
                    starred = true;
                    continue;
                }
                previous = words;
                starred = false;
                yield return offset.ToString("x7") + words;
            }
            yield return data.Length.ToString("x7");
        }

        /// <summary>
        /// A device found at an address that never resolves, whose firmware runs its commands in
        /// the shell.
        /// </summary>
        private static MatroxSv2NetworkDevice Device(Shell shell)
        {
            MatroxSv2NetworkDevice device = new MatroxSv2NetworkDevice(NoDevice, null, Path.GetTempPath(), "127.0.0.1", "SN0042", null, "root", "password");
            device.Firmware = new MatroxSv2Firmware(shell.RunCommands, (percent, message) => { }, "/tmp/firmwareupdate/", null);
            device.Firmware.ProductInformation = new ProductInformation { SerialNumber = "SN0042" };
            return device;
        }

        /// <summary>
        /// A host that cannot be reached (a name that never resolves) gives NoConnection, so that
        /// detection can go on to the next kind of device.
        /// </summary>
        [Fact]
        public void RunCommandsOnAHostThatCannotBeReachedGivesNoConnection()
        {
            SshCommunication ssh = new SshCommunication(NoDevice, "root", "password");

            Assert.Equal(SshConnectionResult.NoConnection, ssh.RunCommands(new[] { "true" }, out List<string> response, 1000));
        }

        /// <summary>
        /// A copy to a host that cannot be reached ends after its tries, as a failure.
        /// </summary>
        [Fact]
        public void CopyingAFileToAHostThatCannotBeReachedEndsAsAFailure()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "firmware");
            try
            {
                SshCommunication ssh = new SshCommunication(NoDevice, "root", "password");
                SshConnectionResult result = SshConnectionResult.NotAttempted;
                Task copy = Task.Run(() => result = ssh.CopyFile(file, "/tmp/firmwareupdate/firmware.bin"));

                Assert.True(copy.Wait(TimeSpan.FromSeconds(60)), "The copy did not end.");
                Assert.Equal(SshConnectionResult.ConnectionLost, result);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The EDID read from a legacy device is whole, also where its later lines repeat (a
        /// single-block EDID padded with 0xFF).
        /// </summary>
        [Fact]
        public void TheEdidOfALegacyDeviceIsReadWholeWhenItsLinesRepeat()
        {
            byte[] edid = Enumerable.Range(0, 256).Select(i => (byte)(i < 128 ? i * 7 : 0xFF)).ToArray();
            Shell shell = new Shell(command =>
                command.StartsWith("hexdump -s 8176") ? new[] { "0001ff0 0000 0000 0000 0000 0000 0000 0000 0000", "0" } :
                command.StartsWith("hexdump") ? Hexdump(edid, command.Contains(" -v ")) :
                command == "echo $?" ? new[] { "0" } : new string[0]);
            MatroxGarvevikLegacyFirmware firmware = new MatroxGarvevikLegacyFirmware(shell.RunCommands, (percent, message) => { }, "/tmp/firmwareupdate/", null);

            Assert.Equal(edid, firmware.GetEdid());
        }

        /// <summary>
        /// A configuration reset on a legacy device running from its maintenance partition erases
        /// nothing when the standard partition, which holds the defaults, cannot be mounted.
        /// </summary>
        [Fact]
        public void AConfigurationResetErasesNothingWhenTheStandardPartitionCannotBeMounted()
        {
            Shell shell = new Shell(command =>
                command.StartsWith("mount | grep") ? new[] { "1" } :
                command.StartsWith("cat /proc/cmdline") ? new[] { "console=ttyO2 root=ubi0:updatefs rootfstype=ubifs", "0" } :
                command.EndsWith("echo $?") ? new[] { "0" } : new string[0]);
            MatroxGarvevikLegacyFirmware firmware = new MatroxGarvevikLegacyFirmware(shell.RunCommands, (percent, message) => { }, "/tmp/firmwareupdate/", null);
            typeof(MatroxSv2Firmware).GetProperty("ResetConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(firmware, true);

            firmware.SetNextBoot(false, false, null);

            Assert.DoesNotContain(shell.Commands, command => command.Contains("flash_erase") || command.Contains("ubiformat"));
        }

        /// <summary>
        /// When the FTP server of a device does not answer, its files go over SCP.
        /// </summary>
        [Fact]
        public void ADeviceWhoseFtpServerDoesNotAnswerIsLeftWithoutFtp()
        {
            MatroxSv2NetworkDevice device = Device(new Shell(command => command.EndsWith("echo $?") ? new[] { "0" } : new string[0]));

            Assert.False(device.CheckFtpSupport());
            Assert.Null(device.FtpCommunication);
        }

        /// <summary>
        /// With the backup flag, detection fetches the device's backups also when it has no FTP.
        /// </summary>
        [Fact]
        public void DetectionWithTheBackupFlagOnADeviceWithoutFtpGoesOn()
        {
            MatroxSv2NetworkDevice device = Device(new Shell(command =>
                command.StartsWith("ls -1 /tmp/firmwareupdate/") ? new[] { "/tmp/firmwareupdate/SN0042-READ_WRITE_FILE_SYSTEM.tar.gz", "0" } :
                command.EndsWith("echo $?") ? new[] { "0" } : new string[0]));
            device.Firmware.CanUpdateResultCached = true;

            Assert.Null(Record.Exception(() => device.CanUpdate(new MatroxSv2FirmwareComponents.UpdatePackageContents(), UpdateParameters.BackupDuringDetection)));
        }
    }
}
