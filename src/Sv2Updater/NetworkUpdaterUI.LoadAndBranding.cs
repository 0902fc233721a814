/*
 * Handles the form's first load and the per-device branding step. NetworkUpdaterUI_Load sets up
 * progress tracking and checks that the branding extension's file version matches the application
 * version. On Windows it restores saved settings from the registry. It then turns command-line
 * switches into fields and UpdateParameters flags, reads an optional power configuration file,
 * adjusts the layout for account control and checks the network, before handing off to
 * FinishLoadingUI on a new thread. FinishLoadingUI handles EULA acceptance, credential setup and a
 * slow-DNS warning, then starts the background workers. SetBranding uses the setPower* fields that
 * the load handler fills, and VersionEqualOrNewer compares dotted version strings.
 */
using System;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Matrox;
using Legacy;
using System.Security.Cryptography;
using System.Runtime;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO.Compression;

namespace Sv2Updater
{
    public partial class NetworkUpdaterUI : System.Windows.Forms.Form // System.Windows.Forms.Form
    {
        /// <summary>
        /// Pushes branding to one device and then reboots it. The order is: rebrand the power
        /// microcontroller if the package has one, build the key/value configuration, send it
        /// through the branding extension, reboot, and wait for the device to come back. It blocks
        /// the calling thread for at least 20 seconds, and for several minutes in the worst case.
        /// It returns false only when one of the boot-path waits in the non-7112 branch times out.
        /// </summary>
        private bool SetBranding(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, MatroxSv2NetworkDevice networkDevice, string model)
        {
            // Starts true. Only the two boot-path timeouts in the non-7112 branch set it to false;
            // the 7112 branch never changes it.
            bool bResult = true;
            CustomizableInformation originalOrOemProductInformation = null;

            // Picks the product information to brand with. With no unbranded identifier, the OEM
            // information is always used. Otherwise the original information is used only when the
            // OEM Manufacturer is null. An OEM Manufacturer of "" is not null, so the OEM
            // information is kept and then takes the blank-manufacturer branch below.
            if (string.IsNullOrWhiteSpace(fileContents.UnbrandedProductIdentifier))
            {
                originalOrOemProductInformation = fileContents.OemProductInformation;
            }
            else
            {
                originalOrOemProductInformation = fileContents.OemProductInformation.Manufacturer == null ?
                    fileContents.OriginalProductInformation : fileContents.OemProductInformation;
            }

            // SV2 to SV2+ FPGA boards need the power microcontroller to be rebranded as well
            // We branch to execute power branding before FPGA branding
            bool rebrandPower = false;
            // The flag ends up true if any component is named exactly POWER_MICROCONTROLLER. The
            // loop has no break, but extra matches do not change the result.
            foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.CompleteFirmwareComponentList)
            {
                if(component.Name == "POWER_MICROCONTROLLER")
                {
                    rebrandPower = true;
                }
            }
            if (rebrandPower)
            {
                // The device is rebooted and given 20 seconds before the power settings are
                // written. The Wake-on-LAN, power-button and power-on-behavior values come from
                // fields set by the load handler, either from power switches or from the power
                // configuration file. The stored secure password is turned back into a plain
                // string for this call.
                networkDevice.Authenticator.UpdaterClient.Reboot(true);
                Thread.Sleep(20000);
                Sv2Updater.BrandingExtension.SetPower(networkDevice.NetworkAddress, networkDevice.Authenticator.authenticatedUserNamePassword.Name, MatroxCommon.GetString(networkDevice.Authenticator.authenticatedUserNamePassword.Value), setPowerWol, setPowerPbde, (int)setPowerOnBehavior);
            }

            // Every key is lower case and is added with Dictionary.Add, which throws on a
            // duplicate key. Each key must therefore be added on one path only. For example,
            // "submodel" is added only in the 7112 branch below.
            Dictionary<string, string> brandConfiguration = new Dictionary<string, string>();

            // These four entries are always sent: the device address, its unique identifier as the
            // serial number, and the authenticated user name and password.
            brandConfiguration.Add("address", networkDevice.NetworkAddress);
            brandConfiguration.Add("serialnumber", networkDevice.UniqueIdentifier);
            brandConfiguration.Add("username", networkDevice.Authenticator.authenticatedUserNamePassword.Name);
            brandConfiguration.Add("password", MatroxCommon.GetString(networkDevice.Authenticator.authenticatedUserNamePassword.Value));

