using System.Collections.Generic;

namespace Matrox
{
	/// <summary>
	/// Identity of a device, as the device reports it.
	/// </summary>
	public class ProductInformation
	{
		public string SerialNumber { get; set; }
		public string PcbNumber { get; set; }
		public string ProductIdentifier { get; set; }
		public string SubsysID { get; set; }
		public int HardwareRevision { get; set; }
		public string Sv2Temperature { get; set; }
		public List<NameValuePair> FpgaTemperatureList { get; set; }
		public CustomizableInformation OemProductInformation { get; set; }
		public CustomizableInformation OriginalProductInformation { get; set; }
	}
}
