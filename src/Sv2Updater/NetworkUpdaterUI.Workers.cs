using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// The DoWork handlers of the designer's background workers.
    /// </summary>
    public partial class NetworkUpdaterUI : Form
    {
        /// <summary>
        /// Exit code of a command-line update (g, silent) in which a device was not updated or
        /// could not be contacted.
        /// </summary>
        private const int ExitCodeUpdateFailed = 1;

        /// <summary>
        /// How long a command-line update waits for automatic search (add=upnp) to find devices.
        /// </summary>
        private const int AutomaticSearchTime = 15 * 1000;

        private const int SelectionCheckInterval = 500;

        /// <summary>
        /// Updates every selected device that has a package, each on its own thread, then ends the
        /// update: the search started for it stops and the window is usable again.
        /// </summary>
        private void backgroundWorkerUpdateFirmware_DoWork(object sender, DoWorkEventArgs e)
        {
            List<DeviceProgressIndicatorControl> selectedControls = GetDeviceControls(control => control.IsSelected && control.Device != null && control.FileContents != null);

            List<Thread> updateThreads = selectedControls.Select(control => new Thread(() => UpdateDevice(control))).ToList();
            updateThreads.ForEach(thread => thread.Start());
            updateThreads.ForEach(thread => thread.Join());

            // The configuration has been applied once every device has it (OnFormClosing).
            if (selectedControls.All(control => !control.UpdateError))
            {
                talmevelConfigurationChanged = false;
            }

            if (launchUpnpDuringUpdate)
            {
                StopUpnpDetection();
            }

            UpdateInProgress = false;
            UpdateControls();
        }

        /// <summary>
        /// Updates one device. With Deploy locally checked, a device with the updater web service
        /// runs the update itself from the transferred package (DeployLocalFirmwareUpdate);
        /// otherwise the update is driven from here (PerformUpdate). A device that requires only
        /// its configuration gets no package. In account mode, the configuration of the options
        /// (ConfigurationUI) follows; with DevMode.dll beside the program, the developer-mode
        /// configuration follows a successful update.
        /// </summary>
        private void UpdateDevice(DeviceProgressIndicatorControl control)
        {
            bool configurationOnly = control.Status == DeviceProgressIndicatorControl.UpdateStatus.RequiresConfiguration;
            control.Status = DeviceProgressIndicatorControl.UpdateStatus.Updating;
            control.UpdateError = false;
            try
            {
                if (!configurationOnly && deployLocally && control.Device.Authenticator?.UpdaterClient != null)
                {
                    DeployLocalFirmwareUpdate(control);
                }
                else if (!configurationOnly)
                {
                    UpdateReturnState state = control.Device.PerformUpdate(control.FileContents, updateParameters);
                    control.UpdateError = state == UpdateReturnState.AbortedComponentUpdateFailed || state == UpdateReturnState.ErrorCommunicationFailed;
                }

                if (!control.UpdateError && updaterControlsAccounts)
                {
                    control.UpdateError = control.Device.Authenticator.UpdaterClient.SetTalmevelConfiguration(configurationUI.CurrentConfiguration) != WebUpdaterClient.Status.Success;
                    ProgressReport(control.UpdateError ? -100 : 100, control.Identifier + ColonSpace + (control.UpdateError ? UpdateFailed : MatroxCommon.GetResourceString("MessageConfigurationUpdated")));
                }

                if (!control.UpdateError && File.Exists("DevMode.dll") && !(control.Device is MatroxGarvevikLegacyDevice) && !(control.Device is Matrox7112Device))
                {
                    EnterDeveloperMode(control, false);
                }
            }
            catch (Exception exception)
            {
                control.UpdateError = true;
                ProgressReport(-100, control.Identifier + ColonSpace + UpdateFailed + (extraLogging ? " " + exception : string.Empty));
            }

            control.Status = control.UpdateError ? DeviceProgressIndicatorControl.UpdateStatus.RequiresUpdate : DeviceProgressIndicatorControl.UpdateStatus.UpToDate;
        }

        /// <summary>
        /// Keeps selectedDeviceCount, which enables the update step, and the status line
        /// ("Selected devices: n") in step with the device list while the window runs; its first
        /// pass sets the steps that start enabled in the designer.
        /// </summary>
        private void backgroundWorkerCheckSelection_DoWork(object sender, DoWorkEventArgs e)
        {
            int shownCount = -1;
            while (running)
            {
                int count = GetDeviceControls(control => control.IsSelected).Count;
                if (count != shownCount)
                {
                    shownCount = count;
                    selectedDeviceCountLocker.EnterWriteLock();
                    selectedDeviceCount = count;
                    selectedDeviceCountLocker.ExitWriteLock();

                    this.Invoke(new MethodInvoker(() =>
                    {
                        SetLabelText(labelStatus, MatroxCommon.GetResourceString("LabelSelected") + ColonSpace + count);
                    }));
                    UpdateControls();
                }

                Thread.Sleep(SelectionCheckInterval);
            }
        }

        /// <summary>
        /// Carries out the add= switch: searches as the Search button does (the addresses given,
        /// or automatic search for add=upnp; with search, it ends the program with 0 once every
        /// device listed was detected, as the address search does). With g or silent it then updates
        /// the selected devices as the Update button does and ends the program: 0 when all went
        /// well, else ExitCodeUpdateFailed (a device not updated, not signed in or locked). A device
        /// not found has already ended it with 19 (DeviceLocatedEx).
        /// </summary>
        private void backgroundWorkerAutomaticallyStart_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                buttonStartuPnPDetection_Click(this, EventArgs.Empty);
            }));

            if (radioAutomatic.Checked)
            {
                Thread.Sleep(AutomaticSearchTime);
                WaitWhile(() => currentThreadUsage > 0);
                StopUpnpDetection();
                if (performSearchOnly && detectedDeviceCount == flowLayoutPanelDeviceList.Controls.Count)
                {
                    Environment.Exit(0);
                }
            }
            else
            {
                WaitWhile(() => backgroundWorkerAddDevices.IsBusy);
            }

            if (!automaticallyStartUpdate)
            {
                return;
            }

            List<DeviceProgressIndicatorControl> selectedControls = GetDeviceControls(control => control.IsSelected);
            if (selectedControls.Count > 0)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    buttonUpdate_Click(this, EventArgs.Empty);
                }));
                WaitWhile(() => backgroundWorkerUpdateFirmware.IsBusy);
            }

            bool failed = errorContactingDevice || GetDeviceControls(control => control.UpdateError || control.Status == DeviceProgressIndicatorControl.UpdateStatus.Unauthorized || control.Status == DeviceProgressIndicatorControl.UpdateStatus.Locked).Count > 0;
            Environment.Exit(failed ? ExitCodeUpdateFailed : 0);
        }

        /// <summary>
        /// The rows of the device list that match, read on the window's thread.
        /// </summary>
        private List<DeviceProgressIndicatorControl> GetDeviceControls(Func<DeviceProgressIndicatorControl, bool> match)
        {
            List<DeviceProgressIndicatorControl> controls = null;
            this.Invoke(new MethodInvoker(() =>
            {
                controls = flowLayoutPanelDeviceList.Controls.Cast<DeviceProgressIndicatorControl>().Where(match).ToList();
            }));
            return controls;
        }

        private static void WaitWhile(Func<bool> condition)
        {
            do
            {
                Thread.Sleep(1000);
            }
            while (condition());
        }
    }
}
