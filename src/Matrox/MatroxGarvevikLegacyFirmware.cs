/*
 * Drives a legacy Garvevik unit by building shell command lists, sending them through the base
 * class's RunCommand and RunCommands, and parsing the text that comes back. Partitions are named
 * by UBI volume label, mapped to MTD numbers, mounted on demand and recorded in the shared
 * UpdaterMounts set under UpdaterMountsLocker. Two I2C EEPROMs are used. The one at 1-0050 has a
 * flag word at offset 8176, which IsPassThroughEnabled reads and SetNextBoot zeroes. The one at
 * 1-0051 is read and written as the EDID only while AccessEdidEeprom drives GPIO 16 high. Most
 * command lists end with echo $?, so the last response line holds the exit status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using Utilities;

namespace Matrox
{
	public class MatroxGarvevikLegacyFirmware : MatroxSv2Firmware
	{
		/// <summary>
		/// GetEdid hexdumps this same path as a literal string, so the two must be changed
		/// together.
		/// </summary>
		private const string PassThroughBackupEdidFile = "/rw/Saved-EDID-EEPROM.bin";
		/// <summary>
		/// GetMtdFromPartitionName maps these labels to MTD numbers: maintenance to 4, standard to
		/// 7 and read-write to 6.
		/// </summary>
		private const string StandardFileSystemLabel = "maevexfs";
		private const string MaintenanceFileSystemLabel = "updatefs";
		private const string ReadWriteFileSystemLabel = "rwfs";

		public MatroxGarvevikLegacyFirmware(RunCommands commandDelegate, UpdateDelegate updateDelegate, string sourceFolder, ResourceManager resources, CopyFilesDelegate copyFilesDelegate = null) : base(commandDelegate, updateDelegate, sourceFolder, resources, copyFilesDelegate, null)
		{
		}

		public string LocalSourceFolder { get; set; }

		public bool IsWebServiceRunning()
		{
			var isRunning = false;
			List<string> response = null;

			RunCommand("ps | grep 'Garvevik.' | grep '.WebServiceHost'", out response);
			foreach (var line in response)
			{
				// Only a line naming the mono-hosted Garvevik executable counts, so the grep
				// command's own line in the ps output does not.
				if (line.Contains("/usr/bin/mono /usr/local/Garvevik/Garvevik."))
				{
					isRunning = true;
					break;
				}
			}

			return isRunning;
		}

		/// <summary>
		/// Returns the current mount folder of the labelled partition, or an empty string if it is
		/// still unmounted after numberOfAttempts tries. Any partition this call mounted, or
		/// remounted read-write, is added to UpdaterMounts.
		/// </summary>
		public override string MountPartition(string devicePath, bool requireWriteAccess, int numberOfAttempts = 3, string preferredMountFolder = null)
		{
			string mountFolder = string.Empty;
			bool weMountedSomething = false;
			// A label not in the switch yields MTD 0.
			var mtd = GetMtdFromPartitionName(devicePath);

			if (preferredMountFolder == null)
			{
				preferredMountFolder = "/tmp/mount/" + devicePath;
			}

			// The mount path is re-read before each attempt. After a successful mount, the next
			// check stores the folder and ends the loop; if all 3 default attempts fail, the empty
			// string is returned.
			while (string.Empty == (mountFolder = GetPartitionMountPath(devicePath)) && numberOfAttempts > 0)
			{
				weMountedSomething = true;
				numberOfAttempts--;
				List<string> response;
				List<string> commands = new List<string>();
				commands.Add("mkdir -p /tmp/mount >& /dev/null");
				// The forced umount and ubidetach clear any earlier state so that ubiattach starts
				// fresh; their errors are discarded.
				commands.Add("umount -f " + preferredMountFolder + " >& /dev/null");
				commands.Add("mkdir -p " + preferredMountFolder + " >& /dev/null");
				commands.Add("/usr/sbin/ubidetach -m " + mtd.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + " >& /dev/null");
				commands.Add("/usr/sbin/ubiattach /dev/ubi_ctrl -m " + mtd.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
				commands.Add("echo $?");
				RunCommands(commands, out response);

				int ubiDeviceId = -1;
				// The scan starts at Count-2 to skip the exit-status line from echo $?.
				for (int inner = response.Count - 2; inner >= 0; inner--)
				{
					if (response[inner].StartsWith("UBI device number", StringComparison.OrdinalIgnoreCase))
					{
						// "UBI device number " is 18 characters long, so Substring(18, 1) reads
						// one digit character as the device id.
						ubiDeviceId = Convert.ToInt32(response[inner].Substring(18, 1), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						break;
					}
				}
				if (ubiDeviceId > -1)
				{
					var optionString = string.Empty;
					if (!requireWriteAccess)
					{
						optionString = " -o ro";
					}

					// MTD 4, the maintenance label, adds zlib compression. A read-only mount gets
					// " -o ro,compr=zlib".
					if (mtd == 4)
					{
						if (string.IsNullOrWhiteSpace(optionString))
						{
							optionString = " -o compr=zlib";
						}
						else
						{
							optionString += ",compr=zlib";
						}
					}

					RunCommand("/bin/mount " + optionString + " -t ubifs ubi" + ubiDeviceId.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + ":" + devicePath + " " + preferredMountFolder);
				}

				Thread.Sleep(100);	// Don't spam
			}

			// Remounts read-write only when the partition was already mounted before this call and
			// lacks write access; it is then tracked as if mounted here.
			if (!weMountedSomething & requireWriteAccess && !GetPartitionMountWriteAccess(devicePath))
			{
				RunCommand("mount -o remount,rw " + mountFolder);
				weMountedSomething = true;
			}

			if (weMountedSomething)
			{
				// Only one thread can hold the upgradeable read lock at a time, so the Contains
				// check and the Add cannot interleave with another caller using this same pattern.
				UpdaterMountsLocker.EnterUpgradeableReadLock();

				if (!UpdaterMounts.Contains(devicePath))
				{
					UpdaterMountsLocker.EnterWriteLock();
					UpdaterMounts.Add(devicePath);
					UpdaterMountsLocker.ExitWriteLock();
				}

				UpdaterMountsLocker.ExitUpgradeableReadLock();
			}

			return mountFolder;
		}

		public override void SetNextBoot(bool maintenance, bool restartUpdater, MatroxSv2FirmwareComponents.UpdatePackageContents fileContents)
		{
			RunCommand("/usr/local/bin/SetPartitionOnNextBoot.exe " + (maintenance ? "1" : "0"));

			// The configuration reset runs only when requested and only while the root is the
			// maintenance partition.
			if (ResetConfiguration && GetRootMountDevice() == MaintenanceFileSystemLabel)
			{
				var mountPath = MountPartition(StandardFileSystemLabel, false);

				// rwfs is refilled from the standard partition, so nothing is erased when it cannot
				// be mounted.
				if (string.IsNullOrEmpty(mountPath))
				{
					return;
				}

				List<string> response;
				List<string> commands = new List<string>();
				// The lock file and BootMark.txt are saved to /tmp because rwfs is erased below;
				// they are copied back after the rebuild.
				commands.Add("cp /rw/lock /tmp/lock");
				commands.Add("cp /rw/config/BootMark.txt /tmp/BootMark.txt");
				commands.Add("echo $?");
				RunCommands(commands, out response);

				DismountPartition(ReadWriteFileSystemLabel, 99999999);

				commands.Clear();
				commands.Add("/usr/sbin/ubidetach -m 6 >& /dev/null");
				commands.Add("/usr/sbin/flash_erase /dev/mtd6 0 256");
				commands.Add("/usr/sbin/ubiformat -y /dev/mtd6");
				commands.Add("/usr/sbin/ubiattach /dev/ubi_ctrl -m 6");
				commands.Add("echo $?");
				RunCommands(commands, out response);

				int thisUbiDevice = -1;
				// Unlike MountPartition, this scan includes the exit-status line, which never
				// matches the prefix.
				for (int inner = response.Count - 1; inner >= 0; inner--)
				{
					if (response[inner].StartsWith("UBI device number", StringComparison.OrdinalIgnoreCase))
					{
						thisUbiDevice = Convert.ToInt32(response[inner].Substring(18, 1), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
						break;
					}
				}

				commands.Clear();
				commands.Add("/usr/sbin/ubimkvol /dev/ubi" + thisUbiDevice.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + " -N rwfs -m");
				commands.Add("/bin/mount -t ubifs ubi" + thisUbiDevice.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + ":rwfs /rw");
				// The new rwfs is filled from the mtd6rw.tar.gz archive on the mounted standard
				// partition.
				commands.Add("/bin/gzip -dc " + mountPath + "/usr/mtd6rw.tar.gz | tar xf - -C /rw/");
				// Zeroes 16 bytes at offset 8176 of the 1-0050 EEPROM, the range
				// IsPassThroughEnabled reads, so its flag bit reads as clear afterwards.
				commands.Add("printf \"\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\\x0\" | dd bs=1 count=16 seek=8176 of=/sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0050/eeprom");
				commands.Add("echo $?");
				RunCommands(commands, out response);

				commands.Clear();
				commands.Add("cp /tmp/lock /rw/lock");
				commands.Add("cp /tmp/BootMark.txt /rw/config/BootMark.txt");
				commands.Add("echo $?");
				RunCommands(commands, out response);

				commands.Clear();
				// Repeats AccessEdidEeprom's GPIO 16 sequence inline around writing edid.bin from
				// the standard partition to the 1-0051 EEPROM.
				commands.Add("echo 16 > /sys/class/gpio/export");
				commands.Add("echo out > /sys/class/gpio/gpio16/direction");
				commands.Add("echo 1 > /sys/class/gpio/gpio16/value");
				commands.Add("dd bs=1 count=256 if=" + mountPath + "/usr/local/Garvevik/edid.bin of=/sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0051/eeprom");
				commands.Add("echo 0 > /sys/class/gpio/gpio16/value");
				commands.Add("echo 16 > /sys/class/gpio/unexport");
				commands.Add("echo $?");
				RunCommands(commands, out response);

				DismountPartition(StandardFileSystemLabel, 99999999);

				// Cleared so that the reset runs only once per request.
				ResetConfiguration = false;
			}
		}

		public override void SendRestartCommand()
		{
			// Both the encoder and decoder processes are stopped before the forced reboot.
			KillGarvevikService(true);
			KillGarvevikService(false);

			List<string> response = null;
			List<string> commands = new List<string>();
			commands.Add("touch /tmp/rebooting");
			// The marker file is created and sync flushes writes, because reboot -f does not wait
			// for a clean shutdown.
			commands.Add("sync");
			commands.Add("echo $?");
			RunCommands(commands, out response);

			// The reboot runs on a thread that is never joined. The method returns after the 1 s
			// sleep, whether or not the command has returned.
			Thread restartThread = new Thread(() =>
			{
				RunCommand("/sbin/reboot -f");
			});
			restartThread.Start();

			Thread.Sleep(1000);
		}

		private void KillGarvevikService(bool encoder)
		{
			var applicationProcessName = string.Empty;
			var initProcessName = string.Empty;
			
			if (encoder)
			{
				applicationProcessName = "Garvevik.Encoder";
				initProcessName = "garvevik_encoder";
			}
			else
			{
				applicationProcessName = "Garvevik.Decoder";
				initProcessName = "garvevik_decoder";
			}

			bool hasTriedInit = false;
			bool running = true;
			int retry = 6;
			// Init stop is tried once, then the process is
			// polled up to 6 times at 500 ms, about 3 s in all.
			while (running && retry > 0)
			{
				List<string> response;
				// grep also lists itself, so a process counts as running only when its line
				// contains the ".exe" name.
				RunCommand("ps | grep " + applicationProcessName, out response);

				running = false;
				foreach (var line in response)
				{
					if (line.Contains(applicationProcessName + ".exe"))
					{
						running = true;
						break;
					}
				}

				// If the process is still running after the retries, the method returns without
				// reporting it.
				if (running)
				{
					if (!hasTriedInit)
					{
						RunCommand("/etc/init.d/" + initProcessName + " stop");
						hasTriedInit = true;
					}

					Thread.Sleep(500);
					--retry;
				}
			}
		}
		
		/// <summary>
		/// Returns 0 for a label that matches none of the three constants.
		/// </summary>
		public int GetMtdFromPartitionName(string partitionName)
		{
			int mtd = 0;
			switch (partitionName)
			{
				case MaintenanceFileSystemLabel:
					mtd = 4;
					break;
				case StandardFileSystemLabel:
					mtd = 7;
					break;
				case ReadWriteFileSystemLabel:
					mtd = 6;
					break;
			}

			return mtd;
		}



		public void FlashEdid(string edidFile)
		{
			try
			{
				List<string> response;
				List<string> commands = new List<string>();

				Edid edid = new Edid(edidFile, 2, true, true);
				// ProductInformation must have been filled first, for example by the device's
				// GetProductInformation; otherwise the exception is caught and logged below.
				edid.UpdateEdidSerialNumber(ProductInformation.SerialNumber);

				var isPassThroughEnabled = IsPassThroughEnabled();
				var edidPath = string.Empty;
				// In pass-through mode only the backup file on /rw is written and the EEPROM is
				// left untouched.
				if (isPassThroughEnabled) //On a Pass Thru, we need to copy the custom edid to a standard file on RW for later EDID switching.
				{
					edidPath = PassThroughBackupEdidFile;
				}
				else
				{
					edidPath = "/tmp/edid.bin";
				}

				// The commands created by Edid write the EDID bytes to edidPath on the unit.
				var edidCommands = edid.CreateLinuxConsoleCommands(edidPath);
				foreach (var command in edidCommands)
				{
					commands.Add(command);
				}
				commands.Add("echo $?");
				RunCommands(commands, out response);

				if (!isPassThroughEnabled)
				{
					// EEPROM writes are enabled through GPIO 16 only around the dd from
					// /tmp/edid.bin into the 1-0051 EEPROM.
					AccessEdidEeprom(true);

					commands.Add("dd bs=1 count=256 if=/tmp/edid.bin of=/sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0051/eeprom");
					commands.Add("echo $?");
					RunCommands(commands, out response);

					AccessEdidEeprom(false);
				}
			}
			catch (Exception e)
			{
				// Failures are only logged at debug level; the caller gets no signal.
				Log.Debug("FlashEdid threw an exception", e);
			}
		}

		/// <summary>
		/// Returns 256 bytes read from the backup file in pass-through mode, or from the 1-0051
		/// EEPROM otherwise. All bytes stay zero if the command's exit status is not "0".
		/// </summary>
		public byte[] GetEdid()
		{
			byte[] edidData = new byte[256];

			List<string> response = null;
			List<string> commands = new List<string>();

			var isPassThroughEnabled = IsPassThroughEnabled();
			if (isPassThroughEnabled)
			{
				commands.Add("hexdump -v -n 256 /rw/Saved-EDID-EEPROM.bin");
				commands.Add("echo $?");
			}
			else
			{
				AccessEdidEeprom(true);
				commands.Add("hexdump -v -n 256 /sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0051/eeprom");
				commands.Add("echo $?");
			}

			RunCommands(commands, out response);
			if (response[response.Count - 1] == "0")
			{
				int dataBytesIndex = 0;
				// The last line, which holds the exit status, is excluded; token 0 of each line is
				// the offset column.
				for (int i = 0; i < response.Count - 1; i++)
				{
					string[] lineSplit = response[i].Split(' ');
					for (int j = 1; j < lineSplit.Length; j++)
					{
						if (lineSplit[j].Length > 0)
						{
							int value = 0;

							if (!int.TryParse(lineSplit[j], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out value))
							{
								break;
							}
							// Each 16-bit word gives its low byte first, and 128 words from -n 256
							// fill the array exactly.
							edidData[dataBytesIndex++] = (byte)(value & 0xFF);
							edidData[dataBytesIndex++] = (byte)((value >> 8) & 0xFF);
						}
					}
				}
			}

			// GPIO 16 is released only in the branch that enabled it.
			if (!isPassThroughEnabled)
			{
				AccessEdidEeprom(false);
			}

			return edidData;
		}

		public void SetLedFlashing()
		{
			// The maintenance partition is mounted read-only and the LED script is run from it;
			// nothing happens if the mount fails.
			var mountFolder = MountPartition(MaintenanceFileSystemLabel, false);

			if (!string.IsNullOrWhiteSpace(mountFolder))
			{
				RunCommand(mountFolder + "/usr/local/bin/FlashLeds.sh a 1000");
			}
		}

		protected override void UpdateComponentVersionCacheFile(MatroxSv2FirmwareComponents.FirmwareComponent component, string version, bool skipLock = false)
		{
			// Version caching is turned off for this device by making this override do nothing.
			return;
		}

		protected bool IsPassThroughEnabled()
		{
			bool isPassThroughOnNextBoot = false;
			List<string> commandResult = null;
			RunCommand("hexdump -s 8176 /sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0050/eeprom", out commandResult);

			// The second token is the first 16-bit word after the offset column. For example,
			// "0001ff0 0008 ..." gives 0x08 & 0x08, so the result is true.
			string[] parts = commandResult[0].Split(' ');
			isPassThroughOnNextBoot = (int.Parse(parts[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) & 0xFF & 0x0008) == 0x0008;

			return isPassThroughOnNextBoot;
		}

		/// <summary>
		/// Callers pair true and false around each 1-0051 EEPROM access. Enabling exports GPIO 16
		/// as an output driven high; disabling drives it low and unexports it.
		/// </summary>
		protected void AccessEdidEeprom(bool enable)
		{
			List<string> response;
			List<string> commands = new List<string>();

			if (enable)
			{
				commands.Add("echo 16 > /sys/class/gpio/export");
				commands.Add("echo out > /sys/class/gpio/gpio16/direction");
				commands.Add("echo 1 > /sys/class/gpio/gpio16/value");
				commands.Add("echo $?");
			}
			else
			{
				commands.Add("echo 0 > /sys/class/gpio/gpio16/value");
				commands.Add("echo 16 > /sys/class/gpio/unexport");
				commands.Add("echo $?");
			}

			RunCommands(commands, out response);
		}
	}
}
