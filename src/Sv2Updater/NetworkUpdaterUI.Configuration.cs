using System;
using System.Drawing;
using System.Windows.Forms;

using Matrox;
using MelvaDex.Configure;

namespace Sv2Updater
{
    public partial class NetworkUpdaterUI : Form
    {
        /// <summary>
        /// Shows the account-mode options (ConfigurationUI, whose Advanced button opens
        /// AdvancedSettingsUI). An applied configuration that differs from the one shown sets
        /// talmevelConfigurationChanged, which OnFormClosing reads.
        /// </summary>
        private void btnConfigureDevices_Click(object sender, EventArgs e)
        {
            TalmevelConfiguration shownConfiguration = configurationUI.CurrentConfiguration.Copy();

            if (configurationUI.ShowDialog(this) == DialogResult.OK && !shownConfiguration.Equals(configurationUI.CurrentConfiguration))
            {
                talmevelConfigurationChanged = true;
            }
        }

        /// <summary>
        /// Asks for the password of the TalmevelUser account in the credentials dialog and puts it
        /// in the password list in place of any earlier one; UpdateControls then enables the
        /// configuration step, and the detection step that FinishLoadingUI disabled is enabled.
        /// </summary>
        private void buttonSetDevicePassword_Click(object sender, EventArgs e)
        {
            AuthenticatorTalmevel authenticator = new AuthenticatorTalmevel(this, Resources, false);
            authenticator.SetUserNameFields(true);
            authenticator.authenticateForm.labelMessage.Text = labelSetDevicePassword.Text;

            if (authenticator.authenticateForm.GetUserNameAndPassword(this))
            {
                Authenticator.PasswordList.RemoveAll(p => p.Name == TalmevelUser);
                Authenticator.PasswordList.Add(new SecureNameValuePair(TalmevelUser, MatroxCommon.GetSecureString(authenticator.authenticateForm.textBoxPassword.Text)));
                panelDetection.Enabled = true;
                pictureStep1.Image = (Image)MatroxCommon.GetResourceObject("PictureStep2", null);
                UpdateControls();
            }

            authenticator.authenticateForm.Dispose();
        }
    }
}
