using System;
using System.Collections.Generic;
using System.Resources;
using Utilities.Device;

namespace Matrox
{
	/// <summary>
	/// A device of the 7112 family: its identity comes from the device's web service on port 8443.
	/// </summary>
	public class Matrox7112Device : MatroxSv2NetworkDevice
	{
		public Matrox7112Device(string address, UpdateDelegate updateDelegate, string localSourceFolder, string hostAddress, string uniqueIdentifier, ResourceManager resources, string userName, string password, string token, bool extraLogging)
			: base(address, updateDelegate, localSourceFolder, hostAddress, uniqueIdentifier, resources, userName, password, extraLogging)
		{
			this.Token = token;
		}

		/// <summary>
		/// Asks the device for its identity; the fields stay empty while the device does not answer (as when it restarts).
		/// </summary>
		public override ProductInformation GetProductInformation()
		{
			try
			{
				DevicePersistentInfoUpdater deviceInfo = new DevicePersistentInfoUpdater(WebUpdaterClient.GetDeviceInfo(this.NetworkAddress, ":8443/api/v1/device/info", this.UserName, this.Password, this.UserName.Contains("@"), this.Token, "8443"));
				ProductInformation productInformation = ReadProductInformation(deviceInfo);
				productInformation.Sv2Temperature = deviceInfo.GetValueFromCombinedPersistentInfo("Temperature");
				return productInformation;
			}
			catch (Exception e)
			{
				Log.Debug("The device information could not be read", e);
				return new ProductInformation { FpgaTemperatureList = new List<NameValuePair>() };
			}
		}

		/// <summary>
		/// Restarts the device through its updater service.
		/// </summary>
		public void Reboot(bool maintenance)
		{
			this.Authenticator.UpdaterClient.Reboot(maintenance);
		}
	}
}
