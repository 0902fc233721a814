/*
 * Represents a legacy Garvevik unit reached over SSH. The constructor wires an SshCommunication to
 * a MatroxGarvevikLegacyFirmware, which gets the base class's CommandDelegate, ReportUpdate and
 * CopyFilesRecursively so that its shell commands run on the unit. GetProductInformation reads the
 * product information EEPROM with hexdump, rebuilds the raw bytes, parses them into tagged entries
 * and stores the result on Firmware, where FlashEdid later reads the serial number. Update checks
 * are passed to Firmware.
 */
using System;
using System.Collections.Generic;
using Matrox.Ssh;
using System.IO;
using System.Resources;	
using System.Text;

namespace Matrox
{
	public class MatroxGarvevikLegacyDevice : MatroxSv2NetworkDevice
	{
		public MatroxGarvevikLegacyDevice(string address, UpdateDelegate updateDelegate, string localSourceFolder, string hostAddress, string uniqueIdentifier, ResourceManager resources, string userName, string password, bool extraLogging = false)
		{
			HostAddress = hostAddress;
			SourceFolder = localSourceFolder;
			Identifier = address;
			NetworkAddress = address;
			UserName = userName;
			// The password is stored as a secure string, but the plain text is still passed to
			// SshCommunication below.
			Password = MatroxCommon.GetSecureString(password);
			UpdateHandler = updateDelegate;
			UniqueIdentifier = uniqueIdentifier;
            LocalizationResources = resources;

			// FolderCharacter follows the separator of the host running this code, not the unit.
			if (Path.DirectorySeparatorChar == '\\')
			{
				FolderCharacter = '\\';
			}
			else
			{
				FolderCharacter = '/';
			}

            SshCommunication = new SshCommunication(address, userName, password, LogDelegate);
			if (extraLogging)
			{
				SshCommunication.WriteLog = true;
			}
            // Firmware is built last, after SshCommunication exists, and LocalSourceFolder is set
            // on it right after construction.
            Firmware = new MatroxGarvevikLegacyFirmware(CommandDelegate, ReportUpdate, RemoteSourceFolder, resources, CopyFilesRecursively);
			((MatroxGarvevikLegacyFirmware)Firmware).LocalSourceFolder = localSourceFolder;
		}

		public override ProductInformation GetProductInformation()
		{
			ProductInformation productInfo = new ProductInformation();
			productInfo.FpgaTemperatureList = new System.Collections.Generic.List<NameValuePair>();
			productInfo.SubsysID = string.Empty;

			List<string> commands = new List<string>();
			// Reads 256 bytes starting at offset 8. The exit-status line from echo $? has a single
			// token, so the parsing loop, which starts at index 1, skips it.
			commands.Add("hexdump -v -s 8 -n 256 /sys/devices/platform/omap/omap_i2c.1/i2c-1/1-0050/eeprom");
			commands.Add("echo $?");
			List<string> response = null;
			Firmware.RunCommands(commands, out response);
			List<byte> dataBytes = new List<byte>();
			foreach (string responseLine in response)
			{
				string[] lineSplit = responseLine.Split(' ');
				// Token 0 is hexdump's offset column; the later tokens are 16-bit hex words.
				for (int i = 1; i < lineSplit.Length; i++)
				{
					if (lineSplit[i].Length > 0)
					{
						int value = 0;

						if (int.TryParse(lineSplit[i], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out value))
						{
							// Each word is split low byte first, so the token 3412 adds 0x12 and
							// then 0x34.
							byte lo = (byte)(value & 0xFF);
							byte hi = (byte)((value & 0xFF00) >> 8);
							dataBytes.Add(lo);
							dataBytes.Add(hi);
						}
						else
						{
							Log.Error("GetPINs format exception.");
							// This break leaves only the current line's loop; later lines are
							// still parsed.
							break;
						}
					}
				}
			}

			MatroxProductInformationStructure pin = new MatroxProductInformationStructure(dataBytes.ToArray());
			// With no entries, the returned object has only an empty temperature list and an empty
			// SubsysID, and it is still stored on Firmware.
			if (pin.Entries.Count == 0)
			{
				// Device has a nonstandard PIN, or an error occurred.
				Firmware.ProductInformation = productInfo;
				Log.Error("Unsupported Device, can't retrieve data from ProductInformationStructure.");
				return productInfo;
			}

			char[] trimStrings = { '\0' };
			foreach (MatroxProductInformationStructure.Entry entry in pin.Entries)
			{
				// Trailing and leading NUL padding is trimmed from the decoded text.
				string text = Encoding.Default.GetString(entry.Data).Trim(trimStrings);

				if (entry.Tag == 0x5402)
				{
					productInfo.SerialNumber = text;
				}
				else if (entry.Tag == 0x5403)
				{
					// If Data is {x, 5, 0x04, 0x01}, the result is 0x0104 = 260, giving "0260-05".
					productInfo.PcbNumber = (entry.Data[3] << 8 | entry.Data[2]).ToString("d4") + "-" + entry.Data[1].ToString("d2");
				}
				else if (entry.Tag == 0x5409)
				{
					productInfo.ProductIdentifier = text;
				}
				else if (entry.Tag == 0x540B)
				{
					// Only the first data byte is used as the revision.
					productInfo.HardwareRevision = entry.Data[0];
				}
			}

			Firmware.ProductInformation = productInfo;
			return productInfo;
		}

		public override UpdateReturnState CanUpdate(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents = null, UpdateParameters updateParameters = UpdateParameters.Default, List<NameValuePair> versionList = null)
		{
			// The versionList argument is not forwarded; null is always passed.
			return Firmware.CanUpdate(fileContents, updateParameters, null);
		}

		public override bool CopyTools(bool onlyCopyIfMissing = false)
		{
			// Nothing is copied here; the method returns true whatever CheckFtpSupport finds.
			CheckFtpSupport();

			return true;
		}
	}
}
