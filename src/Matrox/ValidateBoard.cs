/*
 * Decides whether the board is in test mode by running shell commands through the injected
 * CommandDelegate. Initialize, which the constructor calls, checks whether the main partition is
 * writable and whether the ttyS0 serial console service is enabled, and caches both flags.
 * IsMeOSInTestMode ORs the two flags into testMode. PrintInfo only prints cached values, so it
 * shows testMode as false until IsMeOSInTestMode has run.
 */
using System;
using System.Collections.Generic;

namespace Matrox
{
    public class ValidateBoard
    {
        private bool testMode;
        private bool enabledPort;
        private bool PartitionOpenWrite;

        private CommandDelegate commandDelegate;

        public ValidateBoard(CommandDelegate commandDelegate)
        {
            this.commandDelegate = commandDelegate;
            Initialize();
        }

        public void Initialize()
        {
            testMode = false;
            MainPartition();
            PortEnabled();
        }

        public bool IsMeOSInTestMode()
        {
            testMode = PartitionOpenWrite || enabledPort;
            return testMode;
        }

        public void PrintInfo()
        {
            Console.WriteLine("========================     ");
            Console.WriteLine("Main Partition Open: " + PartitionOpenWrite.ToString());
            Console.WriteLine("Enabled_Port: " + enabledPort.ToString());
            Console.WriteLine("Meos in Test Mode: " + testMode.ToString());
            Console.WriteLine("========================     ");
        }

        private bool MainPartition()
        {
            PartitionOpenWrite = false;
            // Only the first mount line is inspected. If it names mmcblk0p3 or mmcblk0p1, that
            // device picks the check; any other device leaves the flag false.
            var commandResults = GetInfoCommand("mount | head -n 1 ");

            if (commandResults[0].Contains("/dev/mmcblk0p3"))
            {
                // This is a substring test on the whole mount line, so any occurrence of "rw" sets
                // the flag.
                PartitionOpenWrite = commandResults[0].Contains("rw");
            }
            else if (commandResults[0].Contains("/dev/mmcblk0p1"))
            {
                // The third space-separated field of a mount line is its mount point, so this
                // returns where mmcblk0p3 is mounted, or no lines when it is not mounted.
                commandResults = GetInfoCommand("mount | grep /dev/mmcblk0p3 | cut -d ' ' -f3");
                if (commandResults.Count > 0)
                {
                    var fstabLoc = GetInfoCommand("ls -lrt " + commandResults[0] + "/etc/fstab");
                    // True when the listing contains /etc/fstab.rw, as it does in the arrow target
                    // ls -l prints for a symbolic link.
                    PartitionOpenWrite = fstabLoc[0].Contains("/etc/fstab.rw");
                }
                else
                {
                    // When the partition is not mounted, it is mounted at a temporary directory
                    // and its fstab is listed. The unmount and directory removal run only after
                    // the result has been read.
                    commandResults = GetInfoCommand("mkdir /tmp/mmcblk0p3 ; mount /dev/mmcblk0p3 /tmp/mmcblk0p3 ; ls -lrt /tmp/mmcblk0p3/etc/fstab ");
                    PartitionOpenWrite = commandResults[0].Contains("/etc/fstab.rw");
                    GetInfoCommand("umount /tmp/mmcblk0p3/ ; rm -rf /tmp/mmcblk0p3/ ");
                }
            }

            return PartitionOpenWrite;
        }

        private bool PortEnabled()
        {
            enabledPort = false;
            var statusLines = GetInfoCommand("systemctl status serial-getty@ttyS0.service | cat ");
            foreach (var s in statusLines)
            {
                // Matches the unit-file state inside the parentheses of the Loaded line; the
                // vendor preset entry ends in a parenthesis, not a semicolon.
                if (s.Contains("enabled;"))
                {
                    enabledPort = true;
                }
            }

            return enabledPort;
        }

        private List<String> GetInfoCommand(String command)
        {
            List<string> result;
            List<string> commands = new List<string>();
            commands.Add(command);
            // Wraps the single command in a one-element list, as RunCommands expects, and returns
            // the output lines it sets.
            commandDelegate.RunCommands(commands, out result);
            return result;
        }
    }
}
