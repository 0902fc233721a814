using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrox
{
	public class CustomizableInformation
	{
		/// <summary>
		/// Starts with an empty model list so callers can add entries without a null check.
		/// </summary>
		public CustomizableInformation()
		{
			ModelList = new List<String>();
		}

		// Values from UPnP Port 1900 message.  Garvevik would use the EDID values.
		public String UpnpIdentifier { get; set; }
		public String Manufacturer { get; set; }
		public String ManufacturerUrl { get; set; }
		/// <summary>
		/// Settable, so a caller may still replace the list with null.
		/// </summary>
		public List<String> ModelList { get; set; }
		public String ModelUrl { get; set; }		// Unsupported

		//Read from file EthernetPortConfiguration.txt on rwfs
		public String EthernetPortPriority { get; set; } //Host=1, Lan=2

		//Read from file PowerSetting.txt on rwfs
		public String PowerSetting { get; set; }  //None=0, Auto=1 default, Sleep=2

		//Read from control_settings.txt
		public String RecordingSupported { get; set; }  // Unsupported
		/// <summary>
		/// Values are kept as raw strings, as read from the unit, with no parsing or range check
		/// here.
		/// </summary>
		public String TelnetSupported { get; set; }  //1, always

		//Read from CustomerEthernetCommands script on mt6.
		public String DefaultIPv { get; set; } 	//4 or 6, default 4
		public String ControlSystem1 { get; set; }	//Default "0.0.0.0"
		public String ControlSystem2 { get; set; }	//Default "0.0.0.0"

		//Read from OSD.txt on rwfs
		public String OSDForegroundColor { get; set; }	//Hex value, default FFFFFF
		public String OSDBackgroundColor { get; set; }	//Hex value, default 466073

		//Read from control_settings.txt on rwfs
		public String FtpSupported { get; set; } //1, always.

		//Read from /rw/config/configurationOverride.txt file.  If not present, NTP server fails. 
		public String NtpServer { set; get; }   //time-a.nist.gov
		public String TransmitterName { set; get; }
		public String ReceiverName { set; get; }
		public String ProvidedSelfSignedCertificateValidation { set; get; }  //true, false
		public String ConfigureUI { set; get; }  //Enable, Disable

		/// <summary>
		/// Held apart from ModelList; nothing here keeps the two consistent.
		/// </summary>
		public String ModelNumber { get; set; }
	}
}
