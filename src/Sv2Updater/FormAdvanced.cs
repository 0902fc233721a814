/*
 * Drives a fixed-size, tabbed dialog for one device held by a DeviceProgressIndicatorControl. The
 * constructor localizes every caption, builds an HTTP client from the device's authenticator and
 * builds a certificate warning. When network configuration is on, it also loads the device's
 * interfaces into the LAN1/LAN2 editors. Edits flow from TextChanged to CheckChanges, which shows
 * or hides an error icon, and then to PrimaryStateChanged or SecondaryStateChanged, which read
 * those icons to enable Apply and Cancel. Apply sends the new settings through the updater client,
 * and TransitionInterface then polls until the device reports them. The status, sessions, inputs,
 * outputs and proxy tabs share one WinForms timer, which is recreated on every tab change and
 * refreshes the visible tab every five seconds.
 */
using Matrox;
using static MelvaDex.Device.UploadJournal;
using MelvaDex.Net.MatroxRESTAPI.Types;
using static MelvaDex.Net.MatroxRESTAPI.Types.ProxyStreams;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sv2Updater.talmevel;
using Utilities.Device;
using Timer = System.Windows.Forms.Timer;

namespace Sv2Updater
{
    public partial class FormAdvanced : Form
    {
        private ResourceManager resources;
        private DeviceProgressIndicatorControl deviceProgressIndicatorControl;
        /// <summary>
        /// Device interfaces in ascending MAC order as set by GetInterfaceList. Index 0 feeds the
        /// LAN1 controls and index 1 the LAN2 controls. It stays null when the first query returns
        /// nothing.
        /// </summary>
        private List<DeviceNetworkInterface> interfaceList;
        /// <summary>
        /// Set only when the device has two interfaces: true when the other interface, queried
        /// directly, also returned a list. TransitionInterface then polls that untouched interface
        /// instead of waiting for rediscovery.
        /// </summary>
        private bool canConnectThroughEitherInterface;
        private DeviceHttpClient deviceHttpClient;
        private string successMessage;
        private string failureMessage;
        private string applyWarningMessage;
        private string titleMessage;
        /// <summary>
        /// Re-entrancy guards for PrimaryStateChanged and SecondaryStateChanged. While one run is
        /// in progress, a nested call returns at once without touching the buttons.
        /// </summary>
        private volatile bool primaryStateChanging;
        private volatile bool secondaryStateChanging;
        private bool allowConfigureNetwork;
        /// <summary>
        /// Holds the name passed to the constructor when it was not a literal IP and stays null
        /// otherwise. TransitionInterface uses it to decide whether a new address should be turned
        /// back into a host name.
        /// </summary>
        private string dnsAddress;
        /// <summary>
        /// The address exactly as the caller passed it, which may be a host name.
        /// GetDeviceIPAddress falls back to it when no interface list was loaded.
        /// </summary>
        private string initialIpAddress;
        /// <summary>
        /// Text for the certificate tooltip and message box. It stays empty unless an expiry or
        /// self-signed warning applies.
        /// </summary>
        private string certificateMessage;
        private ProgressIndicator progressIndicatorLogs = null;
        /// <summary>
        /// True while a log download or erase is awaiting the device; FormAdvanced_FormClosing then
        /// asks before letting the dialog close.
        /// </summary>
        private bool isLogTaskRunning = false;
        private bool allowTalmevelOptions;
        /// <summary>
        /// The single polling timer shared by every status-type tab. Tabs_SelectedIndexChanged
        /// disposes it and replaces it with one bound to the newly selected tab.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// Last recordings and HDMI arrays received. GetDeviceStatus and GetInputs compare new data
        /// against them with SequenceEqual and rebuild their controls only when element Equals
        /// reports a difference. Both start empty, so the first non-empty response always triggers
        /// a build.
        /// </summary>
        private MelvaDex.Net.MatroxRESTAPI.Types.StatusResponse.RecordingData[] lastScheduleRecordings = new MelvaDex.Net.MatroxRESTAPI.Types.StatusResponse.RecordingData[] { };
        private MelvaDex.Net.MatroxRESTAPI.Types.InputsResponse.HDMIData[] lastHDMI = new MelvaDex.Net.MatroxRESTAPI.Types.InputsResponse.HDMIData[] { };

