/*
 * Pushes a firmware package to one networked device and follows the update to its end, reporting
 * each step through ProgressReport with the device identifier in front. PushUpdateToDevice chooses
 * HTTP(S) or FTP and copies every required file to /tmp/firmwareupdate/ on a worker thread,
 * starting the file list over after a failed copy. It then starts the update, watches the package
 * being copied by adding up remote file sizes, and calls ParseLog again and again to turn the
 * device's updater log into progress messages. The two methods share state kept on the
 * DeviceProgressIndicatorControl (LogFileLine, LogFilePercent, UpdateCompleteCount, UpdateError)
 * and the package's FirmwareComponentList. ParseLog empties that list as components finish, and
 * the wait loop in PushUpdateToDevice ends only when the list is empty. Afterwards the device info
 * is read up to five times to check component versions, and branding may be applied.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Linq;
using Matrox;
using static Matrox.MatroxSv2FirmwareComponents;
using Mono.Upnp;
using Utilities.Device;

namespace Sv2Updater
{
    /// <summary>
    /// Tool to update SV2 devices over the network.
    /// </summary>
    public partial class NetworkUpdaterUI : Form
    {
        #region private threaded functions
        /// <summary>
        /// Push an update directly to a known device.
        /// This is used when the update is received from a third party tool. (ie. when the UI is not open).
        /// Files are transferred in two steps instead of threaded.
        /// </summary>
        /// <param name="control">Control identifying the device.</param>
        /// <param name="fileContents">Files of the firmware package that will be transferred.</param>
        /// <returns>True upon success.</returns>
        private bool PushUpdateToDevice(DeviceProgressIndicatorControl control, UpdatePackageContents fileContents, bool copyAllPackages = false)
        {
            // Clears any error flag left by an earlier run on this control, so the final state
            // reflects only this attempt.
            control.UpdateError = false;
            
            MatroxSv2NetworkDevice device = control.Device;
            bool success = false;
            bool processed = false;
            // totalSize is the byte count the later copy-progress loop divides by. It comes from
            // GetRequiredFilesList, summed per package when every package is copied.
            long totalSize = 0;

            // Each entry may hold several paths separated by spaces. The copy loop splits them,
            // and the size-polling loop later queries each entry as a whole.
            List<string> requiredFilesListTemp = new List<string>();
            if (copyAllPackages)
            {
                // With copyAllPackages set, the required files of every package in
                // fileContentsList are merged with duplicates dropped, and each package's size is
                // added to totalSize. The fileContents argument is still the package used later
                // for component checks and log parsing.
                foreach (UpdatePackageContents up in fileContentsList)
                {
                    long packageSize;
                    List<string> lst = control.Device.Firmware.GetRequiredFilesList(up, true, out packageSize);
                    totalSize += packageSize;
                    foreach (string item in lst)
                    {
                        if (! requiredFilesListTemp.Contains(item))
                        {
                            requiredFilesListTemp.Add(item);
                        }
                    }
                }
                
            }
            else
            {
                // For a single package the list and its size come straight from the firmware
                // object, and the list instance is replaced.
                requiredFilesListTemp = control.Device.Firmware.GetRequiredFilesList(fileContents, true, out totalSize);
            }

            // Use HTTPS if we support it
            if (control.Device.Authenticator.UpdaterClient.WebServiceVersion.CurrentVersion >= 9)
            {
                // Service version 9 or newer is the only case where CanUseHttps is set. That flag
                // also enables the HTTPS fallback after a failed FTP check and after a failed file
                // copy.
                device.CanUseHttps = true;
                bool https = useHTTPs;

                // Use HTTPS if we are using IPv6 because of an FTP problem
                IPAddress ipAddress;
                if (!https && control.Address.Split(':').Length > 2 && IPAddress.TryParse(control.Address, out ipAddress))
                {
                    if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        https = true;
                    }
                }

                device.UseHttps = https;
            }

            // StartTransfer prepares the device for the chosen protocol. If it fails, the method
            // reports a fatal error (-100), flags the control and returns false before any file is
            // touched.
            if (device.Authenticator.UpdaterClient.StartTransfer(device.UseHttps))
            {
                if (device.UseHttps)
                {
                    success = true;
                }
                else
                {
                    // When FTP was chosen, the device must also answer an FTP support check. If it
                    // does not and HTTPS is allowed, the transfer is started again over HTTPS.
                    success = device.CheckFtpSupport();
                    if (!success && device.CanUseHttps)
                    {
                        if (device.Authenticator.UpdaterClient.StartTransfer(true))
                        {
                            device.UseHttps = true;
                            success = true;
                        }
                    }
                }
            }
            else
            {
                ProgressReport(-100, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("ErrorUpdateCannotProceed"));
                control.UpdateError = true;
                return processed;
            }

            // Start time for both elapsed-time messages: the transfer-complete seconds and the
            // total update time.
            DateTime time = DateTime.Now;

            bool filesCopied = false;
            if (success)
            {
                // progress is reported divided by 5 with integer division. Starting at 4, the
                // first file reports 1 and the tenth file (progress 14) reports 2, so the whole
                // transfer stays in the low single digits of the bar.
                int progress = 4;
                string protocolMessage = device.UseHttps ? " (HTTP)" : " (FTP)";
  
                filesCopied = true;

                // retry records that one reboot-and-retry has already happened. finished is
                // cleared whenever the file list must be walked again from the start.
                bool retry = false;
                bool finished = false;
                while (!finished)
                {
                    // Each pass assumes it will complete. A branch that wants a restart sets
                    // finished to false and breaks out, and the check after the inner loop then
                    // leaves the foreach.
                    finished = true;
                    foreach (string sources in requiredFilesListTemp)
                    {
                        string[] splitted = sources.Split(' ');
                        for (int i = 0; i < splitted.Length; i++)
                        {
                            string source = splitted[i];
                            bool copyFile = true;
                            // A path that does not exist locally is looked up by name among the
                            // package components. If it matches a component with
                            // RequiresComponentNameFileToExist set, it is skipped without error.
                            // Any other missing path reports FileNotFound and stops the copy.
                            if (!File.Exists(source))
                            {
                                for (int j = 0; j < fileContents.CompleteFirmwareComponentList.Count; j++)
                                {
                                    if (source == fileContents.CompleteFirmwareComponentList[j].Name)
                                    {
                                        if (!fileContents.CompleteFirmwareComponentList[j].RequiresComponentNameFileToExist)
                                        {
                                            // Don't check for needed files (name only) if we use them to update something else (ex: For QP Touch)
                                            break;
                                        }
                                        else
                                        {
                                            // Don't copy the component name only file if one of the files in the firmware component list is available
                                            copyFile = false;
                                            break;
                                        }
                                    }
                                }

                                if (copyFile)
                                {
                                    // The break below leaves only the loop over split paths;
                                    // filesCopied being false then ends the outer foreach as well.
                                    ProgressReport(-1, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("FileNotFound").Replace("%name%", source));
                                    filesCopied = false;
                                    break;
                                }
                            }
                            
                            if (copyFile)
                            {
                                ++progress;
                                ProgressReport(progress / 5, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("CopyingFiles").Replace("%name%", source) + protocolMessage);

                                // Exit
                                if (!running)
                                {
                                    return false;
                                }

                                bool fileCopySuccess = false;
                                // The copy runs on its own thread so this loop can check the
                                // running flag every 250 ms. fileCopySuccess is captured by the
                                // lambda, written by the thread through its out parameter, and
                                // read only after the thread has ended.
                                Thread copy = new Thread(() => device.CopyFileThread(out fileCopySuccess, SourceFolder + source, "/tmp/firmwareupdate/", device.UseHttps));
                                copy.Start();
                                while (copy.IsAlive)
                                {
                                    if (! running)
                                    {
                                        copy.Abort();
                                    }

                                    Thread.Sleep(250);
                                }
                                // Exit
                                if (!running)
                                {
                                    // Leaving because running was cleared returns false without
                                    // setting UpdateError or reporting a failure.
                                    return false;
                                }

                                // A failed copy triggers recovery only when HTTPS is allowed.
                                // Otherwise it falls through to the FileCopyFailed report below.
                                if (!fileCopySuccess && device.CanUseHttps)
                                {
                                    // After the reboot retry has been used, a failure already on
                                    // HTTPS is final. A failure on FTP switches the device to
                                    // HTTPS, restarts the transfer and walks the whole file list
                                    // again from progress 4.
                                    if (retry)
                                    {
                                        if (device.UseHttps)
                                        {
                                            filesCopied = false;
                                        }
                                        else
                                        {
                                            device.UseHttps = true;
                                            device.Authenticator.UpdaterClient.StartTransfer(device.UseHttps);
                                            protocolMessage = " (HTTP)";
                                            progress = 4;
                                            finished = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // First failure: the device is rebooted and the whole file
                                        // list is sent again after StartTransfer, with progress
                                        // reset to 4.
                                        ProgressReport(-1, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("UpdateRequiresReboot"));
                                        // launching device scan in another thread
                                        lock (upnpDeviceLocaterMono)
                                        {
                                            // The lock and the launchUpnpDuringUpdate flag make
                                            // sure device discovery is started once, even when
                                            // several devices fail at the same time. A backslash
                                            // folder character selects the Windows detection,
                                            // which is also the only path that sets
                                            // deviceDetectionRunning.
                                            if (!launchUpnpDuringUpdate)
                                            {
                                                if (folderCharacter == '\\')
                                                {
                                                    deviceDetectionRunning = true;
                                                    StartUpnpDetectionWindows();
                                                }
                                                else
                                                {
                                                    StartUpnpDetectionMono();
                                                }

                                                launchUpnpDuringUpdate = true;
                                            }
                                        }


                                        // Reboot to leave the FTP server in a fresh start
                                        if (device.OperationalMode == VPN || device.OperationalMode == WAN)
                                        {
                                            // VPN and WAN modes get a plain forced reboot. Every
                                            // other mode is rebooted into maintenance mode.
                                            device.Authenticator.UpdaterClient.ForceReboot();
                                        }
                                        else
                                        {
                                            device.Authenticator.UpdaterClient.RebootIntoMaintenanceMode();
                                        }

                                        retry = true;
                                        device.Authenticator.UpdaterClient.StartTransfer(device.UseHttps);
                                        progress = 4;
                                        finished = false;
                                        break;
                                    }
                                }

                                // Reached on a failed copy when HTTPS cannot be used, or when the
                                // final HTTPS retry also failed (filesCopied was already cleared
                                // above).
                                if (!fileCopySuccess)
                                {
                                    ProgressReport(-1, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("FileCopyFailed").Replace("%name%", source) + protocolMessage);
                                    filesCopied = false;
                                    break;
                                }                                
                            }
                        }                        

                        // Non-short-circuit AND of the two flags. The foreach is left when a
                        // restart was requested (finished false) or a file could not be copied
                        // (filesCopied false).
                        if (! (finished & filesCopied))
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // success false means neither StartTransfer with FTP support nor the HTTPS
                // fallback worked, so no file was sent and filesCopied stays false.
                ProgressReport(-1, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("FtpConnectionError"));
            }

            if (filesCopied)
            {
                TimeSpan ts = DateTime.Now - time;
                int seconds = (int)ts.TotalSeconds;
                ProgressReport(5, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("FileTransferCompleteSeconds").Replace("%seconds%", seconds.ToString()));
                // The update flags come from updateParameters and may be adjusted just below
                // before being sent with StartUpdate.
                int flags = (int)updateParameters;

                // We make sure that we didn't reset configuration on devices the user doesn't want to brand.
                if (Matrox.MatroxSv2Firmware.Rebrand && !control.Device.Branded && CheckBoxResetConfiguration.Checked)
                {
                    // When branding is pending for an unbranded device and reset configuration is
                    // checked, the ResetConfigurationSettings flag is cleared before the update starts.
                    flags &= ~(int)UpdateParameters.ResetConfigurationSettings;
                }

                // If the device refuses to start the update, the bar turns red, the control is
                // flagged and false is returned.
                if (!control.Device.Authenticator.UpdaterClient.StartUpdate(flags))
                {
                    ProgressReport(-100, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("ErrorUpdateCannotProceed"));
                    control.ProgressIndicator.SetProgressBarColor(System.Drawing.Color.Red);
                    control.UpdateError = true;
                    return processed;
                }

                ProgressReport(5, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("ValidatingPackage"));

                if (restore) {
                    ProgressReport(5, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("RestoreConfiguration"));
                }


                // Wait for the device to be copied to the new folder
                long copiedSize = 0;
                int currentProgress = 0;
                // The first poll comes after 27 seconds, then every 3 seconds. While the updater
                // runs, the remote sizes of all required entries are added up. Once the updater
                // has stopped, copiedSize stays 0 and the loop ends through complete.
                Thread.Sleep(27000);
                bool complete = false;
                while (true)
                {
                    Thread.Sleep(3000);
                    copiedSize = 0;
                    if (control.Device.Authenticator.UpdaterClient.IsUpdateRunning())
                    {
                        foreach (string item in requiredFilesListTemp)
                        {
                            copiedSize += control.Device.Authenticator.UpdaterClient.GetFileSize(item);
                        }
                    }
                    else
                    {
                        complete = true;
                    }

                    // The copied fraction is mapped to 15 points and reported at 5 plus that
                    // value. With totalSize 300 MB and 100 MB copied, newProgress is 5 and the bar
                    // shows 10. The first increase always reports 6 with the CopyingPackage
                    // message.
                    int newProgress = (int)(copiedSize * 15 / totalSize); // described in percentage
                    if (newProgress > currentProgress)
                    {
                        if (currentProgress == 0)
                        {
                            ProgressReport(5 + 1, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("CopyingPackage"));
                        }
                        else
                        {
                            ProgressReport(5 + newProgress, control.Identifier + ColonSpace);
                        }

                        currentProgress = newProgress;
                    }

                    // Also ends when copiedSize reaches totalSize while the updater is still
                    // running. complete stays false then, and log-driven progress follows.
                    if (complete || copiedSize >= totalSize)
                        break;

                }

                if (!complete)
                {
                    // LogFilePercent starts at 20 so ParseLog never reports a percentage below the
                    // point this method has reached.
                    control.LogFilePercent = 20;

                    ProgressReport(20, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("LaunchingLocalUpdater"));
                    Thread.Sleep(30000); //Must not go faster than this for big update files

                    // Now update reporting status and parsing the log once the device is ready
                    while (fileContents.FirmwareComponentList.Count > 0)
                    {
                        Thread.Sleep(1000);
                        // The return value of this network query is not used; only the call is
                        // made before each log read.
                        device.RespondsToNetworkQuery();

                        if (!ParseLog(control, fileContents))
                        {
                            control.UpdateError = true;
                            control.ProgressIndicator.SetProgressBarColor(System.Drawing.Color.Red);
                            return processed;
                        }
                    }
                }

                Thread.Sleep(5000);

                {
                    bool updateError = false;
                    DevicePersistentInfoUpdater deviceInformation = null;
                    // Up to five attempts, 10 seconds apart, to confirm the installed versions.
                    // Each attempt keeps asking for device info until the list is not empty.
                    for (int i = 5; i > 0; i--)
                    {
                        updateError = false;

                        // give it a bit of time before getting the device persistent information
                        List<NameValuePair> pairs = new List<NameValuePair>();
                        while (pairs.Count == 0)
                        {
                            pairs = WebUpdaterClient.GetDeviceInfo(device.NetworkAddress, "/api/updater/info");
                        }

                        deviceInformation = new DevicePersistentInfoUpdater(pairs);

                        // Versions are compared only when the reported serial number equals the
                        // control identifier. If it differs, no component is checked and the
                        // attempt counts as passing.
                        if (deviceInformation.GetValueFromCombinedPersistentInfo("SerialNumber") == control.Identifier)
                        {
                            foreach (FirmwareComponent fc in fileContents.CompleteFirmwareComponentList)
                            {
                                if (MatroxSv2FirmwareComponents.IsComponentTargetedMatch(fc, control.Device.Firmware.ProductInformation))
                                {
                                    string value = deviceInformation.GetValueFromCombinedPersistentInfo(fc.Name);
                                    // A mismatch on a component that targets this product fails
                                    // the attempt unless the component is Optional.
                                    if (!MatroxSv2FirmwareComponents.ComponentVersionMatch(fc, value) &&
                                    fc.ComponentImportance != Importance.Optional)
                                    {
                                        updateError = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!updateError)
                        {
                            break;
                        }

                        Thread.Sleep(10000);
                    }

                    // The device may go offline right after the version check, so the final log
                    // read waits 30 seconds.
                    Thread.Sleep(30000); // there is a good chance we are offline before updaterInfo web service answers to us.

                    // Its return value is ignored here. The result depends only on updateError
                    // from the version check.
                    ParseLog(control, fileContents); // to display the last progress bar command

                    // Extra logging needs service version 8 or newer. The full device log is
                    // appended to "<identifier>_ExtraLogging.log", a relative path resolved
                    // against the working directory.
                    if (extraLogging && device.Authenticator != null && device.Authenticator.DeviceSupportsWebUpdate && WebUpdaterClient.GetUpdaterServiceVersion(device.NetworkAddress).CurrentVersion >= 8)
                    {
                        List<string> deviceLog = device.Authenticator.UpdaterClient.GetLog(true);
                        StreamWriter outlog = File.AppendText(control.Identifier + "_ExtraLogging.log");
                        foreach (string line in deviceLog)
                        {
                            outlog.WriteLine(line);
                        }
                        outlog.Close();
                    }

                    if (!updateError)
                    {
                        // Setting Branding here
                        if (MatroxSv2Firmware.Rebrand && !control.Device.Branded && device.Authenticator != null && device.Authenticator.DeviceSupportsWebUpdate)
                        {
                            // Lock is retried every 5 seconds with no limit until the device
                            // grants it. Branding is applied only while the lock is held, then the
                            // lock is released.
                            bool available = false;
                            while (!available)
                            {
                                Thread.Sleep(5000);
                                available = device.Lock();
                            }

                            SetBranding(fileContents, device, control.ProductName);

                            device.Unlock();
                        }

                        // The reported time covers everything from the start of the file transfer
                        // to the end of the verification and branding.
                        ts = DateTime.Now - time;
                        seconds = (int)ts.TotalSeconds;
                        ProgressReport(100, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("UpdateCompleteTime").Replace("%seconds%", seconds.ToString()));

                        processed = true;
                    }
                    else
                    {
                        ProgressReport(-100, control.Identifier + ColonSpace + UpdateFailed);
                        control.UpdateError = true;
                        control.ProgressIndicator.SetProgressBarColor(System.Drawing.Color.Red);
                    }
                }
            }
            else
            {
                // Reached when the file transfer did not complete, whether for a missing file, a
                // failed copy or no connection.
                ProgressReport(-100, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("ErrorUpdateCannotProceed"));
                control.ProgressIndicator.SetProgressBarColor(System.Drawing.Color.Red);
                control.UpdateError = true;
            }

            return processed;
        }

        /// <summary>
        /// This function is used to parse the local updater log and extract the progress messages from it.
        /// </summary>
        /// <param name="control">Destination device.</param>
        /// <param name="fileContents">Package being updated.</param>
        private bool ParseLog(DeviceProgressIndicatorControl control, UpdatePackageContents fileContents)
        {
            // Becomes false only when an error line is found in the log. An exception caught below
            // leaves it as it was.
            bool success = true;

            try
            {
                List<string> txtList = null;

                MatroxSv2NetworkDevice device = control.Device;
                if (device.DeviceSupportsWebUpdate)
                {
                    // On service version 2 or newer, the end of the update is detected by the
                    // updater being idle. UpdateCompleteCount goes up on each idle call and goes
                    // back to 0 whenever the updater is seen running.
                    if (control.Device.Authenticator.UpdaterClient.WebServiceVersion.CurrentVersion >= 2)
                    {
                        if (control.Device.Authenticator.UpdaterClient.IsUpdateRunning())
                        {
                            control.UpdateCompleteCount = 0;
                        }
                        else if (control.UpdateCompleteCount > 5)
                        {
                            // With counts 0 to 5, six idle calls each sleep 15 seconds (90 s in
                            // all). The seventh idle call sees 6 and clears the list, which ends
                            // the caller's wait loop.
                            fileContents.FirmwareComponentList.Clear(); // Wrap it up
                        }
                        else
                        {
                            ++control.UpdateCompleteCount;
                            Thread.Sleep(15000);
                        }
                    }
                    else
                    {
                        // This is a direct access (as updater is doomed to reboot and we don't expect responses)
                        List<NameValuePair> pairs = WebUpdaterClient.GetDeviceInfo(device.NetworkAddress, "/api/updater/info");
                        // Older services give no running status, so device info is read directly.
                        // An empty reply means the device is not yet in its second phase.
                        if (pairs.Count > 0) // second phase, component are loaded
                        {
                            foreach (FirmwareComponent component in fileContents.CompleteFirmwareComponentList)
                            {
                                // Only the first Primary component of the complete list is
                                // checked, because of the break after it. If its reported version
                                // matches and the updater lock can be taken, the update is treated
                                // as done.
                                if (component.ComponentImportance == Importance.Primary)
                                {
                                    foreach (NameValuePair nvp in pairs)
                                    {
                                        if (nvp.Name == component.Name)
                                        {
                                            if (MatroxSv2FirmwareComponents.ComponentVersionMatch(component, nvp.Value)) //If we are ready to attempt unlocking
                                            {
                                                // A Success result from Lock is what clears the
                                                // list. After a Success result, the lock is
                                                // released right away.
                                                if (control.Device.Authenticator.UpdaterClient.Lock() == WebUpdaterClient.Status.Success) // no need to update for the primary.
                                                {
                                                    control.Device.Authenticator.UpdaterClient.Unlock();
                                                    fileContents.FirmwareComponentList.Clear();
                                                }
                                            }
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without web update, the installed versions come from the firmware object
                    // itself. Only the first Primary component still pending is compared.
                    DevicePersistentInfoUpdater deviceInformation = new DevicePersistentInfoUpdater(device.Firmware);

                    foreach (FirmwareComponent component in fileContents.FirmwareComponentList)
                    {
                        if (component.ComponentImportance == Importance.Primary)
                        {
                            string value = deviceInformation.GetValueFromCombinedPersistentInfo(component.Name);
                            if (MatroxSv2FirmwareComponents.ComponentVersionMatch(component, value))
                            {
                                // no need to update for the primary.
                                fileContents.FirmwareComponentList.Clear();
                            }

                            // Leaving the foreach right after Clear also avoids the
                            // InvalidOperationException that List enumeration throws once the list
                            // has been changed.
                            break;
                        }
                    }
                }

                if (device.DeviceSupportsWebUpdate)
                {
                    txtList = device.Authenticator.UpdaterClient.GetLog(false);
                }
                else
                {
                    // Devices without web update get the log by running cat on the device. A
                    // missing log file shows up as a "cat: can't open" or "No such file or
                    // directory" line, which the filter below skips.
                    device.Firmware.RunCommand("cat /rw/logs/LocalUpdater.log", out txtList);
                }

                for (int i = 0; i < txtList.Count; i++)
                {
                    // A line with "(" but no ")" is joined with the next one, and the loop moves
                    // on from the joined line. For example, "Updating boot (comp" followed by
                    // "onent) (45%)" becomes one line.
                    if (txtList[i].Contains('(') && !txtList[i].Contains(')') && i < txtList.Count - 1)
                    {
                        txtList[i] = txtList[i] + txtList[i + 1];
                        txtList.RemoveAt(i + 1);
                    }
                }

                for (int i = 0; i < txtList.Count; i++)
                {
                    string line = txtList[i];

                    if (i >= control.LogFileLine)
                    {
                        // Skips banner lines, bare "0"/"1" outputs and cat errors, so that only
                        // updater progress lines are reported.
                        if (line != "0" &&
                            line != "1" &&
                            !line.StartsWith("cat: can't open") &&
                            !line.StartsWith("Matrox SV2 Updater") &&
                            !line.StartsWith("Copyright") &&
                            !line.StartsWith("Device identified as:") &&
                            !line.StartsWith("Serial number:") &&
                            !line.Contains("No such file or directory") &&
                            !line.StartsWith("LocalUpdater") &&
                            !line.StartsWith("Current firmware package version is"))
                        {
                            // Splitting on " (" separates the message from a trailing "(NN%)".
                            // "Updating X (component) (45%)" gives ["Updating X", "component)",
                            // "45%)"]; the last part parses to 45, and the middle parts are joined
                            // back, giving "Updating X (component)".
                            string[] strSplit = line.Split(new string[] {" ("}, StringSplitOptions.RemoveEmptyEntries);
                            if (strSplit.Length > 0)
                            {
                                string message = strSplit[0];
                                int percentage = -1;

                                if (strSplit.Length > 1)
                                {
                                    bool containsPercentage = false;
                                    if (strSplit[strSplit.Length - 1].EndsWith("%)"))
                                    {
                                        containsPercentage = Int32.TryParse(strSplit[strSplit.Length - 1].Substring(0, strSplit[strSplit.Length - 1].Length - 2), out percentage);
                                    }

                                    if (strSplit.Length > ((containsPercentage) ? 2 : 1))
                                    {
                                        for (int j = 1; j < strSplit.Length - ((containsPercentage) ? 1 : 0); j++)
                                        {
                                            message = message + " (" + strSplit[j];
                                        }
                                    }
                                }

                                // Do not display those message (too wordy)
                                if (message.Contains("pdate required") || message.Contains("Adding required") || message.Contains("requires an update"))
                                {
                                    percentage = -1;
                                }

                                // Prevent stepping from 100 to 20
                                if (control.LogFilePercent > percentage)
                                {
                                    percentage = -1;
                                }
                                else
                                {
                                    control.LogFilePercent = percentage;
                                }

                                ProgressReport(percentage, control.Identifier + ColonSpace + message);

                                // A completion or failure line removes the first pending component
                                // whose FriendlyName appears in it. A failure of a non-Optional
                                // component flags the control.
                                if (message.Contains("seconds to complete") || message.EndsWith(" failed."))
                                {
                                    if (fileContents.FirmwareComponentList.Count > 0)
                                    {
                                        for (int j = 0; j < fileContents.FirmwareComponentList.Count; j++)
                                        {
                                            if (line.Contains(fileContents.FirmwareComponentList[j].FriendlyName))
                                            {
                                                // Detect if any non-optional module is failing
                                                if (message.EndsWith(" failed.")
                                                    && fileContents.FirmwareComponentList[j].ComponentImportance != Importance.Optional)
                                                {
                                                    control.UpdateError = true;
                                                }
                                                fileContents.FirmwareComponentList.RemoveAt(j);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When no component is pending, the break leaves the whole
                                        // line loop and any later lines are not read in this call.
                                        // LogFileLine is still moved to the end.
                                        break;
                                    }
                                }
                                else if (line.Contains("ERROR: Updating")
                                    || line.Contains(invalidPackageText)
                                    || line.Contains(unsupportedProductText)
                                    || line.Contains(md5sumDoesNotMatchText)
                                    || message.Contains(UpdateFailed))
                                {
                                    // Errors that stop the update are reported at -100 as the raw
                                    // log line. Returning false makes the caller mark the update
                                    // as failed.
                                    ProgressReport(-100, control.Identifier + ColonSpace + line);
                                    success = false;
                                }
                            }
                        }
                    }
                }

                control.LogFileLine = txtList.Count - 1;
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed so the caller's polling loop keeps running. They are
                // shown only when extraLogging is on.
                if (extraLogging)
                {
                    ProgressReport(-1, control.Identifier + ": ParseLog: exception: " + ex.ToString());
                }
            }

            return success;
        }


        /// <summary>
        /// Update the CPU flags.
        /// </summary>
        private void GetProcessorInterleave()
        {
            // Always use legacy build.
            ProcessorInterleave = Legacy.GetLegacyInstructionSet();
        }
        #endregion private threaded functions
    }
}
