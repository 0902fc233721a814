/*
 * Loads and checks the update package description files, handles the Update button, finds devices
 * from the addresses typed by the user, enables the numbered step panels, guards form closing and
 * pushes firmware packages to a device. ReadContentsFiles sets flags that later code reads, such
 * as updaterControlsAccounts, which picks the step images, and forceSshUpdate, which skips the
 * bonding check before an update. Device discovery and the update both run on background workers.
 * Those workers reach form controls through Invoke. They share the deviceDetectionRunning and
 * UpdateInProgress flags with the click and closing handlers. A firmware push runs in order: an
 * optional prerequisite package, the main package, then an optional post-requisite package.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web;

using Matrox;
using static Matrox.MatroxSv2FirmwareComponents;
using static Matrox.MatroxCommon;

using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Layout;

namespace Sv2Updater
{
    public partial class NetworkUpdaterUI : Form
    {
        /// <summary>
        /// Fills fileContentsList from the source folder and checks each entry's signature.
        /// Accepted entries can switch on form-wide flags and widen the device text column. The
        /// first rejected entry ends the method with an exception.
        /// </summary>
        private void ReadContentsFiles()
        {
            fileContentsList = componentReader.ReadContentsFile(SourceFolder);
            SignatureValidator signatureValidator = new SignatureValidator();
            int maximumTextWidth = 0;
            // Walking from the last entry to the first keeps the indexes of entries not yet
            // visited unchanged when one is removed.
            for (int index = fileContentsList.Count - 1; index > -1; index--)
            {
                bool isSigned = signatureValidator.VerifySignature(fileContentsList[index].FileName);
                // With legacy support on, an unsigned file is still accepted, but forceSshUpdate
                // is raised for the whole run.
                if (!isSigned && legacySv2Support)
                {
                    isSigned = true;
                    forceSshUpdate = true;
                }
                if (isSigned)
                {
                    // One entry marked PasswordSupport.Control is enough to turn the flag on, and
                    // nothing here turns it off again.
                    if (fileContentsList[index].PasswordProtected == PasswordSupport.Control)
                    {
                        updaterControlsAccounts = true;
                    }
                    // An entry with a blank DevicePath is treated as the legacy kind and raises
                    // legacyGarvevikSupport.
                    if (string.IsNullOrWhiteSpace(fileContentsList[index].DevicePath))
                    {
                        legacyGarvevikSupport = true;
                    }
                    // A non-blank unbranded identifier turns rebranding on. It counts as branding
                    // without an update unless the component list contains STANDARD_FILE_SYSTEM.
                    // For example, a package holding only branding components leaves
                    // brandingWithoutUpdate true.
                    if (!string.IsNullOrWhiteSpace(fileContentsList[index].UnbrandedProductIdentifier))
                    {
                        MatroxSv2Firmware.Rebrand = true;
                        brandingWithoutUpdate = true;
                        foreach(FirmwareComponent component in fileContentsList[index].CompleteFirmwareComponentList)
                        {
                            if (component.Name == "STANDARD_FILE_SYSTEM")
                            {
                                brandingWithoutUpdate = false;
                                break;
                            }
                        }
                    }
                    // Only the first accepted entry, in this backward order, that has both a
                    // version and a device path adds its version to the title. In silent mode the
                    // flag is still set, but the title is left as it is.
                    if (!setFormVersion && !string.IsNullOrWhiteSpace(fileContentsList[index].Version) && !string.IsNullOrWhiteSpace(fileContentsList[index].DevicePath))
                    {
                        if (!silent)
                        {
                            Text = Text + " " + fileContentsList[index].Version.ToString();
                        }
                        setFormVersion = true;
                    }
                    foreach (string device in fileContentsList[index].ModelList)
                    {
                        // Model entries may carry a prefix before "::". "A::B" is measured on "B",
                        // while a plain "A" is measured on "A". Empty pieces are dropped, so "::B"
                        // also gives the single item "B".
                        string[] items = device.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length == 1)
                        {
                            labelCheckTextWidth.Text = items[0];
                        }
                        else
                        {
                            labelCheckTextWidth.Text = items[1];
                        }
                        // The label only holds the text and font to measure; the widest model name
                        // wins.
                        var textSize = TextRenderer.MeasureText(labelCheckTextWidth.Text, labelCheckTextWidth.Font);
                        if (textSize.Width > maximumTextWidth)
                        {
                            maximumTextWidth = textSize.Width;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(fileContentsList[index].UnbrandedProductIdentifier))
                    {
                        MatroxSv2Firmware.Rebrand=true;
                    }
                }
                else
                {
                    // The rejection is reported with a progress of -1, and the entry's file lock
                    // is closed before removal. The exception then stops the loop, so entries
                    // earlier in the list are not checked.
                    string rejectedFileName = fileContentsList[index].FileName;
                    ProgressReport(-1, "Updater: Corrupted xml file rejected - " + rejectedFileName);
                    fileContentsList[index].FileLock.Close();
                    fileContentsList.RemoveAt(index);
                    throw new Exception("Updater: Corrupted xml file rejected - " + rejectedFileName);
                }
            }
            // The width is raised to the minimum first, then scaled. For example, a widest name of
            // 200 becomes 300 where the folder separator is '/' and 250 otherwise, unless
            // MinimumTextWidth exceeds 200.
            if (maximumTextWidth < MinimumTextWidth)
            {
                maximumTextWidth = MinimumTextWidth;
            }
            if (folderCharacter == '/')
            {
                maximumTextWidth = (int)(maximumTextWidth * 1.5);
            }
            else
            {
                maximumTextWidth = (int)(maximumTextWidth * 1.25);
            }
            DeviceProgressIndicatorControl.width = maximumTextWidth;
            // This is the fallback title when no accepted entry had both a version and a device
            // path; it uses whatever version the first remaining entry has.
            if (!setFormVersion && fileContentsList.Count > 0 && !string.IsNullOrWhiteSpace(fileContentsList[0].Version))
            {
                Text = Text + " " + fileContentsList[0].Version.ToString();
            }
        }

        /// <summary>
        /// Returns true when at least one selected row would receive an older version than it now
        /// runs. Rows without package contents are skipped.
        /// </summary>
        private bool VerifySelectedDevicesDowngrade()
        {
            bool downgradeDetected = false;
            foreach (DeviceProgressIndicatorControl control in flowLayoutPanelDeviceList.Controls)
            {
                try
                {
                    if (control.FileContents == null)
                    {
                        continue;
                    }
                    // This ends the whole scan, not just this row. The result is whatever was
                    // found in the rows before it.
                    if (control.FileContents.Version.Any(char.IsLetter))
                    {
                        // device version is not a simple formated version, cannot be compared
                        break;
                    }
                    if (control.IsSelected && !control.Version.Any(char.IsLetter))
                    {
                        Version devVersion = new Version();
                        // Dashes become dots before comparing. For example, device "1.2-3" becomes
                        // 1.2.3 and package "1.2-2" becomes 1.2.2. The package is lower, so a
                        // downgrade is flagged, and |= keeps it flagged for the rest of the scan.
                        if (Version.TryParse(control.Version.Replace('-', '.'), out devVersion))
                        {
                            // If the package version cannot be parsed, the exception is swallowed
                            // by the catch below and the row is skipped.
                            downgradeDetected |= new Version(control.FileContents.Version.Replace('-', '.')) < devVersion;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return downgradeDetected;
        }


        private void buttonUpdate_Click(object sender, EventArgs e)
        {

            // The downgrade prompt appears only in interactive mode. Answering No returns before
            // any state or control is changed.
            if (!automaticallyStartUpdate && !silent)
            {
                //check downgrade before the update.
                if (VerifySelectedDevicesDowngrade() && System.Windows.Forms.MessageBox.Show(GetResourceString("WarningDowngrade"), GetResourceString("DowngradeTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return; //cancelling the update!
                }
            }

            if (deviceDetectionRunning)
            {
                StopUpnpDetection();
            }

            // Invoke runs the delegate on the form's thread; when called from that thread it runs
            // at once.
            this.Invoke((MethodInvoker) (() =>
            {
                SetProgressBarValue(0);
            }));

            this.Invoke((MethodInvoker) (() =>
            {
                SetControlVisible(progressBar, true);
            }));
            UpdateInProgress = true;
            UpdateControls(-100);

            if (CheckBoxResetConfiguration.Checked || MatroxSv2Firmware.Rebrand) // rebranding requires to know the UPNP ip adresses
            {
                launchUpnpDuringUpdate = true;
            }

            // The check runs only when neither a reset, rebranding nor forced SSH already decides
            // the matter. Every row visited has its configure button turned off.
            if (!launchUpnpDuringUpdate && !forceSshUpdate)
            {
                foreach (DeviceProgressIndicatorControl control in flowLayoutPanelDeviceList.Controls)
                {
                    // Turn off the configure button at the start of a new update
                    this.Invoke((MethodInvoker)(() =>
                    {
                        control.EnableConfigureButton(false);
                    }));
                    // Rows missing a device, an authenticator or an updater client cannot be asked
                    // about bonding and are passed over.
                    if (control.IsSelected && control.Device != null && control.Device.Authenticator != null && control.Device.Authenticator.UpdaterClient != null)
                    {
                        // A selected device with network bonding, or one in WAN or VPN operational
                        // mode, needs UPnP running during the update.
                        if (control.Device.Authenticator.UpdaterClient.IsNetworkBondingEnabled() || control.Device.OperationalMode == WAN || control.Device.OperationalMode == VPN)
                        {
                            //Network bonding might be a problem, we must be able to detect the device by upnp, when "silentUpdate" we need to launch upnp in the updater.
                            launchUpnpDuringUpdate = true;
                            break;
                        }
                    }
                }
            }
            if (launchUpnpDuringUpdate)
            {
                // A backslash folder separator selects the Windows detection path, and only that
                // path raises deviceDetectionRunning here.
                if (folderCharacter == '\\')
                {
                    deviceDetectionRunning = true;
                    StartUpnpDetectionWindows();
                }
                else
                {
                    StartUpnpDetectionMono();
                }
            }
            // The update itself runs on the background worker, so the handler returns at once.
            backgroundWorkerUpdateFirmware.RunWorkerAsync();
        }

        private void textBoxIPAddress_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the focused address box starts detection, but not while an update is in
            // progress.
            if ((e.KeyCode == Keys.Return) && (textBoxIPAddress.Focused)
                && !this.UpdateInProgress)
            {
                StartIpAddressDetection();
            }
        }

        /// <summary>
        /// Runs on a worker thread. It starts one discovery task per typed address that resolves,
        /// and waits for all tasks to finish. It can then flag rows for developer mode and report
        /// the addresses that no device answered.
        /// </summary>
        private void backgroundWorkerAddDevices_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            List<Tuple<Task,CancellationTokenSource>> taskList = new List<Tuple<Task, CancellationTokenSource>>(); 
            try
            {
                string[] addressListEntered = textBoxIPAddress.Text.Split(new string[] { " ", ";", "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> unresovedDns = new List<string>();
                // Rebranding needs UPnP addresses, so detection runs for the length of the search.
                // On Windows it starts on its own thread, and UpdateInProgress stays raised until
                // it is stopped below.
                if (MatroxSv2Firmware.Rebrand)
                {
                    UpdateInProgress = true;
                    if (folderCharacter == '\\')
                    {
                        Thread upnpThread = new Thread(() =>
                        {
                            StartUpnpDetectionWindows();
                        });
                        upnpThread.Start();
                    }
                    else
                    {
                        StartUpnpDetectionMono();
                    }
                }
                
                foreach (string address in addressListEntered)
                {
                    // An IP address is taken as it is. A name counts only when the DNS lookup
                    // returns a non-blank address; anything else gets no task and is reported
                    // later.
                    bool resolvedDns = WebUpdaterClient.IsIpAddress(address); // if we entered an ip address IsDns returns false.
                    if (!resolvedDns)
                    {
                        resolvedDns = !String.IsNullOrWhiteSpace(WebUpdaterClient.GetIpAddressFromDnsAddress(address)); // no exception => resolve to a good address
                    }
                    if (resolvedDns)    // If it is a good DNS, leave it to the device to discover the ip address
                    {
                        // The typed address fills both Address and SerialNumber. Each device has
                        // its own cancellation source, which cancels itself after TaskTimeout.
                        var device = new DeviceLocater.Device();
                        device.Address = address;
                        device.SerialNumber = address;
                        device.ContactedByIpAddress = true;
                        device.cancelTokenSource = new CancellationTokenSource();
                        device.cancelTokenSource.CancelAfter(TaskTimeout);
                        taskList.Add(new Tuple<Task, CancellationTokenSource>(Task.Run(() => DeviceLocated(device, true),device.cancelTokenSource.Token), device.cancelTokenSource));
                        
                        // This pause staggers the start of the discovery tasks by 100 ms.
                        Thread.Sleep(100);
                    }
                }
                //ensure all device devcovery has terminated
                bool allTaskComplete = false;
                // Polls once a second and stops each pass at the first unfinished task. While
                // deviceDetectionRunning is false, that task is sent a cancel request and given
                // 300 ms. The loop still waits for the task to actually complete.
                while (!allTaskComplete)
                {
                    Thread.Sleep(1000);
                    allTaskComplete = true;
                    foreach (Tuple<Task,CancellationTokenSource> taskTuple in taskList)
                    {
                        if (!taskTuple.Item1.IsCompleted)
                        {
                            if (!deviceDetectionRunning)
                            {
                                taskTuple.Item2.Cancel();
                                Thread.Sleep(300);
                                // waining for all task cancellation to actually complete
                            }
                            allTaskComplete = false;
                            break;
                        }
                    }
                }
                
                // Testing mode available?
                if (System.IO.File.Exists("DevMode.dll") && flowLayoutPanelDeviceList.Controls.Count > 0)
                {
                    WebUpdaterClient.ClearList();
                    foreach (DeviceProgressIndicatorControl control in flowLayoutPanelDeviceList.Controls)
                    {
                        if ((control.IsSelected == false) &&
                            (control.Status == DeviceProgressIndicatorControl.UpdateStatus.InProgress) &&
                            ((control.Device is MatroxGarvevikLegacyDevice) == false) &&
                            ((control.Device is Matrox7112Device) == false) &&
                            (EnterDeveloperMode(control, true)))
                        {
                            control.Status = DeviceProgressIndicatorControl.UpdateStatus.RequiresConfiguration;
                            control.IsSelected = true;
                            ProgressReport(100, control.Device.UniqueIdentifier + ColonSpace + GetResourceString("ConfigureRequired"));
                        }
                    }

                    WebUpdaterClient.ClearList();
                }

                // Stops the detection started above for rebranding and gives back the other steps.
                if (MatroxSv2Firmware.Rebrand)
                {
                    if (folderCharacter == '\\')
                    {
                        Thread upnpThread = new Thread(() =>
                        {
                            StopUpnpDetectionWindows();
                        });
                        upnpThread.Start();
                    }
                    else
                    {
                        StopUpnpDetectionMono();
                    }
                    UpdateInProgress = false;
                }

                // In search-only mode, the process ends once the detected count matches the number
                // of rows.
                if ((performSearchOnly) && (detectedDeviceCount == flowLayoutPanelDeviceList.Controls.Count))
                {
                    //every machine has been contacted all device are selected no need to continue.
                    Environment.Exit(0);
                }
                if (!automaticallyStartUpdate) // silent and commandline mode do not show error messages
                {
                    //If the device is not in the list, we could not contact it.
                    foreach (string address in addressListEntered)
                    {
                        // An address counts as unreached when no tracked item has it and it
                        // matches neither side of any pair in addressTransitionList.
                        if (!progressTracker.FindItemByAddress(address))
                        {
                            bool dnsOrIpAddressMatch = false;
                            foreach (NameValuePair pair in addressTransitionList)
                            {
                                if ((pair.Name == address) || (pair.Value == address))
                                {
                                    dnsOrIpAddressMatch = true;
                                    break;
                                }
                            }
                            if (!dnsOrIpAddressMatch)
                            {
                                unresovedDns.Add(address);
                            }
                        }
                    }
                    if (unresovedDns.Count > 0)
                    {
                        //show an error box with these ips.
                        string errorDisplay = GetResourceString("ErrorDeviceCannotBeContacted");
                        // The "%s%" marker becomes an empty string for one address and "s" for
                        // more. Each address is then added on its own line; for example, two
                        // addresses give the plural text plus two lines.
                        errorDisplay = errorDisplay.Replace("%s%", unresovedDns.Count == 1 ? String.Empty : "s");
                        foreach (string result in unresovedDns)
                        {
                            errorDisplay = errorDisplay + "\r\n" + result;
                        }
                        // The message box must open on the form's thread, since this method runs
                        // on a worker.
                        this.Invoke((MethodInvoker)(() =>
                        {
                            ShowMessageBox(errorDisplay, MessageBoxIcon.None);
                        }));
                    }
                }
            }
            catch (Exception)
            {
                // Cancel All device discovery
                foreach (Tuple<Task, CancellationTokenSource> taskTuple in taskList)
                {
                    // Only tasks in the Running state are sent a cancel request; tasks in any
                    // other state are left alone.
                    if (taskTuple.Item1.Status == TaskStatus.Running)
                    {
                        taskTuple.Item2.Cancel();
                    }
                }

                // The automatic search that rebranding started above stops as it does at the end
                // of a search, and the other steps are given back.
                if (MatroxSv2Firmware.Rebrand)
                {
                    StopUpnpDetection();
                    UpdateInProgress = false;
                }
            }
            deviceDetectionRunning = false; //device discovery ends, allow this task to be cancel during the update.
            this.Invoke((MethodInvoker)(() =>
            {
                SetControlVisible(progressBar, false);
            }));

            UpdateControls(-100);
        }

        /// <summary>
        /// Each of these setters changes one property. Worker threads call them inside Invoke
        /// delegates, as buttonUpdate_Click and the discovery worker do for the progress bar.
        /// </summary>
        private void SetControlEnabled(Control control, bool enabled)
        {
            control.Enabled = enabled;
        }

        private void SetControlText(Control control, string text)
        {
            control.Text = text;
        }

        private void SetControlVisible(Control control, bool visible)
        {
            control.Visible = visible;
        }

        private void SetProgressBarValue(int value)
        {
            progressBar.Value = value;
        }

        private void SetLabelText(Label label, string text)
        {
            label.Text = text;
        }

        private void SetPanelDetectionEnable(bool enabled)
        {
            panelDetection.Enabled = enabled;
            // The step 1 picture switches between its normal and disabled images to match the
            // panel.
            string image = enabled ? "PictureStep1" : "PictureStep1Disabled";
            pictureStep1.Image = (Image)GetResourceObject(image);
        }

        private void SetPanelConfigurationEnable(bool enabled)
        {
            // Without updater-controlled accounts the configuration panel and its picture are left
            // untouched.
            if (updaterControlsAccounts)
            {
                panelConfiguration.Enabled = enabled;
                string image = enabled ? "PictureStep3" : "PictureStep3Disabled";
                pictureStep2.Image = (Image)GetResourceObject(image);
            }
        }

        private void SetPanelUpdateEnable(bool enabled)
        {
            panelUpdate.Enabled = enabled;
            string image = null;
            // The update step shows as step 3 when the configuration step is used and as step 2
            // otherwise.
            if (updaterControlsAccounts)
            {
                image = enabled ? "PictureStep3" : "PictureStep3Disabled";
            }
            else
            {
                image = enabled ? "PictureStep2" : "PictureStep2Disabled";
            }
            pictureStep3.Image = (Image)GetResourceObject(image);
            // Focus moves to the Update button only when the panel has just been enabled.
            if (panelUpdate.Enabled)
            {
                buttonUpdate.Focus();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            
            // Nothing happens while running is false, and the base handler is not called. This
            // means the second closing event, raised by Application.Exit below, goes through
            // without any prompts.
            if (this.running)
            {
                bool closingAllowed = true;
                if (UpdateInProgress)
                {
                    if (System.Windows.Forms.MessageBox.Show(GetResourceString("WarnCloseDuringUpdate"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        closingAllowed = false;
                    }
                }
                else if (talmevelConfigurationChanged) // don't ask if the configuration has been applied  
                {
                    // The warning about unapplied configuration appears only when at least one row
                    // is still selected.
                    bool comfirmationRequired = false;
                    foreach (DeviceProgressIndicatorControl control in flowLayoutPanelDeviceList.Controls)
                    {
                        if (control.IsSelected)
                        {
                            comfirmationRequired = true;
                            break;
                        }
                    }
                    if (comfirmationRequired && System.Windows.Forms.MessageBox.Show(GetResourceString("WarningCloseBeforeConfigurationApplied"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        closingAllowed = false;
                    }
                }
                if (closingAllowed)
                {
                    // Devices are released and running is cleared before Application.Exit, so the
                    // re-entered closing event skips this block. Clearing deviceDetectionRunning
                    // lets the discovery polling loop cancel any unfinished tasks.
                    this.ReleaseAllDevices();
                    this.running = false;
                    base.OnFormClosing(e);
                    try
                    {
                        deviceDetectionRunning = false;
                        Application.Exit();
                    }
                    catch { }
                    
                }
            }
        }

        /// <summary>
        /// Starts one thread per selected row, 10 ms apart. With updateUI the thread clears the
        /// row's selection; otherwise it calls Unlock on the row's device.
        /// </summary>
        private void ReleaseAllDevices(bool updateUI = false)
        {
            List<Thread> threadList = new List<Thread>();
            //Release each devices, deselect.
            foreach (DeviceProgressIndicatorControl control in flowLayoutPanelDeviceList.Controls)
            {
                if (control.IsSelected)
                {
                    Thread unlockThread;
                    if (updateUI)
                    {
                        unlockThread = new Thread(() =>
                        {
                            control.IsSelected = false;
                        });
                    }
                    else
                    {
                        unlockThread = new Thread(() =>
                        {
                            control.Device.Unlock();
                        });
                    }
                    unlockThread.Start();
                    threadList.Add(unlockThread);
                    Thread.Sleep(10);
                }
            }
            //wait for all connections to terminate 3s.
            bool allComplete = false;
            int timeOut = 3000;
            // Polls every 10 ms until no release thread is alive, for at most 3000 passes. Threads
            // still alive at that point are left running.
            while (!allComplete && timeOut-- > 0)
            {
                allComplete = true;
                foreach (Thread thread in threadList)
                {
                    if (thread.IsAlive)
                    {
                        allComplete = false;
                        break;
                    }
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Reads the device clock with a two-digit-year date command. It returns true when that
        /// clock differs from the computer's local time by more than two days either way.
        /// </summary>
        private bool IsSetTimeRequired(MatroxSv2NetworkDevice networkDevice)
        {
            bool setDeviceTimeRequired = false;
            List<string> output = null;
            networkDevice.Firmware.RunCommand("date +\"%y-%m-%d %H:%M:%S\"", out output);
            string format = "yy-MM-dd HH:mm:ss";
            System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                // Only the first output line is parsed, using the invariant culture and the
                // matching "yy-MM-dd HH:mm:ss" pattern.
                DateTime externalTime = DateTime.ParseExact(output[0], format, provider);
                DateTime computerTime = DateTime.Now;
                TimeSpan elapsedTime;
                if (externalTime > computerTime)
                {
                    elapsedTime = externalTime - computerTime;
                }
                else
                {
                    elapsedTime = computerTime - externalTime;
                }
                // Convert.ToInt32 rounds the day count to the nearest whole number. For example,
                // 2.4 days gives 2 and returns false, while 2.6 days gives 3 and returns true.
                setDeviceTimeRequired = Convert.ToInt32(elapsedTime.TotalDays) > 2;
            }
            catch (FormatException)
            {
                // Output that does not match the pattern is treated as a wrong clock.
                setDeviceTimeRequired = true;
            }
            return setDeviceTimeRequired;
        }

        /// <summary>
        /// Updating device
        /// </summary>
        /// <param name="control">the device to be updated</param>
        private void DeployLocalFirmwareUpdate(DeviceProgressIndicatorControl control)
        {
            bool updatePrerequisiteRequired = false;
            // For file system update, verify if the Prerequisite is needed
            if (control.FileContents.PreRequisiteUpdatePackage != null)
            {
                // A device whose version reads "unknown", in any case, skips the prerequisite and
                // goes straight to the main package.
                if (control.Version.ToLowerInvariant() != "unknown")
                {
                    // The prerequisite is pushed when the device version does not meet the
                    // package's condition against PreRequisiteUpdateVersion.
                    updatePrerequisiteRequired = !MatroxSv2FirmwareComponents.VersionMatchesCondition(
                            control.FileContents.PreRequisiteUpdateVersion,
                            control.Version,
                            control.FileContents.PreRequisiteUpdateToCondition);
                }
                if (updatePrerequisiteRequired)
                {
                    // PrerequisiteUpdate stays raised only for the length of the prerequisite
                    // push.
                    control.PrerequisiteUpdate = true;
                    bool updateOk = PushUpdateToDevice(control, control.FileContents.PreRequisiteUpdatePackage,false);
                    control.PrerequisiteUpdate = false;

                    // A failed prerequisite push returns without sending the main package.
                    if (!updateOk)
                    {
                        // The update was abort or the distant firmware is not the good version
                        return;
                    }
                }
            }

            // Validate if its a TVMem update or not.
            bool isTvMemoryPackage = false;
            // Only packages whose Manufacturer field matches the shown literal are scanned. A
            // package that contains either extender pack component is sent as a TV memory package.
            if (control.FileContents.Manufacturer == "Matrox")
            {
                foreach (FirmwareComponent component in control.FileContents.CompleteFirmwareComponentList)
                {
                    if (component.Name == "EXTIO3TXPACK" || component.Name == "EXTIO3RXPACK")
                    {
                        isTvMemoryPackage = true;
                        break;
                    }
                }
            }            
            // Normal update; its post-requisite package follows only when it succeeded.
            if (PushUpdateToDevice(control, control.FileContents, isTvMemoryPackage) && control.FileContents.PostRequisiteUpdatePackage != null)
            {
                // Before the post-requisite package is sent, this waits for the boot path to end
                // in "p3" and for any running update to finish. Both waits poll every 5 seconds
                // with no time limit, and the result of the push is not used.
                MatroxSv2NetworkDevice networkDevice = control.Device;
                while (!networkDevice.Authenticator.UpdaterClient.GetBootPath().EndsWith("p3")) // must be on P3 before flashing NAR
                {
                    Thread.Sleep(5000);
                }
                while (networkDevice.Authenticator.UpdaterClient.IsUpdateRunning())
                {
                    Thread.Sleep(5000);
                }
                PushUpdateToDevice(control, control.FileContents.PostRequisiteUpdatePackage, false);
            }
        }
        

        /// <summary>
        /// Returns true only in check mode, when the device reports that the developer-mode
        /// contents require an update. In apply mode the result is always false.
        /// </summary>
        private bool EnterDeveloperMode(DeviceProgressIndicatorControl control, bool onlyCheck)
        {
            string developerMode = SolvitraDevMode.DevMode.Extract();
            bool updateRequired = false;

            // When the developer-mode contents come back blank, nothing is contacted and false is
            // returned.
            if (!String.IsNullOrWhiteSpace(developerMode))
            {
                MatroxSv2NetworkDevice networkDevice = control.Device;
                // Applying waits, like the post-requisite push, for the device to boot from "p3"
                // and to finish any running update.
                if (!onlyCheck)
                {
                    while (!networkDevice.Authenticator.UpdaterClient.GetBootPath().EndsWith("p3")) // must be on P3 before flashing NAR
                    {
                        Thread.Sleep(5000);
                    }
                    while (networkDevice.Authenticator.UpdaterClient.IsUpdateRunning())
                    {
                        Thread.Sleep(5000);
                    }
                }
                // The client is built with the device's authenticated user name and password and
                // the developer-mode contents.
                WebUpdaterClient webUpdaterClient = new WebUpdaterClient(control.Address, networkDevice.Authenticator.authenticatedUserNamePassword.Name, networkDevice.Authenticator.authenticatedUserNamePassword.Value, developerMode, true, false);
                if (webUpdaterClient.DeviceStatus == WebUpdaterClient.Status.RequiresUpdate)
                {
                    if (onlyCheck)
                    {
                        updateRequired = true;
                    }
                    else
                    {
                        ProgressReport(80, control.Identifier + ColonSpace + GetResourceString("MessageConfigurationUpdated"));
                        // After starting, the update is polled every 5 seconds until the client
                        // reports that it has stopped.
                        webUpdaterClient.StartUpdateProcess(0, false, true);
                        while (webUpdaterClient.IsUpdateRunning())
                        {
                            Thread.Sleep(5000);
                        }

                        if (webUpdaterClient.DeviceStatus == WebUpdaterClient.Status.FailedUpdate)
                        {
                            // A failed update reuses the test-mode warning text, with the word
                            // "testing" replaced by "developer".
                            ProgressReport(100, control.Identifier + ColonSpace + GetResourceString("WarningDeviceTestMode").Replace("testing", "developer"));
                        }
                    }
                }
            }
            return updateRequired;
        }
    }
}