        /// <summary>Initializes a new instance of the <see cref="FormAdvanced"/> class.</summary>
        /// <param name="resourcesManager">The resource manager for localizing messages.</param>
        /// <param name="initialAddress">The device IP address.</param>
        /// <param name="deviceProgressIndicatorControl">The progress indicator object<see cref="DeviceProgressIndicatorControl"/>.</param>
        public FormAdvanced(ResourceManager resourcesManager, string initialAddress, DeviceProgressIndicatorControl deviceProgressIndicatorControl, bool allowTalmevelOpt)
        {
            resources = resourcesManager;
            initialIpAddress = initialAddress;
            // Must run before any control field is touched; every later line reads or writes
            // designer-created controls.
            InitializeComponent();
            this.deviceProgressIndicatorControl = deviceProgressIndicatorControl;
            this.allowTalmevelOptions = allowTalmevelOpt;
            // The %name% placeholder in the title takes the friendly name, or the device
            // identifier when the friendly name is null or whitespace.
            Text = MatroxCommon.GetResourceString("FormAdvancedTitle").Replace("%name%", string.IsNullOrWhiteSpace(deviceProgressIndicatorControl.FriendlyName) ? deviceProgressIndicatorControl.Identifier : deviceProgressIndicatorControl.FriendlyName);
            labelPCB.Text = MatroxCommon.GetResourceString("LabelPCB");
            labelXML.Text = MatroxCommon.GetResourceString("LabelXML");
            labelSubSysID.Text = MatroxCommon.GetResourceString("LabelSubSysID");
            buttonGetLogs.Text = MatroxCommon.GetResourceString("ButtonGetLogs");
            buttonEraseLogs.Text = MatroxCommon.GetResourceString("ButtonEraseLogs");
            buttonReboot.Text = MatroxCommon.GetResourceString("ButtonReboot");
            buttonEnableRemoteDebugging.Text = MatroxCommon.GetResourceString("ButtonEnableRemoteDebugging");
            this.buttonEnableRemoteDebugging.Visible = false;
            // Network editing depends on a resource string compared after lowercasing, so "On" or
            // "ON" also enable it; any other value removes the LAN tab later.
            allowConfigureNetwork = MatroxCommon.GetResourceString("ConfigureNetwork").ToLower() == "on";
            TabPageGeneral.Text = MatroxCommon.GetResourceString("ConfigurationTabControlGeneral");
            TabPageLan.Text = MatroxCommon.GetResourceString("ConfigurationTabControlLan");
            titleMessage = MatroxCommon.GetResourceString("NetworkUpdaterTitle");
            buttonCertificateInformation.Visible = false;
            certificateMessage = string.Empty;
            // Becomes true whenever there is something to warn about, either expiry within 90 days
            // or a self-signed certificate. It decides both whether the question-mark button is
            // shown and whether it can be clicked.
            bool canCheckCertificateExpDate = false;

            // Wraps progressBarLogs so buttonGetLogs_Click can set a percentage instead of driving
            // the bar directly.
            this.progressIndicatorLogs = new ProgressIndicator(this.progressBarLogs);

            // The HTTP client exists only when the device has an authenticator. Credentials come
            // from it when it is an AuthenticatorTalmevel, otherwise a fixed user with an empty
            // password is used.
            if (this.deviceProgressIndicatorControl.Device.Authenticator != null)
            {
                var authenticatorTalmevel = this.deviceProgressIndicatorControl.Device.Authenticator as AuthenticatorTalmevel;

                if (authenticatorTalmevel != null)
                {
                    var credentials = authenticatorTalmevel.GetCredentials("mvxrrAdmin");
                    this.deviceHttpClient = new talmevel.DeviceHttpClient(credentials.Item1, credentials.Item2);
                }
                else
                {
                    this.deviceHttpClient = new talmevel.DeviceHttpClient("mvxrrAdmin", string.Empty);
                }

                // Certificate details, log buttons, reboot and formatting all need the updater
                // client, so without it they keep their designer state.
                if (this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient != null)
                {
                    labelCertificate.Visible = true;
                    labelCertificate.Text = MatroxCommon.GetResourceString("LabelCertificate");
                    labelCertificateValue.Visible = true;

                    DateTime certificateExpDate = this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.CertificateExpirationDate;
                    labelCertificateValue.Text = certificateExpDate.ToString();

                    // Warns when expiry falls before today plus 90 days. For example, a
                    // certificate expiring in 30 days is inside the window, while one expiring in
                    // 120 days is not and gets no expiry text.
                    if (DateTime.Today.AddDays(90) > certificateExpDate)
                    {
                        canCheckCertificateExpDate = true;

                        // Compared against today's midnight, so a certificate that expires later
                        // today still counts as not yet expired and takes the countdown branch.
                        if (DateTime.Today > certificateExpDate)
                        {
                            certificateMessage = MatroxCommon.GetResourceString("WarningCertificateExpired");
                        }
                        else
                        {
                            // Remaining days are measured from the current time and truncated by
                            // the int cast. For example, 1.9 days gives 1 and an empty %plural%,
                            // while 5.2 days gives 5 with "s".
                            TimeSpan ts = certificateExpDate - DateTime.Now;
                            int days = (int)ts.TotalDays;

                            certificateMessage = MatroxCommon.GetResourceString("WarningCertificateExpiresSoon").Replace("%days%", days.ToString()).Replace("%plural%", days == 1 ? string.Empty : "s");
                        }
                    }

                    // For an unsigned certificate, the self-signed note is appended on a new line
                    // after an expiry warning, or becomes the whole message when there was none.
                    if (!this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.CertificateSigned)
                    {
                        string certifDesc = MatroxCommon.GetResourceString("WarningSelfSigned");

                        if (canCheckCertificateExpDate)
                        {
                            certificateMessage = certificateMessage + Environment.NewLine + certifDesc;
                        }
                        else
                        {
                            canCheckCertificateExpDate = true;
                            certificateMessage = certifDesc;
                        }
                    }

                    // The designer leaves the log buttons disabled, and this branch is the only
                    // place in the constructor that enables them.
                    this.buttonGetLogs.Enabled = true;
                    this.buttonEraseLogs.Enabled = true;
                    this.buttonReboot.Enabled = true;

                    if (allowTalmevelOptions)
                    {                        
                        this.buttonFormatSSD.Text = MatroxCommon.GetResourceString("LabelFormatSSD");
                        this.buttonFormatSSD.Visible = true;
                        // The format button appears whenever the extra options are allowed, but it
                        // is clickable only when the device's web service reports version 9 or
                        // later.
                        this.buttonFormatSSD.Enabled = this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.WebServiceVersion.CurrentVersion >= 9;
                    }
                }
            }

            // Keeps the question-mark button on the certificate label's row, at the right edge of
            // the tab.
            buttonCertificateInformation.Location = new Point(325, labelCertificate.Location.Y);
            buttonCertificateInformation.Enabled = canCheckCertificateExpDate;
            buttonCertificateInformation.Visible = canCheckCertificateExpDate;
            toolTipErrorMessages.SetToolTip(buttonCertificateInformation, certificateMessage);

            // A host name is resolved to an IP for the interface queries below; the name itself is
            // kept in dnsAddress.
            if (!WebUpdaterClient.IsIpAddress(initialAddress))
            {
                dnsAddress = initialAddress;
                initialAddress = WebUpdaterClient.GetIpAddressFromDnsAddress(dnsAddress);
            }

            // These come from the locally held firmware description. When the extra options load,
            // GetDeviceInfo replaces the PCB value with the hardware version reported by the
            // device.
            labelPcbValue.Text = deviceProgressIndicatorControl.Device.Firmware.ProductInformation.PcbNumber;
            labelSubSysIdValue.Text = deviceProgressIndicatorControl.Device.Firmware.ProductInformation.SubsysID;
            this.labelXmlValue.Text = this.deviceProgressIndicatorControl.FileContents.FileName;

            if (allowConfigureNetwork)
            {
                // A first query decides whether the LAN tab can exist. If the device returns no
                // interface list, network editing is switched off for this dialog.
                GetInterfaceList(initialAddress);

                if (interfaceList is null)
                {
                    allowConfigureNetwork = false;
                }
            }

            if (allowConfigureNetwork)
            {
                groupBoxPrimaryNetworkDevice.Enabled = true;
                groupBoxPrimaryNetworkDevice.Visible = true;
                labelPrimaryMacAddress.Visible = true;
                successMessage = MatroxCommon.GetResourceString("IpAddressChangeSuccess");
                failureMessage = MatroxCommon.GetResourceString("IpAddressChangeFailure");
                applyWarningMessage = MatroxCommon.GetResourceString("IpAddressChangeApplyWarning");
                GetInterfaceList(initialAddress);
                radioButtonPrimaryDHCP.Text = MatroxCommon.GetResourceString("RadioButtonDHCP");
                radioButtonPrimaryStatic.Text = MatroxCommon.GetResourceString("RadioButtonStatic");
                labelPrimaryAddress.Text = MatroxCommon.GetResourceString("LabelIpv4Address");
                labelPrimarySubnet.Text = MatroxCommon.GetResourceString("LabelSubnet");
                labelPrimaryGateway.Text = MatroxCommon.GetResourceString("LabelGateway");
                labelPrimaryDNS.Text = MatroxCommon.GetResourceString("LabelDNS");
                buttonPrimaryApply.Text = MatroxCommon.GetResourceString("ButtonApply");
                buttonPrimaryCancel.Text = MatroxCommon.GetResourceString("ButtonCancel");
                // Each error icon gets a tooltip naming the expected format. The LAN2 icons are
                // set here too, even if that group stays hidden.
                toolTipErrorMessages.SetToolTip(pictureBoxPrimaryAddressError, MatroxCommon.GetResourceString("ErrorInvalidAddress"));
                toolTipErrorMessages.SetToolTip(pictureBoxPrimarySubnetError, MatroxCommon.GetResourceString("ErrorIInvalidNetmask"));
                toolTipErrorMessages.SetToolTip(pictureBoxPrimaryGatewayError, MatroxCommon.GetResourceString("ErrorInvalidAddress"));
                toolTipErrorMessages.SetToolTip(pictureBoxPrimaryDnsError, MatroxCommon.GetResourceString("ErrorInvalidDNS"));
                toolTipErrorMessages.SetToolTip(pictureBoxSecondaryAddressError, MatroxCommon.GetResourceString("ErrorInvalidAddress"));
                toolTipErrorMessages.SetToolTip(pictureBoxSecondarySubnetError, MatroxCommon.GetResourceString("ErrorIInvalidNetmask"));
                toolTipErrorMessages.SetToolTip(pictureBoxSecondaryGatewayError, MatroxCommon.GetResourceString("ErrorInvalidAddress"));
                toolTipErrorMessages.SetToolTip(pictureBoxSecondaryDnsError, MatroxCommon.GetResourceString("ErrorInvalidDNS"));
                // Filling the LAN1 fields fires their CheckedChanged and TextChanged handlers, so
                // validation icons and button states are computed as a side effect.
                RefreshPrimaryInterface();

                // The LAN2 editor is used only when exactly two interfaces were returned.
                if (interfaceList.Count == 2)
                {
                    groupBoxSecondaryNetworkDevice.Enabled = true;
                    groupBoxSecondaryNetworkDevice.Visible = true;
                    labelSecondaryMacAddress.Visible = true;
                    radioButtonSecondaryDHCP.Text = MatroxCommon.GetResourceString("RadioButtonDHCP");
                    radioButtonSecondaryStatic.Text = MatroxCommon.GetResourceString("RadioButtonStatic");
                    labelSecondaryAddress.Text = MatroxCommon.GetResourceString("LabelIpAddress");
                    labelSecondarySubnet.Text = MatroxCommon.GetResourceString("LabelSubnet");
                    labelSecondaryGateway.Text = MatroxCommon.GetResourceString("LabelGateway");
                    labelSecondaryDNS.Text = MatroxCommon.GetResourceString("LabelDNS");
                    buttonSecondaryApply.Text = MatroxCommon.GetResourceString("ButtonApply");
                    buttonSecondaryCancel.Text = MatroxCommon.GetResourceString("ButtonCancel");
                    RefreshSecondaryInterface();
                    int connectedInterfaceIndex = interfaceList[0].IPV4.Address == initialAddress ? 1 : 0;
                    var interconnectionList = WebUpdaterClient.GetNetworkInterfaces(interfaceList[connectedInterfaceIndex].IPV4.Address);
                    // A null or empty reply means the device cannot be reached through that second
                    // interface, so TransitionInterface will have to wait on the interface being
                    // changed.
                    canConnectThroughEitherInterface = interconnectionList != null && interconnectionList.Count > 0;
                }
            }
            else
            {
                TabControl.TabPages.Remove(TabPageLan);
            }
            // Each caption keeps its designer text when the resource lookup returns null.
            this.TabPageStatus.Text = MatroxCommon.GetResourceString("TabPageStatus") ?? this.TabPageStatus.Text;
            this.LabelCurrentTime.Text = MatroxCommon.GetResourceString("LabelCurrentTime") ?? this.LabelCurrentTime.Text;
            this.StatusBox.Text = MatroxCommon.GetResourceString("StatusBox") ?? this.StatusBox.Text;
            this.LabelWebConnection.Text = MatroxCommon.GetResourceString("LabelWebConnection") ?? this.LabelWebConnection.Text;
            this.LabelNtp.Text = MatroxCommon.GetResourceString("LabelNtp") ?? this.LabelNtp.Text;
            this.LabelRecordingState.Text = MatroxCommon.GetResourceString("LabelRecordingState") ?? this.LabelRecordingState.Text;
            this.LabelTemperature.Text = MatroxCommon.GetResourceString("LabelTemperature") ?? this.LabelTemperature.Text;
            this.LabelCurrentUploadStatus.Text = MatroxCommon.GetResourceString("LabelCurrentUploadStatus") ?? this.LabelCurrentUploadStatus.Text;
            this.LabelLastUploadStatus.Text = MatroxCommon.GetResourceString("LabelLastUploadStatus") ?? this.LabelLastUploadStatus.Text;
            this.LabelSSDUsage.Text = MatroxCommon.GetResourceString("LabelSSDUsage") ?? this.LabelSSDUsage.Text;
            this.labelRecordingName1.Text = MatroxCommon.GetResourceString("LabelRecordingName") ?? this.labelRecordingName1.Text;
            this.labelRecordingStart1.Text = MatroxCommon.GetResourceString("LabelRecordingStart") ?? this.labelRecordingStart1.Text;
            this.labelRecordingEnd1.Text = MatroxCommon.GetResourceString("LabelRecordingEnd") ?? this.labelRecordingEnd1.Text;
            this.labelRecordingBroadcast1.Text = MatroxCommon.GetResourceString("LabelRecordingBroadcast") ?? this.labelRecordingBroadcast1.Text;
            this.labelRecordingName2.Text = MatroxCommon.GetResourceString("LabelRecordingName") ?? this.labelRecordingName2.Text;
            this.labelRecordingStart2.Text = MatroxCommon.GetResourceString("LabelRecordingStart") ?? this.labelRecordingStart2.Text;
            this.labelRecordingEnd2.Text = MatroxCommon.GetResourceString("LabelRecordingEnd") ?? this.labelRecordingEnd2.Text;
            this.labelRecordingBroadcast2.Text = MatroxCommon.GetResourceString("LabelRecordingBroadcast") ?? this.labelRecordingBroadcast2.Text;
            this.LabelSessions.Text = MatroxCommon.GetResourceString("LabelSessions") ?? this.LabelSessions.Text;

            this.TabCurrentScheduleRecording.Text = MatroxCommon.GetResourceString("TabCurrentScheduleRecording") ?? this.TabCurrentScheduleRecording.Text;
            this.TabNextScheduleRecording.Text = MatroxCommon.GetResourceString("TabNextScheduleRecording") ?? this.TabNextScheduleRecording.Text;
            // Stays hidden until GetDeviceStatus receives at least one scheduled recording.
            this.TabControlRecording.Visible = false;

            this.LabelFirmwareVersion.Text = MatroxCommon.GetResourceString("LabelFirmware") ?? this.LabelFirmwareVersion.Text;
            this.LabelDeviceName.Text = MatroxCommon.GetResourceString("LabelDeviceName") ?? this.LabelDeviceName.Text;
            this.LabelDeviceSerialNumber.Text = MatroxCommon.GetResourceString("LabelDeviceSerialNumber") ?? this.LabelDeviceSerialNumber.Text;
            this.ButtonGetJournalUpload.Text = MatroxCommon.GetResourceString("ButtonGetUploadJournal") ?? this.ButtonGetJournalUpload.Text;
            this.TabPageSessions.Text = MatroxCommon.GetResourceString("TabPageSessions") ?? this.TabPageSessions.Text;
            this.LabelSessions.Text = MatroxCommon.GetResourceString("LabelSessions") ?? this.LabelSessions.Text;
            this.LabelSessionMessage.Text = MatroxCommon.GetResourceString("LabelSessionMessage") ?? this.LabelSessionMessage.Text;
            this.TabPageInputs.Text = MatroxCommon.GetResourceString("TabPageInputs") ?? this.TabPageInputs.Text;
            this.GroupBoxHDMIs.Text = MatroxCommon.GetResourceString("GroupBoxHDMIs") ?? this.GroupBoxHDMIs.Text;
            this.GroupBoxAnalogAudio.Text = MatroxCommon.GetResourceString("GroupBoxAnalogAudio") ?? this.GroupBoxAnalogAudio.Text;
            this.LabelLineIn1.Text = MatroxCommon.GetResourceString("LabelLineIn1") ?? this.LabelLineIn1.Text;
            this.LabelLineIn2.Text = MatroxCommon.GetResourceString("LabelLineIn2") ?? this.LabelLineIn2.Text;
            this.LabelMic.Text = MatroxCommon.GetResourceString("LabelMic") ?? this.LabelMic.Text;
            this.LabelPrimaryAudio.Text = MatroxCommon.GetResourceString("LabelPrimaryAudio") ?? this.LabelPrimaryAudio.Text;
            this.LabelPrimaryVideo.Text = MatroxCommon.GetResourceString("LabelPrimaryVideo") ?? this.LabelPrimaryVideo.Text;
            this.TabPageOutput.Text = MatroxCommon.GetResourceString("TabPageOutput") ?? this.TabPageOutput.Text;
            this.DisplayPortBox.Text = MatroxCommon.GetResourceString("LabelDisplayPort") ?? this.DisplayPortBox.Text;
            this.LabelResolutionWidth.Text = MatroxCommon.GetResourceString("LabelWidth") ?? this.LabelResolutionWidth.Text;
            this.LabelResolutionHeight.Text = MatroxCommon.GetResourceString("LabelHeight") ?? this.LabelResolutionHeight.Text;
            this.LabelPreviewMode.Text = MatroxCommon.GetResourceString("LabelPreviewMode") ?? this.LabelPreviewMode.Text;
            this.LabelDisplayPortText.Text = MatroxCommon.GetResourceString("LabelPort") ?? this.LabelDisplayPortText.Text;
            this.HeadphonesBox.Text = MatroxCommon.GetResourceString("LabelHeadphones") ?? this.HeadphonesBox.Text;
            this.LabelHeadphonesLineOut.Text = MatroxCommon.GetResourceString("LabelHeadphoneLineOut") ?? this.LabelHeadphonesLineOut.Text;
            this.TabPageStreamProxy.Text = MatroxCommon.GetResourceString("TabPageStreamProxy") ?? this.TabPageStreamProxy.Text;
            this.GroupBoxProxyRtsp.Text = MatroxCommon.GetResourceString("GroupBoxProxyRtsp") ?? this.GroupBoxProxyRtsp.Text;
            this.LabelProxyRtspPrimary.Text = MatroxCommon.GetResourceString("LabelProxyRtspPrimary") ?? this.LabelProxyRtspPrimary.Text;
            this.LabelProxyRtspSecondary.Text = MatroxCommon.GetResourceString("LabelProxyRtspSecondary") ?? this.LabelProxyRtspSecondary.Text;

            if (allowTalmevelOptions)
            {
                // The non-short-circuit & makes all six fetches run, so every tab is filled even
                // if one fails. Any single false result removes all of the extra tabs, and only
                // full success attaches the tab-change handler that starts polling.
                if (GetDeviceStatus() & GetDeviceInfo() & GetOutputsInfo() & GetSessionsAndUpdateForm() & GetInputs() & GetStreamProxy())
                {
                    this.TabControl.SelectedIndexChanged += new System.EventHandler(this.Tabs_SelectedIndexChanged);
                }
                else
                {
                    RemoveTalmevelFeatures();
                }
            }
            else
            {
                RemoveTalmevelFeatures();
            }
        }

