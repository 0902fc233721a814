using System.Collections.Generic;
using System.Reflection;
using Utilities.Device;

namespace Matrox
{
	/// <summary>
	/// A device whose firmware the updater detects and updates.
	/// </summary>
	public abstract class MatroxSv2Device
	{
		protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Folder holding the package files.
		/// </summary>
		public string SourceFolder { get; set; }

		/// <summary>
		/// Address the device was found at.
		/// </summary>
		public string Identifier { get; set; }

		/// <summary>
		/// Serial number of the device.
		/// </summary>
		public string UniqueIdentifier { get; set; }

		/// <summary>
		/// Receives the progress and the messages of the device.
		/// </summary>
		public UpdateDelegate UpdateHandler { get; set; }

		/// <summary>
		/// Firmware of the device.
		/// </summary>
		public MatroxSv2Firmware Firmware { get; set; }

		/// <summary>
		/// Reports progress and a message, the message prefixed with the device's serial number (its address while
		/// that is unknown), as "serial: message".
		/// </summary>
		public void ReportUpdate(int percentComplete, string message)
		{
			UpdateHandler?.Invoke(percentComplete, (string.IsNullOrWhiteSpace(UniqueIdentifier) ? Identifier : UniqueIdentifier) + ": " + message);
		}

		public abstract bool Lock();

		public abstract void Unlock();

		public abstract UpdateReturnState CanUpdate(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents = null, UpdateParameters updateParameters = UpdateParameters.Default, List<NameValuePair> versionList = null);

		public abstract UpdateReturnState PerformUpdate(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents = null, UpdateParameters updateParameters = UpdateParameters.Default);

		/// <summary>
		/// Reads the device's identity from its persistent information and gives it to the firmware.
		/// </summary>
		public virtual ProductInformation GetProductInformation()
		{
			ProductInformation productInformation = ReadProductInformation(Firmware.DevicePersistentInfo);
			Firmware.ProductInformation = productInformation;
			return productInformation;
		}

		/// <summary>
		/// The identity of a device (serial number, PCB number, product name, subsystem ID, hardware revision) from its persistent information.
		/// </summary>
		protected static ProductInformation ReadProductInformation(DevicePersistentInfoUpdater persistentInfo)
		{
			ProductInformation productInformation = new ProductInformation();
			productInformation.FpgaTemperatureList = new List<NameValuePair>();
			productInformation.SerialNumber = persistentInfo.GetValueFromCombinedPersistentInfo("SerialNumber");
			productInformation.PcbNumber = persistentInfo.GetValueFromCombinedPersistentInfo("PcbNumber", string.Empty);
			productInformation.ProductIdentifier = persistentInfo.GetValueFromCombinedPersistentInfo("ProductName");
			productInformation.SubsysID = persistentInfo.GetValueFromCombinedPersistentInfo("SubsysID", string.Empty);
			int hardwareRevision;
			if (int.TryParse(persistentInfo.GetValueFromCombinedPersistentInfo(MatroxSv2Firmware.HardwareVersion), out hardwareRevision))
			{
				productInformation.HardwareRevision = hardwareRevision;
			}
			return productInformation;
		}
	}
}