            // If the chosen information has no manufacturer, only 7112 devices get fixed default
            // manufacturer, description and URL values. Other devices are then branded with just
            // the four connection entries.
            if (string.IsNullOrWhiteSpace(originalOrOemProductInformation.Manufacturer))
            {
                if (networkDevice is Matrox7112Device)
                {
                    // Uses the original information's manufacturer URL when it is not blank,
                    // otherwise a fixed default address.
                    brandConfiguration.Add("manufacturerurl", string.IsNullOrWhiteSpace(fileContents.OriginalProductInformation.ManufacturerUrl) ? "https://www.matrox.example/" : fileContents.OriginalProductInformation.ManufacturerUrl);
                    brandConfiguration.Add("manufacturer", "Matrox");
                    brandConfiguration.Add("modeldescription", "Garvevik");
                }
            }
            else
            {
                // The model description comes from the model argument, not from the product
                // information. The other values come from whichever information was chosen above.
                brandConfiguration.Add("manufacturer", originalOrOemProductInformation.Manufacturer);
                brandConfiguration.Add("modeldescription", model);
                brandConfiguration.Add("manufacturerurl", originalOrOemProductInformation.ManufacturerUrl);
                brandConfiguration.Add("modelurl", originalOrOemProductInformation.ModelUrl);
                brandConfiguration.Add("upnpidentifier", originalOrOemProductInformation.UpnpIdentifier);
                // The Ethernet port priority is always taken from the original information, even
                // when the OEM information was chosen.
                brandConfiguration.Add("ethernetportpriority", fileContents.OriginalProductInformation.EthernetPortPriority);

                // Optional settings from here on are added only when they are not blank. When a
                // value is blank, its key is left out instead of being sent with an empty value.
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.RecordingSupported))
                {
                    brandConfiguration.Add("recordingsupported", originalOrOemProductInformation.RecordingSupported);
                }
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.TelnetSupported))
                {
                    brandConfiguration.Add("telnetsupported", originalOrOemProductInformation.TelnetSupported);
                }
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.DefaultIPv))
                {
                    brandConfiguration.Add("defaultipv", originalOrOemProductInformation.DefaultIPv);
                }
                // The second control system is considered only inside this block. A ControlSystem2
                // value without a ControlSystem1 value is therefore never sent.
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.ControlSystem1))
                {
                    brandConfiguration.Add("controlsystem1", originalOrOemProductInformation.ControlSystem1);

                    if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.ControlSystem2))
                    {
                        brandConfiguration.Add("controlsystem2", originalOrOemProductInformation.ControlSystem2);
                    }
                }

                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.OSDForegroundColor))
                {
                    brandConfiguration.Add("osdforegroundcolor", originalOrOemProductInformation.OSDForegroundColor);
                }
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.OSDBackgroundColor))
                {
                    brandConfiguration.Add("osdbackgroundcolor", originalOrOemProductInformation.OSDBackgroundColor);
                }

                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.FtpSupported))
                {
                    brandConfiguration.Add("ftpsupported", originalOrOemProductInformation.FtpSupported);
                }
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.NtpServer))
                {
                    brandConfiguration.Add("ntpserver", originalOrOemProductInformation.NtpServer);
                }

                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.TransmitterName))
                {
                    brandConfiguration.Add("transmittername", originalOrOemProductInformation.TransmitterName);
                }
                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.ReceiverName))
                {
                    brandConfiguration.Add("receivername", originalOrOemProductInformation.ReceiverName);
                }

                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.ProvidedSelfSignedCertificateValidation))
                {
                    brandConfiguration.Add("providedselfsignedcertificatevalidation", originalOrOemProductInformation.ProvidedSelfSignedCertificateValidation);
                }
            }

            // The 7112 path adds submodel, UI and token entries and uses its own branding call. It
            // then finds the device again through UPnP instead of polling the boot path.
            if (networkDevice is Matrox7112Device)
            {
                Matrox7112Device garvevikDevice = (Matrox7112Device)networkDevice;

                // Without a model number, the submodel is the PCB number up to its first hyphen.
                // For example, "1234-05" gives "1234"; a PCB number with no hyphen is used whole.
                if (string.IsNullOrWhiteSpace(originalOrOemProductInformation.ModelNumber))
                {
                    brandConfiguration.Add("submodel", networkDevice.Firmware.ProductInformation.PcbNumber.Split('-')[0]);
                }
                else
                {
                    brandConfiguration.Add("submodel", originalOrOemProductInformation.ModelNumber);
                }

                if (!string.IsNullOrWhiteSpace(originalOrOemProductInformation.ConfigureUI))
                {
                    brandConfiguration.Add("uiconfig", originalOrOemProductInformation.ConfigureUI);
                }

                // A token entry is sent only when the authenticated user name contains "@". Other
                // accounts brand with the user name and password alone.
                if (garvevikDevice.Authenticator.authenticatedUserNamePassword.Name.Contains("@"))
                {
                    brandConfiguration.Add("token", garvevikDevice.Authenticator.authenticatedToken);
                }

                // The 7112 call receives the same configuration dictionary, the form's resources
                // and the progress callback, so it can report progress through the form.
                Sv2Updater.BrandingExtension.SetBranding7112(brandConfiguration, Resources, ProgressReportFunction);
                // This reboot goes through the device object, not the updater client. The
                // 20-second sleep that follows gives the device time to go down before detection
                // starts.
                garvevikDevice.Reboot(false);
                
                // Reset GarvevikDevice
                Thread.Sleep(20000);

                // Disable upnp rebrand to get a new address
                MatroxSv2Firmware.Rebrand = false;
                // Tries at most 60 times to find the device again: the check tryFindAddress-- > 0
                // passes for 60 down to 1. Each try stops and restarts UPnP detection with
                // 5-second pauses, then asks the device for its product information. The loop ends
                // as soon as a non-blank serial number comes back, so the worst case is about 60 ×
                // 10 s, or ten minutes. If the serial number never appears, the loop just ends and
                // the result stays true. Afterwards the Rebrand flag is set to true whatever it
                // held before.
                bool findAddress = false;
                int tryFindAddress = 60;
                while (!findAddress && tryFindAddress-- > 0)
                {
                    StopUpnpDetection();
                    Thread.Sleep(5000);
                    StartUpnpDetection(false);
                    Thread.Sleep(5000);
                    findAddress = !string.IsNullOrWhiteSpace(garvevikDevice.GetProductInformation().SerialNumber);
                }
                // Restore rebrand
                MatroxSv2Firmware.Rebrand = true;
            }
            else
            {
                // The non-7112 path brands through the generic extension call and reboots through
                // the updater client. It marks the device as branded right after the 20-second
                // sleep, before the boot path confirms the restart.
                Sv2Updater.BrandingExtension.SetBranding(brandConfiguration, Resources, ProgressReportFunction);
                networkDevice.Authenticator.UpdaterClient.Reboot(false);

                // Reboot after setting the manufacturer and OEM information
                Thread.Sleep(20000);
                networkDevice.Branded = true;

                // Wait completely for the reboot to happen
                int tryReboot = 225;
                // This polls until the device reports that it booted from the package's device
                // path with "p3" appended. There are 225 tries, each sleeping 200
                // milliseconds. Because tryReboot reaches 0 only on the last failed try, tryReboot
                // == 0 below means the wait timed out.
                while (networkDevice.Authenticator.UpdaterClient.GetBootPath() != fileContents.DevicePath + "p3")
                {
                    // Together with the 20-second sleep, this allows up to 20 s + 225 × 200 ms =
                    // 65 s for the device to report the expected boot path.
                    Thread.Sleep(200);
                    tryReboot--;
                    if (tryReboot == 0)
                    {
                        break;
                    }
                }
                // This condition is true only after the loop broke on its last try. A match found
                // earlier always leaves at least 1.
                if (tryReboot == 0)
                {
                    // On a timeout, the device's address is shown as "Unknown" and a -200 progress
                    // report is sent. The "%s%" placeholder is removed from the resource text.
                    progressTracker.SetAddress(networkDevice.UniqueIdentifier, "Unknown");
                    ProgressReport(-200, networkDevice.UniqueIdentifier + ColonSpace + MatroxCommon.GetResourceString("ErrorDeviceCannotBeContacted").Replace("%s%", string.Empty));
                    bResult = false;
                }

                // With reset configuration checked, the device is reset and the stored credentials
                // are switched to the defaults before polling. The boot-path queries that follow
                // then run with the default admin account.
                if (CheckBoxResetConfiguration.Checked)
                {
                    networkDevice.Authenticator.UpdaterClient.Reset();
                    networkDevice.Authenticator.authenticatedUserNamePassword = Authenticator.DefaultCredentials;
                    networkDevice.Authenticator.UpdaterClient.UseDefaultAdmin();

                    // Reset (also following a Factory Default) does not seem to use p3, only on fpga partition.
                    Thread.Sleep(20000);

                    // The counter must be set back to 225 here. If the first wait timed out, it
                    // would still be 0, the first decrement would make it -1, and the == 0 test
                    // could never end the loop.
                    tryReboot = 225;
                    while (networkDevice.Authenticator.UpdaterClient.GetBootPath() != fileContents.DevicePath + "p3")
                    {
                        Thread.Sleep(200);
                        tryReboot--;
                        if (tryReboot == 0)
                        {
                            break;
                        }
                    }

                    // Same timeout handling as the first wait: the address is shown as "Unknown",
                    // a -200 report is sent, and the result becomes false.
                    if (tryReboot == 0)
                    {
                        progressTracker.SetAddress(networkDevice.UniqueIdentifier, "Unknown");
                        ProgressReport(-200, networkDevice.UniqueIdentifier + ColonSpace + MatroxCommon.GetResourceString("ErrorDeviceCannotBeContacted").Replace("%s%", string.Empty));
                        bResult = false;
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Returns true when the current version is equal to or newer than the reference. A blank
        /// reference always passes and a blank current version always fails. Otherwise the versions
        /// are compared segment by segment as numbers, and the first segment that differs decides.
        /// For example, "2.10" against "2.9": 2 equals 2, then 10 &gt; 9, so the result is true.
        /// </summary>
        private bool VersionEqualOrNewer(string currentVersion, string referenceVersion)
        {
            if (string.IsNullOrWhiteSpace(referenceVersion))
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(currentVersion))
            {
                return false;
            }

            bool returnValue = true;

            string[] currentVersionSplit = currentVersion.Split('.');
            string[] referenceVersionSplit = referenceVersion.Split('.');
            int numberOfDigits = referenceVersionSplit.Length > currentVersionSplit.Length ? referenceVersionSplit.Length : currentVersionSplit.Length;
            for (int index = 0; index < numberOfDigits; index++)
            {
                // Reference segments go through Convert.ToInt32, which throws FormatException on
                // non-numeric text. A current segment that does not parse is treated as 0.
                int referenceDigit = referenceVersionSplit.Length > index ? Convert.ToInt32(referenceVersionSplit[index]) : 0;
                int currentDigit = 0;
                if (currentVersionSplit.Length > index) int.TryParse(currentVersionSplit[index], out currentDigit);
                if (currentDigit > referenceDigit)
                {
                    break;
                }
                else if (currentDigit < referenceDigit)
                {
                    returnValue = false;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Runs once per form. The running flag stops a second Load event from repeating the setup,
        /// registry reads and switch parsing.
        /// </summary>
        private void NetworkUpdaterUI_Load(object sender, EventArgs e)
        {
            // Mono raises Load again when the silent switch below changes ShowInTaskbar.
            if (running) return;
            running = true;

            // The static parent form is set before the tracker is created, so device indicator
            // controls created by the tracker can refer to this form.
            DeviceProgressIndicatorControl.parentForm = this;
            progressTracker = new ProgressTracker(progressBar, flowLayoutPanelDeviceList, new Matrox.UpdateDelegate(ProgressReport), this);
            progressTracker.Initialize();

            textBoxIPAddress.KeyUp += new KeyEventHandler(textBoxIPAddress_KeyUp);
            // The update parameters start with only SetCurrentDateTime. Later switches OR in more
            // flags, and ForceParFileUpdate removes this one again further down.
            updateParameters = UpdateParameters.SetCurrentDateTime;

            // currentVersion becomes true only when the branding extension file exists and its
            // FileVersion exactly equals the application's ProductVersion. The power and setbrand
            // switches below check this flag.
            bool currentVersion = false;
            if (File.Exists(BrandingExtension))
            {
                try
                {
                    FileVersionInfo brandingExtensionVersion = FileVersionInfo.GetVersionInfo(BrandingExtension);
                    if (Application.ProductVersion == brandingExtensionVersion.FileVersion)
                    {
                        currentVersion = true;
                    }
                    else if (brandingExtensionVersion.FileVersion == null)
                    {
                        // A branding extension with no file version is treated as corrupt. The
                        // warning is shown only when not silent, and exit is then requested either
                        // way.
                        if (!silent) MessageBox.Show(MatroxCommon.GetResourceString("LoadOemFileError").Replace("%file%", BrandingExtension), "Corrupted File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                    }
                    else
                    {
                        if (!silent) MessageBox.Show(MatroxCommon.GetResourceString("VersionError").Replace("%file%", BrandingExtension).Replace("%goodversion%", Application.ProductVersion).Replace("%actualversion%", brandingExtensionVersion.FileVersion), "Version error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Application.Exit();
                    }

                    // Looks for missing OEM files only when the branding extension exists. The
                    // names are joined as "name.oem, ", for example "a.oem, b.oem, ". The process
                    // then exits with ExitCodeMissingOemFiles. Any exception in this block is
                    // caught and ignored, and loading continues.
                    if (MatroxSv2FirmwareComponents.CheckOEMFile().Count > 0)
                    {
                        string missingOEM = "";
                        foreach (string oem in MatroxSv2FirmwareComponents.CheckOEMFile())
                        {
                            missingOEM = missingOEM + oem + ".oem, ";
                        }
                        MessageBox.Show(MatroxCommon.GetResourceString("WarningOEMFilesMissing").Replace("%file%", missingOEM), "OEM File(s) Missing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Environment.Exit(ExitCodeMissingOemFiles);
                    }
                }
                catch (Exception) { }
            }

            // A backslash directory separator is used as the test for running on Windows. Only
            // then are the OS version, network-share and registry checks done.
            if (Path.DirectorySeparatorChar == '\\')
            {
                // Windows versions before 6.1 are refused. For example, 6.0 fails the minor check,
                // while 6.1 and 10.0 pass.
                if (Environment.OSVersion.Version.Major < 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor < 1))
                {
                    MessageBox.Show(MatroxCommon.GetResourceString("ErrorUnsupportedWindowsVersion"), MatroxCommon.GetResourceString(NetworkUpdaterTitle), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Application.Exit();
                }
                // A source folder that starts with \\ is a UNC network path, and running from one
                // is refused.
                if (SourceFolder.StartsWith(@"\\"))
                {
                    MessageBox.Show(MatroxCommon.GetResourceString("ErrorNetworkExecution"), MatroxCommon.GetResourceString(NetworkUpdaterTitle), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Application.Exit();
                }
                folderCharacter = Path.DirectorySeparatorChar;

                // Saved settings are restored only when the address box is still empty. The key is
                // Software\<company name>\<updater title> under the current user, and errors are
                // caught and ignored.
                if(string.IsNullOrWhiteSpace(textBoxIPAddress.Text))
                    try
                    {
                        string companyName = MatroxCommon.GetResourceString(ConstCompanyName);
                        string nwuTitle = MatroxCommon.GetResourceString(NetworkUpdaterTitle);
                        RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey("Software\\" + companyName + "\\" + nwuTitle);
                        if (currentUserKey != null)
                        {
                            object result = currentUserKey.GetValue(LastContactedAddress);
                            if (result != null)
                            {
                                textBoxIPAddress.Text = result.ToString();
                            }
                            // If no saved mode value exists, automatic detection is selected.
                            // Otherwise the saved boolean sets automatic mode and manual mode is
                            // set to the opposite.
                            result = currentUserKey.GetValue(IsRadioAutomaticChecked);
                            if (result == null)
                            {
                                radioAutomatic.Checked = true;
                            }
                            else
                            {
                                bool savedAutomaticState = Convert.ToBoolean(result);
                                radioAutomatic.Checked = savedAutomaticState;
                                radioManual.Checked = !savedAutomaticState;
                            }
                            currentUserKey.Close();
                        }
                    }
                    catch { }
            }
            else
            {
                // Outside Windows, '/' is used as the folder separator and the registry is not
                // read.
                folderCharacter = '/';
            }

            // Index 0 is the program path, so parsing starts at 1. Only arguments starting with
            // "/", "-" or "--" are looked at, and the prefix is removed.
            string[] commandLineArguments = Environment.GetCommandLineArgs();
            for (int index = 1; index < commandLineArguments.Length; index++)
            {
                if (commandLineArguments[index].StartsWith("/") || commandLineArguments[index].StartsWith("-"))
                {
                    string testedArgument = null;
                    if (commandLineArguments[index].StartsWith("--"))
                    {
                        testedArgument = commandLineArguments[index].Substring(2);
                    }
                    else
                    {
                        testedArgument = commandLineArguments[index].Substring(1);
                    }
                    string[] testedArgumentSplit = testedArgument.Split('=');

                    // Switch names are compared in lower case. The lower-cased value copy is used
                    // for keywords, while group GUIDs, SSH text, passwords and URIs use the
                    // original case from testedArgumentSplit[1].
                    string argument = testedArgumentSplit[0].ToLower();

                    if (testedArgumentSplit.Length > 1)
                    {
                        string value = testedArgumentSplit[1].ToLower();

                        // The group switch is tested before the general "u" prefix, so "ug=…" is
                        // never read as an update mode. Any other name starting with "u" sets the
                        // update mode.
                        if (argument == "updategroup" || argument == "ug")
                        {
                            updateProviderGroupGuid = testedArgumentSplit[1];
                        }
                        else if (argument.StartsWith("u"))
                        {
                            // Values are matched by first letter: "a…" updates all selected
                            // components, "t…" adds test tools, and "p…" means a production
                            // update. Anything else is tried as a number and ORed in as raw flags;
                            // for example, "u=5" ORs in the flags whose value is 5.
                            if (value.StartsWith("a"))
                            {
                                updateParameters |= UpdateParameters.UpdateAllSelectedComponents;
                            }
                            else if (value.StartsWith("t"))
                            {
                                updateParameters |= UpdateParameters.UpdateAllSelectedComponents
                                    | UpdateParameters.TestTools;
                            }
                            else if (value.StartsWith("p"))
                            {
                                updateParameters |= UpdateParameters.ProductionUpdate;
                            }
                            else
                            {
                                int updateValue = 0;
                                if (int.TryParse(value, out updateValue))
                                {
                                    updateParameters |= (UpdateParameters)updateValue;
                                }
                            }
                        }
                        else if (argument == "ssh")
                        {
                            // Single quotes are removed only when the value both starts and ends
                            // with one. A value that starts with a quote but does not end with one
                            // is kept as given.
                            string sshAutoFormattingRevert = null;
                            if (testedArgumentSplit[1].StartsWith("'"))
                            {
                                if (testedArgumentSplit[1].EndsWith("'"))
                                    sshAutoFormattingRevert = testedArgumentSplit[1].Substring(1, testedArgumentSplit[1].Length - 2);
                                else
                                    sshAutoFormattingRevert = testedArgumentSplit[1];
                            }
                            else
                                sshAutoFormattingRevert = testedArgumentSplit[1];
                            // The SSH value also turns off local deployment and forces SSH
                            // updates. It enables legacy support too, which is what makes the
                            // flag-only ssh and scp switches below take effect.
                            ProcessorInterleave = sshAutoFormattingRevert;
                            CheckBoxDeployLocally.Checked = false;

                            forceSshUpdate = true;
                            legacySv2Support = true;
                        }
                        else if (argument == "add")
                        {
                            if (value == "upnp")
                            {
                                radioAutomatic.Checked = true;
                                addByIpAddress = true;
                            }
                            else if (radioManual.Checked || !addByIpAddress)
                            {
                                radioManual.Checked = true;
                                if (addByIpAddress)
                                {
                                    textBoxIPAddress.Text += " " + value;
                                }
                                else
                                {
                                    textBoxIPAddress.Text = value;
                                }
                                addByIpAddress = true;
                            }
                        }
                        else if (argument.StartsWith("power"))
                        {
                            // Power switches are applied only when the branding extension version
                            // matched. Otherwise throwErrorIfBranding is set, which ends the
                            // process with exit code 17 after parsing.
                            if(currentVersion)
                            {
                                setPowerOptions = true;
                                // The setting is chosen by the switch name's ending. For example,
                                // both "powerwol" and "power-wakeonlan" set Wake-on-LAN. A value
                                // counts as enabled only if it is "true" or "on".
                                if (argument.EndsWith("wol") || argument.EndsWith("wakeonlan"))
                                {
                                    setPowerWol = (value == "true" || value == "on");
                                }
                                else if (argument.EndsWith("pdbe") || argument.EndsWith("downbuttonenable"))
                                {
                                    setPowerPbde = (value == "true" || value == "on");
                                }
                                else if (argument.Contains("auto"))
                                {
                                    // For the auto setting, "true" or "on" turns the device on and
                                    // "last" restores the last state. Any other value leaves the
                                    // current choice unchanged.
                                    if (value == "true" || value == "on")
                                    {
                                        setPowerOnBehavior = PowerOnBehaviorOptions.TurnOn;
                                    }
                                    else if (value == "last")
                                    {
                                        setPowerOnBehavior = PowerOnBehaviorOptions.LastState;
                                    }
                                }
                            }
                            else
                            {
                                throwErrorIfBranding = true;
                            }
                        }
                        else if (argument.StartsWith("ap") || argument.StartsWith("au"))
                        {
                            // Four credential formats are accepted. "'user':'pass'" splits on
                            // "':'", so "'op':'a:b'" gives user op and password a:b. "'pass'" uses
                            // the user name admin. "user:pass" splits on every ':' and keeps only
                            // the first two pieces, so "u:p:q" gives password p. A bare "pass"
                            // also uses admin.
                            if (testedArgumentSplit[1].StartsWith("'") && testedArgumentSplit[1].EndsWith("'"))
                            {
                                if (testedArgumentSplit[1].Contains("':'"))
                                {
                                    string[] usernamePasswordArray = testedArgumentSplit[1].Split(new string[] { "':'" }, StringSplitOptions.None);
                                    string username = usernamePasswordArray[0].Substring(1, usernamePasswordArray[0].Length - 1);
                                    string identifiedPassword = usernamePasswordArray[1].Substring(0, usernamePasswordArray[1].Length - 1);
                                    Authenticator.PasswordList.Add(new SecureNameValuePair(username, MatroxCommon.GetSecureString(identifiedPassword)));
                                }
                                else
                                {
                                    string identifiedPassword = testedArgumentSplit[1].Substring(1, testedArgumentSplit[1].Length - 2);
                                    Authenticator.PasswordList.Add(new SecureNameValuePair("admin", MatroxCommon.GetSecureString(identifiedPassword)));
                                }
                            }
                            else if (testedArgumentSplit[1].Contains(":"))
                            {
                                string[] identifiedPasswordSplit = testedArgumentSplit[1].Split(':');
                                Authenticator.PasswordList.Add(new SecureNameValuePair(identifiedPasswordSplit[0], MatroxCommon.GetSecureString(identifiedPasswordSplit[1])));
                            }
                            else
                            {
                                Authenticator.PasswordList.Add(new SecureNameValuePair("admin", MatroxCommon.GetSecureString(testedArgumentSplit[1])));
                            }
                        }
                        else if (argument.StartsWith("mt") || argument.StartsWith("maxthread"))
                        {
                            // Parses straight into the static thread limit. A non-numeric value
                            // makes int.TryParse set it to 0.
                            int.TryParse(value, out MatroxSv2NetworkDevice.MaximumThreadUsage);
                        }
                        else if (argument == "panuri")
                        {
                            // The configuration object is created on first use, so Talmevel
                            // switches may appear in any order.
                            if (commandLineConfiguration == null) commandLineConfiguration = new MelvaDex.Configure.TalmevelConfiguration();
                            commandLineConfiguration.TalmevelUri = new Uri(testedArgumentSplit[1]);
                        }
                        else if (argument == "panproxy")
                        {
                            if (commandLineConfiguration == null) commandLineConfiguration = new MelvaDex.Configure.TalmevelConfiguration();
                            commandLineConfiguration.ProxyUri = new Uri(testedArgumentSplit[1]);
                        }
                        else if (argument == "pantime")
                        {
                            if (commandLineConfiguration == null) commandLineConfiguration = new MelvaDex.Configure.TalmevelConfiguration();
                            commandLineConfiguration.NtpAddress = new MelvaDex.Configure.NtpAddress(testedArgumentSplit[1]);
                        }
                        else if (argument == "panmanualcontroltype")
                        {
                            if (commandLineConfiguration == null) commandLineConfiguration = new MelvaDex.Configure.TalmevelConfiguration();
                            // The value is already lower case, so these comparisons ignore case.
                            // Unknown values leave the control type as it was.
                            if (value.ToLower() == "rs232") commandLineConfiguration.TalmevelManualControlType = MelvaDex.Configure.TalmevelManualControlType.Rs232;
                            else if (value.ToLower() == "devicebuttons") commandLineConfiguration.TalmevelManualControlType = MelvaDex.Configure.TalmevelManualControlType.DeviceButtons;
                            else if (value.ToLower() == "lockdevicebuttons") commandLineConfiguration.TalmevelManualControlType = MelvaDex.Configure.TalmevelManualControlType.LockDeviceButtons;
                        }
                        else if (argument == "docker")
                        {
                            // The docker path uses the lower-cased value. A dockerimage.zip in the
                            // source folder replaces it after parsing.
                            dockerFile = value;
                        }
                    }
                    else
                    {
                        // These are flag switches without a value, and many are matched by prefix,
                        // so their order matters. "restore" is checked before the general "r"
                        // prefix, and "ssh" or "scp" without prior legacy support fall through and
                        // are ignored. For example, "-go" starts an update automatically and
                        // "-reset" resets the configuration.
                        if (argument == "restore")
                        {
                            restore = true;
                            updateParameters |= UpdateParameters.ConfigRestore;
                        }
                        else if (legacySv2Support && argument.StartsWith("ssh"))
                        {
                            CheckBoxDeployLocally.Checked = false;
                            forceSshUpdate = true;
                        }
                        else if (legacySv2Support && argument.StartsWith("scp"))
                        {
                            CheckBoxDeployLocally.Checked = false;
                            forceSshUpdate = true;
                            MatroxSv2FirmwareComponents.ForceScpFileCopy = true;
                        }
                        else if (argument.StartsWith("g"))
                        {
                            automaticallyStartUpdate = true;
                        }
                        else if (argument.StartsWith("search"))
                        {
                            performSearchOnly = true;
                        }
                        else if (argument == "silent")
                        {
                            // Silent mode starts the update automatically and hides the form. It
                            // moves the form far off screen, makes it 1×1, black and borderless,
                            // and places buttonSilent at a small negative offset. Changing
                            // ShowInTaskbar here is what can raise Load again, which the running
                            // flag guards against.
                            automaticallyStartUpdate = true;
                            silent = true;
                            Left = -99999;
                            ShowInTaskbar = false;
                            ShowIcon = false;
                            ControlBox = false;
                            MinimumSize = new Size(1, 1);
                            Size = new Size(1, 1);
                            buttonSilent.Visible = true;
                            buttonSilent.BringToFront();
                            buttonSilent.Left = -10;
                            buttonSilent.Top = -15;
                            BackColor = Color.Black;
                            ForeColor = Color.Black;
                            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                            Text = string.Empty;
                        }
                        else if (argument.StartsWith("r"))
                        {
                            CheckBoxResetConfiguration.Checked = true;
                            updateParameters |= UpdateParameters.ResetConfigurationSettings;
                        }
                        else if (argument.StartsWith("ex"))
                        {
                            extraLogging = true;
                            updateParameters |= UpdateParameters.ExtraLogging;
                        }
                        else if (argument.StartsWith("su") || argument.StartsWith("skipunknown"))
                        {
                            // Sets the skip-unknown flags on both authenticator types, so either
                            // device family honors the switch.
                            AuthenticatorGarvevik1.SkipRemainingUnknown5100 = true;
                            AuthenticatorSv2.SkipRemainingUnknown6100 = true;
                        }
                        else if (argument.StartsWith("b"))
                        {
                            updateParameters |= UpdateParameters.BackupDuringDetection;
                        }
                        else if (argument.StartsWith("setbrand"))
                        {
                            // Like the power switches, setbrand needs the branding extension
                            // version to match. If it does not, the process exits with code 17.
                            if(currentVersion)
                            {
                                MatroxSv2Firmware.Rebrand = true;
                                updateParameters |= UpdateParameters.SetBrand;
                            }
                            else
                            {
                                throwErrorIfBranding = true;
                            }
                        }
                        else if (argument.StartsWith("time"))
                        {
                            CheckBoxSyncTime.Checked = true;
                        }
                        else if (argument.StartsWith("ipchange"))
                        {
                            launchUpnpDuringUpdate = true;
                        }
                        else if (argument.StartsWith("http"))
                        {
                            useHTTPs = true;
                        }
                        else if (argument.StartsWith("allowmissing"))
                        {
                            allowMissing = true;
                        }
                    }
                }
            }

            // A docker image in the source folder takes precedence over any docker switch.
            if (File.Exists(Path.Combine(SourceFolder, "dockerimage.zip")))
            {
                dockerFile = Path.Combine(SourceFolder, "dockerimage.zip");
            }

            // A branding or power switch used with a mismatched extension ends the process with
            // exit code 17. The warning is shown only when the update was not set to start
            // automatically.
            if (throwErrorIfBranding)
            {
                if (!automaticallyStartUpdate)
                {
                    MessageBox.Show(invalidPackageText, MatroxCommon.GetResourceString(NetworkUpdaterTitle), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                Environment.Exit(17);
            }

            // Load power information from .txt to perform branding from MSU
            if (MatroxSv2Firmware.Rebrand && !setPowerOptions && File.Exists(PowerConfigFile))
            {
                // Command-line power switches take precedence: the file is read only when
                // rebranding is on and no power switch was given. setPowerOptions becomes true as
                // soon as the file exists, even if none of its lines are usable.
                setPowerOptions = true;
                using (FileStream file = new FileStream(PowerConfigFile, FileMode.Open, FileAccess.Read))
                using (StreamReader reader = new StreamReader(file, System.Text.Encoding.UTF8, true, 128))
                {
                    string line = string.Empty;
                    while (line != null)
                    {
                        line = reader.ReadLine();
                        if (line != null)
                        {
                            string[] powerLine = line.Split('=');
                            // Only lines with exactly one '=' are used, and keys and values are
                            // compared in lower case. Unknown keys, and recovery values other than
                            // true, on or last, are ignored.
                            if (powerLine.Length == 2)
                            {
                                string command = powerLine[0].ToLower();
                                string value = powerLine[1].ToLower();
                                switch (command)
                                {
                                    case "wakeonlan":
                                        setPowerWol = (value == "true" || value == "on");
                                        break;
                                    case "powerdownbuttonenable":
                                        setPowerPbde = (value == "true" || value == "on");
                                        break;
                                    case "powerrecovery":
                                        if (value == "true" || value == "on")
                                        {
                                            setPowerOnBehavior = PowerOnBehaviorOptions.TurnOn;
                                        }
                                        else if (value == "last")
                                        {
                                            setPowerOnBehavior = PowerOnBehaviorOptions.LastState;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // A forced PAR file update removes the date-time setting, turns off and locks local
            // deployment, and forces SSH.
            if ((updateParameters & Matrox.UpdateParameters.ForceParFileUpdate) == Matrox.UpdateParameters.ForceParFileUpdate)
            {
                updateParameters &= ~UpdateParameters.SetCurrentDateTime;
                CheckBoxDeployLocally.Checked = false;
                CheckBoxDeployLocally.Enabled = false;
                forceSshUpdate = true;
            }

            // In account-control mode, the set-password panel takes the detection panel's place
            // and the step pictures move up by one.
            if (updaterControlsAccounts)
            {
                labelSetDevicePassword.Text = MatroxCommon.GetResourceString("LabelSetDevicePassword");
                if (string.IsNullOrWhiteSpace(labelSetDevicePassword.Text))
                {
                    labelSetDevicePassword.Text = "Set device password";
                }
                buttonSetDevicePassword.Text = MatroxCommon.GetResourceString("ButtonSetDevicePassword");
                if (string.IsNullOrWhiteSpace(buttonSetDevicePassword.Text))
                {
                    buttonSetDevicePassword.Text = "Set password";
                }

                panelSetDevicePassword.Left = panelDetection.Left;
                panelSetDevicePassword.Top = panelDetection.Top;

                pictureStep0.Image = (Image)MatroxCommon.GetResourceObject("PictureStep1", null);
                panelSetDevicePassword.Visible = true;

                // The update panel shrinks by its height divided by 1.45, and the three panels
                // below move down by the same amount. For example, a height of 290 gives
                // (int)200.0 = 200, so the panel becomes 90 high and each Top grows by 200.
                int toSubstract = (int)(panelUpdate.Height / 1.45);
                pictureStep3.Visible = false;
                panelUpdate.Height -= toSubstract;
                panelUpdate.Top += toSubstract;
                panelConfiguration.Top += toSubstract;
                panelDetection.Top += toSubstract;
                CheckBoxSyncTime.Visible = false;
                LabelUpdate.Visible = false;

                pictureStep1.Image = (Image)MatroxCommon.GetResourceObject("PictureStep2", null);
            }

            // HostAddress keeps the LocalHost value if Dns.GetHostName throws. It is also refused
            // if the host name equals LocalHost, which is reported as having no network access.
            HostAddress = LocalHost;
            try
            {
                HostAddress = Dns.GetHostName();
            }
            catch { }

            if (HostAddress == LocalHost)
            {
                MessageBox.Show(MatroxCommon.GetResourceString("ErrorCannotAccessNetwork"), MatroxCommon.GetResourceString(NetworkUpdaterTitle), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Application.Exit();
            }

            // defaultMTU is set when any Ethernet interface that is up has an IPv4 MTU of exactly
            // 1500. The loop stops at the first such interface.
            foreach (NetworkInterface currentNetworkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (currentNetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    && currentNetworkInterface.OperationalStatus == OperationalStatus.Up
                    && currentNetworkInterface.GetIPProperties().GetIPv4Properties().Mtu == 1500)
                {
                    defaultMTU = true;
                    break;
                }
            }

            if (updaterControlsAccounts)
            {
                // The configuration form is built with an empty model list. Talmevel settings
                // collected from the pan* switches are filled into it only in account-control
                // mode.
                List<string> modelListTest = new List<string>();
                configurationUI = new ConfigurationUI(Resources, true, modelListTest, false);
                if (commandLineConfiguration != null) configurationUI.FillFormWithConfiguration(commandLineConfiguration, true);
            }

            // The rest of the startup runs on a separate thread, so the Load handler returns and
            // the form can show first.
            Thread checkFiles = new Thread(() =>
            {
                FinishLoadingUI();
            });
            checkFiles.Start();
        }

        /// <summary>
        /// Runs off the UI thread after a delay of 200 milliseconds. Dialogs and
        /// control changes must therefore be marshalled through Invoke.
        /// </summary>
        private void FinishLoadingUI()
        {
            Thread.Sleep(200);

            // The EULA is required if any loaded package asks for it. Acceptance is recorded in
            // EULA_ACCEPTED.txt, a relative path resolved against the process's current directory.
            bool requireEula = false;
            foreach (MatroxSv2FirmwareComponents.UpdatePackageContents updateContent in fileContentsList)
            {
                if (updateContent.RequiresEula)
                {
                    requireEula = true;
                    break;
                }
            }
            if (requireEula && !File.Exists("EULA_ACCEPTED.txt"))
            {
                bool accepted = false;
                // If EULA.rtf is missing, accepted stays false and the application exits. Invoke
                // blocks until the modal dialog closes, so Accepted is read only after the user
                // has answered.
                if (File.Exists("EULA.rtf"))
                {
                    FormEula formEula = new FormEula(Resources);
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        formEula.ShowDialog(this);
                    }));
                    accepted = formEula.Accepted;
                }
                if (accepted)
                {
                    // Appends "YES" to the marker file. Later runs check only that the file
                    // exists, not what it contains.
                    StreamWriter logfile = File.AppendText("EULA_ACCEPTED.txt");
                    logfile.WriteLine("YES");
                    logfile.Close();
                }
                else
                {
                    Application.Exit();
                    return;
                }
            }

            // In account-control mode, detection is disabled when the password list has no entry
            // for the Talmevel user. Both control changes run on the UI thread through Invoke.
            if (updaterControlsAccounts)
            {
                bool foundCredentials = false;
                foreach (SecureNameValuePair value in Authenticator.PasswordList)
                {
                    if (value.Name == TalmevelUser)
                    {
                        foundCredentials = true;
                        break;
                    }
                }
                // Without the Talmevel account credentials, detection stays disabled until they are
                // provided.
                if (!foundCredentials)
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        
                        pictureStep1.Image = (Image)MatroxCommon.GetResourceObject("PictureStep2Disabled", null);
                    }));
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        panelDetection.Enabled = false;
                    }));
                }
                // The static constructor of AuthenticatorSv2 sets the default credentials added below.
                RuntimeHelpers.RunClassConstructor(typeof(AuthenticatorSv2).TypeHandle);
                bool foundDefaultCredentials = false;
                foreach (SecureNameValuePair value in Authenticator.PasswordList)
                {
                    if (value.Name == AuthenticatorSv2.defaultUserNameGarvevik2)
                    {
                        foundDefaultCredentials = true;
                        break;
                    }
                }
                // The default credentials are added at most once, and only when no entry with the
                // default Garvevik user name exists.
                if (!foundDefaultCredentials) Authenticator.PasswordList.Add(Authenticator.DefaultCredentials);
            }

            // The DNS response check runs only in interactive mode. It runs only when some
            // package's UPnP identifier contains "GarvevikUpnpDevice", and it warns if
            // ProfileDnsResponse sets slowDNS.
            if (!automaticallyStartUpdate)
            {
                bool checkSlowDns = false;

                foreach (MatroxSv2FirmwareComponents.UpdatePackageContents updateContents in fileContentsList)
                {
                    if (!string.IsNullOrWhiteSpace(updateContents.UpnpIdentifier) && updateContents.UpnpIdentifier.Contains("GarvevikUpnpDevice"))
                    {
                        checkSlowDns = true;
                        break;
                    }
                }
                
                if (checkSlowDns)
                {
                    ProfileDnsResponse();
                    if (slowDNS)
                    {
                        MessageBox.Show(MatroxCommon.GetResourceString("SlowDNS") + "\n\n" + MatroxCommon.GetResourceString("SlowDNSDetails"), MatroxCommon.GetResourceString("NetworkUpdaterShortTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

            // The selection-check worker is always started. The automatic-start worker runs only
            // when an add switch supplied addresses or selected UPnP.
            backgroundWorkerCheckSelection.RunWorkerAsync();
            if (addByIpAddress)
            {
                backgroundWorkerAutomaticallyStart.RunWorkerAsync();
            }
        }

        private void GetGarvevikInputPortAssignment()  // get input port name 
        {
            string inputPort = "1";
            GarvevikInputPortAssignment = "Matrox@" + inputPort;
        }
    }
}
