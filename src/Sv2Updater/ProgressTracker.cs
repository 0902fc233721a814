/*
 * Keeps a list of per-device progress controls in step with a FlowLayoutPanel and with one overall
 * progress bar, each control keyed by an identifier string. Lookups, adds, clears and sorts go
 * through one static ReaderWriterLockSlim, so every ProgressTracker instance shares it; recursion
 * is allowed so locked methods can call each other. The setters find a control by identifier and
 * do nothing when none matches. UpdateItem decodes a signed percent value for one control, then
 * averages all controls into the main bar, which only moves up and stops at 99. Panel changes are
 * posted to the UI thread with BeginInvoke, except in Initialize and SortItems, which touch the
 * panel directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

using Matrox;
using static Matrox.MatroxSv2FirmwareComponents;
using DeviceLocater;

namespace Sv2Updater
{
    public class ProgressTracker
    {
        /// <summary>
        /// Orders used by SortItems; SerialNumber sorts by each control's Identifier, and any value
        /// not listed falls to the RequiresUpdate order.
        /// </summary>
        public enum SortByCriteria
        {
            Name,
            SerialNumber,
            Address,
            RequiresUpdate
        }

        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProgressIndicator mainProgressIndicator;
        private FlowLayoutPanel progressListContainer;
        /// <summary>
        /// Static, so it guards the list of every instance at once; recursion lets AddItem take the
        /// write lock while it already holds the upgradeable read lock.
        /// </summary>
        private static ReaderWriterLockSlim deviceProgressIndicatorControlListLocker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private List<DeviceProgressIndicatorControl> deviceProgressIndicatorControlList = new List<DeviceProgressIndicatorControl>();
        /// <summary>
        /// Set only when UpdateItem raises the main bar, so it mirrors the highest overall percent
        /// shown since the last Initialize.
        /// </summary>
        private int percentComplete;
        /// <summary>
        /// Handed to each new DeviceProgressIndicatorControl built in AddControlToContainer.
        /// </summary>
        private UpdateDelegate updateDelegate;
        /// <summary>
        /// Form whose thread runs the BeginInvoke calls that change button states.
        /// </summary>
        private Form parentForm;

        /// <summary>
        /// Initialize runs last, so the panel and list start empty and the main bar at 0.
        /// </summary>
        public ProgressTracker(ProgressBar mainProgressBar, FlowLayoutPanel container, UpdateDelegate updateDelegate, Form parentForm)
        {
            this.mainProgressIndicator = new ProgressIndicator(mainProgressBar);
            this.progressListContainer = container;
            this.updateDelegate = updateDelegate;
            this.parentForm = parentForm;

            Initialize();
        }

        private ProgressTracker()
        {
        }

        /// <summary>
        /// Resets the overall percent and main bar and empties both the panel and the list; the
        /// panel is cleared on the calling thread, unlike in Clear.
        /// </summary>
        public void Initialize()
        {
            this.percentComplete = 0;
            this.mainProgressIndicator.PercentComplete = 0;
            this.progressListContainer.Controls.Clear();
            deviceProgressIndicatorControlListLocker.EnterWriteLock();
            this.deviceProgressIndicatorControlList.Clear();
            deviceProgressIndicatorControlListLocker.ExitWriteLock();
        }

        /// <summary>
        /// True when FindItem finds a control with exactly this identifier.
        /// </summary>
        public bool FindItemByIdentifier(string identifier)
        {
            return (this.FindItem(identifier) != null);
        }

        /// <summary>
        /// Compares addresses by exact string match under the read lock; false for an empty list.
        /// </summary>
        public bool FindItemByAddress(string address)
        {
            bool returnValue = false;
            deviceProgressIndicatorControlListLocker.EnterReadLock();
            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
            {
                if (control.Address == address)
                {
                    returnValue = true;
                    break;
                }
            }
            deviceProgressIndicatorControlListLocker.ExitReadLock();

            return returnValue;
        }

        /// <summary>
        /// Returns the first control whose Address equals address, or null when none does.
        /// </summary>
        public DeviceProgressIndicatorControl GetItemByAddress(string address)
        {
            DeviceProgressIndicatorControl returnValue = null;
            deviceProgressIndicatorControlListLocker.EnterReadLock();
            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
            {
                if (control.Address == address)
                {
                    returnValue = control;
                    break;
                }
            }
            deviceProgressIndicatorControlListLocker.ExitReadLock();

            return returnValue;
        }

        /// <summary>
        /// Returns the IsSelected value read back from the control after setting it, or false when
        /// no control has this identifier.
        /// </summary>
        public bool SelectItem(string identifier, bool selected)
        {
            bool returnValue = false;
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.IsSelected = selected;
                returnValue = control.IsSelected;
            }

            return returnValue;
        }

        public void SetStatus(string identifier, DeviceProgressIndicatorControl.UpdateStatus status)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.Status = status;
            }
        }

        public void SetVersion(string identifier, string version)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.Version = version;
            }
        }

        /// <summary>
        /// The new address is copied down the chain from control to device, authenticator and
        /// updater client, stopping at the first link that is null, so all of them agree on where
        /// the device is.
        /// </summary>
        public void SetAddress(string identifier, string address)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.Address = address;

                if (control.Device != null)
                {
                    control.Device.NetworkAddress = address;

                    if (control.Device.Authenticator != null)
                    {
                        control.Device.Authenticator.Address = address;

                        if (control.Device.Authenticator.UpdaterClient != null)
                        {
                            control.Device.Authenticator.UpdaterClient.Address = address;
                        }
                    }
                }
            }
        }

        public void SetName(string identifier, string name)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.ProductName = name;
            }
        }

        /// <summary>
        /// Only the enable call is posted to parentForm's thread; the lookup runs on the caller's
        /// thread under the read lock.
        /// </summary>
        public void SetConfigureButtonVisibility(string identifier, bool visible)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);
            if (control != null)
            {
                parentForm.BeginInvoke((MethodInvoker)delegate ()
                {
                    control.EnableConfigureButton(visible);
                });
            }
        }

        /// <summary>
        /// Besides storing the package, copies its original and OEM product information into the
        /// device's firmware record, so the control needs a Device set before this is called.
        /// </summary>
        public void SetFile(string identifier, UpdatePackageContents fileContents)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.FileContents = fileContents;
                control.Device.Firmware.ProductInformation.OriginalProductInformation = fileContents.OriginalProductInformation;
                control.Device.Firmware.ProductInformation.OemProductInformation = fileContents.OemProductInformation;
            }
        }

        public void SetDevice(string identifier, MatroxSv2NetworkDevice device)
        {
            DeviceProgressIndicatorControl control = this.FindItem(identifier);

            if (control != null)
            {
                control.Device = device;
            }
        }

        /// <summary>
        /// Returns false without adding when any existing control has the same identifier or a
        /// device equal to device; the upgradeable read lock stays held until the add is done, so
        /// no other thread can slip in an equal entry between the check and the add.
        /// </summary>
        public bool AddItem(string identifier, string friendlyName, MatroxSv2NetworkDevice device, Device locatedDevice)
        {
            bool returnValue = true;

            deviceProgressIndicatorControlListLocker.EnterUpgradeableReadLock();
            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
            {
                if (control.Identifier == identifier || control.Device.Equals(device))
                {
                    returnValue = false;
                    break;
                }
            }

            if (returnValue)
            {
                this.AddControlToContainer(identifier, friendlyName, device, locatedDevice);
            }
            deviceProgressIndicatorControlListLocker.ExitUpgradeableReadLock();
            return returnValue;
        }

        public void RemoveItem(string identifier)
        {
        }

        /// <summary>
        /// Clears the list under the write lock and posts the panel's clear to the UI thread with
        /// BeginInvoke, so the lock is never held while waiting for that thread.
        /// </summary>
        public void Clear()
        {
            deviceProgressIndicatorControlListLocker.EnterWriteLock();
            this.deviceProgressIndicatorControlList.Clear();
            try
            {
                progressListContainer.BeginInvoke((MethodInvoker)delegate ()
                {
                    this.progressListContainer.Controls.Clear();
                });
            }
            catch (Exception ee)
            {
                log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType).Debug("Invoking Clear threw an exception:", ee);
            }
            deviceProgressIndicatorControlListLocker.ExitWriteLock();
        }

        public void SortItems(SortByCriteria criteria)
        {
            // The write lock covers the whole sort, which reads the list and, by update need,
            // removes controls from it.
            deviceProgressIndicatorControlListLocker.EnterWriteLock();
            // With zero or one control nothing is reordered and the panel is left as it is.
            if (this.deviceProgressIndicatorControlList.Count > 1)
            {
                List<DeviceProgressIndicatorControl> sortedControlList = new List<DeviceProgressIndicatorControl>();

                switch (criteria)
                {
                    // Groups controls by product name in first-seen order, not alphabetically:
                    // names A, B, A give A, A, B, keeping the list order within each group.
                    case SortByCriteria.Name:
                        {
                            List<string> controlTypes = new List<string>();
                            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
                            {
                                if (!controlTypes.Contains(control.ProductName))
                                {
                                    controlTypes.Add(control.ProductName);
                                }
                            }

                            foreach (string controlType in controlTypes)
                            {
                                foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
                                {
                                    if (control.ProductName == controlType)
                                    {
                                        sortedControlList.Add(control);
                                    }
                                }
                            }
                        }
                        break;

                    case SortByCriteria.Address:
                    case SortByCriteria.SerialNumber:
                        {
                            List<string> sortableValues = new List<string>();

                            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
                            {
                                if (criteria == SortByCriteria.Address)
                                {
                                    sortableValues.Add(control.Address);
                                }
                                else
                                {
                                    sortableValues.Add(control.Identifier);
                                }
                            }

                            sortableValues.Sort();
                            foreach (string value in sortableValues)
                            {
                                // Takes the first control that matches each value and is not
                                // placed yet, so controls sharing an address or identifier each
                                // get their own place.
                                foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
                                {
                                    bool match = false;
                                    if (criteria == SortByCriteria.Address)
                                    {
                                        if (control.Address == value)
                                        {
                                            match = true;
                                        }
                                    }
                                    else
                                    {
                                        if (control.Identifier == value)
                                        {
                                            match = true;
                                        }
                                    }

                                    if (match && !sortedControlList.Contains(control))
                                    {
                                        sortedControlList.Add(control);
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    // Status groups come in the order RequiresUpdate, Updating, Unauthorized, then
                    // everything else in list order; each group is gathered by walking backward,
                    // so within a group the order is reversed, e.g. a, b, c all needing updates
                    // become c, b, a.
                    case SortByCriteria.RequiresUpdate:
                    default:  // Default to this sorting
                        {
                            for (int i = this.deviceProgressIndicatorControlList.Count - 1; i >= 0; i--)
                            {
                                DeviceProgressIndicatorControl control = this.deviceProgressIndicatorControlList[i];
                                if (control.Status == DeviceProgressIndicatorControl.UpdateStatus.RequiresUpdate)
                                {
                                    sortedControlList.Add(control);
                                    this.deviceProgressIndicatorControlList.RemoveAt(i);
                                }
                            }

                            // With one control left, skipping the later group passes does not
                            // change the result, because the final loop appends it last either
                            // way.
                            if (this.deviceProgressIndicatorControlList.Count > 1)
                            {
                                for (int i = this.deviceProgressIndicatorControlList.Count - 1; i >= 0; i--)
                                {
                                    DeviceProgressIndicatorControl control = this.deviceProgressIndicatorControlList[i];
                                    if (control.Status == DeviceProgressIndicatorControl.UpdateStatus.Updating)
                                    {
                                        sortedControlList.Add(control);
                                        this.deviceProgressIndicatorControlList.RemoveAt(i);
                                    }
                                }
                            }

                            if (this.deviceProgressIndicatorControlList.Count > 1)
                            {
                                for (int i = this.deviceProgressIndicatorControlList.Count - 1; i >= 0; i--)
                                {
                                    DeviceProgressIndicatorControl control = this.deviceProgressIndicatorControlList[i];
                                    if (control.Status == DeviceProgressIndicatorControl.UpdateStatus.Unauthorized)
                                    {
                                        sortedControlList.Add(control);
                                        this.deviceProgressIndicatorControlList.RemoveAt(i);
                                    }
                                }
                            }

                            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
                            {
                                sortedControlList.Add(control);
                            }
                        }
                        break;
                }

                // The panel is cleared and refilled directly on the calling thread, so this needs
                // to run on the thread that owns the panel.
                this.progressListContainer.Controls.Clear();
                this.deviceProgressIndicatorControlList.Clear();
                foreach (DeviceProgressIndicatorControl control in sortedControlList)
                {
                    this.deviceProgressIndicatorControlList.Add(control);
                    this.progressListContainer.Controls.Add(control);
                }
            }
            deviceProgressIndicatorControlListLocker.ExitWriteLock();
        }

        /// <summary>
        /// Passes an empty identifier, so normally no control is touched and only the overall
        /// average is recomputed.
        /// </summary>
        public void Update()
        {
            this.UpdateItem(string.Empty, 0, string.Empty);
        }

        /// <summary>
        /// currentPercentComplete is encoded: -1 leaves the control's bar alone; below -100 means a
        /// value of -100 minus the input; from -100 to -2 means its absolute value; 100 finishes
        /// unless the control is a prerequisite update; other values are scaled by ten for
        /// prerequisite updates. The overall figure is then the sum over all controls divided by
        /// their count.
        /// </summary>
        public void UpdateItem(string identifier, int currentPercentComplete, string statusText)
        {
            try
            {
                // An empty list leaves the main bar untouched, which also keeps the division below
                // from dividing by zero.
                if (this.deviceProgressIndicatorControlList.Count > 0)
                {
                    int controlCount = 0;
                    int percentComplete = 0;

                    DeviceProgressIndicatorControl controlToTouch = null;

                    deviceProgressIndicatorControlListLocker.EnterReadLock();
                    // Every control but the one being updated adds its current percent here; the
                    // updated control's new value is added later.
                    foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
                    {
                        if (control.Identifier == identifier)
                        {
                            controlToTouch = control;
                        }
                        else
                        {
                            percentComplete += control.ProgressIndicator.PercentComplete;
                        }
                    }
                    controlCount = this.deviceProgressIndicatorControlList.Count;
                    deviceProgressIndicatorControlListLocker.ExitReadLock();

                    if (controlToTouch != null)
                    {
                        // Runs outside the lock and blocks the calling thread with no time limit
                        // until the control's indicator exists.
                        while (controlToTouch.ProgressIndicator == null)
                        {
                            Thread.Sleep(100); // Wait 100 milliseconds for the ProgressIndicator is to come alive before continuing
                        }

                        // Default bar color for normal progress; each branch below may replace it.
                        Color foreColor = Color.FromArgb(193, 163, 0);
                        if (currentPercentComplete != -1)
                        {
                            // Example: -150 becomes -100 - (-150) = 50, drawn in grey with the
                            // abort button disabled.
                            if (currentPercentComplete < -100)
                            {
                                foreColor = Color.FromArgb(85, 85, 85);
                                currentPercentComplete = -100 - currentPercentComplete;
                                this.parentForm.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    controlToTouch.EnableAbortButton(false);
                                });
                            }
                            else if (currentPercentComplete < 0)
                            {
                                foreColor = Color.FromArgb(255, 104, 0);
                                currentPercentComplete = Math.Abs(currentPercentComplete);
                                this.parentForm.BeginInvoke((MethodInvoker)delegate ()
                                {
                                    controlToTouch.EnableAbortButton(false);
                                });
                            }
                            else if (currentPercentComplete == 100)
                            {
                                // A finished prerequisite update shows only 10 percent and keeps
                                // abort enabled.
                                if (controlToTouch.PrerequisiteUpdate)
                                {
                                    currentPercentComplete = 10;
                                }
                                else
                                {
                                    foreColor = Color.Green;
                                    this.parentForm.BeginInvoke((MethodInvoker)delegate ()
                                    {
                                        controlToTouch.EnableAbortButton(false);
                                    });
                                }
                            }
                            else
                            {
                                if (controlToTouch.PrerequisiteUpdate)
                                {
                                    // Integer division for prerequisite updates: 75 becomes 7.
                                    currentPercentComplete /= 10;
                                }
                            }

                            // With -1 this is skipped, so the touched control adds nothing to the
                            // sum though it still counts in the divisor.
                            percentComplete += currentPercentComplete;
                            controlToTouch.ProgressIndicator.PercentComplete = currentPercentComplete;
                            controlToTouch.ProgressIndicator.SetProgressBarColor(foreColor);
                        }

                        if (!string.IsNullOrWhiteSpace(statusText))
                        {
                            controlToTouch.StatusText = statusText;
                        }
                    }

                    // Example: three controls, two others at 40 and 20 and this one at 90, give
                    // (40 + 20 + 90) / 3 = 50.
                    percentComplete = percentComplete / controlCount;
                    // Held below 100 so the main bar never shows done from progress values alone.
                    if (percentComplete > 99)
                    {
                        percentComplete = 99;
                    }

                    // Only increases are applied, so the main bar never moves back while updating.
                    if (percentComplete > this.mainProgressIndicator.PercentComplete)
                    {
                        this.percentComplete = percentComplete;
                        this.mainProgressIndicator.PercentComplete = percentComplete;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the write lock even when it is already held, which works because of recursion. It
        /// posts the control's addition to the panel to the UI thread with BeginInvoke, so the
        /// locks are never held while waiting for that thread. If BeginInvoke fails, the control
        /// stays in the list but is not shown.
        /// </summary>
        private void AddControlToContainer(string identifier, string friendlyName, MatroxSv2NetworkDevice device, Device locatedDevice)
        {
            deviceProgressIndicatorControlListLocker.EnterWriteLock();
            DeviceProgressIndicatorControl newControl = new DeviceProgressIndicatorControl(identifier, friendlyName,
                false, this.updateDelegate, locatedDevice);
            newControl.Device = device;
            this.deviceProgressIndicatorControlList.Add(newControl);
            try
            {
                this.progressListContainer.BeginInvoke((MethodInvoker)delegate ()
                {
                    this.progressListContainer.Controls.Add(newControl);
                });
            }
            catch (Exception ee)
            {
                log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType).Debug("Invoking AddControlToContainer threw an exception:", ee);
            }
            deviceProgressIndicatorControlListLocker.ExitWriteLock();
        }

        /// <summary>
        /// Returns the first control whose Identifier matches exactly, or null; the read lock may
        /// be taken while this thread already holds the write or upgradeable lock, since recursion
        /// is allowed.
        /// </summary>
        public DeviceProgressIndicatorControl FindItem(string identifier)
        {
            DeviceProgressIndicatorControl returnValue = null;

            deviceProgressIndicatorControlListLocker.EnterReadLock();

            foreach (DeviceProgressIndicatorControl control in this.deviceProgressIndicatorControlList)
            {
                if (control.Identifier == identifier)
                {
                    returnValue = control;
                    break;
                }
            }

            deviceProgressIndicatorControlListLocker.ExitReadLock();

            return returnValue;
        }
    }
}
