namespace Sv2Updater

{
    partial class AdvancedSettingsUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panelNetwork;
        private System.Windows.Forms.Panel panelProxy;
        private System.Windows.Forms.Label LabelProxyServer;
        private System.Windows.Forms.Label LabelProxyPassword;
        private System.Windows.Forms.TextBox TextBoxProxyUsername;
        private System.Windows.Forms.TextBox TextBoxProxyPassword;
        private System.Windows.Forms.Label LabelProxyPort;
        private System.Windows.Forms.Label LabelProxyUsername;
        private System.Windows.Forms.TextBox TextBoxProxyServer;
        private System.Windows.Forms.TextBox TextBoxProxyPort;
        private System.Windows.Forms.Label labelNetwork;
        private System.Windows.Forms.CheckBox checkBoxProxy;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonOK;
        private System.Windows.Forms.Panel panelLightSettings;
        private System.Windows.Forms.Label LabelLightColors;
        private System.Windows.Forms.ComboBox ComboBoxRecordColor;
        private System.Windows.Forms.Label LabelErrorState;
        private System.Windows.Forms.Label LabelPausedState;
        private System.Windows.Forms.Label LabelRecordingState;
        private System.Windows.Forms.ComboBox ComboBoxFaultedColor;
        private System.Windows.Forms.ComboBox ComboBoxPausedColor;
        private System.Windows.Forms.ComboBox ComboBoxBrightness;
        private System.Windows.Forms.Label LabelBrightness;
        private System.Windows.Forms.Panel panelAudioSettings;
        private System.Windows.Forms.Label labelMicVolumeGain;
        private System.Windows.Forms.Label labeldBMicrophoneVolume;
        private System.Windows.Forms.NumericUpDown numericUpDownMicrophoneGain;
        private System.Windows.Forms.Label labelAudio;
        private System.Windows.Forms.TreeView treeViewMenu;
        private System.Windows.Forms.Panel panelSerialPortSettings;
        private System.Windows.Forms.CheckBox checkboxDisablePowerButton;
        private System.Windows.Forms.CheckBox checkBoxDeviceCommands;
        private System.Windows.Forms.CheckBox checkBoxNoManual;
        private System.Windows.Forms.Panel panelRS232;
        private System.Windows.Forms.TextBox textBoxTalmevelPassword;
        private System.Windows.Forms.TextBox textBoxTalmevelUsername;
        private System.Windows.Forms.Label labelTalmevelPassword;
        private System.Windows.Forms.Label labelTalmevelUsername;
        private System.Windows.Forms.ComboBox ComboBoxDataBits;
        private System.Windows.Forms.ComboBox ComboBoxBaudRate;
        private System.Windows.Forms.ComboBox ComboBoxParity;
        private System.Windows.Forms.ComboBox ComboBoxStopBits;
        private System.Windows.Forms.ComboBox ComboBoxHandShake;
        private System.Windows.Forms.Label LabelBaudRate;
        private System.Windows.Forms.Label LabelHandShake;
        private System.Windows.Forms.Label LabelParity;
        private System.Windows.Forms.Label LabelDataBits;
        private System.Windows.Forms.Label LabelStopBits;
        private System.Windows.Forms.Panel panelManualControl;
        private System.Windows.Forms.Label labelManualControl;
        private System.Windows.Forms.Label labelSerialPortSettings;
        private System.Windows.Forms.Panel panelTalmevelCredentials;
        private System.Windows.Forms.Label labelTalmevelCredentials;
        private System.Windows.Forms.Panel panelOthers;
        private System.Windows.Forms.Label labelOthers;
        private System.Windows.Forms.CheckBox checkBoxEnableCopyToUSB;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label labelHDMI1Volume;
        private System.Windows.Forms.NumericUpDown numericUpDownHDMI1Volume;
        private System.Windows.Forms.Label labeldBHDMI1Volume;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label labelHDMI2Volume;
        private System.Windows.Forms.NumericUpDown numericUpDownHDMI2Volume;
        private System.Windows.Forms.Label labeldBHDMI2Volume;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label labelHeadphoneVolume;
        private System.Windows.Forms.NumericUpDown numericUpDownHeadphoneVolume;
        private System.Windows.Forms.Label labeldBHeadphoneVolume;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labelAudioLineIn1Volume;
        private System.Windows.Forms.NumericUpDown numericUpDownAudioLineIn1Volume;
        private System.Windows.Forms.Label labeldBAudioLineIn1Volume;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label labelAudioLineIn2Volume;
        private System.Windows.Forms.NumericUpDown numericUpDownAudioLineIn2Volume;
        private System.Windows.Forms.Label labeldBAudioLineIn2Volume;
        private System.Windows.Forms.Panel panelStreamProxyOptions;
        private System.Windows.Forms.Label labelProxyStreamOptions;
        private System.Windows.Forms.NumericUpDown numericUpDownPSRTSPPort;
        private System.Windows.Forms.Label labelPSRTSPPort;
        private System.Windows.Forms.Label labelPSBasePort;
        private System.Windows.Forms.NumericUpDown numericUpDownPSBasePort;
        private System.Windows.Forms.Label labelPSScheme;
        private System.Windows.Forms.ComboBox comboBoxPSScheme;
        private System.Windows.Forms.CheckBox checkBoxPSDisableUploadsWhileStreaming;
        private System.Windows.Forms.CheckBox checkBoxPSEnableFreature;
        private System.Windows.Forms.BindingSource proxySchemeBindingSource;
        private System.Windows.Forms.Label labelProxyStreamWarning;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelNetwork = new System.Windows.Forms.Panel();
            this.panelProxy = new System.Windows.Forms.Panel();
            this.LabelProxyServer = new System.Windows.Forms.Label();
            this.LabelProxyPassword = new System.Windows.Forms.Label();
            this.TextBoxProxyUsername = new System.Windows.Forms.TextBox();
            this.TextBoxProxyPassword = new System.Windows.Forms.TextBox();
            this.LabelProxyPort = new System.Windows.Forms.Label();
            this.LabelProxyUsername = new System.Windows.Forms.Label();
            this.TextBoxProxyServer = new System.Windows.Forms.TextBox();
            this.TextBoxProxyPort = new System.Windows.Forms.TextBox();
            this.labelNetwork = new System.Windows.Forms.Label();
            this.checkBoxProxy = new System.Windows.Forms.CheckBox();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.panelLightSettings = new System.Windows.Forms.Panel();
            this.ComboBoxBrightness = new System.Windows.Forms.ComboBox();
            this.LabelBrightness = new System.Windows.Forms.Label();
            this.ComboBoxFaultedColor = new System.Windows.Forms.ComboBox();
            this.ComboBoxPausedColor = new System.Windows.Forms.ComboBox();
            this.ComboBoxRecordColor = new System.Windows.Forms.ComboBox();
            this.LabelErrorState = new System.Windows.Forms.Label();
            this.LabelPausedState = new System.Windows.Forms.Label();
            this.LabelRecordingState = new System.Windows.Forms.Label();
            this.LabelLightColors = new System.Windows.Forms.Label();
            this.panelAudioSettings = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.labelAudioLineIn2Volume = new System.Windows.Forms.Label();
            this.numericUpDownAudioLineIn2Volume = new System.Windows.Forms.NumericUpDown();
            this.labeldBAudioLineIn2Volume = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.labelHDMI1Volume = new System.Windows.Forms.Label();
            this.numericUpDownHDMI1Volume = new System.Windows.Forms.NumericUpDown();
            this.labeldBHDMI1Volume = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.labelHDMI2Volume = new System.Windows.Forms.Label();
            this.numericUpDownHDMI2Volume = new System.Windows.Forms.NumericUpDown();
            this.labeldBHDMI2Volume = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelHeadphoneVolume = new System.Windows.Forms.Label();
            this.numericUpDownHeadphoneVolume = new System.Windows.Forms.NumericUpDown();
            this.labeldBHeadphoneVolume = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelAudioLineIn1Volume = new System.Windows.Forms.Label();
            this.numericUpDownAudioLineIn1Volume = new System.Windows.Forms.NumericUpDown();
            this.labeldBAudioLineIn1Volume = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelMicVolumeGain = new System.Windows.Forms.Label();
            this.numericUpDownMicrophoneGain = new System.Windows.Forms.NumericUpDown();
            this.labeldBMicrophoneVolume = new System.Windows.Forms.Label();
            this.labelAudio = new System.Windows.Forms.Label();
            this.treeViewMenu = new System.Windows.Forms.TreeView();
            this.panelSerialPortSettings = new System.Windows.Forms.Panel();
            this.labelSerialPortSettings = new System.Windows.Forms.Label();
            this.panelRS232 = new System.Windows.Forms.Panel();
            this.ComboBoxDataBits = new System.Windows.Forms.ComboBox();
            this.ComboBoxBaudRate = new System.Windows.Forms.ComboBox();
            this.ComboBoxParity = new System.Windows.Forms.ComboBox();
            this.LabelStopBits = new System.Windows.Forms.Label();
            this.LabelDataBits = new System.Windows.Forms.Label();
            this.ComboBoxStopBits = new System.Windows.Forms.ComboBox();
            this.LabelParity = new System.Windows.Forms.Label();
            this.ComboBoxHandShake = new System.Windows.Forms.ComboBox();
            this.LabelHandShake = new System.Windows.Forms.Label();
            this.LabelBaudRate = new System.Windows.Forms.Label();
            this.checkBoxDeviceCommands = new System.Windows.Forms.CheckBox();
            this.textBoxTalmevelPassword = new System.Windows.Forms.TextBox();
            this.textBoxTalmevelUsername = new System.Windows.Forms.TextBox();
            this.labelTalmevelPassword = new System.Windows.Forms.Label();
            this.labelTalmevelUsername = new System.Windows.Forms.Label();
            this.checkboxDisablePowerButton = new System.Windows.Forms.CheckBox();
            this.checkBoxNoManual = new System.Windows.Forms.CheckBox();
            this.panelManualControl = new System.Windows.Forms.Panel();
            this.labelManualControl = new System.Windows.Forms.Label();
            this.panelTalmevelCredentials = new System.Windows.Forms.Panel();
            this.labelTalmevelCredentials = new System.Windows.Forms.Label();
            this.panelOthers = new System.Windows.Forms.Panel();
            this.labelOthers = new System.Windows.Forms.Label();
            this.checkBoxEnableCopyToUSB = new System.Windows.Forms.CheckBox();
            this.panelStreamProxyOptions = new System.Windows.Forms.Panel();
            this.numericUpDownPSRTSPPort = new System.Windows.Forms.NumericUpDown();
            this.labelPSRTSPPort = new System.Windows.Forms.Label();
            this.labelPSBasePort = new System.Windows.Forms.Label();
            this.numericUpDownPSBasePort = new System.Windows.Forms.NumericUpDown();
            this.labelPSScheme = new System.Windows.Forms.Label();
            this.comboBoxPSScheme = new System.Windows.Forms.ComboBox();
            this.checkBoxPSDisableUploadsWhileStreaming = new System.Windows.Forms.CheckBox();
            this.checkBoxPSEnableFreature = new System.Windows.Forms.CheckBox();
            this.labelProxyStreamOptions = new System.Windows.Forms.Label();
            this.proxySchemeBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelProxyStreamWarning = new System.Windows.Forms.Label();
            this.panelNetwork.SuspendLayout();
            this.panelProxy.SuspendLayout();
            this.panelLightSettings.SuspendLayout();
            this.panelAudioSettings.SuspendLayout();
            this.panel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAudioLineIn2Volume)).BeginInit();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHDMI1Volume)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHDMI2Volume)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeadphoneVolume)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAudioLineIn1Volume)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMicrophoneGain)).BeginInit();
            this.panelSerialPortSettings.SuspendLayout();
            this.panelRS232.SuspendLayout();
            this.panelManualControl.SuspendLayout();
            this.panelTalmevelCredentials.SuspendLayout();
            this.panelOthers.SuspendLayout();
            this.panelStreamProxyOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPSRTSPPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPSBasePort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.proxySchemeBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // panelNetwork
            // 
            this.panelNetwork.Controls.Add(this.panelProxy);
            this.panelNetwork.Controls.Add(this.labelNetwork);
            this.panelNetwork.Controls.Add(this.checkBoxProxy);
            this.panelNetwork.Location = new System.Drawing.Point(200, 12);
            this.panelNetwork.Name = "panelNetwork";
            this.panelNetwork.Size = new System.Drawing.Size(432, 216);
            this.panelNetwork.TabIndex = 13;
            // 
            // panelProxy
            // 
            this.panelProxy.Controls.Add(this.LabelProxyServer);
            this.panelProxy.Controls.Add(this.LabelProxyPassword);
            this.panelProxy.Controls.Add(this.TextBoxProxyUsername);
            this.panelProxy.Controls.Add(this.TextBoxProxyPassword);
            this.panelProxy.Controls.Add(this.LabelProxyPort);
            this.panelProxy.Controls.Add(this.LabelProxyUsername);
            this.panelProxy.Controls.Add(this.TextBoxProxyServer);
            this.panelProxy.Controls.Add(this.TextBoxProxyPort);
            this.panelProxy.Location = new System.Drawing.Point(6, 61);
            this.panelProxy.Name = "panelProxy";
            this.panelProxy.Size = new System.Drawing.Size(404, 138);
            this.panelProxy.TabIndex = 9;
            // 
            // LabelProxyServer
            // 
            this.LabelProxyServer.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelProxyServer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelProxyServer.Location = new System.Drawing.Point(10, 10);
            this.LabelProxyServer.Name = "LabelProxyServer";
            this.LabelProxyServer.Size = new System.Drawing.Size(63, 13);
            this.LabelProxyServer.TabIndex = 0;
            this.LabelProxyServer.Text = "Server:";
            this.LabelProxyServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelProxyPassword
            // 
            this.LabelProxyPassword.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelProxyPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelProxyPassword.Location = new System.Drawing.Point(10, 115);
            this.LabelProxyPassword.Name = "LabelProxyPassword";
            this.LabelProxyPassword.Size = new System.Drawing.Size(63, 13);
            this.LabelProxyPassword.TabIndex = 8;
            this.LabelProxyPassword.Text = "Password:";
            this.LabelProxyPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxProxyUsername
            // 
            this.TextBoxProxyUsername.Location = new System.Drawing.Point(79, 80);
            this.TextBoxProxyUsername.Name = "TextBoxProxyUsername";
            this.TextBoxProxyUsername.Size = new System.Drawing.Size(314, 20);
            this.TextBoxProxyUsername.TabIndex = 4;
            // 
            // TextBoxProxyPassword
            // 
            this.TextBoxProxyPassword.Location = new System.Drawing.Point(79, 115);
            this.TextBoxProxyPassword.Name = "TextBoxProxyPassword";
            this.TextBoxProxyPassword.PasswordChar = '*';
            this.TextBoxProxyPassword.Size = new System.Drawing.Size(314, 20);
            this.TextBoxProxyPassword.TabIndex = 5;
            // 
            // LabelProxyPort
            // 
            this.LabelProxyPort.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelProxyPort.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelProxyPort.Location = new System.Drawing.Point(31, 48);
            this.LabelProxyPort.Name = "LabelProxyPort";
            this.LabelProxyPort.Size = new System.Drawing.Size(42, 13);
            this.LabelProxyPort.TabIndex = 2;
            this.LabelProxyPort.Text = "Port:";
            this.LabelProxyPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelProxyUsername
            // 
            this.LabelProxyUsername.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelProxyUsername.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelProxyUsername.Location = new System.Drawing.Point(7, 80);
            this.LabelProxyUsername.Name = "LabelProxyUsername";
            this.LabelProxyUsername.Size = new System.Drawing.Size(66, 13);
            this.LabelProxyUsername.TabIndex = 4;
            this.LabelProxyUsername.Text = "User name:";
            this.LabelProxyUsername.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxProxyServer
            // 
            this.TextBoxProxyServer.Location = new System.Drawing.Point(79, 10);
            this.TextBoxProxyServer.Name = "TextBoxProxyServer";
            this.TextBoxProxyServer.Size = new System.Drawing.Size(314, 20);
            this.TextBoxProxyServer.TabIndex = 2;
            // 
            // TextBoxProxyPort
            // 
            this.TextBoxProxyPort.Location = new System.Drawing.Point(79, 48);
            this.TextBoxProxyPort.Name = "TextBoxProxyPort";
            this.TextBoxProxyPort.Size = new System.Drawing.Size(314, 20);
            this.TextBoxProxyPort.TabIndex = 3;
            // 
            // labelNetwork
            // 
            this.labelNetwork.AutoSize = true;
            this.labelNetwork.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelNetwork.Location = new System.Drawing.Point(1, 1);
            this.labelNetwork.Name = "labelNetwork";
            this.labelNetwork.Size = new System.Drawing.Size(146, 25);
            this.labelNetwork.TabIndex = 1;
            this.labelNetwork.Text = "Network settings";
            // 
            // checkBoxProxy
            // 
            this.checkBoxProxy.AutoSize = true;
            this.checkBoxProxy.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.checkBoxProxy.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.checkBoxProxy.Location = new System.Drawing.Point(9, 36);
            this.checkBoxProxy.Name = "checkBoxProxy";
            this.checkBoxProxy.Size = new System.Drawing.Size(102, 24);
            this.checkBoxProxy.TabIndex = 1;
            this.checkBoxProxy.Text = "Set a proxy";
            this.checkBoxProxy.UseVisualStyleBackColor = true;
            this.checkBoxProxy.CheckedChanged += new System.EventHandler(this.CheckBoxProxy_CheckedChanged);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.ButtonCancel.Location = new System.Drawing.Point(1027, 689);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 30);
            this.ButtonCancel.TabIndex = 12;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = false;
            // 
            // ButtonOK
            // 
            this.ButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonOK.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ButtonOK.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.ButtonOK.Location = new System.Drawing.Point(946, 689);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(75, 30);
            this.ButtonOK.TabIndex = 11;
            this.ButtonOK.Text = "Apply";
            this.ButtonOK.UseVisualStyleBackColor = false;
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // panelLightSettings
            // 
            this.panelLightSettings.Controls.Add(this.ComboBoxBrightness);
            this.panelLightSettings.Controls.Add(this.LabelBrightness);
            this.panelLightSettings.Controls.Add(this.ComboBoxFaultedColor);
            this.panelLightSettings.Controls.Add(this.ComboBoxPausedColor);
            this.panelLightSettings.Controls.Add(this.ComboBoxRecordColor);
            this.panelLightSettings.Controls.Add(this.LabelErrorState);
            this.panelLightSettings.Controls.Add(this.LabelPausedState);
            this.panelLightSettings.Controls.Add(this.LabelRecordingState);
            this.panelLightSettings.Controls.Add(this.LabelLightColors);
            this.panelLightSettings.Location = new System.Drawing.Point(200, 234);
            this.panelLightSettings.Name = "panelLightSettings";
            this.panelLightSettings.Size = new System.Drawing.Size(432, 192);
            this.panelLightSettings.TabIndex = 17;
            // 
            // ComboBoxBrightness
            // 
            this.ComboBoxBrightness.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxBrightness.FormattingEnabled = true;
            this.ComboBoxBrightness.Items.AddRange(new object[] {
            "Bright",
            "Neutral",
            "Dark"});
            this.ComboBoxBrightness.Location = new System.Drawing.Point(80, 155);
            this.ComboBoxBrightness.Name = "ComboBoxBrightness";
            this.ComboBoxBrightness.Size = new System.Drawing.Size(316, 21);
            this.ComboBoxBrightness.TabIndex = 9;
            // 
            // LabelBrightness
            // 
            this.LabelBrightness.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelBrightness.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelBrightness.Location = new System.Drawing.Point(7, 158);
            this.LabelBrightness.Name = "LabelBrightness";
            this.LabelBrightness.Size = new System.Drawing.Size(72, 13);
            this.LabelBrightness.TabIndex = 8;
            this.LabelBrightness.Text = "Brightness:";
            this.LabelBrightness.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ComboBoxFaultedColor
            // 
            this.ComboBoxFaultedColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxFaultedColor.FormattingEnabled = true;
            this.ComboBoxFaultedColor.Items.AddRange(new object[] {
            "Green",
            "Yellow",
            "Red",
            "Blue"});
            this.ComboBoxFaultedColor.Location = new System.Drawing.Point(80, 110);
            this.ComboBoxFaultedColor.Name = "ComboBoxFaultedColor";
            this.ComboBoxFaultedColor.Size = new System.Drawing.Size(316, 21);
            this.ComboBoxFaultedColor.TabIndex = 8;
            // 
            // ComboBoxPausedColor
            // 
            this.ComboBoxPausedColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxPausedColor.FormattingEnabled = true;
            this.ComboBoxPausedColor.Items.AddRange(new object[] {
            "Green",
            "Yellow",
            "Red",
            "Blue"});
            this.ComboBoxPausedColor.Location = new System.Drawing.Point(80, 75);
            this.ComboBoxPausedColor.Name = "ComboBoxPausedColor";
            this.ComboBoxPausedColor.Size = new System.Drawing.Size(316, 21);
            this.ComboBoxPausedColor.TabIndex = 7;
            // 
            // ComboBoxRecordColor
            // 
            this.ComboBoxRecordColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxRecordColor.FormattingEnabled = true;
            this.ComboBoxRecordColor.Location = new System.Drawing.Point(80, 42);
            this.ComboBoxRecordColor.Name = "ComboBoxRecordColor";
            this.ComboBoxRecordColor.Size = new System.Drawing.Size(316, 21);
            this.ComboBoxRecordColor.TabIndex = 6;
            // 
            // LabelErrorState
            // 
            this.LabelErrorState.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelErrorState.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelErrorState.Location = new System.Drawing.Point(15, 113);
            this.LabelErrorState.Name = "LabelErrorState";
            this.LabelErrorState.Size = new System.Drawing.Size(64, 13);
            this.LabelErrorState.TabIndex = 4;
            this.LabelErrorState.Text = "Faulted:";
            this.LabelErrorState.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelPausedState
            // 
            this.LabelPausedState.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelPausedState.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelPausedState.Location = new System.Drawing.Point(15, 78);
            this.LabelPausedState.Name = "LabelPausedState";
            this.LabelPausedState.Size = new System.Drawing.Size(64, 13);
            this.LabelPausedState.TabIndex = 3;
            this.LabelPausedState.Text = "Paused:";
            this.LabelPausedState.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelRecordingState
            // 
            this.LabelRecordingState.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.LabelRecordingState.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.LabelRecordingState.Location = new System.Drawing.Point(12, 42);
            this.LabelRecordingState.Name = "LabelRecordingState";
            this.LabelRecordingState.Size = new System.Drawing.Size(67, 21);
            this.LabelRecordingState.TabIndex = 0;
            this.LabelRecordingState.Text = "Recording:";
            this.LabelRecordingState.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelLightColors
            // 
            this.LabelLightColors.AutoSize = true;
            this.LabelLightColors.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.LabelLightColors.Location = new System.Drawing.Point(1, 1);
            this.LabelLightColors.Name = "LabelLightColors";
            this.LabelLightColors.Size = new System.Drawing.Size(264, 25);
            this.LabelLightColors.TabIndex = 2;
            this.LabelLightColors.Text = "Color settings for indicator light";
            // 
            // panelAudioSettings
            // 
            this.panelAudioSettings.Controls.Add(this.panel6);
            this.panelAudioSettings.Controls.Add(this.panel5);
            this.panelAudioSettings.Controls.Add(this.panel4);
            this.panelAudioSettings.Controls.Add(this.panel3);
            this.panelAudioSettings.Controls.Add(this.panel2);
            this.panelAudioSettings.Controls.Add(this.panel1);
            this.panelAudioSettings.Controls.Add(this.labelAudio);
            this.panelAudioSettings.Location = new System.Drawing.Point(200, 508);
            this.panelAudioSettings.Name = "panelAudioSettings";
            this.panelAudioSettings.Size = new System.Drawing.Size(432, 200);
            this.panelAudioSettings.TabIndex = 18;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.labelAudioLineIn2Volume);
            this.panel6.Controls.Add(this.numericUpDownAudioLineIn2Volume);
            this.panel6.Controls.Add(this.labeldBAudioLineIn2Volume);
            this.panel6.Location = new System.Drawing.Point(6, 111);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(283, 26);
            this.panel6.TabIndex = 29;
            // 
            // labelAudioLineIn2Volume
            // 
            this.labelAudioLineIn2Volume.Location = new System.Drawing.Point(9, 3);
            this.labelAudioLineIn2Volume.Name = "labelAudioLineIn2Volume";
            this.labelAudioLineIn2Volume.Size = new System.Drawing.Size(118, 18);
            this.labelAudioLineIn2Volume.TabIndex = 12;
            this.labelAudioLineIn2Volume.Text = "Audio Line In 2 volume:";
            this.labelAudioLineIn2Volume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownAudioLineIn2Volume
            // 
            this.numericUpDownAudioLineIn2Volume.Location = new System.Drawing.Point(133, 3);
            this.numericUpDownAudioLineIn2Volume.Maximum = new decimal(new int[] {
            41,
            0,
            0,
            0});
            this.numericUpDownAudioLineIn2Volume.Minimum = new decimal(new int[] {
            74,
            0,
            0,
            -2147483648});
            this.numericUpDownAudioLineIn2Volume.Name = "numericUpDownAudioLineIn2Volume";
            this.numericUpDownAudioLineIn2Volume.Size = new System.Drawing.Size(55, 20);
            this.numericUpDownAudioLineIn2Volume.TabIndex = 14;
            // 
            // labeldBAudioLineIn2Volume
            // 
            this.labeldBAudioLineIn2Volume.AutoSize = true;
            this.labeldBAudioLineIn2Volume.Location = new System.Drawing.Point(196, 5);
            this.labeldBAudioLineIn2Volume.Name = "labeldBAudioLineIn2Volume";
            this.labeldBAudioLineIn2Volume.Size = new System.Drawing.Size(20, 13);
            this.labeldBAudioLineIn2Volume.TabIndex = 5;
            this.labeldBAudioLineIn2Volume.Text = "dB";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.labelHDMI1Volume);
            this.panel5.Controls.Add(this.numericUpDownHDMI1Volume);
            this.panel5.Controls.Add(this.labeldBHDMI1Volume);
            this.panel5.Location = new System.Drawing.Point(6, 30);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(283, 26);
            this.panel5.TabIndex = 28;
            // 
            // labelHDMI1Volume
            // 
            this.labelHDMI1Volume.Location = new System.Drawing.Point(9, 3);
            this.labelHDMI1Volume.Name = "labelHDMI1Volume";
            this.labelHDMI1Volume.Size = new System.Drawing.Size(118, 18);
            this.labelHDMI1Volume.TabIndex = 12;
            this.labelHDMI1Volume.Text = "HDMI 1 volume:";
            this.labelHDMI1Volume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownHDMI1Volume
            // 
            this.numericUpDownHDMI1Volume.Location = new System.Drawing.Point(133, 3);
            this.numericUpDownHDMI1Volume.Maximum = new decimal(new int[] {
            41,
            0,
            0,
            0});
            this.numericUpDownHDMI1Volume.Minimum = new decimal(new int[] {
            74,
            0,
            0,
            -2147483648});
            this.numericUpDownHDMI1Volume.Name = "numericUpDownHDMI1Volume";
            this.numericUpDownHDMI1Volume.Size = new System.Drawing.Size(55, 20);
            this.numericUpDownHDMI1Volume.TabIndex = 11;
            // 
            // labeldBHDMI1Volume
            // 
            this.labeldBHDMI1Volume.AutoSize = true;
            this.labeldBHDMI1Volume.Location = new System.Drawing.Point(196, 5);
            this.labeldBHDMI1Volume.Name = "labeldBHDMI1Volume";
            this.labeldBHDMI1Volume.Size = new System.Drawing.Size(20, 13);
            this.labeldBHDMI1Volume.TabIndex = 5;
            this.labeldBHDMI1Volume.Text = "dB";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.labelHDMI2Volume);
            this.panel4.Controls.Add(this.numericUpDownHDMI2Volume);
            this.panel4.Controls.Add(this.labeldBHDMI2Volume);
            this.panel4.Location = new System.Drawing.Point(6, 57);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(283, 26);
            this.panel4.TabIndex = 27;
            // 
            // labelHDMI2Volume
            // 
            this.labelHDMI2Volume.Location = new System.Drawing.Point(9, 3);
            this.labelHDMI2Volume.Name = "labelHDMI2Volume";
            this.labelHDMI2Volume.Size = new System.Drawing.Size(118, 18);
            this.labelHDMI2Volume.TabIndex = 12;
            this.labelHDMI2Volume.Text = "HDMI 2 volume:";
            this.labelHDMI2Volume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownHDMI2Volume
            // 
            this.numericUpDownHDMI2Volume.Location = new System.Drawing.Point(133, 3);
            this.numericUpDownHDMI2Volume.Maximum = new decimal(new int[] {
            41,
            0,
            0,
            0});
            this.numericUpDownHDMI2Volume.Minimum = new decimal(new int[] {
            74,
            0,
            0,
            -2147483648});
            this.numericUpDownHDMI2Volume.Name = "numericUpDownHDMI2Volume";
            this.numericUpDownHDMI2Volume.Size = new System.Drawing.Size(55, 20);
            this.numericUpDownHDMI2Volume.TabIndex = 12;
            // 
            // labeldBHDMI2Volume
            // 
            this.labeldBHDMI2Volume.AutoSize = true;
            this.labeldBHDMI2Volume.Location = new System.Drawing.Point(196, 5);
            this.labeldBHDMI2Volume.Name = "labeldBHDMI2Volume";
            this.labeldBHDMI2Volume.Size = new System.Drawing.Size(20, 13);
            this.labeldBHDMI2Volume.TabIndex = 5;
            this.labeldBHDMI2Volume.Text = "dB";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.labelHeadphoneVolume);
            this.panel3.Controls.Add(this.numericUpDownHeadphoneVolume);
            this.panel3.Controls.Add(this.labeldBHeadphoneVolume);
            this.panel3.Location = new System.Drawing.Point(6, 138);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(283, 26);
            this.panel3.TabIndex = 26;
            // 
            // labelHeadphoneVolume
            // 
            this.labelHeadphoneVolume.Location = new System.Drawing.Point(9, 3);
            this.labelHeadphoneVolume.Name = "labelHeadphoneVolume";
            this.labelHeadphoneVolume.Size = new System.Drawing.Size(118, 18);
            this.labelHeadphoneVolume.TabIndex = 12;
            this.labelHeadphoneVolume.Text = "Headphone volume:";
            this.labelHeadphoneVolume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownHeadphoneVolume
            // 
            this.numericUpDownHeadphoneVolume.Location = new System.Drawing.Point(133, 3);
            this.numericUpDownHeadphoneVolume.Maximum = new decimal(new int[] {
            41,
            0,
            0,
            0});
            this.numericUpDownHeadphoneVolume.Minimum = new decimal(new int[] {
            74,
            0,
            0,
            -2147483648});
            this.numericUpDownHeadphoneVolume.Name = "numericUpDownHeadphoneVolume";
            this.numericUpDownHeadphoneVolume.Size = new System.Drawing.Size(55, 20);
            this.numericUpDownHeadphoneVolume.TabIndex = 15;
            // 
            // labeldBHeadphoneVolume
            // 
            this.labeldBHeadphoneVolume.AutoSize = true;
            this.labeldBHeadphoneVolume.Location = new System.Drawing.Point(196, 5);
            this.labeldBHeadphoneVolume.Name = "labeldBHeadphoneVolume";
            this.labeldBHeadphoneVolume.Size = new System.Drawing.Size(20, 13);
            this.labeldBHeadphoneVolume.TabIndex = 5;
            this.labeldBHeadphoneVolume.Text = "dB";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.labelAudioLineIn1Volume);
            this.panel2.Controls.Add(this.numericUpDownAudioLineIn1Volume);
            this.panel2.Controls.Add(this.labeldBAudioLineIn1Volume);
            this.panel2.Location = new System.Drawing.Point(6, 84);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(283, 26);
            this.panel2.TabIndex = 25;
            // 
            // labelAudioLineIn1Volume
            // 
            this.labelAudioLineIn1Volume.Location = new System.Drawing.Point(9, 3);
            this.labelAudioLineIn1Volume.Name = "labelAudioLineIn1Volume";
            this.labelAudioLineIn1Volume.Size = new System.Drawing.Size(118, 18);
            this.labelAudioLineIn1Volume.TabIndex = 12;
            this.labelAudioLineIn1Volume.Text = "Audio Line In 1 volume:";
            this.labelAudioLineIn1Volume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownAudioLineIn1Volume
            // 
            this.numericUpDownAudioLineIn1Volume.Location = new System.Drawing.Point(133, 3);
            this.numericUpDownAudioLineIn1Volume.Maximum = new decimal(new int[] {
            41,
            0,
            0,
            0});
            this.numericUpDownAudioLineIn1Volume.Minimum = new decimal(new int[] {
            74,
            0,
            0,
            -2147483648});
            this.numericUpDownAudioLineIn1Volume.Name = "numericUpDownAudioLineIn1Volume";
            this.numericUpDownAudioLineIn1Volume.Size = new System.Drawing.Size(55, 20);
            this.numericUpDownAudioLineIn1Volume.TabIndex = 13;
            // 
            // labeldBAudioLineIn1Volume
            // 
            this.labeldBAudioLineIn1Volume.AutoSize = true;
            this.labeldBAudioLineIn1Volume.Location = new System.Drawing.Point(196, 5);
            this.labeldBAudioLineIn1Volume.Name = "labeldBAudioLineIn1Volume";
            this.labeldBAudioLineIn1Volume.Size = new System.Drawing.Size(20, 13);
            this.labeldBAudioLineIn1Volume.TabIndex = 5;
            this.labeldBAudioLineIn1Volume.Text = "dB";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelMicVolumeGain);
            this.panel1.Controls.Add(this.numericUpDownMicrophoneGain);
            this.panel1.Controls.Add(this.labeldBMicrophoneVolume);
            this.panel1.Location = new System.Drawing.Point(6, 165);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(283, 26);
            this.panel1.TabIndex = 24;
            // 
            // labelMicVolumeGain
            // 
            this.labelMicVolumeGain.Location = new System.Drawing.Point(9, 3);
            this.labelMicVolumeGain.Name = "labelMicVolumeGain";
            this.labelMicVolumeGain.Size = new System.Drawing.Size(118, 18);
            this.labelMicVolumeGain.TabIndex = 12;
            this.labelMicVolumeGain.Text = "Microphone volume:";
            this.labelMicVolumeGain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownMicrophoneGain
            // 
            this.numericUpDownMicrophoneGain.Location = new System.Drawing.Point(133, 3);
            this.numericUpDownMicrophoneGain.Maximum = new decimal(new int[] {
            41,
            0,
            0,
            0});
            this.numericUpDownMicrophoneGain.Minimum = new decimal(new int[] {
            74,
            0,
            0,
            -2147483648});
            this.numericUpDownMicrophoneGain.Name = "numericUpDownMicrophoneGain";
            this.numericUpDownMicrophoneGain.Size = new System.Drawing.Size(55, 20);
            this.numericUpDownMicrophoneGain.TabIndex = 16;
            // 
            // labeldBMicrophoneVolume
            // 
            this.labeldBMicrophoneVolume.AutoSize = true;
            this.labeldBMicrophoneVolume.Location = new System.Drawing.Point(196, 5);
            this.labeldBMicrophoneVolume.Name = "labeldBMicrophoneVolume";
            this.labeldBMicrophoneVolume.Size = new System.Drawing.Size(20, 13);
            this.labeldBMicrophoneVolume.TabIndex = 5;
            this.labeldBMicrophoneVolume.Text = "dB";
            // 
            // labelAudio
            // 
            this.labelAudio.AutoSize = true;
            this.labelAudio.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelAudio.Location = new System.Drawing.Point(1, 1);
            this.labelAudio.Name = "labelAudio";
            this.labelAudio.Size = new System.Drawing.Size(127, 25);
            this.labelAudio.TabIndex = 3;
            this.labelAudio.Text = "Audio settings";
            // 
            // treeViewMenu
            // 
            this.treeViewMenu.Location = new System.Drawing.Point(12, 12);
            this.treeViewMenu.Name = "treeViewMenu";
            this.treeViewMenu.Size = new System.Drawing.Size(175, 375);
            this.treeViewMenu.TabIndex = 19;
            this.treeViewMenu.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewMenu_NodeMouseClick);
            // 
            // panelSerialPortSettings
            // 
            this.panelSerialPortSettings.Controls.Add(this.labelSerialPortSettings);
            this.panelSerialPortSettings.Controls.Add(this.panelRS232);
            this.panelSerialPortSettings.Location = new System.Drawing.Point(647, 12);
            this.panelSerialPortSettings.Name = "panelSerialPortSettings";
            this.panelSerialPortSettings.Size = new System.Drawing.Size(433, 203);
            this.panelSerialPortSettings.TabIndex = 9;
            // 
            // labelSerialPortSettings
            // 
            this.labelSerialPortSettings.AutoSize = true;
            this.labelSerialPortSettings.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelSerialPortSettings.Location = new System.Drawing.Point(1, 1);
            this.labelSerialPortSettings.Name = "labelSerialPortSettings";
            this.labelSerialPortSettings.Size = new System.Drawing.Size(160, 25);
            this.labelSerialPortSettings.TabIndex = 7;
            this.labelSerialPortSettings.Text = "Serial port settings";
            // 
            // panelRS232
            // 
            this.panelRS232.Controls.Add(this.ComboBoxDataBits);
            this.panelRS232.Controls.Add(this.ComboBoxBaudRate);
            this.panelRS232.Controls.Add(this.ComboBoxParity);
            this.panelRS232.Controls.Add(this.LabelStopBits);
            this.panelRS232.Controls.Add(this.LabelDataBits);
            this.panelRS232.Controls.Add(this.ComboBoxStopBits);
            this.panelRS232.Controls.Add(this.LabelParity);
            this.panelRS232.Controls.Add(this.ComboBoxHandShake);
            this.panelRS232.Controls.Add(this.LabelHandShake);
            this.panelRS232.Controls.Add(this.LabelBaudRate);
            this.panelRS232.Location = new System.Drawing.Point(6, 36);
            this.panelRS232.Name = "panelRS232";
            this.panelRS232.Size = new System.Drawing.Size(259, 159);
            this.panelRS232.TabIndex = 6;
            // 
            // ComboBoxDataBits
            // 
            this.ComboBoxDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxDataBits.FormattingEnabled = true;
            this.ComboBoxDataBits.ItemHeight = 13;
            this.ComboBoxDataBits.Location = new System.Drawing.Point(86, 31);
            this.ComboBoxDataBits.Name = "ComboBoxDataBits";
            this.ComboBoxDataBits.Size = new System.Drawing.Size(157, 21);
            this.ComboBoxDataBits.TabIndex = 18;
            // 
            // ComboBoxBaudRate
            // 
            this.ComboBoxBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxBaudRate.FormattingEnabled = true;
            this.ComboBoxBaudRate.Location = new System.Drawing.Point(86, 1);
            this.ComboBoxBaudRate.Name = "ComboBoxBaudRate";
            this.ComboBoxBaudRate.Size = new System.Drawing.Size(157, 21);
            this.ComboBoxBaudRate.TabIndex = 17;
            // 
            // ComboBoxParity
            // 
            this.ComboBoxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxParity.FormattingEnabled = true;
            this.ComboBoxParity.Location = new System.Drawing.Point(86, 91);
            this.ComboBoxParity.Name = "ComboBoxParity";
            this.ComboBoxParity.Size = new System.Drawing.Size(157, 21);
            this.ComboBoxParity.TabIndex = 20;
            // 
            // LabelStopBits
            // 
            this.LabelStopBits.Location = new System.Drawing.Point(1, 61);
            this.LabelStopBits.Name = "LabelStopBits";
            this.LabelStopBits.Size = new System.Drawing.Size(79, 21);
            this.LabelStopBits.TabIndex = 7;
            this.LabelStopBits.Text = "Stop bits:";
            this.LabelStopBits.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // LabelDataBits
            // 
            this.LabelDataBits.Location = new System.Drawing.Point(1, 31);
            this.LabelDataBits.Name = "LabelDataBits";
            this.LabelDataBits.Size = new System.Drawing.Size(79, 21);
            this.LabelDataBits.TabIndex = 6;
            this.LabelDataBits.Text = "Data bits:";
            this.LabelDataBits.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ComboBoxStopBits
            // 
            this.ComboBoxStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxStopBits.FormattingEnabled = true;
            this.ComboBoxStopBits.Location = new System.Drawing.Point(86, 61);
            this.ComboBoxStopBits.Name = "ComboBoxStopBits";
            this.ComboBoxStopBits.Size = new System.Drawing.Size(157, 21);
            this.ComboBoxStopBits.TabIndex = 19;
            // 
            // LabelParity
            // 
            this.LabelParity.Location = new System.Drawing.Point(1, 91);
            this.LabelParity.Name = "LabelParity";
            this.LabelParity.Size = new System.Drawing.Size(79, 21);
            this.LabelParity.TabIndex = 8;
            this.LabelParity.Text = "Parity:";
            this.LabelParity.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ComboBoxHandShake
            // 
            this.ComboBoxHandShake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxHandShake.FormattingEnabled = true;
            this.ComboBoxHandShake.Location = new System.Drawing.Point(86, 121);
            this.ComboBoxHandShake.Name = "ComboBoxHandShake";
            this.ComboBoxHandShake.Size = new System.Drawing.Size(157, 21);
            this.ComboBoxHandShake.TabIndex = 21;
            // 
            // LabelHandShake
            // 
            this.LabelHandShake.Location = new System.Drawing.Point(1, 121);
            this.LabelHandShake.Name = "LabelHandShake";
            this.LabelHandShake.Size = new System.Drawing.Size(79, 21);
            this.LabelHandShake.TabIndex = 9;
            this.LabelHandShake.Text = "Handshake:";
            this.LabelHandShake.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // LabelBaudRate
            // 
            this.LabelBaudRate.Location = new System.Drawing.Point(1, 1);
            this.LabelBaudRate.Name = "LabelBaudRate";
            this.LabelBaudRate.Size = new System.Drawing.Size(79, 21);
            this.LabelBaudRate.TabIndex = 5;
            this.LabelBaudRate.Text = "Baud Rate:";
            this.LabelBaudRate.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // checkBoxDeviceCommands
            // 
            this.checkBoxDeviceCommands.AutoSize = true;
            this.checkBoxDeviceCommands.Location = new System.Drawing.Point(26, 87);
            this.checkBoxDeviceCommands.Name = "checkBoxDeviceCommands";
            this.checkBoxDeviceCommands.Size = new System.Drawing.Size(204, 17);
            this.checkBoxDeviceCommands.TabIndex = 26;
            this.checkBoxDeviceCommands.Text = "Enable alternate recording commands";
            this.checkBoxDeviceCommands.UseVisualStyleBackColor = true;
            this.checkBoxDeviceCommands.CheckedChanged += new System.EventHandler(this.CheckBoxRS232_CheckedChanged);
            // 
            // textBoxTalmevelPassword
            // 
            this.textBoxTalmevelPassword.Location = new System.Drawing.Point(80, 72);
            this.textBoxTalmevelPassword.Name = "textBoxTalmevelPassword";
            this.textBoxTalmevelPassword.PasswordChar = '*';
            this.textBoxTalmevelPassword.Size = new System.Drawing.Size(157, 20);
            this.textBoxTalmevelPassword.TabIndex = 23;
            // 
            // textBoxTalmevelUsername
            // 
            this.textBoxTalmevelUsername.Location = new System.Drawing.Point(80, 42);
            this.textBoxTalmevelUsername.Name = "textBoxTalmevelUsername";
            this.textBoxTalmevelUsername.Size = new System.Drawing.Size(157, 20);
            this.textBoxTalmevelUsername.TabIndex = 22;
            // 
            // labelTalmevelPassword
            // 
            this.labelTalmevelPassword.Location = new System.Drawing.Point(17, 72);
            this.labelTalmevelPassword.Name = "labelTalmevelPassword";
            this.labelTalmevelPassword.Size = new System.Drawing.Size(60, 14);
            this.labelTalmevelPassword.TabIndex = 1;
            this.labelTalmevelPassword.Text = "Password:";
            this.labelTalmevelPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelTalmevelUsername
            // 
            this.labelTalmevelUsername.Location = new System.Drawing.Point(14, 42);
            this.labelTalmevelUsername.Name = "labelTalmevelUsername";
            this.labelTalmevelUsername.Size = new System.Drawing.Size(63, 16);
            this.labelTalmevelUsername.TabIndex = 0;
            this.labelTalmevelUsername.Text = "Username:";
            this.labelTalmevelUsername.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // checkboxDisablePowerButton
            // 
            this.checkboxDisablePowerButton.AutoSize = true;
            this.checkboxDisablePowerButton.Location = new System.Drawing.Point(6, 41);
            this.checkboxDisablePowerButton.Name = "checkboxDisablePowerButton";
            this.checkboxDisablePowerButton.Size = new System.Drawing.Size(115, 17);
            this.checkboxDisablePowerButton.TabIndex = 24;
            this.checkboxDisablePowerButton.Text = "Lock power button";
            this.checkboxDisablePowerButton.UseVisualStyleBackColor = true;
            // 
            // checkBoxNoManual
            // 
            this.checkBoxNoManual.AutoSize = true;
            this.checkBoxNoManual.Location = new System.Drawing.Point(6, 64);
            this.checkBoxNoManual.Name = "checkBoxNoManual";
            this.checkBoxNoManual.Size = new System.Drawing.Size(235, 17);
            this.checkBoxNoManual.TabIndex = 25;
            this.checkBoxNoManual.Text = "Lock recording button (no manual recording)";
            this.checkBoxNoManual.UseVisualStyleBackColor = true;
            this.checkBoxNoManual.CheckedChanged += new System.EventHandler(this.checkBoxNoManual_CheckedChanged);
            // 
            // panelManualControl
            // 
            this.panelManualControl.Controls.Add(this.checkboxDisablePowerButton);
            this.panelManualControl.Controls.Add(this.checkBoxDeviceCommands);
            this.panelManualControl.Controls.Add(this.checkBoxNoManual);
            this.panelManualControl.Controls.Add(this.labelManualControl);
            this.panelManualControl.Location = new System.Drawing.Point(647, 334);
            this.panelManualControl.Name = "panelManualControl";
            this.panelManualControl.Size = new System.Drawing.Size(433, 117);
            this.panelManualControl.TabIndex = 21;
            // 
            // labelManualControl
            // 
            this.labelManualControl.AutoSize = true;
            this.labelManualControl.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelManualControl.Location = new System.Drawing.Point(1, 1);
            this.labelManualControl.Name = "labelManualControl";
            this.labelManualControl.Size = new System.Drawing.Size(197, 25);
            this.labelManualControl.TabIndex = 4;
            this.labelManualControl.Text = "Manual control options";
            // 
            // panelTalmevelCredentials
            // 
            this.panelTalmevelCredentials.Controls.Add(this.labelTalmevelCredentials);
            this.panelTalmevelCredentials.Controls.Add(this.textBoxTalmevelPassword);
            this.panelTalmevelCredentials.Controls.Add(this.labelTalmevelUsername);
            this.panelTalmevelCredentials.Controls.Add(this.textBoxTalmevelUsername);
            this.panelTalmevelCredentials.Controls.Add(this.labelTalmevelPassword);
            this.panelTalmevelCredentials.Location = new System.Drawing.Point(647, 221);
            this.panelTalmevelCredentials.Name = "panelTalmevelCredentials";
            this.panelTalmevelCredentials.Size = new System.Drawing.Size(432, 107);
            this.panelTalmevelCredentials.TabIndex = 22;
            // 
            // labelTalmevelCredentials
            // 
            this.labelTalmevelCredentials.AutoSize = true;
            this.labelTalmevelCredentials.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelTalmevelCredentials.Location = new System.Drawing.Point(1, 1);
            this.labelTalmevelCredentials.Name = "labelTalmevelCredentials";
            this.labelTalmevelCredentials.Size = new System.Drawing.Size(168, 25);
            this.labelTalmevelCredentials.TabIndex = 4;
            this.labelTalmevelCredentials.Text = "Talmevel credentials";
            // 
            // panelOthers
            // 
            this.panelOthers.Controls.Add(this.labelOthers);
            this.panelOthers.Controls.Add(this.checkBoxEnableCopyToUSB);
            this.panelOthers.Location = new System.Drawing.Point(200, 432);
            this.panelOthers.Name = "panelOthers";
            this.panelOthers.Size = new System.Drawing.Size(432, 70);
            this.panelOthers.TabIndex = 23;
            // 
            // labelOthers
            // 
            this.labelOthers.AutoSize = true;
            this.labelOthers.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelOthers.Location = new System.Drawing.Point(1, 1);
            this.labelOthers.Name = "labelOthers";
            this.labelOthers.Size = new System.Drawing.Size(160, 25);
            this.labelOthers.TabIndex = 6;
            this.labelOthers.Text = "Additional options";
            // 
            // checkBoxEnableCopyToUSB
            // 
            this.checkBoxEnableCopyToUSB.AutoSize = true;
            this.checkBoxEnableCopyToUSB.Location = new System.Drawing.Point(6, 41);
            this.checkBoxEnableCopyToUSB.Name = "checkBoxEnableCopyToUSB";
            this.checkBoxEnableCopyToUSB.Size = new System.Drawing.Size(191, 17);
            this.checkBoxEnableCopyToUSB.TabIndex = 10;
            this.checkBoxEnableCopyToUSB.Text = "Copy completed recordings to USB";
            this.checkBoxEnableCopyToUSB.UseVisualStyleBackColor = true;
            // 
            // panelStreamProxyOptions
            // 
            this.panelStreamProxyOptions.Controls.Add(this.labelProxyStreamWarning);
            this.panelStreamProxyOptions.Controls.Add(this.numericUpDownPSRTSPPort);
            this.panelStreamProxyOptions.Controls.Add(this.labelPSRTSPPort);
            this.panelStreamProxyOptions.Controls.Add(this.labelPSBasePort);
            this.panelStreamProxyOptions.Controls.Add(this.numericUpDownPSBasePort);
            this.panelStreamProxyOptions.Controls.Add(this.labelPSScheme);
            this.panelStreamProxyOptions.Controls.Add(this.comboBoxPSScheme);
            this.panelStreamProxyOptions.Controls.Add(this.checkBoxPSDisableUploadsWhileStreaming);
            this.panelStreamProxyOptions.Controls.Add(this.checkBoxPSEnableFreature);
            this.panelStreamProxyOptions.Controls.Add(this.labelProxyStreamOptions);
            this.panelStreamProxyOptions.Location = new System.Drawing.Point(647, 467);
            this.panelStreamProxyOptions.Name = "panelStreamProxyOptions";
            this.panelStreamProxyOptions.Size = new System.Drawing.Size(433, 216);
            this.panelStreamProxyOptions.TabIndex = 24;
            // 
            // numericUpDownPSRTSPPort
            // 
            this.numericUpDownPSRTSPPort.Location = new System.Drawing.Point(96, 185);
            this.numericUpDownPSRTSPPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownPSRTSPPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPSRTSPPort.Name = "numericUpDownPSRTSPPort";
            this.numericUpDownPSRTSPPort.Size = new System.Drawing.Size(106, 20);
            this.numericUpDownPSRTSPPort.TabIndex = 34;
            this.numericUpDownPSRTSPPort.Value = new decimal(new int[] {
            554,
            0,
            0,
            0});
            // 
            // labelPSRTSPPort
            // 
            this.labelPSRTSPPort.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelPSRTSPPort.Location = new System.Drawing.Point(26, 185);
            this.labelPSRTSPPort.Name = "labelPSRTSPPort";
            this.labelPSRTSPPort.Size = new System.Drawing.Size(64, 21);
            this.labelPSRTSPPort.TabIndex = 14;
            this.labelPSRTSPPort.Text = "RTSP Port:";
            this.labelPSRTSPPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelPSBasePort
            // 
            this.labelPSBasePort.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelPSBasePort.Location = new System.Drawing.Point(26, 157);
            this.labelPSBasePort.Name = "labelPSBasePort";
            this.labelPSBasePort.Size = new System.Drawing.Size(64, 21);
            this.labelPSBasePort.TabIndex = 13;
            this.labelPSBasePort.Text = "Base Port:";
            this.labelPSBasePort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownPSBasePort
            // 
            this.numericUpDownPSBasePort.Location = new System.Drawing.Point(96, 157);
            this.numericUpDownPSBasePort.Maximum = new decimal(new int[] {
            65526,
            0,
            0,
            0});
            this.numericUpDownPSBasePort.Name = "numericUpDownPSBasePort";
            this.numericUpDownPSBasePort.Size = new System.Drawing.Size(106, 20);
            this.numericUpDownPSBasePort.TabIndex = 33;
            this.numericUpDownPSBasePort.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownPSBasePort_Validating);
            // 
            // labelPSScheme
            // 
            this.labelPSScheme.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelPSScheme.Location = new System.Drawing.Point(26, 129);
            this.labelPSScheme.Name = "labelPSScheme";
            this.labelPSScheme.Size = new System.Drawing.Size(64, 21);
            this.labelPSScheme.TabIndex = 11;
            this.labelPSScheme.Text = "Scheme:";
            this.labelPSScheme.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxPSScheme
            // 
            this.comboBoxPSScheme.FormattingEnabled = true;
            this.comboBoxPSScheme.Location = new System.Drawing.Point(96, 129);
            this.comboBoxPSScheme.Name = "comboBoxPSScheme";
            this.comboBoxPSScheme.Size = new System.Drawing.Size(106, 21);
            this.comboBoxPSScheme.TabIndex = 32;
            this.comboBoxPSScheme.SelectedIndexChanged += new System.EventHandler(this.comboBoxPSScheme_SelectedIndexChanged);
            // 
            // checkBoxPSDisableUploadsWhileStreaming
            // 
            this.checkBoxPSDisableUploadsWhileStreaming.AutoSize = true;
            this.checkBoxPSDisableUploadsWhileStreaming.Location = new System.Drawing.Point(26, 106);
            this.checkBoxPSDisableUploadsWhileStreaming.Name = "checkBoxPSDisableUploadsWhileStreaming";
            this.checkBoxPSDisableUploadsWhileStreaming.Size = new System.Drawing.Size(181, 17);
            this.checkBoxPSDisableUploadsWhileStreaming.TabIndex = 31;
            this.checkBoxPSDisableUploadsWhileStreaming.Text = "Disable uploads during streaming";
            this.checkBoxPSDisableUploadsWhileStreaming.UseVisualStyleBackColor = true;
            // 
            // checkBoxPSEnableFreature
            // 
            this.checkBoxPSEnableFreature.AutoSize = true;
            this.checkBoxPSEnableFreature.Location = new System.Drawing.Point(6, 83);
            this.checkBoxPSEnableFreature.Name = "checkBoxPSEnableFreature";
            this.checkBoxPSEnableFreature.Size = new System.Drawing.Size(126, 17);
            this.checkBoxPSEnableFreature.TabIndex = 30;
            this.checkBoxPSEnableFreature.Text = "Enable proxy streams";
            this.checkBoxPSEnableFreature.UseVisualStyleBackColor = true;
            this.checkBoxPSEnableFreature.CheckedChanged += new System.EventHandler(this.checkBoxPSEnableFreature_CheckedChanged);
            // 
            // labelProxyStreamOptions
            // 
            this.labelProxyStreamOptions.AutoSize = true;
            this.labelProxyStreamOptions.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.labelProxyStreamOptions.Location = new System.Drawing.Point(1, 1);
            this.labelProxyStreamOptions.Name = "labelProxyStreamOptions";
            this.labelProxyStreamOptions.Size = new System.Drawing.Size(206, 25);
            this.labelProxyStreamOptions.TabIndex = 7;
            this.labelProxyStreamOptions.Text = "Proxy streaming options";
            // 
            // proxySchemeBindingSource
            // 
            this.proxySchemeBindingSource.DataSource = typeof(MelvaDex.Configure.ProxyStreamOptions.ProxyScheme);
            // 
            // labelProxyStreamWarning
            // 
            this.labelProxyStreamWarning.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelProxyStreamWarning.ForeColor = System.Drawing.Color.Red;
            this.labelProxyStreamWarning.Location = new System.Drawing.Point(4, 36);
            this.labelProxyStreamWarning.Name = "labelProxyStreamWarning";
            this.labelProxyStreamWarning.Size = new System.Drawing.Size(410, 35);
            this.labelProxyStreamWarning.TabIndex = 35;
            this.labelProxyStreamWarning.Text = "Before enabling proxy streams, make sure you have the necessary bandwidth for the " +
    "recording uploads and the proxy streaming to occur simultaneously.";
            // 
            // AdvancedSettingsUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(1114, 731);
            this.Controls.Add(this.panelStreamProxyOptions);
            this.Controls.Add(this.panelOthers);
            this.Controls.Add(this.panelTalmevelCredentials);
            this.Controls.Add(this.panelSerialPortSettings);
            this.Controls.Add(this.panelManualControl);
            this.Controls.Add(this.treeViewMenu);
            this.Controls.Add(this.panelAudioSettings);
            this.Controls.Add(this.panelLightSettings);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.panelNetwork);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedSettingsUI";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Settings";
            this.panelNetwork.ResumeLayout(false);
            this.panelNetwork.PerformLayout();
            this.panelProxy.ResumeLayout(false);
            this.panelProxy.PerformLayout();
            this.panelLightSettings.ResumeLayout(false);
            this.panelLightSettings.PerformLayout();
            this.panelAudioSettings.ResumeLayout(false);
            this.panelAudioSettings.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAudioLineIn2Volume)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHDMI1Volume)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHDMI2Volume)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeadphoneVolume)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAudioLineIn1Volume)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMicrophoneGain)).EndInit();
            this.panelSerialPortSettings.ResumeLayout(false);
            this.panelSerialPortSettings.PerformLayout();
            this.panelRS232.ResumeLayout(false);
            this.panelManualControl.ResumeLayout(false);
            this.panelManualControl.PerformLayout();
            this.panelTalmevelCredentials.ResumeLayout(false);
            this.panelTalmevelCredentials.PerformLayout();
            this.panelOthers.ResumeLayout(false);
            this.panelOthers.PerformLayout();
            this.panelStreamProxyOptions.ResumeLayout(false);
            this.panelStreamProxyOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPSRTSPPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPSBasePort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.proxySchemeBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
