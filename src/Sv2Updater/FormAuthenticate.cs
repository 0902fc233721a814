using System;
using System.Windows.Forms;
using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// The credentials dialog of an <see cref="Authenticator"/>: asks for the user name and password of a
    /// device, whether to use them for the other devices and whether to skip the remaining unknown devices.
    /// </summary>
    internal class FormAuthenticate : Form
    {
        internal Label labelMessage;
        internal RadioButton radioButtonLocalUser;
        internal RadioButton radioButtonDomainUser;
        internal Label labelUserName;
        internal TextBox textBoxUserName;
        internal Label labelPassword;
        internal TextBox textBoxPassword;
        internal CheckBox checkBoxSetAsDefault;
        internal CheckBox checkBoxSkipRemainingUnknown;
        internal Button buttonInformation;
        private Button buttonOK;
        private Button buttonCancel;

        /// <param name="includeUserName">Shows the choice between a local user and a domain user.</param>
        public FormAuthenticate(bool includeUserName)
        {
            InitializeComponent();

            Text = MatroxCommon.GetResourceString("NetworkUpdaterTitle");
            radioButtonLocalUser.Text = MatroxCommon.GetResourceString("LocalUser");
            radioButtonDomainUser.Text = MatroxCommon.GetResourceString("DomainUser");
            labelUserName.Text = MatroxCommon.GetResourceString("UserNameColon");
            labelPassword.Text = MatroxCommon.GetResourceString("PasswordColon");
            checkBoxSetAsDefault.Text = MatroxCommon.GetResourceString("UseCredentialsAsDefault");
            checkBoxSkipRemainingUnknown.Text = MatroxCommon.GetResourceString("CheckBoxSkipRemainingPassword");
            buttonOK.Text = MatroxCommon.GetResourceString("ButtonOK");
            buttonCancel.Text = MatroxCommon.GetResourceString("ButtonCancel");

            radioButtonLocalUser.Visible = includeUserName;
            radioButtonDomainUser.Visible = includeUserName;
        }

        /// <summary>
        /// Use the typed credentials for the other devices too.
        /// </summary>
        public bool SaveUserNamePassword
        {
            get { return checkBoxSetAsDefault.Checked; }
        }

        /// <summary>
        /// Ask no more for the devices whose credentials are not known.
        /// </summary>
        public bool SkipRemainingUnknown
        {
            get { return checkBoxSkipRemainingUnknown.Checked; }
        }

        /// <summary>
        /// Shows the dialog with an empty password over <paramref name="owner"/>; true when the user pressed OK.
        /// </summary>
        public bool GetUserNameAndPassword(IWin32Window owner = null)
        {
            textBoxPassword.Text = string.Empty;
            return ShowDialog(owner) == DialogResult.OK;
        }

        private void buttonInformation_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, MatroxCommon.GetResourceString("PasswordInformation"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.radioButtonLocalUser = new System.Windows.Forms.RadioButton();
            this.radioButtonDomainUser = new System.Windows.Forms.RadioButton();
            this.checkBoxSetAsDefault = new System.Windows.Forms.CheckBox();
            this.checkBoxSkipRemainingUnknown = new System.Windows.Forms.CheckBox();
            this.buttonInformation = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // labelMessage
            //
            this.labelMessage.Location = new System.Drawing.Point(12, 9);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(356, 30);
            //
            // labelUserName
            //
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new System.Drawing.Point(12, 48);
            this.labelUserName.Name = "labelUserName";
            //
            // textBoxUserName
            //
            this.textBoxUserName.Location = new System.Drawing.Point(130, 45);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(238, 20);
            this.textBoxUserName.TabIndex = 0;
            //
            // labelPassword
            //
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(12, 78);
            this.labelPassword.Name = "labelPassword";
            //
            // textBoxPassword
            //
            this.textBoxPassword.Location = new System.Drawing.Point(130, 75);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(238, 20);
            this.textBoxPassword.TabIndex = 1;
            this.textBoxPassword.UseSystemPasswordChar = true;
            //
            // radioButtonLocalUser
            //
            this.radioButtonLocalUser.AutoSize = true;
            this.radioButtonLocalUser.Checked = true;
            this.radioButtonLocalUser.Location = new System.Drawing.Point(130, 103);
            this.radioButtonLocalUser.Name = "radioButtonLocalUser";
            this.radioButtonLocalUser.TabIndex = 2;
            this.radioButtonLocalUser.TabStop = true;
            //
            // radioButtonDomainUser
            //
            this.radioButtonDomainUser.AutoSize = true;
            this.radioButtonDomainUser.Location = new System.Drawing.Point(250, 103);
            this.radioButtonDomainUser.Name = "radioButtonDomainUser";
            this.radioButtonDomainUser.TabIndex = 3;
            //
            // checkBoxSetAsDefault
            //
            this.checkBoxSetAsDefault.AutoSize = true;
            this.checkBoxSetAsDefault.Location = new System.Drawing.Point(12, 150);
            this.checkBoxSetAsDefault.Name = "checkBoxSetAsDefault";
            this.checkBoxSetAsDefault.TabIndex = 4;
            //
            // checkBoxSkipRemainingUnknown
            //
            this.checkBoxSkipRemainingUnknown.AutoSize = true;
            this.checkBoxSkipRemainingUnknown.Location = new System.Drawing.Point(12, 175);
            this.checkBoxSkipRemainingUnknown.Name = "checkBoxSkipRemainingUnknown";
            this.checkBoxSkipRemainingUnknown.TabIndex = 5;
            //
            // buttonInformation: shown by the families that explain which password to give.
            //
            this.buttonInformation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonInformation.Enabled = false;
            this.buttonInformation.Location = new System.Drawing.Point(12, 250);
            this.buttonInformation.Name = "buttonInformation";
            this.buttonInformation.Size = new System.Drawing.Size(25, 23);
            this.buttonInformation.TabIndex = 8;
            this.buttonInformation.Text = "?";
            this.buttonInformation.Visible = false;
            this.buttonInformation.Click += new System.EventHandler(this.buttonInformation_Click);
            //
            // buttonOK
            //
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(212, 250);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(293, 250);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            //
            // FormAuthenticate
            //
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(380, 285);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.textBoxUserName);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.radioButtonLocalUser);
            this.Controls.Add(this.radioButtonDomainUser);
            this.Controls.Add(this.checkBoxSetAsDefault);
            this.Controls.Add(this.checkBoxSkipRemainingUnknown);
            this.Controls.Add(this.buttonInformation);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAuthenticate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
