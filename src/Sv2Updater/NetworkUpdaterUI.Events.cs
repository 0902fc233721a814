using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// Handlers of the designer's menu items, boxes and buttons.
    /// </summary>
    public partial class NetworkUpdaterUI : Form
    {
        /// <summary>
        /// Follows the Deploy locally box: checked, a device with the updater web service runs its
        /// update itself from the transferred package; unchecked, the update is driven from here.
        /// </summary>
        private volatile bool deployLocally = true;

        private void menuItemSortByName_Click(object sender, EventArgs e)
        {
            progressTracker.SortItems(ProgressTracker.SortByCriteria.Name);
        }

        private void menuItemSortBySerialNumber_Click(object sender, EventArgs e)
        {
            progressTracker.SortItems(ProgressTracker.SortByCriteria.SerialNumber);
        }

        private void menuItemSortByAddress_Click(object sender, EventArgs e)
        {
            progressTracker.SortItems(ProgressTracker.SortByCriteria.Address);
        }

        private void menuItemSortByRequiresUpdate_Click(object sender, EventArgs e)
        {
            progressTracker.SortItems(ProgressTracker.SortByCriteria.RequiresUpdate);
        }

        /// <summary>
        /// Deselects (so unlocks) every device, when selection is allowed (CanSelect).
        /// </summary>
        private void toolStripMenuItemDeselectAll_Click(object sender, EventArgs e)
        {
            if (CanSelect())
            {
                ReleaseAllDevices(true);
            }
        }

        private void CheckBoxSyncTime_CheckedChanged(object sender, EventArgs e)
        {
            SetUpdateParameter(UpdateParameters.SetCurrentDateTime, CheckBoxSyncTime.Checked);
        }

        private void CheckBoxResetConfiguration_CheckedChanged(object sender, EventArgs e)
        {
            SetUpdateParameter(UpdateParameters.ResetConfigurationSettings, CheckBoxResetConfiguration.Checked);
        }

        private void CheckBoxDeployLocally_CheckedChanged(object sender, EventArgs e)
        {
            deployLocally = CheckBoxDeployLocally.Checked;
        }

        private void SetUpdateParameter(UpdateParameters parameter, bool set)
        {
            updateParameters = set ? updateParameters | parameter : updateParameters & ~parameter;
        }

        /// <summary>
        /// Keeps the addresses dialog showing the addresses of the box.
        /// </summary>
        private void textBoxIPAddress_TextChanged(object sender, EventArgs e)
        {
            ipAddressesUI.Addresses = textBoxIPAddress.Text;
        }

        /// <summary>
        /// Opens the addresses dialog; its addresses replace those of the box when it is closed
        /// with OK.
        /// </summary>
        private void ButtonIP_Click(object sender, EventArgs e)
        {
            if (ipAddressesUI.ShowDialog(this) == DialogResult.OK)
            {
                textBoxIPAddress.Text = ipAddressesUI.Addresses;
            }
            else
            {
                ipAddressesUI.Addresses = textBoxIPAddress.Text;
            }
        }

        /// <summary>
        /// Wired to both radio buttons: the address box is usable in manual mode only; the choice
        /// is saved.
        /// </summary>
        private void radioAutomatic_CheckedChanged(object sender, EventArgs e)
        {
            PanelIP.Enabled = radioManual.Checked;
            SaveUserSettings(false, true);
        }

        private void radioManual_Click(object sender, EventArgs e)
        {
            textBoxIPAddress.Focus();
        }

        /// <summary>
        /// The log lies below the window's bottom edge: showing it makes the window taller by
        /// ExpandedHeight - CollapsedHeight while every control keeps its place (their bottom
        /// anchors are lifted meanwhile); hiding it does the reverse. The arrow is flipped.
        /// </summary>
        private void buttonShowHideLog_Click(object sender, EventArgs e)
        {
            showingLog = !showingLog;
            int heightChange = showingLog ? ExpandedHeight - CollapsedHeight : CollapsedHeight - ExpandedHeight;

            SuspendLayout();
            Control[] children = Controls.Cast<Control>().ToArray();
            AnchorStyles[] anchors = children.Select(control => control.Anchor).ToArray();
            foreach (Control control in children)
            {
                control.Anchor = (control.Anchor & ~AnchorStyles.Bottom) | AnchorStyles.Top;
            }

            Height += heightChange;

            for (int index = 0; index < children.Length; index++)
            {
                children[index].Anchor = anchors[index];
            }
            ResumeLayout();

            buttonShowHideLog.BackgroundImage.RotateFlip(RotateFlipType.RotateNoneFlipY);
            buttonShowHideLog.Invalidate();
        }

        /// <summary>
        /// Shows a message, titled like the window; a silent run shows none.
        /// </summary>
        private void ShowMessageBox(string text, MessageBoxIcon icon)
        {
            if (!silent)
            {
                MessageBox.Show(this, text, MatroxCommon.GetResourceString(NetworkUpdaterTitle), MessageBoxButtons.OK, icon);
            }
        }
    }
}
