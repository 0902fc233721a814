using System;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// One row of the device list, added by ProgressTracker for each device: its model, name,
    /// serial number, address and version, its latest progress text and bar, a check box that
    /// shows whether it is selected for the update, a Configure button (FormAdvanced) and, until an
    /// automatic search stops, an Abort/Retry button for the detection of a device not yet detected.
    /// A selected device is locked for this updater: selecting it locks it (the selection fails
    /// when the lock does), deselecting it unlocks it. Clicking the row toggles the selection when
    /// the main window allows it. The properties may be set from any thread.
    /// </summary>
    public class DeviceProgressIndicatorControl : UserControl
    {
        /// <summary>
        /// The state of the row's device, from its detection to its update.
        /// </summary>
        public enum UpdateStatus
        {
            InProgress,
            RequiresConfiguration,
            Locked,
            Unauthorized,
            UpToDate,
            RequiresUpdate,
            Updating
        }

        private const string ColonSpace = ": ";
        private const int LineHeight = 17;
        private const int RightColumnWidth = 200;

        public static string LabelSerialNumber { get; set; }
        public static string LabelName { get; set; }
        public static string LabelAddress { get; set; }
        public static string LabelVersion { get; set; }
        public static ResourceManager Resources { get; set; }

        /// <summary>
        /// Width of the column of the model name, fitted to the longest model name of the packages.
        /// </summary>
        public static int width { get; set; } = 300;

        public static NetworkUpdaterUI parentForm { get; set; }

        private readonly UpdateDelegate updateDelegate;
        private readonly DeviceLocater.Device locatedDevice;
        private readonly object selectionLocker = new object();

        private readonly CheckBox checkBoxSelected = new CheckBox();
        private readonly Label labelProductName = new Label();
        private readonly Label labelFriendlyName = new Label();
        private readonly Label labelSerialNumber = new Label();
        private readonly Label labelAddress = new Label();
        private readonly Label labelVersion = new Label();
        private readonly Label labelStatus = new Label();
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Button buttonConfigure = new Button();
        private readonly Button buttonAbortRedo = new Button();

        private volatile bool isSelected;
        private volatile UpdateStatus status = UpdateStatus.InProgress;
        private volatile bool abortEnabled = true;
        private volatile bool abortRedoEnabled = true;
        private string address;
        private string version;
        private string productName;
        private string statusText;

        /// <param name="identifier">The serial number, by which the device is found in the list.</param>
        /// <param name="selected">Shown as selected from the start, without locking the device.</param>
        /// <param name="updateDelegate">Receives the row's "identifier: text" reports.</param>
        /// <param name="locatedDevice">The device as detection had it, detected again by Retry.</param>
        public DeviceProgressIndicatorControl(string identifier, string friendlyName, bool selected, UpdateDelegate updateDelegate, DeviceLocater.Device locatedDevice)
        {
            Identifier = identifier;
            FriendlyName = friendlyName;
            isSelected = selected;
            this.updateDelegate = updateDelegate;
            this.locatedDevice = locatedDevice;

            int rightColumn = 24 + width + 8;
            Size = new Size(rightColumn + RightColumnWidth + 4, 5 * LineHeight + 10);
            BorderStyle = BorderStyle.FixedSingle;

            checkBoxSelected.SetBounds(4, 2, 16, 16);
            checkBoxSelected.AutoCheck = false;
            labelProductName.SetBounds(24, 2, width, LineHeight);
            labelProductName.Font = new Font(labelProductName.Font, FontStyle.Bold);
            labelFriendlyName.SetBounds(24, 2 + LineHeight, width, LineHeight);
            labelSerialNumber.SetBounds(24, 2 + 2 * LineHeight, width, LineHeight);
            labelAddress.SetBounds(rightColumn, 2, RightColumnWidth, LineHeight);
            labelVersion.SetBounds(rightColumn, 2 + LineHeight, RightColumnWidth, LineHeight);
            buttonConfigure.SetBounds(rightColumn, 2 * LineHeight, 96, 22);
            buttonAbortRedo.SetBounds(rightColumn + 100, 2 * LineHeight, 96, 22);
            progressBar.SetBounds(24, 4 + 3 * LineHeight, Width - 30, 12);
            labelStatus.SetBounds(24, 4 + 4 * LineHeight, Width - 30, LineHeight);

            foreach (Label label in new[] { labelProductName, labelFriendlyName, labelSerialNumber, labelAddress, labelVersion, labelStatus })
            {
                label.AutoEllipsis = true;
                label.Click += ToggleSelection;
            }

            checkBoxSelected.Click += ToggleSelection;
            Click += ToggleSelection;

            buttonConfigure.Text = MatroxCommon.GetResourceString("btnConfigureDevices");
            buttonConfigure.Visible = false;
            buttonConfigure.Click += ButtonConfigure_Click;
            buttonAbortRedo.Visible = false;
            buttonAbortRedo.Click += ButtonAbortRedo_Click;

            Controls.AddRange(new Control[] { checkBoxSelected, labelProductName, labelFriendlyName, labelSerialNumber, labelAddress, labelVersion, buttonConfigure, buttonAbortRedo, progressBar, labelStatus });
            ProgressIndicator = new ProgressIndicator(progressBar);

            ShowTexts();
            ShowSelection();
        }

        public string Identifier { get; private set; }

        public string FriendlyName { get; private set; }

        public MatroxSv2NetworkDevice Device { get; set; }

        /// <summary>
        /// The package matched to the device.
        /// </summary>
        public MatroxSv2FirmwareComponents.UpdatePackageContents FileContents { get; set; }

        public ProgressIndicator ProgressIndicator { get; private set; }

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                OnUiThread(ShowTexts);
            }
        }

        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                OnUiThread(ShowTexts);
            }
        }

        /// <summary>
        /// The model, from the package's model list.
        /// </summary>
        public new string ProductName
        {
            get { return productName; }
            set
            {
                productName = value;
                OnUiThread(ShowTexts);
            }
        }

        /// <summary>
        /// The latest progress report of the device ("identifier: text"; the text is shown).
        /// </summary>
        public string StatusText
        {
            set
            {
                statusText = value != null && value.StartsWith(Identifier + ColonSpace) ? value.Substring(Identifier.Length + ColonSpace.Length) : value;
                OnUiThread(ShowTexts);
            }
        }

        public UpdateStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                OnUiThread(ShowAbortRedoButton);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                lock (selectionLocker)
                {
                    if (value == isSelected)
                    {
                        return;
                    }

                    if (value)
                    {
                        bool locked = false;
                        try
                        {
                            locked = Device != null && Device.Lock();
                        }
                        catch (Exception)
                        {
                        }

                        isSelected = locked;

                        // A device that detection found to need the update is marked so once it
                        // is selected for it; the device list sorts on it.
                        if (locked && Device.RequiresUpdate && status == UpdateStatus.InProgress)
                        {
                            Status = UpdateStatus.RequiresUpdate;
                        }
                    }
                    else
                    {
                        isSelected = false;
                        try
                        {
                            Device?.Unlock();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                OnUiThread(ShowSelection);
            }
        }

        public bool PrerequisiteUpdate { get; set; }

        public bool UpdateError { get; set; }

        /// <summary>
        /// The highest percentage read from the device's update log so far.
        /// </summary>
        public int LogFilePercent { get; set; }

        /// <summary>
        /// The line of the device's update log from which the next reading starts.
        /// </summary>
        public int LogFileLine { get; set; }

        /// <summary>
        /// How many checks in a row found the device's updater stopped.
        /// </summary>
        public int UpdateCompleteCount { get; set; }

        /// <summary>
        /// Shows or hides the Configure button.
        /// </summary>
        public void EnableConfigureButton(bool enable)
        {
            OnUiThread(() => buttonConfigure.Visible = enable);
        }

        /// <summary>
        /// Abort while the device is being detected; once its detection has ended (error or
        /// completion), the button offers Retry.
        /// </summary>
        public void EnableAbortButton(bool enable)
        {
            abortEnabled = enable;
            OnUiThread(ShowAbortRedoButton);
        }

        /// <summary>
        /// Offers the Abort/Retry button (from the start: rows are made during a search) on a
        /// device not detected: still in progress, locked or unauthorized.
        /// </summary>
        public void EnableNonDetectedAbortRedoButton(bool enable)
        {
            abortRedoEnabled = enable;
            OnUiThread(ShowAbortRedoButton);
        }

        private void ToggleSelection(object sender, EventArgs e)
        {
            if (parentForm != null && parentForm.CanSelect())
            {
                // Locking and unlocking talk to the device, so they are kept off the window's thread.
                bool select = !isSelected;
                new Thread(() => IsSelected = select).Start();
            }
        }

        private void ButtonConfigure_Click(object sender, EventArgs e)
        {
            using (FormAdvanced formAdvanced = new FormAdvanced(Resources, Address, this, parentForm.updaterControlsAccounts))
            {
                formAdvanced.ShowDialog(parentForm);
            }
        }

        private void ButtonAbortRedo_Click(object sender, EventArgs e)
        {
            if (abortEnabled)
            {
                locatedDevice.cancelTokenSource?.Cancel();
                updateDelegate(-100, Identifier + ColonSpace + MatroxCommon.GetResourceString("DetectionAborted"));
            }
            else
            {
                locatedDevice.RedoDetection = true;
                locatedDevice.cancelTokenSource = new CancellationTokenSource();
                EnableAbortButton(true);
                Task.Run(() =>
                {
                    parentForm.DeviceLocated(locatedDevice, locatedDevice.ContactedByIpAddress);
                    locatedDevice.RedoDetection = false;
                });
            }
        }

        private void ShowTexts()
        {
            labelProductName.Text = string.IsNullOrWhiteSpace(productName) ? FriendlyName : productName;
            labelFriendlyName.Text = LabelName + " " + FriendlyName;
            labelSerialNumber.Text = LabelSerialNumber + " " + Identifier;
            labelAddress.Text = LabelAddress + " " + address;
            labelVersion.Text = LabelVersion + " " + version;
            labelStatus.Text = statusText;
        }

        private void ShowSelection()
        {
            checkBoxSelected.Checked = isSelected;
            BackColor = isSelected ? Color.FromArgb(220, 235, 252) : SystemColors.ControlLightLight;
        }

        private void ShowAbortRedoButton()
        {
            bool notDetected = status == UpdateStatus.InProgress || status == UpdateStatus.Locked || status == UpdateStatus.Unauthorized;
            buttonAbortRedo.Visible = abortRedoEnabled && notDetected && locatedDevice != null;
            buttonAbortRedo.Text = MatroxCommon.GetResourceString(abortEnabled ? "ButtonAbort" : "ButtonRedo");
        }

        /// <summary>
        /// Runs the change on the window's thread: at once when already there, else posted.
        /// </summary>
        private void OnUiThread(Action change)
        {
            if (InvokeRequired)
            {
                BeginInvoke(change);
            }
            else
            {
                change();
            }
        }
    }
}
