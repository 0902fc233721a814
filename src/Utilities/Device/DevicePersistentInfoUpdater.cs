using System;
using System.Collections.Generic;
using System.Linq;
using Matrox;

namespace Utilities.Device
{
	/// <summary>
	/// The persistent information of a device: its identity (serial number, PCB number, ...) combined with the versions
	/// of its components. Each is a name and a value, names compared without case. Either it is the information that the
	/// device's updater service reported, or it is read through the firmware's shell commands from the device, where the
	/// identity is in /etc/device/info1.gg and the component versions in firmware/versioncache of the read/write
	/// partition, one "name=value" a line.
	/// </summary>
	public class DevicePersistentInfoUpdater
	{
		private const string ProductInfoFile = "/etc/device/info1.gg";
		private const string VersionCacheFile = "/firmware/versioncache";
		private const string ReadWriteMountFolder = "/rw";

		/// <summary>
		/// Firmware whose commands reach the device.
		/// </summary>
		public MatroxSv2Firmware firmware;

		private readonly bool readFromDevice;
		private List<NameValuePair> productInfo;
		private List<NameValuePair> componentVersions;

		/// <summary>
		/// Information read from the device through the firmware's commands when first needed.
		/// </summary>
		public DevicePersistentInfoUpdater(MatroxSv2Firmware firmware)
		{
			this.firmware = firmware;
			readFromDevice = true;
		}

		/// <summary>
		/// Information that the device reported; nothing is written back to the device.
		/// </summary>
		public DevicePersistentInfoUpdater(List<NameValuePair> deviceInfo)
		{
			productInfo = new List<NameValuePair>(deviceInfo);
			componentVersions = new List<NameValuePair>();
		}

		/// <summary>
		/// Set when the component versions changed and must be written to the device.
		/// </summary>
		public bool ComponentListChanged { get; set; }

		public string GetValueFromCombinedPersistentInfo(string key)
		{
			return GetValueFromCombinedPersistentInfo(key, null);
		}

		/// <summary>
		/// Gets a value, the component versions first, or defaultValue when there is none.
		/// </summary>
		public string GetValueFromCombinedPersistentInfo(string key, string defaultValue)
		{
			Read();
			NameValuePair pair = Find(componentVersions, key) ?? Find(productInfo, key);
			return pair == null ? defaultValue : pair.Value;
		}

		public IEnumerable<NameValuePair> GetComponentVersionList()
		{
			Read();
			return componentVersions.ToList();
		}

		public void SetComponentVersion(string name, string version)
		{
			Read();
			version = version ?? string.Empty;
			NameValuePair pair = Find(componentVersions, name);
			if (pair == null)
			{
				componentVersions.Add(new NameValuePair(name, version));
				ComponentListChanged = true;
			}
			else if (pair.Value != version)
			{
				pair.Value = version;
				ComponentListChanged = true;
			}
		}

		public void DeleteComponentEntry(string name, string devicePath)
		{
			Read();
			componentVersions.RemoveAll(pair => string.Equals(pair.Name, name, StringComparison.OrdinalIgnoreCase));
			ComponentListChanged = true;
			CommitChangesToFile(devicePath);
		}

		/// <summary>
		/// Writes the component versions, with the hardware version of the product, to the read/write partition of the
		/// storage device devicePath, if they changed and were read from the device.
		/// </summary>
		public void CommitChangesToFile(string devicePath)
		{
			if (!ComponentListChanged || !readFromDevice || string.IsNullOrWhiteSpace(devicePath))
			{
				return;
			}
			Read();
			if (firmware.ProductInformation != null)
			{
				SetComponentVersion(MatroxSv2Firmware.HardwareVersion, firmware.ProductInformation.HardwareRevision.ToString());
			}

			string mountPath = firmware.MountPartition(devicePath + "p2", true, 3, ReadWriteMountFolder);
			if (!string.IsNullOrWhiteSpace(mountPath))
			{
				string file = mountPath.TrimEnd('/') + VersionCacheFile;
				List<string> commands = new List<string>();
				commands.Add("mkdir -p " + file.Substring(0, file.LastIndexOf('/')) + " ; rm -f " + file + ".new");
				foreach (NameValuePair pair in componentVersions)
				{
					commands.Add("printf '%s\\n' '" + (pair.Name + "=" + pair.Value).Replace("'", "'\\''") + "' >> " + file + ".new");
				}
				commands.Add("mv -f " + file + ".new " + file + " ; sync ; echo $?");
				List<string> response;
				firmware.RunCommands(commands, out response);
				ComponentListChanged = false;
			}
		}

		private void Read()
		{
			if (componentVersions == null)
			{
				productInfo = ReadFile(ProductInfoFile);
				componentVersions = ReadFile(ReadWriteMountFolder + VersionCacheFile);
			}
		}

		private List<NameValuePair> ReadFile(string file)
		{
			List<NameValuePair> pairs = new List<NameValuePair>();
			List<string> response;
			firmware.RunCommand("cat " + file + " 2> /dev/null", out response);
			foreach (string line in response.Where(line => line.Contains("=")))
			{
				int index = line.IndexOf('=');
				pairs.Add(new NameValuePair(line.Substring(0, index).Trim(), line.Substring(index + 1).Trim()));
			}
			return pairs;
		}

		private static NameValuePair Find(List<NameValuePair> pairs, string name)
		{
			return pairs.FirstOrDefault(pair => string.Equals(pair.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