        private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Disposing stops the previous tab's polling. The General and LAN tabs get no
            // replacement timer, so nothing polls while they are shown.
            timer.Dispose();
            if (this.TabControl.SelectedTab == this.TabPageStatus)
            {
                StatusTimerSetup();
            }
            if (this.TabControl.SelectedTab == this.TabPageSessions)
            {
                SessionTimerSetup();
            }
            if (this.TabControl.SelectedTab == this.TabPageInputs)
            {
                InputsTimerSetup();
            }
            if (this.TabControl.SelectedTab == this.TabPageOutput)
            {
                OutputsTimerSetup();
            }
            if (this.TabControl.SelectedTab == this.TabPageStreamProxy)
            {
                ProxyStreamsTimerSetup();
            }
        }

        private FormAdvanced()
        {
            // Do not allow parameterless constructor.
        }

        /// <summary>
        /// Prefers the first interface's address, falling back to initialIpAddress. It returns null
        /// when that string does not parse as an IP, for example a host name or an empty address,
        /// which GetDeviceStatus turns into an error.
        /// </summary>
        private IPAddress GetDeviceIPAddress()
        {
            string addressString;

            if (interfaceList != null && interfaceList.Count > 0)
            {
                addressString = interfaceList[0].IPV4.Address;
            }
            else
            {
                addressString = this.initialIpAddress;
            }

            IPAddress sendTo;
            IPAddress.TryParse(addressString, out sendTo);

            return sendTo;
        }

        /// <summary>
        /// Stores the device's interfaces, ordering a two-item result by MAC address compared
        /// without case. For example, "00:1a:…" and "00:0B:…" are swapped so "00:0B:…" becomes
        /// index 0. A null reply leaves interfaceList as it was, so earlier data survives a failed
        /// query.
        /// </summary>
        private void GetInterfaceList(string address)
        {
            List<DeviceNetworkInterface> list = WebUpdaterClient.GetNetworkInterfaces(address);

            if (list != null)
            {
                if (list.Count == 1)
                {
                    interfaceList = list;
                }
                else
                {
                    // Only the first two entries are compared and copied when swapping. Otherwise
                    // the device's list is kept unchanged.
                    if (string.Compare(list[0].Ethernet.Address, list[1].Ethernet.Address, true) > 0)
                    {
                        interfaceList = new List<DeviceNetworkInterface>();
                        interfaceList.Add(list[1]);
                        interfaceList.Add(list[0]);
                    }
                    else
                    {
                        interfaceList = list;
                    }
                }
            }
        }

        /// <summary>
        /// Puts LAN1's stored settings back into the form and disables Apply and Cancel first. The
        /// handlers fired by the assignments below recompute both buttons, and since the fields
        /// then match interfaceList the buttons normally stay off.
        /// </summary>
        private void RefreshPrimaryInterface()
        {
            buttonPrimaryApply.Enabled = false;
            buttonPrimaryCancel.Enabled = false;
            labelPrimaryMacAddress.Text = interfaceList[0].Ethernet.Address;

            if (interfaceList[0].IPV4.Method == "dhcp")
            {
                radioButtonPrimaryDHCP.Checked = true;
            }
            else
            {
                radioButtonPrimaryStatic.Checked = true;
            }

            textBoxPrimaryAddress.Text = interfaceList[0].IPV4.Address;
            textBoxPrimarySubnet.Text = interfaceList[0].IPV4.Netmask;
            textBoxPrimaryGateway.Text = interfaceList[0].IPV4.Gateway;
            List<string> nameservers = interfaceList[0].Nameserversettings.Nameservers.Split(' ').ToList<string>();
            textBoxPrimaryDNS.Text = string.Empty;

            foreach (String nameserver in nameservers)
            {
                IPAddress serverAddress = null;

                if (IPAddress.TryParse(nameserver, out serverAddress) && serverAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    textBoxPrimaryDNS.Text += string.Format("{0} ", serverAddress);
                }
            }

            textBoxPrimaryDNS.Text = textBoxPrimaryDNS.Text.Trim();

            // When LAN1 has no gateway but LAN2 has one, LAN2's gateway is shown if both
            // interfaces share a netmask and their addresses fall in the same subnet.
            if (interfaceList.Count > 1 && string.IsNullOrWhiteSpace(interfaceList[0].IPV4.Gateway) && !string.IsNullOrWhiteSpace(interfaceList[1].IPV4.Gateway))
            {
                if (interfaceList[0].IPV4.Netmask == interfaceList[1].IPV4.Netmask)
                {
                    string[] address1 = interfaceList[0].IPV4.Address.Split('.');
                    string[] address2 = interfaceList[1].IPV4.Address.Split('.');
                    string[] subnet1 = interfaceList[0].IPV4.Netmask.Split('.');
                    bool match = true;

                    for (int i = 0; i < 4; i++)
                    {
                        int octet1 = Convert.ToInt32(address1[i]);
                        int octet2 = Convert.ToInt32(address2[i]);
                        int maskOctet = Convert.ToInt32(subnet1[i]);

                        if ((octet1 & maskOctet) != (octet2 & maskOctet))
                        {
                            match = false;
                            break;
                        }
                    }

                    if (match)
                    {
                        // Only the text box changes; interfaceList keeps its empty gateway. In
                        // static mode this field therefore counts as modified and Apply can become
                        // enabled.
                        textBoxPrimaryGateway.Text = interfaceList[1].IPV4.Gateway;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors RefreshPrimaryInterface for index 1, but copies the nameserver string into the
        /// DNS box unchanged.
        /// </summary>
        private void RefreshSecondaryInterface()
        {
            buttonSecondaryApply.Enabled = false;
            buttonSecondaryCancel.Enabled = false;
            labelSecondaryMacAddress.Text = interfaceList[1].Ethernet.Address;

            if (interfaceList[1].IPV4.Method == "dhcp")
            {
                radioButtonSecondaryDHCP.Checked = true;
            }
            else
            {
                radioButtonSecondaryStatic.Checked = true;
            }

            textBoxSecondaryAddress.Text = interfaceList[1].IPV4.Address;
            textBoxSecondarySubnet.Text = interfaceList[1].IPV4.Netmask;
            textBoxSecondaryGateway.Text = interfaceList[1].IPV4.Gateway;
            textBoxSecondaryDNS.Text = interfaceList[1].Nameserversettings.Nameservers;

            // Borrows LAN1's gateway under the same netmask and subnet test used for LAN1. No
            // count check is needed because this runs only when two interfaces exist.
            if (string.IsNullOrWhiteSpace(interfaceList[1].IPV4.Gateway) && !string.IsNullOrWhiteSpace(interfaceList[0].IPV4.Gateway))
            {
                if (interfaceList[0].IPV4.Netmask == interfaceList[1].IPV4.Netmask)
                {
                    string[] address1 = interfaceList[0].IPV4.Address.Split('.');
                    string[] address2 = interfaceList[1].IPV4.Address.Split('.');
                    string[] subnet1 = interfaceList[0].IPV4.Netmask.Split('.');
                    bool match = true;

                    for (int i = 0; i < 4; i++)
                    {
                        int octet1 = Convert.ToInt32(address1[i]);
                        int octet2 = Convert.ToInt32(address2[i]);
                        int maskOctet = Convert.ToInt32(subnet1[i]);

                        if ((octet1 & maskOctet) != (octet2 & maskOctet))
                        {
                            match = false;
                            break;
                        }
                    }

                    if (match)
                    {
                        textBoxSecondaryGateway.Text = interfaceList[0].IPV4.Gateway;
                    }
                }
            }
        }

        /// <summary>
        /// Shows errorPictureBox unless every space-separated entry has four dot-separated parts
        /// and parses as an IP. The four-part check rejects short forms such as "10.1" that
        /// IPAddress.TryParse would accept. An empty box gives one empty entry and is therefore
        /// invalid.
        /// </summary>
        private void CheckChanges(TextBox textBox, PictureBox errorPictureBox, bool allowArray)
        {
            string[] dnsAddresses = textBox.Text.Split(' ');
            bool changesAreValid = false;

            if (dnsAddresses.Length == 1 || allowArray)
            {
                changesAreValid = true;

                foreach (string dnsAddress in dnsAddresses)
                {
                    if (dnsAddress.Split('.').Length == 4)
                    {
                        IPAddress address = null;

                        if (IPAddress.TryParse(dnsAddress, out address))
                        {
                            continue;
                        }
                    }

                    changesAreValid = false;
                    break;
                }
            }

            // The icon's visibility is the only result, and the state-change methods read it back
            // as the validity flag.
            errorPictureBox.Visible = !changesAreValid;
        }

        private void radioButtonPrimaryDHCP_CheckedChanged(object sender, EventArgs e)
        {
            PrimaryStateChanged();
        }

        private void radioButtonPrimaryStatic_CheckedChanged(object sender, EventArgs e)
        {
            PrimaryStateChanged();
        }

        /// <summary>
        /// Validation has to run before the state update because PrimaryStateChanged reads the
        /// error icons that CheckChanges sets.
        /// </summary>
        private void textBoxPrimaryAddress_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxPrimaryAddress, pictureBoxPrimaryAddressError, false);
            PrimaryStateChanged();
        }

        private void textBoxPrimarySubnet_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxPrimarySubnet, pictureBoxPrimarySubnetError, false);
            PrimaryStateChanged();
        }

