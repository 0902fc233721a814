/*
 * Edits a device configuration object in a modal dialog that shows one settings page at a time.
 * The constructor stacks every top-level panel at the same spot beside a tree menu, fills the
 * combo boxes and translates captions through GetResource. The caller then passes a configuration
 * to FillFormWithConfiguration, which keeps a reference to it and copies its values into the
 * controls. Tree nodes carry a MenuType tag, and OpenMenu hides every page except the one chosen.
 * On Apply, ValidateForm checks the credentials and proxy input, and only then does
 * UpdateConfigurationWithForm write the controls back into that same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Matrox;
using MelvaDex.Configure;
using MelvaDex.Configure.Extensions;

namespace Sv2Updater
{
    public partial class AdvancedSettingsUI : Form
    {
        private ResourceManager resources;
        /// <summary>
        /// True only when the resource "ConfigureManualControlSerial" reads "on" in any letter
        /// case. It decides whether the serial combo boxes are filled, whether SerialPort is loaded
        /// and saved, and whether the serial port submenu is added.
        /// </summary>
        private readonly bool isSerialPortSupported;

        /// <summary>
        /// Must stay ascending for FindRoundUpIndexInArray. The baud rate combo box is bound to
        /// this array, so on save the selected index reads straight back into it.
        /// </summary>
        private readonly int[] SerialPortBaudRates = new int[] { 9600, 19200, 38400, 57600, 115200 };
        /// <summary>
        /// Bound the same way as the baud rates: index 0 is 7 data bits and index 1 is 8.
        /// </summary>
        private readonly int[] SerialPortDataBits = new int[] { 7, 8 };
        /// <summary>
        /// Bound to the scheme combo box in Enum.GetValues order. The form casts SelectedIndex to
        /// ProxyScheme and back, which holds only while the scheme values are 0, 1, 2 and so on, in
        /// that order.
        /// </summary>
        private readonly ProxyStreamOptions.ProxyScheme[] ProxyStreamSchemes = (ProxyStreamOptions.ProxyScheme[])Enum.GetValues(typeof(ProxyStreamOptions.ProxyScheme));

        /// <summary>
        /// Default names for the brightness items. FillBrightnessComboBox may replace them with
        /// translations, and GetIntensityFactor matches the selected text against these same
        /// fields.
        /// </summary>
        private string brightIntensity = "Bright";
        private string neutralIntensity = "Neutral";
        private string darkIntensity = "Dark";

        /// <summary>
        /// Default color item names. FillColorComboBox may replace them with translations, and
        /// GetConfigColor matches the selected text against them.
        /// </summary>
        private string green = "Green";
        private string yellow = "Yellow";
        private string red = "Red";
        private string blue = "Blue";

        /// <summary>
        /// Brightness values written on save. FillFormWithConfiguration maps a stored value back
        /// through ranges, so 0.5 selects Neutral and 0.1 selects Dark.
        /// </summary>
        private readonly float brightFactor = 1f;
        private readonly float neutralFactor = 0.5f;
        private readonly float darkFactor = 0.1f;

        /// <summary>
        /// Each value tags one tree node and picks one panel in OpenMenu. Declaration order is the
        /// tree order. The serial port and credentials values are skipped at the top level and
        /// appear only under ManualControl. Network, the value 0, is also the page opened for a
        /// node without a tag.
        /// </summary>
        private enum MenuType
        {
            Network,
            Audio,
            Light,
            ManualControl,
            TalmevelCredentials,
            SerialPort,
            StreamProxyOptions,
            Others
        }

        /// <summary>
        /// Builds the controls, lays out the pages and fills captions and list items. No
        /// configuration values are loaded until FillFormWithConfiguration is called.
        /// </summary>
        public AdvancedSettingsUI(ResourceManager resourcesManager)
        {
            resources = resourcesManager;
            Icon = (Icon)Matrox.MatroxCommon.GetResourceObject("MainIcon", CultureInfo.CurrentUICulture);
            // ToLower makes "On" or "ON" count as well.
            isSerialPortSupported = MatroxCommon.GetResourceString("ConfigureManualControlSerial").ToLower().Equals("on");

            // The controls referenced below exist only after this call.
            InitializeComponent();

            // Resize the form for longer translations.
            this.Width = 700;
            // 700 by 445 leaves room for the tree (x 12 to 187) plus one 432-wide page placed at x
            // 196, since only one page shows at a time.
            this.Height = 445;

            // Translate the form captions.
            Text = GetResource("AdvancedSettingsTitle");
            ButtonOK.Text = GetResource("ButtonOK");
            ButtonCancel.Text = GetResource("ButtonCancel");
            // Only direct children of the form are moved. Every page lands at (196, 10) on top of
            // the others, while nested panels such as panelProxy keep their offsets inside their
            // page.
            foreach (var control in this.Controls)
            {
                var panel = control as Panel;
                if (panel != null)
                {
                    panel.Location = new Point(196, 10);
                }
            }

            // Runs after the panels are moved, and also opens the Network page as the first view.
            SetupTreeViewMenu();

            // A key given a default falls back to it when missing; a key without one leaves an
            // empty caption.
            labelNetwork.Text = GetResource("AdvancedSettingsNetworkSettings", "Network settings");
            checkBoxProxy.Text = GetResource("AdvancedSettingsCheckBoxSetProxy");
            LabelProxyServer.Text = GetResource("AdvancedSettingsLabelProxyServer");
            LabelProxyPort.Text = GetResource("AdvancedSettingsLabelProxyPort");
            LabelProxyUsername.Text = GetResource("AdvancedSettingsProxyUsername");
            LabelProxyPassword.Text = GetResource("AdvancedSettingsProxyPassword");

            LabelLightColors.Text = GetResource("AdvancedSettingsLabelLightColors", "Color settings for indicator light");
            LabelRecordingState.Text = GetResource("AdvancedSettingsLabelRecordingState");
            LabelPausedState.Text = GetResource("AdvancedSettingsLabelPausedState");
            LabelErrorState.Text = GetResource("AdvancedSettingsLabelErrorState");
            LabelBrightness.Text = GetResource("AdvancedSettingsLabelBrightness");
            // Each call reloads the translated color names and replaces the designer's items. All
            // three boxes therefore list the same four strings in the order Green, Yellow, Red,
            // Blue.
            FillColorComboBox(ComboBoxRecordColor);
            FillColorComboBox(ComboBoxPausedColor);
            FillColorComboBox(ComboBoxFaultedColor);
            FillBrightnessComboBox();

            labelAudio.Text = GetResource("AdvancedSettingsLabelAudio", "Audio settings");
            labelHDMI1Volume.Text = GetResource("AdvancedSettingsLabelHDMI1Volume", "HDMI 1 volume:");
            labeldBHDMI1Volume.Text = GetResource("AdvancedSettingsLabelDB");
            labelHDMI2Volume.Text = GetResource("AdvancedSettingsLabelHDMI2Volume", "HDMI 2 volume:");
            labeldBHDMI2Volume.Text = GetResource("AdvancedSettingsLabelDB");
            labelAudioLineIn1Volume.Text = GetResource("AdvancedSettingsLabelAudioLineIn1Volume", "Audio Line In 1 volume:");
            labeldBAudioLineIn1Volume.Text = GetResource("AdvancedSettingsLabelDB");
            labelAudioLineIn2Volume.Text = GetResource("AdvancedSettingsLabelAudioLineIn2Volume", "Audio Line In 2 volume:");
            labeldBAudioLineIn2Volume.Text = GetResource("AdvancedSettingsLabelDB");
            labelHeadphoneVolume.Text = GetResource("AdvancedSettingsLabelHeadphoneVolume", "Headphone volume:");
            labeldBHeadphoneVolume.Text = GetResource("AdvancedSettingsLabelDB");
            labelMicVolumeGain.Text = GetResource("AdvancedSettingsLabelMicVolumeGain");
            labeldBMicrophoneVolume.Text = GetResource("AdvancedSettingsLabelDB");

            labelManualControl.Text = GetResource("ConfigurationDeviceManualControlTitle");
            checkboxDisablePowerButton.Text = GetResource("LabelDisablePowerButton", "Lock power button");
            checkBoxNoManual.Text = GetResource("ConfigurationDeviceManualControlNone");
            checkBoxDeviceCommands.Text = GetResource("AdvancedSettingsDeviceCommandsCheckBox");

            // Without serial support the serial combo boxes stay empty. FillFormWithConfiguration
            // and UpdateConfigurationWithForm skip them under the same flag.
            if (isSerialPortSupported)
            {
                labelSerialPortSettings.Text = GetResource("ConfigurationSerialPort", "Serial port settings");
                LabelBaudRate.Text = GetResource("ConfigurationSerialBaudRate");
                LabelDataBits.Text = GetResource("ConfigurationSerialDataBits");
                LabelStopBits.Text = GetResource("ConfigurationSerialStopBits");
                LabelParity.Text = GetResource("ConfigurationSerialParity");
                LabelHandShake.Text = GetResource("ConfigurationSerialHandShake");

                ComboBoxBaudRate.DataSource = SerialPortBaudRates;
                ComboBoxDataBits.DataSource = SerialPortDataBits;
                // Items follow Enum.GetValues order, so the combo index is used as the enum value
                // when loading and saving.
                FillComboBoxWithEnum(ComboBoxParity, typeof(SerialPortSerializable.ParityEnum));
                FillComboBoxWithEnum(ComboBoxStopBits, typeof(SerialPortSerializable.StopBitsEnum));
                FillComboBoxWithEnum(ComboBoxHandShake, typeof(SerialPortSerializable.HandShakeEnum));
            }

            labelTalmevelCredentials.Text = GetResource("ConfigurationSerialCredentials");
            labelTalmevelUsername.Text = GetResource("ConfigurationSerialUsername");
            labelTalmevelPassword.Text = GetResource("ConfigurationSerialPassword");

            // Binding the enum array makes each item's text the enum name and its index equal to
            // its position.
            comboBoxPSScheme.DataSource = ProxyStreamSchemes;

            labelOthers.Text = GetResource("AdvancedSettingsLabelAdditionalOptions", "Additional options");
            checkBoxEnableCopyToUSB.Text = GetResource("ConfigurationEnableCopyToUSB");
        }

        /// <summary>
        /// Holds the object passed to FillFormWithConfiguration. Apply edits this same instance, so
        /// the caller reads the result from it after the dialog returns OK.
        /// </summary>
        public TalmevelConfiguration Configuration
        { get; private set; }

        /// <summary>
        /// Must run before the dialog is shown. It stores the configuration and sets every control
        /// from it, using neutral values (0 dB, no selection, default ports) where the
        /// configuration has no entry.
        /// </summary>
        public void FillFormWithConfiguration(TalmevelConfiguration configuration)
        {
            // Save a reference to the talmevel configuration file.
            Configuration = configuration;

            // Set the proxy settings.
            if (configuration.ProxyUri != null)
            {
                // The proxy fields are editable only while a proxy URI exists;
                // CheckBoxProxy_CheckedChanged keeps the same rule afterwards.
                checkBoxProxy.Checked = true;
                panelProxy.Enabled = true;
            }
            else
            {
                checkBoxProxy.Checked = false;
                panelProxy.Enabled = false;
            }

            TextBoxProxyServer.Text = configuration.ProxyUri?.Host ?? string.Empty;
            // Int32.MinValue marks the null-URI case and yields an empty box. With a URI its Port
            // is shown, for example "8080" for an address ending in ":8080".
            TextBoxProxyPort.Text = (configuration.ProxyUri?.Port ?? Int32.MinValue) != Int32.MinValue ? configuration.ProxyUri.Port.ToString() : string.Empty;
            // User name and password come from Item1 and Item2 of GetUserInfos on the proxy URI,
            // or are empty text when there is no URI.
            TextBoxProxyUsername.Text = configuration.ProxyUri?.GetUserInfos().Item1 ?? string.Empty;
            TextBoxProxyPassword.Text = configuration.ProxyUri?.GetUserInfos().Item2 ?? string.Empty;

            // Set HDMI & Audio Line In default volumes.
            numericUpDownHDMI1Volume.Value = new decimal(0);
            // Both HDMI boxes start at 0 dB. Key 0 of HDMIAudioGains feeds HDMI 1 and key 1 feeds
            // HDMI 2; a missing key or a null dictionary leaves 0. The designer limits these boxes
            // to -74 to 41 dB.
            numericUpDownHDMI2Volume.Value = new decimal(0);
            if (Configuration.HDMIAudioGains != null)
            {
                if (Configuration.HDMIAudioGains.ContainsKey(0))
                {
                    numericUpDownHDMI1Volume.Value = new decimal(Configuration.HDMIAudioGains[0]);
                }
                if (Configuration.HDMIAudioGains.ContainsKey(1))
                {
                    numericUpDownHDMI2Volume.Value = new decimal(Configuration.HDMIAudioGains[1]);
                }
            }
            // The line inputs follow the same pattern: key 0 is Line In 1 and key 1 is Line In 2.
            numericUpDownAudioLineIn1Volume.Value = new decimal(0);
            numericUpDownAudioLineIn2Volume.Value = new decimal(0);
            if (Configuration.AudioLineInGains != null)
            {
                if (Configuration.AudioLineInGains.ContainsKey(0))
                {
                    numericUpDownAudioLineIn1Volume.Value = new decimal(Configuration.AudioLineInGains[0]);
                }
                if (Configuration.AudioLineInGains.ContainsKey(1))
                {
                    numericUpDownAudioLineIn2Volume.Value = new decimal(Configuration.AudioLineInGains[1]);
                }
            }
            // Microphone and headphone gains are plain values with no optional entry, so they are
            // copied directly.
            numericUpDownMicrophoneGain.Value = new decimal(configuration.MicrophoneGain);
            numericUpDownHeadphoneVolume.Value = new decimal(configuration.HeadphoneGain);
            
            //Combo box for Indicator Light lights
            SetComboBoxIndexColor(configuration.RecordLight, ComboBoxRecordColor);
            // A null color leaves its box with no selection; SetComboBoxIndexColor describes how
            // the channel values pick an item.
            SetComboBoxIndexColor(configuration.PausedLight, ComboBoxPausedColor);
            SetComboBoxIndexColor(configuration.ErrorLight, ComboBoxFaultedColor);

            //Combo box for Indicator Light intensity
            float intensityFactor = configuration.Brightness;
            // Cleared first so that a value outside 0 to 1 leaves no item selected.
            ComboBoxBrightness.SelectedIndex = -1;
            // Above 0.65 up to 1 is Bright, above 0.3 up to 0.65 is Neutral, and 0 to 0.3 is Dark.
            // Saving writes back 1, 0.5 or 0.1, so a stored 0.8 becomes 1 after Apply.
            if (intensityFactor > 0.65f && intensityFactor <= brightFactor)
            {
                ComboBoxBrightness.SelectedIndex = 0;
            }
            else if (intensityFactor > 0.3f && intensityFactor <= 0.65f)
            {
                ComboBoxBrightness.SelectedIndex = 1;
            }
            else if (intensityFactor >= 0.0 && intensityFactor <= 0.3f)
            {
                ComboBoxBrightness.SelectedIndex = 2;
            }

            // Set the manual control and recording command state.
            checkboxDisablePowerButton.Checked = configuration.DisablePowerButton;
            // LockDeviceButtons and Rs232 both check the lock box; Rs232 also checks the alternate
            // commands box. That box is enabled only while the lock box is checked. DeviceButtons
            // leaves both unchecked.
            checkBoxNoManual.Checked = configuration.TalmevelManualControlType == TalmevelManualControlType.LockDeviceButtons || configuration.TalmevelManualControlType == TalmevelManualControlType.Rs232;
            checkBoxDeviceCommands.Enabled = checkBoxNoManual.Checked;
            checkBoxDeviceCommands.Checked = configuration.TalmevelManualControlType == TalmevelManualControlType.Rs232;
            textBoxTalmevelUsername.Text = configuration.TalmevelUserName ?? string.Empty;
            textBoxTalmevelPassword.Text = configuration.TalmevelPassword ?? string.Empty;

            if (isSerialPortSupported)
            {
                // A new SerialPortSerializable supplies its own defaults when the configuration
                // has none.
                var serialPort = new SerialPortSerializable();
                if (configuration.SerialPort != null)
                {
                    serialPort = configuration.SerialPort;
                }
                else
                {
                    serialPort = new SerialPortSerializable();
                }

                //Select values for the 5 ComboBoxes.
                ComboBoxBaudRate.SelectedIndex = FindRoundUpIndexInArray(SerialPortBaudRates, serialPort.BaudRate);
                ComboBoxDataBits.SelectedIndex = FindRoundUpIndexInArray(SerialPortDataBits, serialPort.DataBits);
                // Assumes the serial enums have values 0, 1, 2 and so on, matching the combo order
                // built by FillComboBoxWithEnum.
                ComboBoxParity.SelectedIndex = (int)serialPort.Parity;
                ComboBoxStopBits.SelectedIndex = (int)serialPort.StopBits;
                ComboBoxHandShake.SelectedIndex = (int)serialPort.Handshake;
            }

            // Additional options
            checkBoxEnableCopyToUSB.Checked = configuration.EnableUSBCopy;

            // Proxy streaming configuration
            labelProxyStreamWarning.Text = GetResource("LabelProxyStreamWarning", "Before enabling proxy streams, make sure you have the necessary bandwidth for the recording uploads and the proxy streaming to occur simultaneously.");
            // The feature counts as enabled whenever a ProxyStreamOptions object exists. Without
            // one, the form shows Unicast, base port 0 and RTSP port 554.
            checkBoxPSEnableFreature.Checked = configuration.ProxyStreamOptions != null;
            checkBoxPSDisableUploadsWhileStreaming.Checked = configuration.ProxyStreamOptions?.DisableUploadWhenStreaming == true;
            comboBoxPSScheme.SelectedIndex = (int)(configuration.ProxyStreamOptions?.Scheme ?? ProxyStreamOptions.ProxyScheme.Unicast);
            numericUpDownPSBasePort.Value = (Decimal)(configuration.ProxyStreamOptions?.BasePort ?? 0);
            numericUpDownPSRTSPPort.Value = (Decimal)(configuration.ProxyStreamOptions?.RTSPPort ?? 554);

            // Needed after all values are set. Setting Checked or SelectedIndex fires the refresh
            // only on a change, and the scheme is set before the base port. This call fixes the
            // enabled states and resets the base port to 0 for non-multicast schemes.
            RefreshProxyStreamOptionsPanel();

            // The CheckedChanged handlers fire only on a change, so this call makes the tree's
            // manual control submenus match the loaded state in every case.
            UpdateTreeViewManualControlSubMenu(checkBoxDeviceCommands.Checked);
        }

        /// <summary>
        /// Writes each control back into Configuration. Optional parts are stored only when used
        /// and set to null otherwise: proxy URI, gain dictionaries, device credentials, serial port
        /// and proxy stream options.
        /// </summary>
        private void UpdateConfigurationWithForm()
        {
            // Any exception silently ends the writes at that point. Fields assigned before it keep
            // their new values, and later fields keep their old ones.
            try
            {
                if (checkBoxProxy.Checked)
                {
                    // Built from the http scheme with trimmed server, port and user name; the
                    // password is passed untrimmed. ValidateForm has already built the same URI,
                    // so a failure there stops Apply before this point.
                    Configuration.ProxyUri = UriExtensions.Create("http",
                        TextBoxProxyServer.Text.Trim(),
                        TextBoxProxyPort.Text.Trim(),
                            TextBoxProxyUsername.Text.Trim(),
                            TextBoxProxyPassword.Text);
                }
                else
                {
                    Configuration.ProxyUri = null;
                }

                // The dictionary is kept only when at least one HDMI gain is nonzero, and it holds
                // only the nonzero entries. For example, HDMI 1 at -6 and HDMI 2 at 0 give {0:
                // -6}. Both at 0 store null.
                if ((numericUpDownHDMI1Volume.Value != decimal.Zero) || (numericUpDownHDMI2Volume.Value != decimal.Zero))
                {
                    if (Configuration.HDMIAudioGains == null)
                    {
                        Configuration.HDMIAudioGains = new Dictionary<int, double>();
                    }
                    // Remove comes before Add because Dictionary.Add throws on an existing key.
                    // Removing also drops an entry whose box is now 0.
                    Configuration.HDMIAudioGains.Remove(0);
                    if (numericUpDownHDMI1Volume.Value != decimal.Zero)
                    {
                        Configuration.HDMIAudioGains.Add(0, (double)numericUpDownHDMI1Volume.Value);
                    }
                    Configuration.HDMIAudioGains.Remove(1);
                    if (numericUpDownHDMI2Volume.Value != decimal.Zero)
                    {
                        Configuration.HDMIAudioGains.Add(1, (double)numericUpDownHDMI2Volume.Value);
                    }
                }
                else
                {
                    Configuration.HDMIAudioGains = null;
                }
                // Same rules as the HDMI gains, with keys 0 and 1 for Line In 1 and 2.
                if ((numericUpDownAudioLineIn1Volume.Value != decimal.Zero) || (numericUpDownAudioLineIn2Volume.Value != decimal.Zero))
                {
                    if (Configuration.AudioLineInGains == null)
                    {
                        Configuration.AudioLineInGains = new Dictionary<int, double>();
                    }
                    Configuration.AudioLineInGains.Remove(0);
                    if (numericUpDownAudioLineIn1Volume.Value != decimal.Zero)
                    {
                        Configuration.AudioLineInGains.Add(0, (double)numericUpDownAudioLineIn1Volume.Value);
                    }
                    Configuration.AudioLineInGains.Remove(1);
                    if (numericUpDownAudioLineIn2Volume.Value != decimal.Zero)
                    {
                        Configuration.AudioLineInGains.Add(1, (double)numericUpDownAudioLineIn2Volume.Value);
                    }
                }
                else
                { 
                    Configuration.AudioLineInGains = null;
                }

                // Headphone and microphone gains are always written, 0 included.
                Configuration.HeadphoneGain = decimal.ToDouble(numericUpDownHeadphoneVolume.Value);

                Configuration.MicrophoneGain = decimal.ToDouble(numericUpDownMicrophoneGain.Value);

                // The selected item's text is matched against the translated color names. An empty
                // selection matches none and produces the warning in GetConfigColor.
                Configuration.RecordLight = GetConfigColor(ComboBoxRecordColor.GetItemText(ComboBoxRecordColor.SelectedItem));
                Configuration.PausedLight = GetConfigColor(ComboBoxPausedColor.GetItemText(ComboBoxPausedColor.SelectedItem));
                Configuration.ErrorLight = GetConfigColor(ComboBoxFaultedColor.GetItemText(ComboBoxFaultedColor.SelectedItem));
                // Text that matches no brightness name yields brightFactor.
                Configuration.Brightness = GetIntensityFactor(ComboBoxBrightness.GetItemText(ComboBoxBrightness.SelectedItem));

                Configuration.DisablePowerButton = checkboxDisablePowerButton.Checked;

                // Lock box off gives DeviceButtons. Lock box on gives LockDeviceButtons, or Rs232
                // when alternate commands are also checked. A checked commands box is ignored
                // while the lock box is off.
                if (checkBoxNoManual.Checked)
                {
                    if (checkBoxDeviceCommands.Checked)
                    {
                        Configuration.TalmevelManualControlType = TalmevelManualControlType.Rs232;
                    }
                    else
                    {
                        // Local Users cannot control Talmevel.
                        Configuration.TalmevelManualControlType = TalmevelManualControlType.LockDeviceButtons;
                    }
                }
                else
                {
                    // Local Users can control Talmevel.
                    Configuration.TalmevelManualControlType = TalmevelManualControlType.DeviceButtons;
                }

                // Credentials are kept only in Rs232 mode, the same condition ValidateForm checks;
                // otherwise they are cleared.
                if (checkBoxNoManual.Checked && checkBoxDeviceCommands.Checked)
                {
                    Configuration.TalmevelUserName = textBoxTalmevelUsername.Text;
                    Configuration.TalmevelPassword = textBoxTalmevelPassword.Text;
                }
                else
                {
                    Configuration.TalmevelUserName = null;
                    Configuration.TalmevelPassword = null;
                }


                //Serial Port Settings
                if (isSerialPortSupported && checkBoxNoManual.Checked && checkBoxDeviceCommands.Checked)
                {
                    //Init a serial port.
                    if (Configuration.SerialPort == null)
                    {
                        // An existing SerialPort object is reused, so only the five edited fields
                        // change.
                        Configuration.SerialPort = new SerialPortSerializable();
                    }

                    //Set all the values from the boxes.
                    Configuration.SerialPort.BaudRate = SerialPortBaudRates[ComboBoxBaudRate.SelectedIndex];
                    // Each index maps back through the same array or enum order that filled its
                    // combo box.
                    Configuration.SerialPort.DataBits = SerialPortDataBits[ComboBoxDataBits.SelectedIndex];
                    Configuration.SerialPort.Parity = (SerialPortSerializable.ParityEnum)ComboBoxParity.SelectedIndex;
                    Configuration.SerialPort.StopBits = (SerialPortSerializable.StopBitsEnum)ComboBoxStopBits.SelectedIndex;
                    Configuration.SerialPort.Handshake = (SerialPortSerializable.HandShakeEnum)ComboBoxHandShake.SelectedIndex;
                }
                else
                {
                    // Serial settings are dropped outside Rs232 mode or when serial support is
                    // off.
                    Configuration.SerialPort = null;
                }

                Configuration.EnableUSBCopy = checkBoxEnableCopyToUSB.Checked;

                // Unchecking removes the options object, which FillFormWithConfiguration reads as
                // the feature being off.
                if (checkBoxPSEnableFreature.Checked)
                {
                    if (Configuration.ProxyStreamOptions == null)
                    {
                        Configuration.ProxyStreamOptions = new ProxyStreamOptions();
                    }
                    Configuration.ProxyStreamOptions.DisableUploadWhenStreaming = checkBoxPSDisableUploadsWhileStreaming.Checked;
                    Configuration.ProxyStreamOptions.Scheme = (ProxyStreamOptions.ProxyScheme)comboBoxPSScheme.SelectedIndex;
                    // The designer caps these boxes at 65526 and 65535, so the UInt16 casts stay
                    // in range.
                    Configuration.ProxyStreamOptions.BasePort = (UInt16)numericUpDownPSBasePort.Value;
                    Configuration.ProxyStreamOptions.RTSPPort = (UInt16)numericUpDownPSRTSPPort.Value;
                }
                else
                {
                    Configuration.ProxyStreamOptions = null;
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Returns false after showing one error and opening the page where it can be fixed. Checks
        /// stop at the first failure, with credentials checked before the proxy.
        /// </summary>
        private bool ValidateForm()
        {
            // If Talmevel control is over the network we need to have credentials.
            if (checkBoxNoManual.Checked && checkBoxDeviceCommands.Checked)
            {
                // In Rs232 mode, an empty or null user name or password fails. The credentials
                // page is reachable because its tree node exists while alternate commands are
                // checked.
                if (string.IsNullOrEmpty(textBoxTalmevelUsername.Text) ||
                    string.IsNullOrEmpty(textBoxTalmevelPassword.Text))
                {
                    MessageBox.Show(GetResource("AdvancedSettingsErrorNoCredentials", "The Talmevel credentials must be defined to use alternative recording commands."), GetResource("AdvancedSettingsErrorCaption", "Invalid configuration"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    OpenMenu(MenuType.TalmevelCredentials);
                    return false;
                }
            }

            // If the proxy settings are defined, make sure they are valid.
            if (checkBoxProxy.Checked)
            {
                try
                {
                    // Any exception from building the URI counts as invalid input. On success the
                    // URI is already written to Configuration here, before
                    // UpdateConfigurationWithForm writes it again.
                    Configuration.ProxyUri = UriExtensions.Create("http",
                        TextBoxProxyServer.Text.Trim(),
                        TextBoxProxyPort.Text.Trim(),
                            TextBoxProxyUsername.Text.Trim(),
                            TextBoxProxyPassword.Text);
                }
                catch
                {
                    MessageBox.Show(GetResource("AdvancedSettingsErrorBadProxy", "The proxy settings are not valid."), GetResource("AdvancedSettingsErrorCaption", "Invalid configuration"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    OpenMenu(MenuType.Network);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the tree with one root and one child per top-level page, then shows the Network
        /// page.
        /// </summary>
        private void SetupTreeViewMenu()
        {
            // Setup the menu.
            treeViewMenu.BeginUpdate();
            treeViewMenu.Nodes.Clear();
            // Keeps the selected node highlighted when focus moves into a page.
            treeViewMenu.HideSelection = false;

            TreeNode configurationMenu = new TreeNode(GetResource("AdvancedSettingsMenuConfiguration", "Configuration"));
            treeViewMenu.Nodes.Add(configurationMenu);

            // Children follow MenuType declaration order: Network, Audio, Light, ManualControl,
            // StreamProxyOptions, Others.
            foreach (MenuType menuType in Enum.GetValues(typeof(MenuType)))
            {
                if (menuType == MenuType.SerialPort ||
                    menuType == MenuType.TalmevelCredentials)
                {
                    continue;
                }
                configurationMenu.Nodes.Add(NewTreeNode(menuType));
            }
            treeViewMenu.EndUpdate();
            treeViewMenu.ExpandAll();

            // Setup the default menu.
            OpenMenu(MenuType.Network);
        }

        /// <summary>
        /// When deviceCommandState is true, adds the credentials node under ManualControl, plus the
        /// serial port node when supported; otherwise removes all its children. Nodes already
        /// present are not added again, so repeated calls with true add nothing more.
        /// </summary>
        private void UpdateTreeViewManualControlSubMenu(bool deviceCommandState)
        {
            if (treeViewMenu.Nodes.Count > 0)
            {
                // Looks only among the root's direct children, and does nothing before
                // SetupTreeViewMenu has run.
                var manualControlMenu = FindNodeByMenuType(treeViewMenu.Nodes[0], MenuType.ManualControl);
                if (manualControlMenu != null)
                {
                    treeViewMenu.BeginUpdate();
                    if (deviceCommandState)
                    {
                        // Add the sub-menus.
                        if (FindNodeByMenuType(manualControlMenu, MenuType.TalmevelCredentials) == null)
                        {
                            manualControlMenu.Nodes.Add(NewTreeNode(MenuType.TalmevelCredentials));
                        }
                        if (isSerialPortSupported && FindNodeByMenuType(manualControlMenu, MenuType.SerialPort) == null)
                        {
                            manualControlMenu.Nodes.Add(NewTreeNode(MenuType.SerialPort));
                        }
                    }
                    else
                    {
                        // Remove the sub-menus.
                        manualControlMenu.Nodes.Clear();
                    }
                    treeViewMenu.EndUpdate();
                    treeViewMenu.ExpandAll();
                }
            }
        }

        /// <summary>
        /// The caption comes from the key "AdvancedSettingsMenuType" plus the value name, for
        /// example "AdvancedSettingsMenuTypeAudio", falling back to "Audio". The Tag lets the click
        /// handler and FindNodeByMenuType identify the node.
        /// </summary>
        private TreeNode NewTreeNode(MenuType menuType)
        {
            return new TreeNode(GetResource(string.Format("AdvancedSettingsMenuType{0}", menuType), menuType.ToString())) { Tag = menuType };
        }

        /// <summary>
        /// Searches only the direct children of root and returns the first node tagged with
        /// menuType, or null if there is none.
        /// </summary>
        private TreeNode FindNodeByMenuType(TreeNode root, MenuType menuType)
        {
            TreeNode found = null;
            for (int i = 0; found == null && i < root.Nodes.Count; i++)
            {
                if (root.Nodes[i].Tag is MenuType && (MenuType)root.Nodes[i].Tag == menuType)
                {
                    found = root.Nodes[i];
                }
            }
            return found;
        }

        /// <summary>
        /// Returns the translated string for key, else defaultValue when it is non-empty, else an
        /// empty string, so the result is never null.
        /// </summary>
        private string GetResource(string key, string defaultValue = null)
        {
            // Get the resource from the updater
            string value = MatroxCommon.GetResourceString(key);

            if (string.IsNullOrEmpty(value))
            {
                // Return the resource default value if defined or an empty string.
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    value = defaultValue;
                }
                else
                {
                    value = string.Empty;
                }
            }

            return value;
        }

        /// <summary>
        /// Builds one item per enum value in Enum.GetValues order. Each item is captioned by the
        /// resource named "Configure" plus the enum type name plus the value name, or by the value
        /// name when that resource is null.
        /// </summary>
        private void FillComboBoxWithEnum(ComboBox comboBox, Type type)
        {
            List<string> dataSource = new List<string>();
            foreach (var value in Enum.GetValues(type))
            {
                var resourceKey = "Configure" + type.Name + value.ToString();
                var resource = MatroxCommon.GetResourceString(resourceKey);
                // Only null falls back to the value name; an empty resource string gives an empty
                // item, unlike GetResource.
                if (resource == null)
                {
                    dataSource.Add(value.ToString());
                }
                else
                {
                    dataSource.Add(resource);
                }
            }
            comboBox.DataSource = dataSource;
        }        

        /// <summary>
        /// When the bright key is translated, all three names are taken from resources. The box is
        /// then filled in index order 0 Bright, 1 Neutral, 2 Dark, which FillFormWithConfiguration
        /// relies on.
        /// </summary>
        private void FillBrightnessComboBox()
        {
            if (MatroxCommon.GetResourceString("AdvancedSettingsItemLightBright") != null)
            {
                brightIntensity = MatroxCommon.GetResourceString("AdvancedSettingsItemLightBright");
                neutralIntensity = MatroxCommon.GetResourceString("AdvancedSettingsItemLightNeutral");
                darkIntensity = MatroxCommon.GetResourceString("AdvancedSettingsItemLightDark");
            }
            ComboBoxBrightness.Items.Clear();
            ComboBoxBrightness.Items.Add(brightIntensity);
            ComboBoxBrightness.Items.Add(neutralIntensity);
            ComboBoxBrightness.Items.Add(darkIntensity);
        }

        /// <summary>
        /// Reads the translations again on each call and fills box in index order 0 Green, 1
        /// Yellow, 2 Red, 3 Blue, the indexes SetComboBoxIndexColor selects.
        /// </summary>
        private void FillColorComboBox(ComboBox box)
        {
            if (MatroxCommon.GetResourceString("AdvancedSettingsItemColorGreen") != null)
            {
                green = MatroxCommon.GetResourceString("AdvancedSettingsItemColorGreen");
                yellow = MatroxCommon.GetResourceString("AdvancedSettingsItemColorYellow");
                red = MatroxCommon.GetResourceString("AdvancedSettingsItemColorRed");
                blue = MatroxCommon.GetResourceString("AdvancedSettingsItemColorBlue");
            }
            box.Items.Clear();
            box.Items.Add(green);
            box.Items.Add(yellow);
            box.Items.Add(red);
            box.Items.Add(blue);
        }

        /// <summary>
        /// Picks an item from channel values by priority: any blue gives Blue, red with green gives
        /// Yellow, red alone gives Red, green alone gives Green. For example, red 100, green 100,
        /// blue 0 selects Yellow; all zero or null leaves no selection.
        /// </summary>
        private void SetComboBoxIndexColor(LightColor stateColor, ComboBox stateComboBox)
        {
            stateComboBox.SelectedIndex = -1;
            if (stateColor == null)
            {
                return;
            }

            if (stateColor.Blue > 0)
            {
                stateComboBox.SelectedIndex = 3;
            }
            else if (stateColor.Red > 0 && stateColor.Green > 0)
            {
                stateComboBox.SelectedIndex = 1;
            }
            else if (stateColor.Red > 0)
            {
                stateComboBox.SelectedIndex = 2;
            }
            else if (stateColor.Green > 0)
            {
                stateComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Maps the selected brightness text to 1, 0.5 or 0.1, and to 1 for unmatched text.
        /// </summary>
        private float GetIntensityFactor(string selected)
        {
            float intensityFactor = brightFactor;

            if (selected.Equals(brightIntensity))
            {
                intensityFactor = brightFactor;
            }
            else if (selected.Equals(neutralIntensity))
            {
                intensityFactor = neutralFactor;
            }
            else if (selected.Equals(darkIntensity))
            {
                intensityFactor = darkFactor;
            }
            return intensityFactor;
        }

        /// <summary>
        /// Turns a color name into channel values of 100 or 0, the inverse of
        /// SetComboBoxIndexColor. Unmatched text shows a warning and returns all channels at 0.
        /// </summary>
        private LightColor GetConfigColor(string selected)
        {
            LightColor lightColor = new LightColor() { Red = 0, Green = 0, Blue = 0 };
            if (green.Equals(selected))
            {
                lightColor.Green = 100;
            }
            else if (yellow.Equals(selected))
            {
                lightColor.Red = 100;
                lightColor.Green = 100;
            }
            else if (red.Equals(selected))
            {
                lightColor.Red = 100;
            }
            else if (blue.Equals(selected))
            {
                lightColor.Blue = 100;
            }
            else
            {
                MessageBox.Show("Something went wrong when setting the Kuando Light colors", "Invalid Color", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }
            return lightColor;
        }

        /// <summary>
        /// Returns the index of the first element not below value, or the last index if every
        /// element is below; the array must be ascending. With the baud rates and 20000, current
        /// takes 9600, 19200 and 38400, i ends at 3, and the result is 2. 19200 gives 1, 1200 gives
        /// 0, and an empty array gives -1.
        /// </summary>
        private int FindRoundUpIndexInArray(int[] array, int value)
        {
            int i = 0;
            int current = Int32.MinValue;  //Start from very low, so that it accepts first iteration, even if item is negative.
            while (current < value && i < array.GetLength(0))
            {
                current = array[i];
                i++;
            }
            return i - 1;  //remove 1 offset from the Lenght-i loop.
        }

        /// <summary>
        /// Hides every top-level panel, then shows the one for menuType. Nested panels are not
        /// changed directly. ValidateForm and the base port check also call this to send the user
        /// to the page with the error.
        /// </summary>
        private void OpenMenu(MenuType menuType)
        {
            foreach (var control in this.Controls)
            {
                var panel = control as Panel;
                if (panel != null)
                {
                    panel.Visible = false;
                }
            }

            switch (menuType)
            {
                case MenuType.Network:
                    panelNetwork.Visible = true;
                    break;
                case MenuType.Audio:
                    panelAudioSettings.Visible = true;
                    break;
                case MenuType.Light:
                    panelLightSettings.Visible = true;
                    break;
                case MenuType.ManualControl:
                    panelManualControl.Visible = true;
                    break;
                case MenuType.TalmevelCredentials:
                    panelTalmevelCredentials.Visible = true;
                    break;
                case MenuType.SerialPort:
                    panelSerialPortSettings.Visible = true;
                    break;
                case MenuType.StreamProxyOptions:
                    panelStreamProxyOptions.Visible = true;
                    break;
                case MenuType.Others:
                    panelOthers.Visible = true;
                    break;
            }
        }

        #region Event Handlers

        private void CheckBoxProxy_CheckedChanged(object sender, EventArgs e)
        {
            panelProxy.Enabled = checkBoxProxy.Checked;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Configuration is copied from the controls only after ValidateForm passes; setting
            // DialogResult.OK then closes the modal dialog.
            if (ValidateForm())
            {
                UpdateConfigurationWithForm();
                DialogResult = DialogResult.OK;
            }
            else
            {
                // ButtonOK carries no DialogResult (Mono closes a modal form as soon as the button
                // sets one), so the dialog stays open after a failed check.
                DialogResult = DialogResult.None;
            }
        }

        private void TreeViewMenu_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The root node has no MenuType tag, so clicking it falls back to 0, the Network page.
            MenuType menuType = e.Node.Tag is MenuType ? (MenuType)e.Node.Tag : 0;
            OpenMenu(menuType);
        }

        /// <summary>
        /// Fires on every change of the alternate commands box and shows or hides its submenus to
        /// match.
        /// </summary>
        private void CheckBoxRS232_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTreeViewManualControlSubMenu(checkBoxDeviceCommands.Checked);
        }

        /// <summary>
        /// Alternate commands are usable only with the lock box checked. Unchecking the lock box
        /// removes the submenus even if the commands box stays checked, which matches how saving
        /// ignores that box then.
        /// </summary>
        private void checkBoxNoManual_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxDeviceCommands.Enabled = checkBoxNoManual.Checked;

            if (checkBoxNoManual.Checked)
            {
                UpdateTreeViewManualControlSubMenu(checkBoxDeviceCommands.Checked);
            }
            else
            {
                UpdateTreeViewManualControlSubMenu(false);
            }
        }

        /// <summary>
        /// While the feature checkbox is checked, enables every control on the page except that
        /// checkbox itself; the base port label and box also require the Multicast scheme. Outside
        /// multicast the base port is reset to 0, the only value accepted there.
        /// </summary>
        private void RefreshProxyStreamOptionsPanel()
        {
            var allOptionControls = panelStreamProxyOptions.Controls.AsEnumerable().Where(p => p != checkBoxPSEnableFreature);
            var multicastOnlyControls = new Control[] { labelPSBasePort, numericUpDownPSBasePort };
            bool isMulticast = comboBoxPSScheme.SelectedIndex == (int)ProxyStreamOptions.ProxyScheme.Multicast;
            if (!isMulticast)
            {
                numericUpDownPSBasePort.Value = 0;
            }
            foreach (var control in allOptionControls)
            {
                if (multicastOnlyControls.Any(p => p == control))
                {
                    control.Enabled = checkBoxPSEnableFreature.Checked && isMulticast;
                }
                else
                {
                    control.Enabled = checkBoxPSEnableFreature.Checked;
                }
            }
        }

        /// <summary>
        /// Both the feature checkbox and the scheme choice change which controls are enabled, so
        /// each reruns the refresh.
        /// </summary>
        private void checkBoxPSEnableFreature_CheckedChanged(object sender, EventArgs e)
        {
            RefreshProxyStreamOptionsPanel();
        }

        private void comboBoxPSScheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshProxyStreamOptionsPanel();
        }

        /// <summary>
        /// Checks the base port against the scheme selected when focus leaves the box. Each
        /// rejection shows a message and opens the proxy streaming page.
        /// </summary>
        private void numericUpDownPSBasePort_Validating(object sender, CancelEventArgs e)
        {
            if (comboBoxPSScheme.SelectedIndex == (int)ProxyStreamOptions.ProxyScheme.Multicast)
            {
                // Multicast accepts 0 for an automatic base port, or 1026–65526. Other schemes
                // accept only 0. A rejected port keeps the focus in its box, so OK is not clicked
                // with it; Cancel does not validate, so it still closes the dialog.
                if (numericUpDownPSBasePort.Value != 0 && (numericUpDownPSBasePort.Value < 1026 || numericUpDownPSBasePort.Value > 65526))
                {
                    MessageBox.Show(GetResource("AdvancedSettingsErrorInvalidPSBasePort", "For multicast schemes, you can enter a base port between 1026 and 65526. If you enter 0 while in multicast, the base port is chosen automatically."), GetResource("AdvancedSettingsErrorCaption", "Invalid configuration"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    OpenMenu(MenuType.StreamProxyOptions);
                    e.Cancel = true;
                    return;
                }
            }
            else
            {
                // Outside multicast, RefreshProxyStreamOptionsPanel already sets this box to 0 and
                // disables it, so this message appears only if a nonzero value still reaches
                // validation.
                if (numericUpDownPSBasePort.Value != 0)
                {
                    MessageBox.Show(GetResource("AdvancedSettingsErrorInvalidPSBasePortNoMulticast", "The base port can only be defined in multicast."), GetResource("AdvancedSettingsErrorCaption", "Invalid configuration"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    OpenMenu(MenuType.StreamProxyOptions);
                    return;
                }
            }
        }

        #endregion
    }
}
