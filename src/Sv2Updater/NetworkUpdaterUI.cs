/*
 * Main updater window that shows localized text, finds the executable's folder and reads the
 * package contents at construction, then lets the user find devices by UPnP discovery or by typed
 * IP addresses and follow their progress. Detection runs off the UI thread. Two shared counters,
 * bandwidth units in use and selected devices, sit behind reader-writer locks, and control changes
 * are marshalled to the UI thread through Invoke. UpdateControls recomputes which panels, buttons
 * and the progress bar are enabled from those counters, the detection flag and UpdateInProgress,
 * and the start and stop paths call it. Progress callbacks go through ProgressReport, which feeds
 * the on-screen log, the console, a per-key log file and the progress tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using Mono.Upnp.Control;
using Mono.Upnp;
using NUpnp = Mono.Upnp;
using System.IO;
using Matrox;
using System.Windows.Forms.VisualStyles;
using System.Security;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using BrandingExtension;
using log4net;
using Sv2Updater.DevModeLib;
using System.Resources;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using PELVELIN.SSDP;
using Sv2Updater.Properties;
using NameValuePair = Matrox.NameValuePair;

namespace Sv2Updater
{
    public partial class NetworkUpdaterUI : System.Windows.Forms.Form
    {
        /// <summary>
        /// Account name that UpdateControls looks for in Authenticator.PasswordList. When the
        /// updater controls accounts, the configuration panel stays disabled until an entry with
        /// this exact name exists.
        /// </summary>
        public const string TalmevelUser = "mvxrrAdmin";

        /// <summary>
        /// Set in the constructor to the shared resource manager and also handed to
        /// DeviceProgressIndicatorControl, so the form and the device tiles read the same
        /// resources.
        /// </summary>
        public System.Resources.ResourceManager Resources { get; private set; }
        public System.Resources.ResourceManager InternalResources { get; private set; }

        /// <summary>
        /// Raised through OnDeviceUpdatedHandler. The ?. call makes it a no-op with no subscribers,
        /// and subscribers run on whatever thread calls the handler, not necessarily the UI thread.
        /// </summary>
        public delegate void OnDeviceUpdatedEventHandler(PELVELIN.SSDP.Device device);
        public event OnDeviceUpdatedEventHandler OnDeviceUpdatedEvent ;
        void OnDeviceUpdatedHandler(PELVELIN.SSDP.Device device)
        {
            OnDeviceUpdatedEvent?.Invoke(device);
        }

        /// <summary>
        /// Matched as a substring of the exception message thrown by ReadContentsFiles. A match
        /// makes the constructor show the message and exit with code 18.
        /// </summary>
        string xmlCorrupted = "Corrupted xml file rejected";
        private const int MinimumTextWidth = 200;
        private const string Input = "Input";
        private const string root = "root";
        /// <summary>
        /// Set by the constructor when ReadContentsFiles fails for any reason other than the
        /// corrupted-XML text.
        /// </summary>
        private bool throwErrorIfBranding = false;

        private const string LocalHost = "localHost";
        private const string LastContactedAddress = "LastContactedAddress";
        private const string IsRadioAutomaticChecked = "IsRadioAutomaticChecked";
        private const string NetworkUpdaterTitle = "NetworkUpdaterTitle";
        private const string ConstCompanyName = "CompanyName";
        private const string MISSINGDEVICELOG = "missing_device.log";
        private const string ColonSpace = ": ";

        private const char ForwardSlash = '/';
        private const char BackSlash = '\\';

        private const int ExpandedHeight = 650;
        private const int CollapsedHeight = 475;
        public string HostAddress { get; set; } = null;
        public string SourceFolder { get; set; }
        private const string IP = "IP";
        private const string ReadWriteFolderLogFile = "/rw/logs/LocalUpdater.log";
        private const string BrandingExtension = "BrandingExtension.dll";
        private const string PowerConfigFile = "setbrand.ini";
        private const string EMPTYLINE = "EMPTY";
        private const string EXCEPTION = "EXCEPTION";
        private const string VPN = "VPN";
        private const string WAN = "WAN";
        /// <summary>
        /// Guards currentThreadUsage. AdjustBandwidthUsage writes it, and CanSelect and
        /// UpdateControls take read locks before reading it.
        /// </summary>
        private readonly ReaderWriterLockSlim detectionThreadUsageLocker = new ReaderWriterLockSlim();
        /// <summary>
        /// Guards selectedDeviceCount, which UpdateControls reads to decide whether the update
        /// panel can be enabled.
        /// </summary>
        private readonly ReaderWriterLockSlim selectedDeviceCountLocker = new ReaderWriterLockSlim();
        private bool componentError;
        private bool allowMissing;
        private bool restore;

        /// <summary>
        /// Timeout in milliseconds: 20 * 60 * 1000 = 1,200,000 ms, that is 20 minutes.
        /// </summary>
        private const int TaskTimeout = 20 * 60 * 1000;

        private bool showingLog;
        /// <summary>
        /// Created in the constructor with client_DeviceAdded attached to DeviceAdded.
        /// StartUpnpDetectionMono and StopUpnpDetectionMono drive it when folderCharacter is not a
        /// backslash.
        /// </summary>
        private Mono.Upnp.Client upnpDeviceLocaterMono;
        private List<UpnpMonitor> upnpDeviceLocaterWindows;
        SSDPCasterLite ssdp;
        Thread udpListenThread;

        private MatroxSv2FirmwareComponents componentReader = new MatroxSv2FirmwareComponents();
        private ProgressTracker progressTracker;
        private List<MatroxSv2FirmwareComponents.UpdatePackageContents> fileContentsList;
        /// <summary>
        /// Sum of the bandwidth units currently taken by detection work. It is zero when none is
        /// running. Changed only under detectionThreadUsageLocker in AdjustBandwidthUsage.
        /// </summary>
        private volatile int currentThreadUsage;
        /// <summary>
        /// Non-zero means at least one device is selected, which lets UpdateControls enable the
        /// update panel.
        /// </summary>
        private volatile int selectedDeviceCount;
        private int detectedDeviceCount;
        /// <summary>
        /// Compared with a backslash to pick the Windows code paths (UPnP monitors on their own
        /// thread, registry settings) over the Mono client.
        /// </summary>
        private char folderCharacter;
        private string lastAddressText = string.Empty;
        private bool setPowerPbde = true;
        private volatile bool running;
        private UpdateParameters updateParameters;
        private List<NameValuePair> addressTransitionList = new List<NameValuePair>();

        private bool addByIpAddress;
        private bool automaticallyStartUpdate;
        private bool performSearchOnly;
        private bool silent;
        private int deployCount;

        string ProcessorInterleave;
        string GarvevikInputPortAssignment;

        /// <summary>
        /// Evaluated when the field initializers run, before the constructor body changes the
        /// current directory. The relative "Legacy.dll" therefore resolves against the process's
        /// starting directory.
        /// </summary>
        private bool legacySv2Support = File.Exists("Legacy.dll");
        private bool extraLogging;

        string invalidPackageText;
        string unsupportedProductText;
        string md5sumDoesNotMatchText;
        string finalRebootText;
        bool forceSshUpdate;
        bool launchUpnpDuringUpdate;

        private ConfigurationUI configurationUI;
        IPAddressesUI ipAddressesUI;

        private bool setFormVersion;
        private MelvaDex.Configure.TalmevelConfiguration commandLineConfiguration = null;
        private bool talmevelConfigurationChanged = false;

        private bool allowAdvancedForm = false;
        private bool setPowerOptions = false;
        private bool setPowerWol;
        private bool brandingWithoutUpdate = false;
        private PowerOnBehaviorOptions setPowerOnBehavior;

        /// <summary>
        /// Set true by the start paths before they touch the UI and cleared by StopUpnpDetection or
        /// by the click handler. Volatile because detection threads and the UI thread both read it.
        /// </summary>
        private volatile bool deviceDetectionRunning;
        /// <summary>
        /// Once set, UpdateControls stops scanning for selected link-local devices, so the check
        /// fires at most once per form.
        /// </summary>
        private bool linkLocalWarningDisplayed;
        string startUpnpDetection, stopUpnpDetection;
        /// <summary>
        /// The flag is per thread, so each thread that reaches the component-error check in
        /// UpdateControls can show that message once.
        /// </summary>
        private ThreadLocal<bool> ErrorMessageAlreadySent = new ThreadLocal<bool>(() => false);
        private ReaderWriterLockSlim ErrorMessageAlreadySentLocker = new ReaderWriterLockSlim();
        public bool updaterControlsAccounts = false;
        /// <summary>
        /// Read by CanSelect and UpdateControls. While true, selection and most controls are
        /// blocked.
        /// </summary>
        public volatile bool UpdateInProgress = false;

        string UpdateFailed;

        ToolTip stopInstructionsToolTip;
        bool slowDNS = false;
        bool errorContactingDevice;
        bool legacyGarvevikSupport = false;
        bool useHTTPs = false;
        bool throwErrorifXmlCorupted = false;
        string dockerFile = string.Empty;
        string updateProviderGroupGuid;
        bool defaultMTU;
        volatile bool mtuWarningDisplayed;
        const int ExitCodeMissingOemFiles = 42;

        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar;
        private GroupBox groupBoxControls;
        private FlowLayoutPanel flowLayoutPanelDeviceList;
        private Button buttonUpdate;
        private Button buttonStartuPnPDetection;
        private Label labelIPAddress;
        private TextBox textBoxIPAddress;
        private System.ComponentModel.BackgroundWorker backgroundWorkerUpdateFirmware;
        private System.ComponentModel.BackgroundWorker backgroundWorkerAddDevices;
        private CheckBox CheckBoxSyncTime;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckSelection;
        private CheckBox CheckBoxDeployLocally;
        private Label labelStatus;
        private Button buttonShowHideLog;
        private System.ComponentModel.BackgroundWorker backgroundWorkerAutomaticallyStart;
        private CheckBox CheckBoxResetConfiguration;
        private ContextMenuStrip contextMenuStripDeviceList;
        private ToolStripMenuItem toolStripMenuItemDeselectAll;
        private ToolStripMenuItem toolStripMenuItemSort;
        private ToolStripMenuItem menuItemSortByName;
        private ToolStripMenuItem menuItemSortBySerialNumber;
        private ToolStripMenuItem menuItemSortByAddress;
        private ToolStripMenuItem menuItemSortByRequiresUpdate;
        private Label labelCheckTextWidth;
        private Button btnConfigureDevices;
        private PictureBox pictureStep1;
        private Panel panelDetection;
        private Panel panelConfiguration;
        private PictureBox pictureStep2;
        private Panel panelUpdate;
        private PictureBox pictureStep3;
        private RadioButton radioManual;
        private RadioButton radioAutomatic;
        private Label LabelSearch;
        private Label LabelConfiguration;
        private Label LabelUpdate;
        private Button ButtonIP;
        private Panel PanelIP;
        private Panel PanelRadioButtonIP;
        private Button buttonSilent;
        private Panel panelSetDevicePassword;
        private Label labelSetDevicePassword;
        private PictureBox pictureStep0;
        private Button buttonSetDevicePassword;
        private ListBox listBoxLog;

        /// <summary>
        /// Initialization order matters here. Resource-backed static labels are set before
        /// InitializeComponent, control captions only after it creates the controls, and the
        /// current directory is moved before ReadContentsFiles so relative paths resolve next to
        /// the executable.
        /// </summary>
        public NetworkUpdaterUI()
        {
            // The raw value is OR-ed into the protocol flags only when the running framework's
            // enum has a member named Tls13, so older runtimes get TLS 1.2 alone. Existing flags
            // are kept because both branches use |=.
            if (Enum.GetNames(typeof(SecurityProtocolType)).Contains("Tls13"))
            {
                System.Net.ServicePointManager.SecurityProtocol |= (SecurityProtocolType)0x3000 | SecurityProtocolType.Tls12;
            }
            else
            {
                System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }

            ipAddressesUI = new IPAddressesUI();
            this.Icon = (System.Drawing.Icon)MatroxCommon.GetResourceObject("MainIcon", CultureInfo.CurrentUICulture);
            DeviceProgressIndicatorControl.LabelSerialNumber = MatroxCommon.GetResourceString("LabelSerialNumber");
            DeviceProgressIndicatorControl.LabelName = MatroxCommon.GetResourceString("LabelFriendlyName");
            DeviceProgressIndicatorControl.LabelAddress = MatroxCommon.GetResourceString("LabelAddress");
            DeviceProgressIndicatorControl.LabelVersion = MatroxCommon.GetResourceString("LabelVersion");
            Resources = MatroxCommon.ResourceManager;
            DeviceProgressIndicatorControl.Resources = Resources;

            // Every control caption and setting below needs the controls this call creates.
            this.InitializeComponent();
            this.GetGarvevikInputPortAssignment();
            startUpnpDetection = MatroxCommon.GetResourceString("StartUpnpDetection");
            stopUpnpDetection = MatroxCommon.GetResourceString("StopUpnpDetection");
            this.Text = MatroxCommon.GetResourceString(NetworkUpdaterTitle);
            this.CheckBoxDeployLocally.Text = MatroxCommon.GetResourceString("CheckBoxDeployLocally");
            this.CheckBoxResetConfiguration.Text = MatroxCommon.GetResourceString("CheckBoxResetConfiguration");
            this.CheckBoxSyncTime.Text = MatroxCommon.GetResourceString("CheckBoxSyncTime");
            this.buttonUpdate.Text = MatroxCommon.GetResourceString("ButtonUpdate");
            this.buttonStartuPnPDetection.Text = this.startUpnpDetection;
            this.labelIPAddress.Text = MatroxCommon.GetResourceString("LabelIpAddress");
            this.labelStatus.Text = MatroxCommon.GetResourceString("LabelSelected");
            this.toolStripMenuItemDeselectAll.Text = MatroxCommon.GetResourceString("UnSelectAllDevices");
            this.toolStripMenuItemSort.Text = MatroxCommon.GetResourceString("SortBy");
            this.menuItemSortByName.Text = MatroxCommon.GetResourceString("SortByName");
            this.menuItemSortBySerialNumber.Text = MatroxCommon.GetResourceString("SortBySerialNumber");
            this.menuItemSortByAddress.Text = MatroxCommon.GetResourceString("SortByAddress");
            this.menuItemSortByRequiresUpdate.Text = MatroxCommon.GetResourceString("SortByRequiresUpdate");
            this.invalidPackageText = MatroxCommon.GetResourceString("ErrorInvalidPackage");
            this.unsupportedProductText = MatroxCommon.GetResourceString("ErrorUnsupported");
            this.md5sumDoesNotMatchText = MatroxCommon.GetResourceString("MD5SumDoesNotMatch");
            this.btnConfigureDevices.Text = MatroxCommon.GetResourceString("btnConfigureDevices");
            this.finalRebootText = MatroxCommon.GetResourceString("FinalReboot");

            // Each call may hide or show its checkbox and preset its state from the resource keys
            // CheckBoxSyncTimeSetting, CheckBoxDeployLocallySetting and
            // CheckBoxResetConfigurationSetting.
            SetCheckBox(this.CheckBoxSyncTime, "CheckBoxSyncTime");
            SetCheckBox(this.CheckBoxDeployLocally, "CheckBoxDeployLocally");
            SetCheckBox(this.CheckBoxResetConfiguration, "CheckBoxResetConfiguration");
            this.radioAutomatic.Text = MatroxCommon.GetResourceString("radioAutomatic");
            this.radioManual.Text = MatroxCommon.GetResourceString("radioManual");
            // Case-insensitive: a resource value of "ON", "On" or "on" allows the advanced form,
            // and any other value leaves it off.
            this.allowAdvancedForm = MatroxCommon.GetResourceString("AllowAdvancedForm").ToLower() == "on";
            LabelSearch.Text = MatroxCommon.GetResourceString("SearchForDevices");
            LabelConfiguration.Text = MatroxCommon.GetResourceString("ConfigureDevices");
            LabelUpdate.Text = MatroxCommon.GetResourceString("UpdateSelectedDevices");
            UpdateFailed = MatroxCommon.GetResourceString("UpdateFailed");

            stopInstructionsToolTip = new ToolTip();
            stopInstructionsToolTip.IsBalloon = true;
            stopInstructionsToolTip.UseAnimation = true;

            // A failure here is not fatal. ProcessorInterleave is left null so later code can tell
            // the value is absent.
            try
            {
                GetProcessorInterleave();
            }
            catch
            {
                ProcessorInterleave = null;
            }

            // The executable's full path is trimmed to its folder below. Example:
            // "C:/Apps/Up/Updater.exe" becomes "C:\Apps\Up\Updater.exe" on Windows, then the
            // length of "Updater.exe" is cut off, leaving "C:\Apps\Up\" with its trailing
            // separator.
            SourceFolder = Application.ExecutablePath;

            if (Path.DirectorySeparatorChar == BackSlash)
            {
                SourceFolder = SourceFolder.Replace(ForwardSlash, BackSlash);
            }

            SourceFolder = SourceFolder.Substring(0, SourceFolder.Length - Path.GetFileName(Assembly.GetEntryAssembly().Location).Length);

            // Relative paths used later, such as the per-device ".log" files and
            // missing_device.log in ProgressReport, now land in the executable's folder.
            Directory.SetCurrentDirectory(SourceFolder);

            try
            {
                ReadContentsFiles();
            }
            catch (Exception e)
            {
                // A corrupted contents file ends the process with exit code 18 after the warning.
                // Any other failure only records throwErrorIfBranding and construction continues.
                if (e.Message.Contains(xmlCorrupted))
                {
                    MessageBox.Show(e.Message, MatroxCommon.GetResourceString(NetworkUpdaterTitle), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Environment.Exit(18);
                    
                }
                else
                {
                    throwErrorIfBranding = true;
                }
             
            }

            // The value at this point picks one of two layouts. With account control the
            // configuration step is shown and the update panel moves down to y=300; without it the
            // configuration panel is hidden and the update panel sits at y=230.
            if (updaterControlsAccounts)
            {
                this.panelUpdate.Location = new Point(12, 300);
                this.panelConfiguration.Visible = true;
                this.pictureStep1.Image = (Image)MatroxCommon.GetResourceObject("PictureStep2", null);
                this.pictureStep2.Image = (Image)MatroxCommon.GetResourceObject("PictureStep3", null);
            }
            else
            {
                this.panelUpdate.Location = new Point(12, 230);
                this.panelConfiguration.Visible = false;
                this.pictureStep1.Image = (Image)MatroxCommon.GetResourceObject("PictureStep1", null);
                this.pictureStep3.Image = (Image)MatroxCommon.GetResourceObject("PictureStep2", null);
            }


            // One family name from the resources is applied to each listed control and to the
            // form, keeping each control's own size and style.
            var fontFamily = MatroxCommon.GetResourceString("MainFontFamily");

            SetFamilyFont(LabelSearch, fontFamily);
            SetFamilyFont(LabelConfiguration, fontFamily);
            SetFamilyFont(LabelUpdate, fontFamily);
            SetFamilyFont(radioAutomatic, fontFamily);
            SetFamilyFont(radioManual, fontFamily);
            SetFamilyFont(labelIPAddress, fontFamily);
            SetFamilyFont(textBoxIPAddress, fontFamily);
            SetFamilyFont(buttonStartuPnPDetection, fontFamily);
            SetFamilyFont(btnConfigureDevices, fontFamily);
            SetFamilyFont(buttonUpdate, fontFamily);
            SetFamilyFont(CheckBoxDeployLocally, fontFamily);
            SetFamilyFont(CheckBoxSyncTime, fontFamily);
            SetFamilyFont(CheckBoxResetConfiguration, fontFamily);
            SetFamilyFont(labelStatus, fontFamily);
            SetFamilyFont(this, fontFamily);

            // Starts with an empty password list. UpdateControls scans this list for TalmevelUser
            // before enabling configuration.
            Authenticator.PasswordList = new List<SecureNameValuePair>();
            this.upnpDeviceLocaterMono = new Mono.Upnp.Client();
            this.upnpDeviceLocaterMono.DeviceAdded += new EventHandler<Mono.Upnp.DeviceEventArgs>(client_DeviceAdded);
        }

        /// <summary>
        /// True only when no update is in progress and no detection bandwidth is in use, meaning
        /// currentThreadUsage is exactly 0 under the read lock.
        /// </summary>
        public bool CanSelect()
        {
            bool result = !this.UpdateInProgress;
            if (result)
            {
                this.detectionThreadUsageLocker.EnterReadLock();
                result = this.currentThreadUsage == 0;
                this.detectionThreadUsageLocker.ExitReadLock();
            }
            return result;
        }

        /// <summary>
        /// Can run on the UI thread or on a worker thread started by the click handler. Invoke
        /// makes the progress-bar calls safe from either. When the firmware is being rebranded, the
        /// user must confirm a warning before detection starts.
        /// </summary>
        public void StartUpnpDetection(bool wait = false)
        {
            bool startDetection = false;

            if (Matrox.MatroxSv2Firmware.Rebrand)
            {
                startDetection = 
                    MessageBox.Show(Matrox.MatroxCommon.GetResourceString("WarningBrandingUpnp"),
                        string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
            }
            else
            {
                startDetection = true;
            }

            if (startDetection)
            {


                // Set before the progress bar and UpdateControls run so that both see detection as
                // running and lock the other controls.
                this.deviceDetectionRunning = true;

                this.Invoke(new MethodInvoker(() =>
                {
                    SetProgressBarValue(0);
                }));

                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlVisible(progressBar, true);
                }));

                // Used by the click handler's account-control path: a 3-second pause on the worker
                // thread while the stop-instructions tooltip is on screen.
                if (wait)
                {
                    Thread.Sleep(3000);
                }

                // The Windows monitors start on their own thread, so this method returns without
                // waiting for them. The Mono client is started inline.
                if (this.folderCharacter == BackSlash)
                {
                    Thread upnpThread = new Thread(delegate ()
                    {
                        StartUpnpDetectionWindows();
                    });

                    upnpThread.Start();

                }
                else
                {
                    StartUpnpDetectionMono();
                }

                UpdateControls();
                SetDeviceAbortButton(true);
            }
            else
            {
                // Cancelled at the branding prompt: once the click that disabled the button and
                // captioned it Stop is handled, UpdateControls gives it back as Start.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateControls();
                }));
            }
        }

        /// <summary>
        /// Stops whichever backend folderCharacter selected, then hides the progress bar and
        /// restores the Start caption. The running flag is cleared only after that, so the
        /// UpdateControls call that follows sees detection as stopped and re-enables the other
        /// panels.
        /// </summary>
        public void StopUpnpDetection()
        {
            if (this.folderCharacter == BackSlash)
            {
                this.StopUpnpDetectionWindows();
            }
            else
            {
                this.StopUpnpDetectionMono();
            }

            this.Invoke(new MethodInvoker(() =>
            {
                SetControlVisible(progressBar, false);
            }));

            this.Invoke(new MethodInvoker(() =>
            {
                SetControlText(buttonStartuPnPDetection, this.startUpnpDetection);
            }));

            this.deviceDetectionRunning = false;

            UpdateControls();
            SetDeviceAbortButton(false);
        }

        /// <summary>
        /// Every control in the device list must be a DeviceProgressIndicatorControl, because the
        /// foreach casts each one and any other control type would throw InvalidCastException.
        /// </summary>
        public void SetDeviceAbortButton(bool enable)
        {
            foreach (DeviceProgressIndicatorControl flowLayoutControl in this.flowLayoutPanelDeviceList.Controls)
            {
                flowLayoutControl.EnableNonDetectedAbortRedoButton (enable);
            }
        }

        /// <summary>
        /// Reads the resource name + "Setting" once for visibility (HIDE or SHOW) and once for the
        /// checked state (OFF or ON), both case-insensitive. Example: "show,on" makes the box
        /// visible and checked. A blank value leaves both unchanged, and OFF is tested first so it
        /// wins when both words appear.
        /// </summary>
        public void SetCheckBox(CheckBox checkBox, string name)
        {
            string setting = MatroxCommon.GetResourceString(name + "Setting");

            SetVisibility(checkBox, name + "Setting");

            if (!string.IsNullOrWhiteSpace(setting))
            {
                setting = setting.ToUpper();

                if (setting.Contains("OFF"))
                {
                    checkBox.Checked = false;
                }
                else if (setting.Contains("ON"))
                {
                    checkBox.Checked = true;
                }
            }
        }

        private void SetCheckBoxState(CheckBox checkBox, bool boxChecked)
        {
            checkBox.Checked = boxChecked;
        }

        /// <summary>
        /// Returns true only when the value asks to SHOW. HIDE is tested first and wins if both
        /// words are present. Blank or unknown values change nothing and return false.
        /// </summary>
        private bool SetVisibility(Control control, string name)
        {
            bool changed = false;

            var setting = MatroxCommon.GetResourceString(name);

            if (!string.IsNullOrWhiteSpace(setting))
            {
                setting = setting.ToUpper();
                if (setting.Contains("HIDE"))
                {
                    control.Visible = false;
                }
                else if (setting.Contains("SHOW"))
                {
                    control.Visible = true;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// A Font is never equal to a string, so this branch always runs. It swaps in the given
        /// family while keeping size, style, unit and charset.
        /// </summary>
        private void SetFamilyFont(Control control, string fontFamily)
        {
            if (!control.Font.Equals(fontFamily))
            {
                control.Font = new Font(fontFamily, control.Font.Size, control.Font.Style, control.Font.Unit, control.Font.GdiCharSet);
            }
        }

        /// <summary>
        /// Reserves or releases detection bandwidth units. An increase waits until
        /// currentThreadUsage plus the change fits under MaximumThreadUsage. Example with a maximum
        /// of 10: usage 8 and a change of 4 gives 12, so the caller sleeps 500 ms and retries until
        /// others release units. A change larger than the maximum on its own never fits, so that
        /// loop keeps waiting.
        /// </summary>
        void AdjustBandwidthUsage(bool increase, int bandwidthConsumptionChange)
        {
            int newThreadUsage;
            if (increase)
            {
                bool enteredLock = false;
                while (!enteredLock)
                {
                    // Only one thread at a time can hold the upgradeable lock. Keeping it from the
                    // capacity check through the write below stops two increases from both passing
                    // the check and overshooting the maximum.
                    this.detectionThreadUsageLocker.EnterUpgradeableReadLock();
                    if (this.currentThreadUsage + bandwidthConsumptionChange <= MatroxSv2NetworkDevice.MaximumThreadUsage)
                    {
                        enteredLock = true;
                    }
                    else
                    {
                        this.detectionThreadUsageLocker.ExitUpgradeableReadLock();
                        Thread.Sleep(500);
                    }
                }
            }

            // A decrease takes the write lock directly and never waits. An increase upgrades here
            // from the upgradeable lock it still holds.
            this.detectionThreadUsageLocker.EnterWriteLock();
            if (increase)
            {
                currentThreadUsage += bandwidthConsumptionChange;
            }
            else
            {
                currentThreadUsage -= bandwidthConsumptionChange;
            }
            newThreadUsage = this.currentThreadUsage;
            this.detectionThreadUsageLocker.ExitWriteLock();
            if (increase)
            {
                this.detectionThreadUsageLocker.ExitUpgradeableReadLock();
            }

            // The controls are refreshed on every increase, but on a decrease only when usage
            // reaches 0. The value is passed along so UpdateControls does not take the lock again.
            if (increase || (newThreadUsage == 0))
            {
                UpdateControls(newThreadUsage);
            }
        }

        /// <summary>
        /// The default of -100 means the caller passed no count, so the current usage is read under
        /// the read lock. A progress bar stays visible while detection runs or any bandwidth is
        /// still in use.
        /// </summary>
        void UpdateControls(int detectionCount = -100)
        {
            if (detectionCount == -100)
            {
                this.detectionThreadUsageLocker.EnterReadLock();
                detectionCount = this.currentThreadUsage;
                this.detectionThreadUsageLocker.ExitReadLock();
            }

            bool isDeviceDetectionRunning = this.deviceDetectionRunning;

            bool progressBarVisible = isDeviceDetectionRunning || (detectionCount > 0);

            this.selectedDeviceCountLocker.EnterReadLock();
            bool hasSelectedDevicesForUpdate = this.selectedDeviceCount != 0;
            this.selectedDeviceCountLocker.ExitReadLock();

            try
            {
                // With account control, configuration stays disabled until the TalmevelUser account
                // is in the password list. Without account control the check is skipped.
                bool talmevelUserAdded = false;
                
                if (this.updaterControlsAccounts)
                {
                    foreach (var entry in Authenticator.PasswordList)
                    {
                        if (entry.Name == TalmevelUser)
                        {
                            talmevelUserAdded = true;
                            break;
                        }
                    }
                }
                else
                {
                    talmevelUserAdded = true;
                }

                // Password, radio and configuration/update panels unlock only when neither
                // detection nor an update is running. The detection button depends only on
                // UpdateInProgress so the user can still stop a running search.
                bool allowEnableUI = !isDeviceDetectionRunning && !this.UpdateInProgress;

                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlEnabled(panelSetDevicePassword, allowEnableUI);
                }));

                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlEnabled(this.buttonStartuPnPDetection, !this.UpdateInProgress);
                }));

                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlEnabled(this.PanelRadioButtonIP, allowEnableUI);
                }));



                this.Invoke(new MethodInvoker(() =>
                {
                    SetPanelConfigurationEnable(allowEnableUI && talmevelUserAdded);
                }));

                this.Invoke(new MethodInvoker(() =>
                {
                    SetPanelUpdateEnable(allowEnableUI && hasSelectedDevicesForUpdate);
                }));

                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlVisible(progressBar, progressBarVisible);
                }));

                // Restores the Start caption once detection has stopped, covering the case where
                // the click handler set Stop but detection never began.
                if ((!isDeviceDetectionRunning) && (this.buttonStartuPnPDetection.Text == this.stopUpnpDetection))
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        SetControlText(buttonStartuPnPDetection, this.startUpnpDetection);
                    }));
                }

                // The checks below run only when no detection bandwidth is in use, that is once
                // all detection work has finished.
                if (detectionCount == 0)
                {
                    if (!this.linkLocalWarningDisplayed)
                    {
                        foreach (DeviceProgressIndicatorControl instance in this.flowLayoutPanelDeviceList.Controls)
                        {
                            // The first selected device with a link-local address sets
                            // launchUpnpDuringUpdate, and the flag above keeps this scan from
                            // repeating.
                            if (instance.IsSelected && instance.Device.LinkLocalAddress)
                            {
                                this.linkLocalWarningDisplayed = true;

                                this.launchUpnpDuringUpdate = true;
                                break;
                            }
                        }
                    }

                    if (this.componentError)
                    {
                        // The write lock is released before the blocking Invoke, so the message
                        // box is not shown while the lock is held.
                        this.ErrorMessageAlreadySentLocker.EnterWriteLock();
                        if (!this.ErrorMessageAlreadySent.Value)
                        {
                            this.ErrorMessageAlreadySent.Value = true;
                            this.ErrorMessageAlreadySentLocker.ExitWriteLock();
                            this.Invoke(new MethodInvoker(() =>
                            {
                                ShowMessageBox(Matrox.MatroxCommon.GetResourceString("ComponentFileError"), MessageBoxIcon.None);
                            }));
                        }
                        else
                        {
                            this.ErrorMessageAlreadySentLocker.ExitWriteLock();
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves only the typed address, not the radio choice, then marks detection running and
        /// refreshes the controls before starting the worker. RunWorkerAsync throws
        /// InvalidOperationException if backgroundWorkerAddDevices is still busy.
        /// </summary>
        private void StartIpAddressDetection()
        {
            this.deviceDetectionRunning = true;

            this.SaveUserSettings(true, false);

            this.Invoke(new MethodInvoker(() =>
            {
                SetProgressBarValue(0);
            }));

            this.Invoke(new MethodInvoker(() =>
            {
                this.SetControlVisible(progressBar, true);
            }));

            this.UpdateControls();
            this.backgroundWorkerAddDevices.RunWorkerAsync();
        }

        /// <summary>
        /// Only on the Windows path. It writes under HKEY_CURRENT_USER\Software\&lt;CompanyName
        /// resource&gt;\&lt;title resource&gt;, creating each missing key. The two flags choose
        /// whether the address text and the automatic-radio state are written, and any registry
        /// error is swallowed so detection is not blocked.
        /// </summary>
        private void SaveUserSettings(bool saveIpAddresses, bool saveRadioButtonSelection)
        {
            if (this.folderCharacter == BackSlash)
            {
                try
                {
                    Microsoft.Win32.RegistryKey software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                    if (software != null)
                    {
                        string companyName = MatroxCommon.GetResourceString(ConstCompanyName);
                        Microsoft.Win32.RegistryKey company = software.OpenSubKey(companyName, true);
                        if (company == null)
                        {
                            company = software.CreateSubKey(companyName);
                        }

                        if (company != null)
                        {
                            string updaterName = MatroxCommon.GetResourceString(NetworkUpdaterTitle);
                            Microsoft.Win32.RegistryKey updater = company.OpenSubKey(updaterName, true);
                            if (updater == null)
                            {
                                updater = company.CreateSubKey(updaterName);
                            }

                            if (updater != null)
                            {
                                if (saveIpAddresses)
                                {
                                    updater.SetValue(LastContactedAddress, this.textBoxIPAddress.Text);
                                }

                                if (saveRadioButtonSelection)
                                {
                                    updater.SetValue(IsRadioAutomaticChecked, this.radioAutomatic.Checked);
                                }
                                updater.Close();
                            }
                            company.Close();
                        }
                        software.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adapter that forwards to ProgressReport and always returns 0.
        /// </summary>
        private int ProgressReportFunction(int percentComplete, string message)
        {
            ProgressReport(percentComplete, message);
            return 0;
        }

        /// <summary>
        /// The message must look like "key: text". A missing colon throws here. The text may start
        /// with "[yyyy-MM-dd H:mm:ss]", which replaces the local timestamp. If parsing fails, the
        /// local timestamp stays. Example: "dev1: [2020-01-02 3:04:05] ok" logs "ok" to dev1.log
        /// with that time.
        /// </summary>
        private void ProgressReport(int percentComplete, string message)
        {
            // Everything before the first colon becomes the key, and Substring(index + 2) skips
            // the colon and the space after it. A message with no colon, or one ending right after
            // its colon, makes Substring throw here.
            var indexOfColon = message.IndexOf(':');
            var key = message.Substring(0, indexOfColon);
            var messageWithTimeStampPrefix = message.Substring(indexOfColon + 2);
            DateTime timeStamp = DateTime.Now;
            if (messageWithTimeStampPrefix.StartsWith("["))
            {
                // When no ']' follows the '[', IndexOf returns -1 and the Substring below throws.
                var closeBracketIndex = messageWithTimeStampPrefix.IndexOf(']');
                var parseableTime = messageWithTimeStampPrefix.Substring(1, closeBracketIndex - 1);
                if (!DateTime.TryParseExact(parseableTime, "yyyy-MM-dd H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp))
                {
                    timeStamp = DateTime.Now;
                }

                // Only the bracketed part is removed. The leading space after ']' stays, so "[...]
                // ok" leaves " ok".
                if (messageWithTimeStampPrefix.Length > closeBracketIndex + 1)
                {
                    messageWithTimeStampPrefix = messageWithTimeStampPrefix.Substring(closeBracketIndex + 1);
                }
                else
                {
                    messageWithTimeStampPrefix = string.Empty;
                }
            }

            // Entries for missing_device.log are shown under the label WARNING. Every other key is
            // shown under its own name.
            message = (key.Equals(MISSINGDEVICELOG) ? "WARNING" : key) + ColonSpace + messageWithTimeStampPrefix;

            // Blank or whitespace-only text skips the list box, console and file, but the progress
            // tracker below is still updated.
            if (!string.IsNullOrWhiteSpace(messageWithTimeStampPrefix))
            {
                // create log message
                string logText;

                if (messageWithTimeStampPrefix.Equals(EMPTYLINE))
                {
                    logText = "";
                }
                else
                {
                    // A negative percent leaves out the suffix. Example: key dev1, text "ok",
                    // percent 40 gives "dev1: ok  (40%)".
                    logText = message + (percentComplete >= 0 ? "  (" + percentComplete + "%)" : "");
                }

                // try to write to log file
                try
                {
                    // BeginInvoke queues the list-box update on the UI thread without blocking the
                    // reporting worker.
                    listBoxLog.BeginInvoke(new MethodInvoker(() =>
                    {
                        this.AddItemToListBox(listBoxLog, logText);
                    }));

                    // try to write to logfile
                    Console.WriteLine(logText);

                    // A relative path, so the file lands in the current directory the constructor
                    // set. Each call appends one line and closes the file again.
                    using (var file = key.Equals(MISSINGDEVICELOG) ? System.IO.File.AppendText(MISSINGDEVICELOG) : System.IO.File.AppendText(key + ".log"))
                    {
                        if (messageWithTimeStampPrefix.Equals(EMPTYLINE))
                        {
                            file.WriteLine();
                        }
                        else
                        {
                            file.WriteLine(timeStamp + ColonSpace + messageWithTimeStampPrefix);
                        }

                        file.Close();
                    }
                }
                catch
                {
                }
            }

            // Runs for every report, including blank ones, so the tracker's percent for the key
            // stays current even when nothing is logged.
            this.progressTracker?.UpdateItem(key, percentComplete, message);
        }

        /// <summary>
        /// The function ensures the last entry in the listbox is visible
        /// </summary>
        /// <param name="listBox">the list box object to add an item to</param>
        private void AddItemToListBox(ListBox listBox, string logMessage)
        {
            listBox.Items.Add(logMessage);

            // Rows that fit in the box. Example: a client height of 130 with 13-pixel items gives
            // 10 rows; with 25 items TopIndex becomes 16, so the newest item, index 24, is in
            // view. Math.Max keeps TopIndex at 0 or above while the list is short.
            int visibleItems = listBox.ClientSize.Height / listBox.ItemHeight;
            listBox.TopIndex = Math.Max(listBox.Items.Count - visibleItems + 1, 0);
        }

        public void NetworkUpdaterUI_Move(object sender, EventArgs e)
        {
            // The balloon tooltip is drawn at an offset from the button (width - 20, 58 pixels
            // up). It is removed and shown again on each move so it follows the button. This
            // happens only in the account-control automatic mode while detection runs, the same
            // case in which the click handler first shows it.
            if (this.updaterControlsAccounts && this.radioAutomatic.Checked)
            {
                if (this.deviceDetectionRunning)
                {
                    // remove old buton tooltips
                    this.stopInstructionsToolTip.RemoveAll();

                    // add buttons tooltips
                    this.stopInstructionsToolTip.Show(Matrox.MatroxCommon.GetResourceString("ToolTipStopInstructions").Replace("\\n", "\n"), this.buttonStartuPnPDetection, this.buttonStartuPnPDetection.Width - 20, -58);
                }
            }
        }

        #region Form Event Handlers
        private void buttonStartuPnPDetection_Click(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                // The button is disabled at once so a second click cannot start or stop twice.
                // Later calls such as UpdateControls enable it again.
                SetControlEnabled(this.buttonStartuPnPDetection, false);
            }));

            if (this.deviceDetectionRunning)
            {
                // Automatic mode stops the UPnP backends through StopUpnpDetection. Manual mode
                // only clears the running flag, and the IP detection worker is not stopped here.
                if (this.radioAutomatic.Checked)
                {
                    if (this.updaterControlsAccounts)
                    {
                        // remove tooltip text
                        this.stopInstructionsToolTip.RemoveAll();
                    }

                    StopUpnpDetection();
                }
                else
                {
                    this.deviceDetectionRunning = false;
                }

                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlText(buttonStartuPnPDetection, this.startUpnpDetection);
                }));

                
            }
            else
            {
                if (this.radioAutomatic.Checked)
                {
                    // With account control, detection starts on a new thread and waits 3 seconds
                    // while the stop-instructions tooltip is shown. Without it, StartUpnpDetection
                    // runs on the UI thread, where its branding prompt can be shown directly.
                    if (this.updaterControlsAccounts)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            // add instructions
                            this.stopInstructionsToolTip.Show(Matrox.MatroxCommon.GetResourceString("ToolTipStopInstructions").Replace("\\n", "\n"), this.buttonStartuPnPDetection, this.buttonStartuPnPDetection.Width - 20, -58);
                        }));

                        Thread upnpThread = new Thread(delegate ()
                        {
                            this.StartUpnpDetection(true);
                        });

                        upnpThread.Start();
                    }
                    else
                    {
                        StartUpnpDetection();                                          
                    }
                }
                else
                {
                    // Manual mode detects the devices at the typed addresses through
                    // backgroundWorkerAddDevices instead of UPnP.
                    StartIpAddressDetection();
                }

                // The caption is set to Stop even if StartUpnpDetection was cancelled at the
                // branding prompt. In that case the UpdateControls that StartUpnpDetection queued
                // resets it because detection is not running.
                this.Invoke(new MethodInvoker(() =>
                {
                    SetControlText(buttonStartuPnPDetection, this.stopUpnpDetection);
                }));
            }

           
        }
        #endregion

    }
}