        private void textBoxPrimaryGateway_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxPrimaryGateway, pictureBoxPrimaryGatewayError, false);
            PrimaryStateChanged();
        }

        private void textBoxPrimaryDNS_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxPrimaryDNS, pictureBoxPrimaryDnsError, true);
            PrimaryStateChanged();
        }

        /// <summary>
        /// Recomputes LAN1's Apply and Cancel buttons from the radio choice, the text boxes and the
        /// stored interface. Cancel only needs a modification. Apply also needs all four error
        /// icons hidden.
        /// </summary>
        private void PrimaryStateChanged()
        {
            if (!primaryStateChanging)
            {
                primaryStateChanging = true;
                // The static fields can be edited only while Static is selected.
                groupBoxPrimaryStatic.Enabled = radioButtonPrimaryStatic.Checked;
                bool modified = false;
                bool valid = !pictureBoxPrimaryAddressError.Visible &&
                    !pictureBoxPrimarySubnetError.Visible &&
                    !pictureBoxPrimaryGatewayError.Visible &&
                    !pictureBoxPrimaryDnsError.Visible;

                if (radioButtonPrimaryStatic.Checked)
                {
                    // With Static selected, a change is pending when the device currently uses
                    // DHCP or any field differs from the stored value. For example, a device on
                    // DHCP switched to Static with valid fields enables Apply immediately.
                    if (interfaceList[0].IPV4.Method == "dhcp" ||
                        textBoxPrimaryAddress.Text != interfaceList[0].IPV4.Address ||
                        textBoxPrimarySubnet.Text != interfaceList[0].IPV4.Netmask ||
                        textBoxPrimaryGateway.Text != interfaceList[0].IPV4.Gateway ||
                        textBoxPrimaryDNS.Text != interfaceList[0].Nameserversettings.Nameservers)
                    {
                        modified = true;
                    }
                }
                else
                {
                    // With DHCP selected, a change is pending only if the device currently reports
                    // the "manual" method.
                    modified = interfaceList[0].IPV4.Method == "manual";
                }

                buttonPrimaryApply.Enabled = modified && valid;
                buttonPrimaryCancel.Enabled = modified;
                primaryStateChanging = false;
            }
        }

        private void radioButtonSecondaryDHCP_CheckedChanged(object sender, EventArgs e)
        {
            SecondaryStateChanged();
        }

        private void radioButtonSecondaryStatic_CheckedChanged(object sender, EventArgs e)
        {
            SecondaryStateChanged();
        }

        private void textBoxSecondaryAddress_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxSecondaryAddress, pictureBoxSecondaryAddressError, false);
            SecondaryStateChanged();
        }

        private void textBoxSecondarySubnet_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxSecondarySubnet, pictureBoxSecondarySubnetError, false);
            SecondaryStateChanged();
        }

        private void textBoxSecondaryGateway_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxSecondaryGateway, pictureBoxSecondaryGatewayError, false);
            SecondaryStateChanged();
        }

        private void textBoxSecondaryDNS_TextChanged(object sender, EventArgs e)
        {
            CheckChanges(textBoxSecondaryDNS, pictureBoxSecondaryDnsError, true);
            SecondaryStateChanged();
        }

        /// <summary>
        /// Same rules as PrimaryStateChanged, applied to LAN2's controls and interfaceList[1].
        /// </summary>
        private void SecondaryStateChanged()
        {
            if (!secondaryStateChanging)
            {
                secondaryStateChanging = true;
                groupBoxSecondaryStatic.Enabled = radioButtonSecondaryStatic.Checked;
                bool modified = false;
                bool valid = !pictureBoxSecondaryAddressError.Visible &&
                    !pictureBoxSecondarySubnetError.Visible &&
                    !pictureBoxSecondaryGatewayError.Visible &&
                    !pictureBoxSecondaryDnsError.Visible;

                if (radioButtonSecondaryStatic.Checked)
                {
                    if (interfaceList[1].IPV4.Method == "dhcp" ||
                        textBoxSecondaryAddress.Text != interfaceList[1].IPV4.Address ||
                        textBoxSecondarySubnet.Text != interfaceList[1].IPV4.Netmask ||
                        textBoxSecondaryGateway.Text != interfaceList[1].IPV4.Gateway ||
                        textBoxSecondaryDNS.Text != interfaceList[1].Nameserversettings.Nameservers)
                    {
                        modified = true;
                    }
                }
                else
                {
                    modified = interfaceList[1].IPV4.Method == "manual";
                }

                buttonSecondaryApply.Enabled = modified && valid;
                buttonSecondaryCancel.Enabled = modified;
                secondaryStateChanging = false;
            }
        }

        /// <summary>
        /// Cancel restores the values held in interfaceList without querying the device again.
        /// </summary>
        private void buttonPrimaryCancel_Click(object sender, EventArgs e)
        {
            RefreshPrimaryInterface();
        }

        private void buttonSecondaryCancel_Click(object sender, EventArgs e)
        {
            RefreshSecondaryInterface();
        }

        /// <summary>
        /// After confirmation, sends LAN2's settings through the updater client and, on success,
        /// waits in TransitionInterface for the device to report them. Device.Lock is always called
        /// after Device.Unlock when the control was selected, whatever the result.
        /// </summary>
        private void buttonSecondaryApply_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(applyWarningMessage, string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                bool previouslyUnlocked = deviceProgressIndicatorControl.IsSelected;

                if (previouslyUnlocked)
                {
                    deviceProgressIndicatorControl.Device.Unlock();
                }

                // The group stays disabled during the request. It is enabled again by
                // TransitionInterface, by UpdateInterfaceDeviceLost, or by the failure branch
                // below.
                groupBoxSecondaryNetworkDevice.Enabled = false;
                bool result = false;

                if (radioButtonSecondaryDHCP.Checked)
                {
                    // A DHCP request names only the interface, while a static request also sends
                    // the four text boxes as typed.
                    result = deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.SetNetworkIPv4Dhcp(interfaceList[1].Ethernet.Interface);
                }
                else
                {
                    result = deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.SetNetworkIPv4Static
                        (interfaceList[1].Ethernet.Interface, textBoxSecondaryAddress.Text, textBoxSecondarySubnet.Text, textBoxSecondaryGateway.Text, textBoxSecondaryDNS.Text);
                }

                if (result)
                {
                    // An empty address tells TransitionInterface that DHCP was chosen and there is
                    // no fixed target address to look for.
                    TransitionInterface(1, radioButtonSecondaryDHCP.Checked ? string.Empty : textBoxSecondaryAddress.Text);

                    if (previouslyUnlocked)
                    {
                        deviceProgressIndicatorControl.Device.Lock();
                    }

                    MessageBox.Show(successMessage);
                }
                else
                {
                    // The device kept its settings: it is locked again and the user can retry.
                    groupBoxSecondaryNetworkDevice.Enabled = true;

                    if (previouslyUnlocked)
                    {
                        deviceProgressIndicatorControl.Device.Lock();
                    }

                    MessageBox.Show(failureMessage);
                }
            }
        }

        /// <summary>
        /// Same flow as buttonSecondaryApply_Click for LAN1, except that the result of
        /// TransitionInterface matters: when the device is lost, Lock is skipped and the dialog
        /// closes after the success message.
        /// </summary>
        private void buttonPrimaryApply_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(applyWarningMessage, string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                bool previouslyUnlocked = deviceProgressIndicatorControl.IsSelected;

                if (previouslyUnlocked)
                {
                    deviceProgressIndicatorControl.Device.Unlock();
                }

                groupBoxPrimaryNetworkDevice.Enabled = false;
                bool result = false;

                if (radioButtonPrimaryDHCP.Checked)
                {
                    result = deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.SetNetworkIPv4Dhcp(interfaceList[0].Ethernet.Interface);
                }
                else
                {
                    result = deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.SetNetworkIPv4Static
                        (interfaceList[0].Ethernet.Interface, textBoxPrimaryAddress.Text, textBoxPrimarySubnet.Text, textBoxPrimaryGateway.Text, textBoxPrimaryDNS.Text);
                }

                if (result)
                {
                    bool interconnect = TransitionInterface(0, radioButtonPrimaryDHCP.Checked ? string.Empty : textBoxPrimaryAddress.Text);

                    if (previouslyUnlocked && interconnect)
                    {
                        deviceProgressIndicatorControl.Device.Lock();
                    }

                    MessageBox.Show(successMessage);

                    if (!interconnect)
                    {
                        Close();
                    }
                }
                else
                {
                    // The device kept its settings: it is locked again and the user can retry.
                    groupBoxPrimaryNetworkDevice.Enabled = true;

                    if (previouslyUnlocked)
                    {
                        deviceProgressIndicatorControl.Device.Lock();
                    }

                    MessageBox.Show(failureMessage);
                }
            }
        }

        /// <summary>
        /// Waits for the device to report the new settings on interfaceList[interfaceIndex] and
        /// updates the dialog and the device control accordingly. It runs on the UI thread and
        /// blocks it for the whole wait. It returns false and marks the device lost when the
        /// address cannot be found or the new state never appears.
        /// </summary>
        private bool TransitionInterface(int interfaceIndex, string staticAddress)
        {
            // The old address is captured before polling replaces interfaceList, so it can later
            // be matched against the control's address.
            string currentAddress = this.interfaceList[interfaceIndex].IPV4.Address;

            // If we can connect only to the interface we are reconfiguring,
            // wait until it is reconfigured before returning.
            string deviceAddress = null;

            if (canConnectThroughEitherInterface)
            {
                deviceAddress = interfaceList[interfaceIndex == 0 ? 1 : 0].IPV4.Address;
            }
            else if (string.IsNullOrWhiteSpace(staticAddress))
            {
                // The address is cleared so the loop below can tell when discovery writes a fresh
                // one.
                this.deviceProgressIndicatorControl.Address = string.Empty;
                Thread.Sleep(1000);

                DeviceProgressIndicatorControl.parentForm.UpdateInProgress = true;

                // StartUpnpDetection resets the configure buttons so should be called before the following modifications of the button states
                // since buttons might be re-enabled.
                DeviceProgressIndicatorControl.parentForm.StartUpnpDetection(false);

                DateTime startTime = DateTime.Now;

                // Polls every 200 ms. The (int) cast means it gives up once 29 whole seconds have
                // passed; at 28.9 s the value is still 28 and polling continues.
                while (string.IsNullOrWhiteSpace(this.deviceProgressIndicatorControl.Address))
                {
                    Thread.Sleep(200);
                    TimeSpan ts = DateTime.Now - startTime;

                    if ((int)ts.TotalSeconds > 28)
                    {
                        break;
                    }
                }

                DeviceProgressIndicatorControl.parentForm.StopUpnpDetection();
                Thread.Sleep(1000);
                DeviceProgressIndicatorControl.parentForm.UpdateInProgress = false;

                // Discovery found nothing, so there is no address to poll.
                if (string.IsNullOrWhiteSpace(this.deviceProgressIndicatorControl.Address))
                {
                    UpdateInterfaceDeviceLost(interfaceIndex);

                    return false;
                }

                deviceAddress = this.deviceProgressIndicatorControl.Address;
            }
            else
            {
                deviceAddress = staticAddress;
            }

            bool success = false;
            // configureInterfaceForDhcp is the requested mode. dhcpConfigured is the mode the
            // device had before the change, read before any refresh replaces the list.
            bool configureInterfaceForDhcp = interfaceIndex == 0 ? radioButtonPrimaryDHCP.Checked : radioButtonSecondaryDHCP.Checked;
            bool dhcpConfigured = interfaceList[interfaceIndex].IPV4.Method == "dhcp";
            DateTime startedWaitingTime = DateTime.Now;

            while (!success)
            {
                Thread.Sleep(50);
                TimeSpan ts = DateTime.Now - startedWaitingTime;

                // The second wait ends once 10 whole seconds have elapsed. Each round sleeps 50 ms
                // and may wait up to 10 ms more for a ping.
                if ((int)ts.TotalSeconds > 9)
                {
                    break;
                }

                bool bCanConnect = false;

                // This check fails on Linux, so for now we only perform it on Windows.
                if (Path.DirectorySeparatorChar == '\\')
                {
                    using (Ping ping = new Ping())
                    {
                        bCanConnect = ping.Send(deviceAddress, 10).Status == IPStatus.Success;
                    }
                }
                else
                {
                    bCanConnect = true;
                }

                // When the ping fails, the interface list is not refreshed and the previous entry
                // is checked again on the next round.
                if (bCanConnect)
                {
                    GetInterfaceList(deviceAddress);
                }

                // A blank address means the interface has no address yet, for example while it is
                // still waiting for a DHCP lease, so polling continues.
                if (!string.IsNullOrWhiteSpace(interfaceList[interfaceIndex].IPV4.Address))
                {
                    // Success depends on the direction of the change. Leaving DHCP succeeds as
                    // soon as the method is no longer "dhcp". Entering DHCP needs the method
                    // "dhcp". Static to static needs the reported address to equal the typed one,
                    // for example 192.168.1.50.
                    if (dhcpConfigured)
                    {
                        success = interfaceList[interfaceIndex].IPV4.Method != "dhcp";
                    }
                    else if (configureInterfaceForDhcp)
                    {
                        success = interfaceList[interfaceIndex].IPV4.Method == "dhcp";
                    }
                    else
                    {
                        success = interfaceList[interfaceIndex].IPV4.Address == staticAddress;
                    }
                }
            }

            if (success)
            {
                // The refresh also re-runs validation and button state for the reconfigured
                // interface.
                if (interfaceIndex == 0)
                {
                    RefreshPrimaryInterface();
                }
                else
                {
                    RefreshSecondaryInterface();
                }

                // Addresses are rewritten only when the device control was tracking the interface
                // that just changed, either by its old IP or by the host name it was opened with.
                if (this.deviceProgressIndicatorControl.Address == currentAddress || this.deviceProgressIndicatorControl.Address == dnsAddress)
                {
                    string newAddress = this.interfaceList[interfaceIndex].IPV4.Address;
                    // When the dialog was opened by host name, the new IP is resolved back to a
                    // name so the control keeps using names. If the lookup fails, newAddress stays
                    // the raw IP.
                    if (!string.IsNullOrWhiteSpace(dnsAddress))
                    {
                        // This should work because the address should have been found using reverse UPNP or UDP multicast.
                        try
                        {
                            newAddress = Dns.GetHostEntry(IPAddress.Parse(newAddress)).HostName;
                        }
                        catch
                        {
                        }
                    }
                    // All four holders of the address are updated together so later requests from
                    // any of them reach the new address.
                    this.deviceProgressIndicatorControl.Address = newAddress;
                    this.deviceProgressIndicatorControl.Device.NetworkAddress = newAddress;
                    this.deviceProgressIndicatorControl.Device.Authenticator.Address = newAddress;
                    this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.Address = newAddress;
                }

                if (interfaceIndex == 0)
                {
                    groupBoxPrimaryNetworkDevice.Enabled = true;
                }
                else
                {
                    groupBoxSecondaryNetworkDevice.Enabled = true;
                }

                return true;
            }
            else
            {
                UpdateInterfaceDeviceLost(interfaceIndex);

                return false;
            }
        }

        /// <summary>
        /// Marks the device as unreachable: the address becomes "Unknown", the control is
        /// deselected, its configure button is disabled and its progress bar turns grey (85, 85,
        /// 85). The edited group is enabled again so the user is not left with a frozen editor.
        /// </summary>
        private void UpdateInterfaceDeviceLost(int interfaceIndex)
        {
            this.deviceProgressIndicatorControl.Address = "Unknown";
            this.deviceProgressIndicatorControl.IsSelected = false;
            this.deviceProgressIndicatorControl.EnableConfigureButton(false);
            this.deviceProgressIndicatorControl.ProgressIndicator.SetProgressBarColor(Color.FromArgb(85, 85, 85));
            buttonPrimaryApply.Enabled = false;
            buttonPrimaryCancel.Enabled = false;

            if (interfaceIndex == 0)
            {
                groupBoxPrimaryNetworkDevice.Enabled = true;
            }
            else
            {
                groupBoxSecondaryNetworkDevice.Enabled = true;
            }
        }

        /// <summary>
        /// Lets the user pick a folder and awaits the device's debug logs into it, keeping the UI
        /// responsive. Erase is disabled for the duration, which FormAdvanced_FormClosing uses to
        /// tell that a download is running.
        /// </summary>
        private async void buttonGetLogs_Click(object sender, EventArgs e)
        {
            buttonEraseLogs.Enabled = false;
            // Places the thin progress bar just under the Get Logs button, wherever that button
            // has been moved. For example, a button at (12, 215) puts the bar at (13, 248).
            this.progressBarLogs.Location = new Point(this.buttonGetLogs.Location.X + 1, this.buttonGetLogs.Location.Y + 33);
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = MatroxCommon.GetResourceString("DownloadDeviceLogs");

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.isLogTaskRunning = true;
                this.progressBarLogs.Visible = true;
                string folderPath = folderBrowserDialog.SelectedPath;

                // On success Item2 holds the saved file's name, which is joined to the folder for
                // the message.
                System.Tuple<WebUpdaterClient.Status, string> result = await this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.GetDebugLogsAsync(folderPath);

                WebUpdaterClient.Status status = result.Item1;
                string errorMsg = result.Item2;

                // The bar shows only fixed steps, 50% after the call returns and 100% on success,
                // not real transfer progress.
                this.progressIndicatorLogs.PercentComplete = 50;

                if (status == WebUpdaterClient.Status.Success)
                {
                    this.progressIndicatorLogs.PercentComplete = 100;
                    MessageBox.Show(MatroxCommon.GetResourceString("LogsSavedMessage").Replace("%file%", Path.Combine(folderPath, errorMsg)));
                }
                else
                {
                    // The failure message shows the status name, not Item2.
                    MessageBox.Show(MatroxCommon.GetResourceString("LogsFailedCopyMessage").Replace("%error%", status.ToString()));
                }
            }

            // This reset also runs when the folder dialog is cancelled, so Erase is re-enabled in
            // every path.
            buttonEraseLogs.Enabled = true;
            progressBarLogs.Visible = false;
            this.progressIndicatorLogs.PercentComplete = 0;
            this.isLogTaskRunning = false;
        }

        /// <summary>
        /// After a Yes confirmation, awaits deletion of the device logs. Get Logs stays disabled
        /// meanwhile, and FormAdvanced_FormClosing uses that to pick the erase warning.
        /// </summary>
        private async void buttonEraseLogs_ClickAsync(object sender, EventArgs e)
        {
            if (MessageBox.Show(MatroxCommon.GetResourceString("WarningEraseLogs"), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                buttonGetLogs.Enabled = false;
                this.isLogTaskRunning = true;

                WebUpdaterClient.Status status = await this.deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.DeleteDebugLogsAsync();

                if (status == WebUpdaterClient.Status.Success)
                {
                    MessageBox.Show(MatroxCommon.GetResourceString("LogsErasedMessage"));
                }
                else
                {
                    MessageBox.Show(MatroxCommon.GetResourceString("LogsFailedErasureMessage").Replace("%error%", status.ToString()));
                }

                buttonGetLogs.Enabled = true;
                this.isLogTaskRunning = false;
            }
        }

        /// <summary>
        /// After confirmation, disables the whole tab control and formats on a new thread so the
        /// form can still repaint while the device works.
        /// </summary>
        private void buttonFormatSSD_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(MatroxCommon.GetResourceString("WarningFormatSSD"), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
            TabControl.Enabled = false;
            Thread formatThread = new Thread(() =>
            {
                FormatSSD();
            });

            formatThread.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread and ignores FormatSsdDrive's result. Both Invoke calls marshal
        /// to the UI thread. The first one blocks until the message box is closed, so the tabs come
        /// back only after the user dismisses it.
        /// </summary>
        private void FormatSSD()
        {
            deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.FormatSsdDrive();

            this.Invoke((MethodInvoker)(() =>
            {
                MessageBox.Show(MatroxCommon.GetResourceString("MessageFormatComplete"), string.Empty);
            }));

            this.Invoke((MethodInvoker)(() =>
            {
                TabControl.Enabled = true;
            }));
        }

        private void buttonCertificateInformation_Click(object sender, EventArgs e)
        {
            MessageBox.Show(certificateMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
       
        /// <summary>
        /// Fills the status tab from one GetStatus request and returns false on any exception. A
        /// failure part-way can leave some labels updated and others stale. It runs once from the
        /// constructor and then on every status timer tick.
        /// </summary>
        private bool GetDeviceStatus()
        {
            bool bResult = true;

            try
            {
                string lblIsTrue = MatroxCommon.GetResourceString("LabelIsTrue") ?? "Yes";
                string lblIsFalse = MatroxCommon.GetResourceString("LabelIsFalse") ?? "No";
                IPAddress sendTo = GetDeviceIPAddress();
                // A null address is turned into an exception so it takes the same false path as a
                // network error.
                if (sendTo is null)
                {
                    throw new UserInterfaceException(MatroxCommon.GetResourceString("ConfigurationMessageErrorBadIpSyntaxe"));
                }
                StatusResponse statusResult = deviceHttpClient.GetStatus(sendTo);
                StatusResponse.RecorderStatus status = statusResult.Status;
                labelCurrentTimeValue.Text = statusResult.CurrentTime.ToString();
                labelWebConnectionValue.Text = GetWebConnectionString(status.WebConnectionStatus);
                labelWebConnectionValue.ForeColor = status.WebConnectionStatus == StatusResponse.WebConnectionStatus.Connected ? Color.Green : Color.Red;
                labelNtpValue.Text = GetNtpString(status.NTPStatus);
                labelNtpValue.ForeColor = status.NTPStatus == StatusResponse.NTPStatus.TimeSynchronized ? Color.Green : Color.Red;
                labelRecordingStateValue.Text = GetRecordingStateString(status.CurrentRecordingState);
                // Colours: Paused is blue, Recording green, and every other state, such as
                // Previewing, gold.
                labelRecordingStateValue.ForeColor = status.CurrentRecordingState == StatusResponse.CurrentRecordingState.Paused ? Color.Blue : status.CurrentRecordingState == StatusResponse.CurrentRecordingState.Recording ? Color.Green : Color.Gold;
                labelCurrentUploadStatusValue.Text = GetCurrentUploadStateString(status.CurrentUploadStatus);
                labelCurrentUploadStatusValue.ForeColor = status.CurrentUploadStatus == StatusResponse.CurrentUploadStatus.Idle ? Color.Blue : status.CurrentUploadStatus == StatusResponse.CurrentUploadStatus.Uploading ? Color.Green : Color.Gold;
                labelLastUploadStatusValue.Text = GetLastUploadStateString(status.LastUploadStatus);
                // Last upload colours: Succeeded green, None blue, Resumed gold, and any other
                // value, including Failed and MultipleFailures, red.
                labelLastUploadStatusValue.ForeColor = status.LastUploadStatus == StatusResponse.LastUploadStatus.Succeeded ? Color.Green : status.LastUploadStatus == StatusResponse.LastUploadStatus.None ? Color.Blue : status.LastUploadStatus == StatusResponse.LastUploadStatus.Resumed ? Color.Gold : Color.Red;
                labelTemperatureValue.Text = status.Temperature.ToString() + " °C";
                labelSSDUsageValue.Text = status.SSDUsage.ToString() + "%";

                // The recording tabs are rebuilt only when the schedule differs from the previous
                // response.
                if (!statusResult.Recordings.SequenceEqual(lastScheduleRecordings))
                {
                    // Both pages are cleared and re-added so a Next tab removed on an earlier pass
                    // comes back.
                    TabControlRecording.TabPages.Clear();
                    TabControlRecording.Controls.Add(TabCurrentScheduleRecording);
                    TabControlRecording.Controls.Add(TabNextScheduleRecording);
                    // With no recordings the tabs are hidden and the method returns early.
                    if (statusResult.Recordings.Length == 0)
                    {
                        TabControlRecording.Visible = false;
                        lastScheduleRecordings = statusResult.Recordings;
                        return true;
                    }
                    // One recording shows only the Current tab. Two or more show the first two
                    // entries and ignore the rest.
                    if (statusResult.Recordings.Length == 1)
                    {
                        TabControlRecording.Visible = true;
                        TabControlRecording.TabPages.Remove(TabNextScheduleRecording);
                    }
                    else if (statusResult.Recordings.Length >= 2)
                    {
                        TabControlRecording.Visible = true;
                        labelRecordingNameValue2.Text = statusResult.Recordings[1].Name;
                        labelRecordingStartValue2.Text = statusResult.Recordings[1].StartTime.ToString();
                        labelRecordingEndValue2.Text = statusResult.Recordings[1].EndTime.ToString();
                        labelRecordingBroadcastValue2.Text = statusResult.Recordings[1].IsBroadcast ? lblIsTrue : lblIsFalse;
                        labelRecordingBroadcastValue2.ForeColor = statusResult.Recordings[1].IsBroadcast ? Color.Green : Color.Red;
                    }

                    labelRecordingNameValue1.Text = statusResult.Recordings[0].Name;
                    labelRecordingStartValue1.Text = statusResult.Recordings[0].StartTime.ToString();
                    labelRecordingEndValue1.Text = statusResult.Recordings[0].EndTime.ToString();
                    labelRecordingBroadcastValue1.Text = statusResult.Recordings[0].IsBroadcast ? lblIsTrue : lblIsFalse;
                    labelRecordingBroadcastValue1.ForeColor = statusResult.Recordings[0].IsBroadcast ? Color.Green : Color.Red;
                }
                // The snapshot is saved so the next tick can skip an unchanged schedule.
                lastScheduleRecordings = statusResult.Recordings;
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Fills the General tab's identity labels from the device and returns false on any
        /// exception. The PCB label set from local firmware data is overwritten here with the
        /// reported hardware version.
        /// </summary>
        private bool GetDeviceInfo()
        {
            bool bResult = true;

            try
            {
                IPAddress sendTo = GetDeviceIPAddress();
                DeviceInformationResponse infoResponse = deviceHttpClient.GetDeviceInfo(sendTo);
                LabelNameValue.Text = infoResponse.DeviceName;
                LabelFirmwareValue.Text =  infoResponse.FirmwareVersion;
                labelPcbValue.Text = infoResponse.HardwareVersion;
                LabelSerialNumValue.Text = infoResponse.DeviceSerialNumber;
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Reconciles the session panels with the device's list by SessionId instead of rebuilding
        /// them. For example, panels {A, B} and a response {B, C} remove A, update B in place and
        /// add a new panel for C.
        /// </summary>
        private bool GetSessionsAndUpdateForm()
        {
            bool bResult = true;

            try
            {
                IPAddress sendTo = GetDeviceIPAddress();
                SessionResponse sessionResponse = deviceHttpClient.GetSessions(sendTo);
                List<SessionPanel> oldSessionPanelList = PanelListSessions.Controls.OfType<SessionPanel>().ToList<SessionPanel>();
                // Works on a copy, so matched sessions can be removed from it without changing the
                // response.
                List<SessionResponse.SessionData> newSessionList = sessionResponse.Sessions.Select(p => p).ToList();
                foreach (SessionPanel oldSession in oldSessionPanelList)
                {
                    // If the response repeats an Id, the first match updates the existing panel
                    // and the repeats become new panels.
                    SessionResponse.SessionData foundSession = newSessionList.FirstOrDefault(p => p.Id == oldSession.SessionId);
                    if (foundSession == null)
                    {
                        PanelListSessions.Controls.Remove(oldSession);
                    }
                    else
                    {
                        oldSession.UpdateSessionData(foundSession);
                        newSessionList.Remove(foundSession);
                    }
                }
                foreach (SessionResponse.SessionData newSession in newSessionList)
                {
                    SessionPanel panel = new SessionPanel(this.resources);
                    panel.UpdateSessionData(newSession);
                    PanelListSessions.Controls.Add(panel);
                }
                // The "no sessions" label is shown only while the panel holds no session panels.
                if (PanelListSessions.Controls.OfType<SessionPanel>().Any<SessionPanel>())
                {
                    PanelListSessions.Controls.Remove(LabelSessionMessage);
                }
                else
                {
                    PanelListSessions.Controls.Add(LabelSessionMessage);
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Saves the device's upload journal as a CSV in a folder the user picks. The request runs
        /// on the UI thread. The header is always written, and a row follows for each entry.
        /// </summary>
        private void ButtonGetJournalUpload_Click(object sender, EventArgs e)
        {
            string dialogTitle = MatroxCommon.GetResourceString("DownloadUploadJournal") ?? "Download Upload Journal";
            string failedSave = MatroxCommon.GetResourceString("MessageFailedToSaveUploadJournal") ?? "Failed to save the upload journal:";
            string fileInUse = MatroxCommon.GetResourceString("WarningFileInUse") ?? "An exisiting file at that location is already in use. Close it and try again.";
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = dialogTitle;

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                IPAddress sendTo = GetDeviceIPAddress();
                List<UploadJournalEntry> entries = deviceHttpClient.GetUploadJournal(sendTo).UploadJournalEntries;
                string folderpath = folderBrowserDialog.SelectedPath;
                // The hours use 00-23 and "h" is a literal, so 14:07 becomes "14h07". The month
                // name in the date stamp follows the current culture.
                string timeStamp = System.DateTime.Now.TimeOfDay.ToString(@"hh\hmm");
                string dateStamp = System.DateTime.Now.ToString("MMMM-dd-yyyy");
                string fileName = "UploadJournal-" + dateStamp + "-" + timeStamp + ".csv";
                string filepath = System.IO.Path.Combine(folderpath, fileName);

                // An existing file with the same name is deleted first. Saving stops only if that
                // delete throws.
                if (IsUploadJournalFileInUse(filepath))
                {
                    MessageBox.Show(fileInUse);
                    return;
                }
                try
                {
                    WriteHeaderUploadFile(filepath);
                }
                catch
                {
                    MessageBox.Show(failedSave);
                    return;
                }
                // With no entries, the file keeps only its header and no confirmation is shown.
                if (entries != null && entries.Count > 0)
                {
                    try
                    {
                        using (StreamWriter stream = File.AppendText(filepath))
                        {
                            foreach (UploadJournalEntry entry in entries)
                            {
                                // Missing times give empty fields. The long date is quoted because
                                // it may contain commas that would otherwise split the column.
                                string UploadStartTime = entry.UploadStartTime?.ToLongTimeString();
                                string UploadStartTimeDate = "\"" + entry.UploadStartTime?.ToLongDateString() + "\"";
                                string UploadEndTime = entry.UploadEndTime?.ToLongTimeString();
                                // The "#.00" format prints no leading zero, so 0 becomes ".00" and
                                // 1234.5 becomes "1234.50".
                                string UploadSpeed = entry.UploadSpeed.ToString("#.00");
                                // TotalSize is divided by 1000 before formatting; for example,
                                // 2500000 becomes "2500.00".
                                string UploadSize = (entry.TotalSize / 1000).ToString("#.00");
                                // Field order must match the header built in
                                // WriteHeaderUploadFile.
                                string entryString = $"{entry.SessionId},{entry.Title},{UploadSize},{UploadStartTimeDate},{UploadStartTime},{UploadEndTime},{UploadSpeed},{entry.HasSucceeded},{entry.UploadType}";

                                stream.WriteLine(entryString);
                            }
                            string saveMessage = "The upload journal was saved in " + filepath;
                            // The resource template's %folderpath% placeholder receives the full
                            // file path, not just the folder.
                            if (MatroxCommon.GetResourceString("MessageUploadJournalWasSaved") != null)
                            {
                                saveMessage = MatroxCommon.GetResourceString("MessageUploadJournalWasSaved").Replace("%folderpath%", filepath);
                            }
                            MessageBox.Show(saveMessage);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Fills the inputs tab and returns false on any exception. The HDMI panels are rebuilt
        /// only when the HDMI array changed. The analog labels are refreshed on every call and
        /// expect at least three analog entries.
        /// </summary>
        private bool GetInputs()
        {
            bool bResult = true;

            try
            {
                string lblIsConnected = MatroxCommon.GetResourceString("LabelIsConnected") ?? "Connected";
                string lblIsNotConnected = MatroxCommon.GetResourceString("LabelIsNotConnected") ?? "Not Connected";
                IPAddress sendTo = GetDeviceIPAddress();
                InputsResponse inputResult = deviceHttpClient.GetInputs(sendTo);
                if (!lastHDMI.SequenceEqual(inputResult.HDMIs))
                {
                    PanelHDMI.Controls.Clear();
                    foreach (InputsResponse.HDMIData hdmi in inputResult.HDMIs)
                    {
                        HDMIPanel panel = new HDMIPanel(this.resources);
                        if (hdmi.Resolution != null)
                        {
                            // The frame rate is the numerator over the denominator while the port
                            // is active, and 0 otherwise. For example, 60000/1001 shows as "1920 x
                            // 1080 at 59.94 fps".
                            double fps = hdmi.IsActive ? ((double)hdmi.Resolution.Fps_num / (double)hdmi.Resolution.Fps_denom) : 0;
                            string fpsString = fps.ToString("N2");
                            // Display names come from resource keys formed as "PrimaryEnum" plus
                            // the device's enum name. A port without resolution data gets no name
                            // set.
                            panel.SetName(MatroxCommon.GetResourceString("PrimaryEnum" + hdmi.Name.ToString()));
                            panel.SetResolution(hdmi.Resolution.Width.ToString() + " x " + hdmi.Resolution.Height.ToString() + " at " + fpsString + " fps");
                        }
                        else
                        {
                            panel.SetResolution("");
                        }
                        panel.SetAudioDetected(hdmi.IsAudio);
                        panel.SetPortActive(hdmi.IsActive);
                        panel.SetPassThrough(hdmi.IsPassThroughActive);
                        PanelHDMI.Controls.Add(panel);
                        // The panel is added to the container before its range and level are set,
                        // and the range runs from 1 to the number of quality ladders.
                        panel.SetNumericRange(1, hdmi.CurrentQualityLadders.Length);
                        panel.SetQualityLevel(hdmi.CurrentQualityLadders);
                    }
                }

                // Entries 0, 1 and 2 feed the two line inputs and the microphone, in that order;
                // their captions are replaced by the device-reported names.
                LabelLineIn1.Text = MatroxCommon.GetResourceString("PrimaryEnum" + inputResult.AnalogAudios[0].Name.ToString());
                LabelLineIn1IsConnected.Text = inputResult.AnalogAudios[0].IsConnected ? lblIsConnected : lblIsNotConnected;
                LabelLineIn1IsConnected.ForeColor = inputResult.AnalogAudios[0].IsConnected ? Color.Green : Color.Red;
                LabelLineIn2.Text = MatroxCommon.GetResourceString("PrimaryEnum" + inputResult.AnalogAudios[1].Name.ToString());
                LabelLineIn2IsConnected.Text = inputResult.AnalogAudios[1].IsConnected ? lblIsConnected : lblIsNotConnected;
                LabelLineIn2IsConnected.ForeColor = inputResult.AnalogAudios[1].IsConnected ? Color.Green : Color.Red;
                LabelMic.Text = MatroxCommon.GetResourceString("PrimaryEnum" + inputResult.AnalogAudios[2].Name.ToString());
                LabelMicIsConnected.Text = inputResult.AnalogAudios[2].IsConnected ? lblIsConnected : lblIsNotConnected;
                LabelMicIsConnected.ForeColor = inputResult.AnalogAudios[2].IsConnected ? Color.Green : Color.Red;
                LabelPrimaryAudioValue.Text = MatroxCommon.GetResourceString("PrimaryEnum" + inputResult.PrimaryAudio);
                LabelPrimaryVideoValue.Text = MatroxCommon.GetResourceString("PrimaryEnum" + inputResult.PrimaryVideo);
                lastHDMI = inputResult.HDMIs;
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Fills the outputs tab from one GetOutputs request and returns false on any exception. An
        /// inactive DisplayPort reports 0 fps, shown as "0.00".
        /// </summary>
        public bool GetOutputsInfo()
        {
            bool bResult = true;

            try
            {
                IPAddress sendTo = GetDeviceIPAddress();
                OutputsResponse outputResult = deviceHttpClient.GetOutputs(sendTo);
                DisplayPort displayPort = outputResult.DisplayPort;
                Headphone headphone = outputResult.Headphone;
                string lblIsActive = MatroxCommon.GetResourceString("LabelIsActive") ?? "Active";
                string lblIsNotActive = MatroxCommon.GetResourceString("LabelIsNotActive") ?? "Not Active";
                string lblIsConnected = MatroxCommon.GetResourceString("LabelIsConnected") ?? "Connected";
                string lblIsNotConnected = MatroxCommon.GetResourceString("LabelIsNotConnected") ?? "Not connected";
                double frames = displayPort.IsActive ? ((double)displayPort.Resolution.Fps_num / (double)displayPort.Resolution.Fps_denom) : 0;
                string strFrames = frames.ToString("N2");
                LabelResolutionWidthValue.Text = displayPort.Resolution.Width.ToString() + " " + MatroxCommon.GetResourceString("LabelPixels");
                LabelResolutionHeightValue.Text = displayPort.Resolution.Height.ToString() + " " + MatroxCommon.GetResourceString("LabelLines");
                LabelResolutionValue.Text = displayPort.Resolution.Width.ToString() + " x " + displayPort.Resolution.Height.ToString();
                LabelPreviewModeValue.Text = displayPort.PreviewMode;
                LabelFramesPerSecValue.Text = strFrames;
                LabelIsActiveValue.Text = displayPort.IsActive ? lblIsActive : lblIsNotActive;
                LabelIsActiveValue.ForeColor = displayPort.IsActive ? Color.Green : Color.Red;
                LabelIsConnectedValue.Text = headphone.IsConnected ? lblIsConnected : lblIsNotConnected;
                LabelIsConnectedValue.ForeColor = headphone.IsConnected ? Color.Green : Color.Red;
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Shows up to two RTSP URIs from the device and returns false on any exception. An empty
        /// slot shows the red "not enabled" text and hides its type label.
        /// </summary>
        public bool GetStreamProxy()
        {
            bool bResult = true;

            try
            {
                string lblIsNotEnabled = MatroxCommon.GetResourceString("LabelIsNotEnabled") ?? "Not enabled";
                IPAddress sendTo = GetDeviceIPAddress();
                ProxyStreamsResponse proxyResult = deviceHttpClient.GetProxyStreams(sendTo);
                // Only the first two device entries are considered, and blanks are dropped after
                // that cut. For example, entries ["", U1, U2] leave only U1, so U1 appears in the
                // Stream 1 box, Stream 2 shows "not enabled" and U2 is never shown.
                var RtspUriList = proxyResult.RtspStreams.Uris.Take(2).Where(p => !string.IsNullOrWhiteSpace(p.Uri));
                var PrimaryUri = RtspUriList.FirstOrDefault();
                var SecondaryUri = RtspUriList.Skip(1).FirstOrDefault();

                if (PrimaryUri != null)
                {
                    RtspPrimaryUri.Text = PrimaryUri.Uri;
                    RtspPrimaryUri.ForeColor = Color.Green;
                    // The type label follows each entry's IsPrimary flag, not its position, so the
                    // Stream 1 box can read "( Secondary )".
                    labelStream1Type.Text = PrimaryUri.IsPrimary ? "( Primary )" : "( Secondary )";
                    labelStream1Type.Visible = true;
                }
                else
                {
                    RtspPrimaryUri.Text = lblIsNotEnabled;
                    RtspPrimaryUri.ForeColor = Color.Red;
                    labelStream1Type.Visible = false;
                }
                if (SecondaryUri != null)
                {
                    RtspSecondaryUri.Text = SecondaryUri.Uri;
                    RtspSecondaryUri.ForeColor = Color.Green;
                    labelStream2Type.Text = SecondaryUri.IsPrimary ? "( Primary )" : "( Secondary )";
                    labelStream2Type.Visible = true;
                }
                else
                {
                    RtspSecondaryUri.Text = lblIsNotEnabled;
                    RtspSecondaryUri.ForeColor = Color.Red;
                    labelStream2Type.Visible = false;
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Each setup method creates a fresh 5-second timer bound to one tab's handler.
        /// Tabs_SelectedIndexChanged has already disposed the old timer, so only one tab is polled
        /// at a time.
        /// </summary>
        private void StatusTimerSetup()
        {
            this.timer = new Timer();
            this.timer.Tick += new EventHandler(StatusTimerEventProcessor);
            this.timer.Interval = 5000;
            this.timer.Enabled = true;
            this.timer.Start();
        }

        private void SessionTimerSetup()
        {
            this.timer = new Timer();
            this.timer.Tick += new EventHandler(SessionTimerEventProcessor);
            this.timer.Interval = 5000;
            this.timer.Enabled = true;
            this.timer.Start();
        }
        private void InputsTimerSetup()
        {
            this.timer = new Timer();
            this.timer.Tick += new EventHandler(InputsTimerEventProcessor);
            this.timer.Interval = 5000;
            this.timer.Enabled = true;
            this.timer.Start();
        }

        private void OutputsTimerSetup()
        {
            this.timer = new Timer();
            this.timer.Tick += new EventHandler(OutputsTimerEventProcessor);
            this.timer.Interval = 5000;
            this.timer.Enabled = true;
            this.timer.Start();
        }

        private void ProxyStreamsTimerSetup()
        {
            this.timer = new Timer();
            this.timer.Tick += new EventHandler(ProxyStreamsTimerEventProcessor);
            this.timer.Interval = 5000;
            this.timer.Enabled = true;
            this.timer.Start();
        }

        /// <summary>
        /// Every tick handler stops the timer around its fetch, so the next refresh comes 5 seconds
        /// after the previous one finished, however long the HTTP call took.
        /// </summary>
        private void StatusTimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            timer.Stop();

            GetDeviceStatus();

            timer.Start();
        }

        private void SessionTimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            timer.Stop();

            GetSessionsAndUpdateForm();

            timer.Start();
        }

        private void InputsTimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            timer.Stop();

            GetInputs();

            timer.Start();
        }

        private void OutputsTimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            timer.Stop();

            GetOutputsInfo();

            timer.Start();
        }

        private void ProxyStreamsTimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            timer.Stop();

            GetStreamProxy();

            timer.Start();
        }

        /// <summary>
        /// Stops whichever tab timer is current so no tick runs against a closed form.
        /// </summary>
        private void FormAdvanced_FormClosed(object sender, FormClosedEventArgs e)
        {
            timer.Stop();
            timer.Dispose();
        }

        /// <summary>
        /// Deletes an existing file at filepath and reports true only when that delete throws. A
        /// missing file, or one removed successfully, returns false.
        /// </summary>
        private bool IsUploadJournalFileInUse(string filepath)
        {
            if (File.Exists(filepath))
            {
                try
                {
                    File.Delete(filepath);
                }
                catch
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates or overwrites the file and writes one header line, with each column title taken
        /// from a resource or its English fallback.
        /// </summary>
        private void WriteHeaderUploadFile(string filepath)
        {
            using (StreamWriter stream = File.CreateText(filepath))
            {
                string upldId = MatroxCommon.GetResourceString("ColumnUploadId") ?? "Recording Session ID";
                string upldTitle = MatroxCommon.GetResourceString("ColumnUploadTitle") ?? "Recording Title";
                string upldSize = MatroxCommon.GetResourceString("ColumnUploadSize") ?? "File Size [KiB]";
                string upldDate = MatroxCommon.GetResourceString("ColumnUploadDate") ?? "Date";
                string uplStart = MatroxCommon.GetResourceString("ColumnUploadStartTime") ?? "Upload started at";
                string uplEnd = MatroxCommon.GetResourceString("ColumnUploadEndTime") ?? "Upload ended at";
                string uplSpeed = MatroxCommon.GetResourceString("ColumnUploadSpeed") ?? "Upload Speed [Bits/s]";
                string uplSucceed = MatroxCommon.GetResourceString("ColumnUploadSuccess") ?? "Successful";
                string uplType = MatroxCommon.GetResourceString("ColumnUploadType") ?? "Upload Type";
                string entryHeader = $"{upldId},{upldTitle},{upldSize},{upldDate},{uplStart},{uplEnd},{uplSpeed},{uplSucceed},{uplType}";

                stream.WriteLine(entryHeader);
                stream.Flush();
            }
        }

        /// <summary>
        /// Each mapper below turns a device enum into a localized string, falling back to the
        /// enum's own name when the resource is missing or the value has no case.
        /// </summary>
        private string GetWebConnectionString(StatusResponse.WebConnectionStatus webStatus)
        {
            switch (webStatus)
            {
                case StatusResponse.WebConnectionStatus.Connected:
                    return MatroxCommon.GetResourceString("WebConnectionConnected") ?? webStatus.ToString();
                case StatusResponse.WebConnectionStatus.NoSiteAccess:
                    return MatroxCommon.GetResourceString("WebConnectionNoSiteAccess") ?? webStatus.ToString();
                case StatusResponse.WebConnectionStatus.NotConfigured:
                    return MatroxCommon.GetResourceString("WebConnectionNotConfigured") ?? webStatus.ToString();
                case StatusResponse.WebConnectionStatus.RecorderConnectionFailed:
                    return MatroxCommon.GetResourceString("WebConnectionRecorderConnectionFailed") ?? webStatus.ToString();
                case StatusResponse.WebConnectionStatus.RecorderRegistrationFailed:
                    return MatroxCommon.GetResourceString("WebConnectionRegistrationFailed") ?? webStatus.ToString();
                case StatusResponse.WebConnectionStatus.RTMPBandwidthFailure:
                    return MatroxCommon.GetResourceString("WebConnectionRTMPBandwidthFail") ?? webStatus.ToString();
                case StatusResponse.WebConnectionStatus.UnexpectedError:
                    return MatroxCommon.GetResourceString("WebConnectionUnexpectedError") ?? webStatus.ToString();
                default:
                    return webStatus.ToString();
            }
        }

        /// <summary>
        /// NTP state has two localized cases; any other value shows its enum name.
        /// </summary>
        private string GetNtpString(StatusResponse.NTPStatus ntpStatus)
        {
            switch (ntpStatus)
            {
                case StatusResponse.NTPStatus.TimeSynchronized:
                    return MatroxCommon.GetResourceString("NtpStatusTimeSynchronized") ?? ntpStatus.ToString();
                case StatusResponse.NTPStatus.TimeNotSynchronized:
                    return MatroxCommon.GetResourceString("NtpStatusTimeNotSynchronized") ?? ntpStatus.ToString();
                default:
                    return ntpStatus.ToString();
            }
        }

        /// <summary>
        /// Previewing has a localized string here even though GetDeviceStatus colours it gold like
        /// any other non-paused, non-recording state.
        /// </summary>
        private string GetRecordingStateString(StatusResponse.CurrentRecordingState recorderStatus)
        {
            switch (recorderStatus)
            {
                case StatusResponse.CurrentRecordingState.Paused:
                    return MatroxCommon.GetResourceString("CurrentRecordingStatePaused") ?? recorderStatus.ToString();
                case StatusResponse.CurrentRecordingState.Previewing:
                    return MatroxCommon.GetResourceString("CurrentRecordingStatePreviewing") ?? recorderStatus.ToString();
                case StatusResponse.CurrentRecordingState.Recording:
                    return MatroxCommon.GetResourceString("CurrentRecordingStateRecording") ?? recorderStatus.ToString();
                default:
                    return recorderStatus.ToString();
            }
        }

        /// <summary>
        /// Current upload states map to resources; UploadDelayed gets the gold colour in
        /// GetDeviceStatus.
        /// </summary>
        private string GetCurrentUploadStateString(StatusResponse.CurrentUploadStatus uploadStatus)
        {
            switch (uploadStatus)
            {
                case StatusResponse.CurrentUploadStatus.Idle:
                    return MatroxCommon.GetResourceString("UploadStatusIdle") ?? uploadStatus.ToString();
                case StatusResponse.CurrentUploadStatus.UploadDelayed:
                    return MatroxCommon.GetResourceString("UploadStatusDelayed") ?? uploadStatus.ToString();
                case StatusResponse.CurrentUploadStatus.Uploading:
                    return MatroxCommon.GetResourceString("UploadStatusUploading") ?? uploadStatus.ToString();
                default:
                    return uploadStatus.ToString();
            }
        }

        /// <summary>
        /// Last upload states map to resources; Failed and MultipleFailures are the values
        /// GetDeviceStatus shows in red.
        /// </summary>
        private string GetLastUploadStateString(StatusResponse.LastUploadStatus uploadStatus)
        {
            switch (uploadStatus)
            {
                case StatusResponse.LastUploadStatus.Failed:
                    return MatroxCommon.GetResourceString("UploadStatusFailed") ?? uploadStatus.ToString();
                case StatusResponse.LastUploadStatus.MultipleFailures:
                    return MatroxCommon.GetResourceString("UploadStatusMultipleFailures") ?? uploadStatus.ToString();
                case StatusResponse.LastUploadStatus.None:
                    return MatroxCommon.GetResourceString("UploadStatusNone") ?? uploadStatus.ToString();
                case StatusResponse.LastUploadStatus.Resumed:
                    return MatroxCommon.GetResourceString("UploadStatusResumed") ?? uploadStatus.ToString();
                case StatusResponse.LastUploadStatus.Succeeded:
                    return MatroxCommon.GetResourceString("UploadStatusSucceeded") ?? uploadStatus.ToString();
                default:
                    return uploadStatus.ToString();
            }
        }

        private void RemoveTalmevelFeatures()
        {
            // Remove all tabs related to Talmevel and the form is displayed with elements defined in designer.

            try
            {
                this.TabControl.TabPages.Remove(this.TabPageStreamProxy);
                this.TabControl.TabPages.Remove(this.TabPageOutput);
                this.TabControl.TabPages.Remove(this.TabPageInputs);
                this.TabControl.TabPages.Remove(this.TabPageSessions);
                this.TabControl.TabPages.Remove(this.TabPageStatus);
            }
            catch { }

            // Hide the Get Upload Journal button and set the position of the remaining buttons
            this.ButtonGetJournalUpload.Visible = false;
            this.ButtonGetJournalUpload.Enabled = false;
            // Get Logs takes labelXML's designer position (6, 148) before labelXML itself moves
            // further down. The other buttons are then stacked 55 px apart below it.
            this.buttonGetLogs.Location = labelXML.Location;
            // With a missing authenticator or updater client, the null-conditional chain makes the
            // comparison false and the else layout is used. For version 13 or later, Erase sits at
            // (6, 203), Format at (6, 258) and Reboot at (6, 313). Below 13, Erase is hidden,
            // Format takes (6, 203) and Reboot (6, 258).
            if (this.deviceProgressIndicatorControl.Device.Authenticator?.UpdaterClient?.WebServiceVersion.CurrentVersion >= 13)
            {
                this.buttonEraseLogs.Location = buttonGetLogs.Location + new Size(0, 55);
                this.buttonFormatSSD.Location = buttonEraseLogs.Location + new Size(0, 55);
            }
            else
            {
                this.buttonEraseLogs.Visible = false;
                this.buttonFormatSSD.Location = buttonGetLogs.Location + new Size(0, 55);
            }
            this.buttonReboot.Location = buttonFormatSSD.Location + new Size(0, 55);
            this.buttonEnableRemoteDebugging.Visible = false;
            this.buttonEnableRemoteDebugging.Location = buttonFormatSSD.Location + new Size(0, 110);

            // Hide the Firmware Version and Device Name, move their neighbours up and display the Serial Number
            this.LabelFirmwareVersion.Visible = false;
            this.LabelFirmwareValue.Visible = false;
            // SubSysID moves up to the firmware row and the XML labels to the device name row. The
            // serial-number row stays put and shows the control's Identifier instead of a
            // device-reported value.
            this.labelSubSysID.Location = LabelFirmwareVersion.Location;
            this.labelSubSysIdValue.Location = LabelFirmwareValue.Location;
            this.LabelDeviceName.Visible = false;
            this.LabelNameValue.Visible = false;
            this.labelXML.Location = LabelDeviceName.Location;
            this.labelXmlValue.Location = LabelNameValue.Location;
            this.LabelDeviceSerialNumber.Visible = true;
            this.LabelSerialNumValue.Visible = true;
            this.LabelSerialNumValue.Text = this.deviceProgressIndicatorControl.Identifier;

            //Set position of Certificate Information
            this.labelCertificate.Location = new System.Drawing.Point(6, 126);
            this.labelCertificateValue.Location = new System.Drawing.Point(133, 126);
            this.buttonCertificateInformation.Location = new System.Drawing.Point(325, 126);
        }

        /// <summary>
        /// Asks before closing only while a log task is running. Because erasing disables Get Logs,
        /// an enabled Get Logs means a download is in progress and selects the download warning.
        /// Answering No cancels the close; answering Yes does not stop the pending task.
        /// </summary>
        private void FormAdvanced_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.isLogTaskRunning)
            {
                if (MessageBox.Show(this.buttonGetLogs.Enabled ? MatroxCommon.GetResourceString("LogDownloadClose") : MatroxCommon.GetResourceString("LogEraseClose"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// After confirmation, disables the tabs and awaits ForceReboot on a pool thread so the
        /// dialog stays responsive. The result message box is shown from that pool thread.
        /// </summary>
        private async void buttonReboot_Click(object sender, EventArgs e)
        {

            if (MessageBox.Show(MatroxCommon.GetResourceString("WarningRebootDevice"), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                TabControl.Enabled = false;
                await Task.Run(() =>
                {
                    if (deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.ForceReboot())
                    {
                        MessageBox.Show(MatroxCommon.GetResourceString("RebootMessage"));
                    }
                    else
                    {
                        MessageBox.Show(MatroxCommon.GetResourceString("RebootMessageFailure"));
                    }
                });
                // Back on the UI thread after the await.
                TabControl.Enabled = true;
            }
        }

        /// <summary>
        /// Sends the chosen file through the updater client's SendRequest on the UI thread, and on
        /// failure appends the status name to the message. The constructor hides this button.
        /// </summary>
        private void buttonEnableRemoteDebugging_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                WebUpdaterClient.Status status = deviceProgressIndicatorControl.Device.Authenticator.UpdaterClient.SendRequest(openFileDialog.FileName);

                if (status == WebUpdaterClient.Status.Success)
                {
                    MessageBox.Show(MatroxCommon.GetResourceString("MessageEnableSSHSuccess"));
                }
                else
                {
                    MessageBox.Show(MatroxCommon.GetResourceString("MessageEnableSSHFailure") + " " + status.ToString());
                }
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {
            
        }
    }
}
