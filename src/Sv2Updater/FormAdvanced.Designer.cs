namespace Sv2Updater
{
    partial class FormAdvanced
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxPrimaryNetworkDevice = new System.Windows.Forms.GroupBox();
            this.buttonPrimaryCancel = new System.Windows.Forms.Button();
            this.labelPrimaryMacAddress = new System.Windows.Forms.Label();
            this.buttonPrimaryApply = new System.Windows.Forms.Button();
            this.radioButtonPrimaryStatic = new System.Windows.Forms.RadioButton();
            this.radioButtonPrimaryDHCP = new System.Windows.Forms.RadioButton();
            this.groupBoxPrimaryStatic = new System.Windows.Forms.GroupBox();
            this.pictureBoxPrimaryDnsError = new System.Windows.Forms.PictureBox();
            this.pictureBoxPrimaryGatewayError = new System.Windows.Forms.PictureBox();
            this.pictureBoxPrimarySubnetError = new System.Windows.Forms.PictureBox();
            this.pictureBoxPrimaryAddressError = new System.Windows.Forms.PictureBox();
            this.textBoxPrimaryDNS = new System.Windows.Forms.TextBox();
            this.labelPrimaryDNS = new System.Windows.Forms.Label();
            this.textBoxPrimaryGateway = new System.Windows.Forms.TextBox();
            this.labelPrimaryGateway = new System.Windows.Forms.Label();
            this.textBoxPrimarySubnet = new System.Windows.Forms.TextBox();
            this.labelPrimarySubnet = new System.Windows.Forms.Label();
            this.textBoxPrimaryAddress = new System.Windows.Forms.TextBox();
            this.labelPrimaryAddress = new System.Windows.Forms.Label();
            this.groupBoxSecondaryNetworkDevice = new System.Windows.Forms.GroupBox();
            this.labelSecondaryMacAddress = new System.Windows.Forms.Label();
            this.buttonSecondaryCancel = new System.Windows.Forms.Button();
            this.buttonSecondaryApply = new System.Windows.Forms.Button();
            this.radioButtonSecondaryStatic = new System.Windows.Forms.RadioButton();
            this.radioButtonSecondaryDHCP = new System.Windows.Forms.RadioButton();
            this.groupBoxSecondaryStatic = new System.Windows.Forms.GroupBox();
            this.pictureBoxSecondaryDnsError = new System.Windows.Forms.PictureBox();
            this.pictureBoxSecondaryGatewayError = new System.Windows.Forms.PictureBox();
            this.pictureBoxSecondarySubnetError = new System.Windows.Forms.PictureBox();
            this.pictureBoxSecondaryAddressError = new System.Windows.Forms.PictureBox();
            this.textBoxSecondaryDNS = new System.Windows.Forms.TextBox();
            this.labelSecondaryDNS = new System.Windows.Forms.Label();
            this.textBoxSecondaryGateway = new System.Windows.Forms.TextBox();
            this.labelSecondaryGateway = new System.Windows.Forms.Label();
            this.textBoxSecondarySubnet = new System.Windows.Forms.TextBox();
            this.labelSecondarySubnet = new System.Windows.Forms.Label();
            this.textBoxSecondaryAddress = new System.Windows.Forms.TextBox();
            this.labelSecondaryAddress = new System.Windows.Forms.Label();
            this.toolTipErrorMessages = new System.Windows.Forms.ToolTip(this.components);
            this.labelCertificateValue = new System.Windows.Forms.Label();
            this.labelCertificate = new System.Windows.Forms.Label();
            this.buttonFormatSSD = new System.Windows.Forms.Button();
            this.labelSubSysIdValue = new System.Windows.Forms.Label();
            this.labelSubSysID = new System.Windows.Forms.Label();
            this.labelXmlValue = new System.Windows.Forms.Label();
            this.labelPcbValue = new System.Windows.Forms.Label();
            this.labelXML = new System.Windows.Forms.Label();
            this.labelPCB = new System.Windows.Forms.Label();
            this.buttonGetLogs = new System.Windows.Forms.Button();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.TabPageGeneral = new System.Windows.Forms.TabPage();
            this.buttonEnableRemoteDebugging = new System.Windows.Forms.Button();
            this.buttonReboot = new System.Windows.Forms.Button();
            this.progressBarLogs = new System.Windows.Forms.ProgressBar();
            this.buttonEraseLogs = new System.Windows.Forms.Button();
            this.ButtonGetJournalUpload = new System.Windows.Forms.Button();
            this.LabelSerialNumValue = new System.Windows.Forms.Label();
            this.LabelDeviceSerialNumber = new System.Windows.Forms.Label();
            this.LabelNameValue = new System.Windows.Forms.Label();
            this.LabelDeviceName = new System.Windows.Forms.Label();
            this.LabelFirmwareValue = new System.Windows.Forms.Label();
            this.LabelFirmwareVersion = new System.Windows.Forms.Label();
            this.buttonCertificateInformation = new System.Windows.Forms.Button();
            this.TabPageLan = new System.Windows.Forms.TabPage();
            this.TabPageStatus = new System.Windows.Forms.TabPage();
            this.TabControlRecording = new System.Windows.Forms.TabControl();
            this.TabCurrentScheduleRecording = new System.Windows.Forms.TabPage();
            this.labelRecordingNameValue1 = new System.Windows.Forms.Label();
            this.labelRecordingStartValue1 = new System.Windows.Forms.Label();
            this.labelRecordingEndValue1 = new System.Windows.Forms.Label();
            this.labelRecordingBroadcastValue1 = new System.Windows.Forms.Label();
            this.labelRecordingName1 = new System.Windows.Forms.Label();
            this.labelRecordingStart1 = new System.Windows.Forms.Label();
            this.labelRecordingEnd1 = new System.Windows.Forms.Label();
            this.labelRecordingBroadcast1 = new System.Windows.Forms.Label();
            this.TabNextScheduleRecording = new System.Windows.Forms.TabPage();
            this.labelRecordingName2 = new System.Windows.Forms.Label();
            this.labelRecordingStart2 = new System.Windows.Forms.Label();
            this.labelRecordingEnd2 = new System.Windows.Forms.Label();
            this.labelRecordingBroadcast2 = new System.Windows.Forms.Label();
            this.labelRecordingNameValue2 = new System.Windows.Forms.Label();
            this.labelRecordingStartValue2 = new System.Windows.Forms.Label();
            this.labelRecordingEndValue2 = new System.Windows.Forms.Label();
            this.labelRecordingBroadcastValue2 = new System.Windows.Forms.Label();
            this.labelCurrentTimeValue = new System.Windows.Forms.Label();
            this.StatusBox = new System.Windows.Forms.GroupBox();
            this.labelCurrentUploadStatusValue = new System.Windows.Forms.Label();
            this.labelLastUploadStatusValue = new System.Windows.Forms.Label();
            this.LabelCurrentUploadStatus = new System.Windows.Forms.Label();
            this.LabelLastUploadStatus = new System.Windows.Forms.Label();
            this.labelWebConnectionValue = new System.Windows.Forms.Label();
            this.labelNtpValue = new System.Windows.Forms.Label();
            this.labelRecordingStateValue = new System.Windows.Forms.Label();
            this.labelTemperatureValue = new System.Windows.Forms.Label();
            this.labelSSDUsageValue = new System.Windows.Forms.Label();
            this.LabelWebConnection = new System.Windows.Forms.Label();
            this.LabelNtp = new System.Windows.Forms.Label();
            this.LabelRecordingState = new System.Windows.Forms.Label();
            this.LabelTemperature = new System.Windows.Forms.Label();
            this.LabelSSDUsage = new System.Windows.Forms.Label();
            this.LabelCurrentTime = new System.Windows.Forms.Label();
            this.TabPageSessions = new System.Windows.Forms.TabPage();
            this.PanelListSessions = new System.Windows.Forms.FlowLayoutPanel();
            this.LabelSessions = new System.Windows.Forms.Label();
            this.LabelSessionMessage = new System.Windows.Forms.Label();
            this.TabPageInputs = new System.Windows.Forms.TabPage();
            this.LabelPrimaryVideoValue = new System.Windows.Forms.Label();
            this.LabelPrimaryAudioValue = new System.Windows.Forms.Label();
            this.GroupBoxHDMIs = new System.Windows.Forms.GroupBox();
            this.PanelHDMI = new System.Windows.Forms.FlowLayoutPanel();
            this.GroupBoxAnalogAudio = new System.Windows.Forms.GroupBox();
            this.LabelMicIsConnected = new System.Windows.Forms.Label();
            this.LabelLineIn2IsConnected = new System.Windows.Forms.Label();
            this.LabelLineIn1IsConnected = new System.Windows.Forms.Label();
            this.LabelMic = new System.Windows.Forms.Label();
            this.LabelLineIn2 = new System.Windows.Forms.Label();
            this.LabelLineIn1 = new System.Windows.Forms.Label();
            this.LabelPrimaryVideo = new System.Windows.Forms.Label();
            this.LabelPrimaryAudio = new System.Windows.Forms.Label();
            this.TabPageOutput = new System.Windows.Forms.TabPage();
            this.DisplayPortBox = new System.Windows.Forms.GroupBox();
            this.LabelPreviewModeValue = new System.Windows.Forms.Label();
            this.LabelPreviewMode = new System.Windows.Forms.Label();
            this.LabelResolutionValue = new System.Windows.Forms.Label();
            this.LabelResolution = new System.Windows.Forms.Label();
            this.LabelFramesPerSecValue = new System.Windows.Forms.Label();
            this.LabelFramesPerSec = new System.Windows.Forms.Label();
            this.LabelIsActiveValue = new System.Windows.Forms.Label();
            this.LabelResolutionHeightValue = new System.Windows.Forms.Label();
            this.LabelResolutionWidthValue = new System.Windows.Forms.Label();
            this.LabelDisplayPortText = new System.Windows.Forms.Label();
            this.LabelResolutionHeight = new System.Windows.Forms.Label();
            this.LabelResolutionWidth = new System.Windows.Forms.Label();
            this.HeadphonesBox = new System.Windows.Forms.GroupBox();
            this.LabelHeadphonesLineOut = new System.Windows.Forms.Label();
            this.LabelIsConnectedValue = new System.Windows.Forms.Label();
            this.TabPageStreamProxy = new System.Windows.Forms.TabPage();
            this.GroupBoxProxyRtsp = new System.Windows.Forms.GroupBox();
            this.labelStream2Type = new System.Windows.Forms.Label();
            this.labelStream1Type = new System.Windows.Forms.Label();
            this.RtspPrimaryUri = new System.Windows.Forms.TextBox();
            this.RtspSecondaryUri = new System.Windows.Forms.TextBox();
            this.LabelProxyRtspPrimary = new System.Windows.Forms.Label();
            this.LabelProxyRtspSecondary = new System.Windows.Forms.Label();
            this.groupBoxPrimaryNetworkDevice.SuspendLayout();
            this.groupBoxPrimaryStatic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimaryDnsError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimaryGatewayError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimarySubnetError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimaryAddressError)).BeginInit();
            this.groupBoxSecondaryNetworkDevice.SuspendLayout();
            this.groupBoxSecondaryStatic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondaryDnsError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondaryGatewayError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondarySubnetError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondaryAddressError)).BeginInit();
            this.TabControl.SuspendLayout();
            this.TabPageGeneral.SuspendLayout();
            this.TabPageLan.SuspendLayout();
            this.TabPageStatus.SuspendLayout();
            this.TabControlRecording.SuspendLayout();
            this.TabCurrentScheduleRecording.SuspendLayout();
            this.TabNextScheduleRecording.SuspendLayout();
            this.StatusBox.SuspendLayout();
            this.TabPageSessions.SuspendLayout();
            this.PanelListSessions.SuspendLayout();
            this.TabPageInputs.SuspendLayout();
            this.GroupBoxHDMIs.SuspendLayout();
            this.GroupBoxAnalogAudio.SuspendLayout();
            this.TabPageOutput.SuspendLayout();
            this.DisplayPortBox.SuspendLayout();
            this.HeadphonesBox.SuspendLayout();
            this.TabPageStreamProxy.SuspendLayout();
            this.GroupBoxProxyRtsp.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxPrimaryNetworkDevice
            // 
            this.groupBoxPrimaryNetworkDevice.Controls.Add(this.buttonPrimaryCancel);
            this.groupBoxPrimaryNetworkDevice.Controls.Add(this.labelPrimaryMacAddress);
            this.groupBoxPrimaryNetworkDevice.Controls.Add(this.buttonPrimaryApply);
            this.groupBoxPrimaryNetworkDevice.Controls.Add(this.radioButtonPrimaryStatic);
            this.groupBoxPrimaryNetworkDevice.Controls.Add(this.radioButtonPrimaryDHCP);
            this.groupBoxPrimaryNetworkDevice.Controls.Add(this.groupBoxPrimaryStatic);
            this.groupBoxPrimaryNetworkDevice.Enabled = false;
            this.groupBoxPrimaryNetworkDevice.Location = new System.Drawing.Point(12, 6);
            this.groupBoxPrimaryNetworkDevice.Name = "groupBoxPrimaryNetworkDevice";
            this.groupBoxPrimaryNetworkDevice.Size = new System.Drawing.Size(338, 233);
            this.groupBoxPrimaryNetworkDevice.TabIndex = 0;
            this.groupBoxPrimaryNetworkDevice.TabStop = false;
            this.groupBoxPrimaryNetworkDevice.Text = "LAN1";
            this.groupBoxPrimaryNetworkDevice.Visible = false;
            // 
            // buttonPrimaryCancel
            // 
            this.buttonPrimaryCancel.Location = new System.Drawing.Point(187, 201);
            this.buttonPrimaryCancel.Name = "buttonPrimaryCancel";
            this.buttonPrimaryCancel.Size = new System.Drawing.Size(130, 25);
            this.buttonPrimaryCancel.TabIndex = 7;
            this.buttonPrimaryCancel.Text = "buttonPrimaryCancel";
            this.buttonPrimaryCancel.UseVisualStyleBackColor = true;
            this.buttonPrimaryCancel.Click += new System.EventHandler(this.buttonPrimaryCancel_Click);
            // 
            // labelPrimaryMacAddress
            // 
            this.labelPrimaryMacAddress.AutoSize = true;
            this.labelPrimaryMacAddress.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelPrimaryMacAddress.Location = new System.Drawing.Point(223, 0);
            this.labelPrimaryMacAddress.Name = "labelPrimaryMacAddress";
            this.labelPrimaryMacAddress.Size = new System.Drawing.Size(94, 13);
            this.labelPrimaryMacAddress.TabIndex = 7;
            this.labelPrimaryMacAddress.Text = "00:00:00:00:00:00";
            this.labelPrimaryMacAddress.Visible = false;
            // 
            // buttonPrimaryApply
            // 
            this.buttonPrimaryApply.Location = new System.Drawing.Point(19, 201);
            this.buttonPrimaryApply.Name = "buttonPrimaryApply";
            this.buttonPrimaryApply.Size = new System.Drawing.Size(130, 25);
            this.buttonPrimaryApply.TabIndex = 6;
            this.buttonPrimaryApply.Text = "buttonPrimaryApply";
            this.buttonPrimaryApply.UseVisualStyleBackColor = true;
            this.buttonPrimaryApply.Click += new System.EventHandler(this.buttonPrimaryApply_Click);
            // 
            // radioButtonPrimaryStatic
            // 
            this.radioButtonPrimaryStatic.AutoSize = true;
            this.radioButtonPrimaryStatic.Location = new System.Drawing.Point(28, 54);
            this.radioButtonPrimaryStatic.Name = "radioButtonPrimaryStatic";
            this.radioButtonPrimaryStatic.Size = new System.Drawing.Size(140, 17);
            this.radioButtonPrimaryStatic.TabIndex = 1;
            this.radioButtonPrimaryStatic.TabStop = true;
            this.radioButtonPrimaryStatic.Text = "radioButtonPrimaryStatic";
            this.radioButtonPrimaryStatic.UseVisualStyleBackColor = true;
            this.radioButtonPrimaryStatic.CheckedChanged += new System.EventHandler(this.radioButtonPrimaryStatic_CheckedChanged);
            // 
            // radioButtonPrimaryDHCP
            // 
            this.radioButtonPrimaryDHCP.AutoSize = true;
            this.radioButtonPrimaryDHCP.Location = new System.Drawing.Point(28, 29);
            this.radioButtonPrimaryDHCP.Name = "radioButtonPrimaryDHCP";
            this.radioButtonPrimaryDHCP.Size = new System.Drawing.Size(143, 17);
            this.radioButtonPrimaryDHCP.TabIndex = 0;
            this.radioButtonPrimaryDHCP.TabStop = true;
            this.radioButtonPrimaryDHCP.Text = "radioButtonPrimaryDHCP";
            this.radioButtonPrimaryDHCP.UseVisualStyleBackColor = true;
            this.radioButtonPrimaryDHCP.CheckedChanged += new System.EventHandler(this.radioButtonPrimaryDHCP_CheckedChanged);
            // 
            // groupBoxPrimaryStatic
            // 
            this.groupBoxPrimaryStatic.Controls.Add(this.pictureBoxPrimaryDnsError);
            this.groupBoxPrimaryStatic.Controls.Add(this.pictureBoxPrimaryGatewayError);
            this.groupBoxPrimaryStatic.Controls.Add(this.pictureBoxPrimarySubnetError);
            this.groupBoxPrimaryStatic.Controls.Add(this.pictureBoxPrimaryAddressError);
            this.groupBoxPrimaryStatic.Controls.Add(this.textBoxPrimaryDNS);
            this.groupBoxPrimaryStatic.Controls.Add(this.labelPrimaryDNS);
            this.groupBoxPrimaryStatic.Controls.Add(this.textBoxPrimaryGateway);
            this.groupBoxPrimaryStatic.Controls.Add(this.labelPrimaryGateway);
            this.groupBoxPrimaryStatic.Controls.Add(this.textBoxPrimarySubnet);
            this.groupBoxPrimaryStatic.Controls.Add(this.labelPrimarySubnet);
            this.groupBoxPrimaryStatic.Controls.Add(this.textBoxPrimaryAddress);
            this.groupBoxPrimaryStatic.Controls.Add(this.labelPrimaryAddress);
            this.groupBoxPrimaryStatic.Location = new System.Drawing.Point(19, 55);
            this.groupBoxPrimaryStatic.Name = "groupBoxPrimaryStatic";
            this.groupBoxPrimaryStatic.Size = new System.Drawing.Size(298, 139);
            this.groupBoxPrimaryStatic.TabIndex = 2;
            this.groupBoxPrimaryStatic.TabStop = false;
            // 
            // pictureBoxPrimaryDnsError
            // 
            this.pictureBoxPrimaryDnsError.ErrorImage = null;
            this.pictureBoxPrimaryDnsError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxPrimaryDnsError.Location = new System.Drawing.Point(144, 106);
            this.pictureBoxPrimaryDnsError.Name = "pictureBoxPrimaryDnsError";
            this.pictureBoxPrimaryDnsError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxPrimaryDnsError.TabIndex = 11;
            this.pictureBoxPrimaryDnsError.TabStop = false;
            this.pictureBoxPrimaryDnsError.Visible = false;
            // 
            // pictureBoxPrimaryGatewayError
            // 
            this.pictureBoxPrimaryGatewayError.ErrorImage = null;
            this.pictureBoxPrimaryGatewayError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxPrimaryGatewayError.Location = new System.Drawing.Point(144, 81);
            this.pictureBoxPrimaryGatewayError.Name = "pictureBoxPrimaryGatewayError";
            this.pictureBoxPrimaryGatewayError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxPrimaryGatewayError.TabIndex = 10;
            this.pictureBoxPrimaryGatewayError.TabStop = false;
            this.pictureBoxPrimaryGatewayError.Visible = false;
            // 
            // pictureBoxPrimarySubnetError
            // 
            this.pictureBoxPrimarySubnetError.ErrorImage = null;
            this.pictureBoxPrimarySubnetError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxPrimarySubnetError.Location = new System.Drawing.Point(144, 55);
            this.pictureBoxPrimarySubnetError.Name = "pictureBoxPrimarySubnetError";
            this.pictureBoxPrimarySubnetError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxPrimarySubnetError.TabIndex = 9;
            this.pictureBoxPrimarySubnetError.TabStop = false;
            this.pictureBoxPrimarySubnetError.Visible = false;
            // 
            // pictureBoxPrimaryAddressError
            // 
            this.pictureBoxPrimaryAddressError.ErrorImage = null;
            this.pictureBoxPrimaryAddressError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxPrimaryAddressError.Location = new System.Drawing.Point(145, 29);
            this.pictureBoxPrimaryAddressError.Name = "pictureBoxPrimaryAddressError";
            this.pictureBoxPrimaryAddressError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxPrimaryAddressError.TabIndex = 8;
            this.pictureBoxPrimaryAddressError.TabStop = false;
            this.pictureBoxPrimaryAddressError.Visible = false;
            // 
            // textBoxPrimaryDNS
            // 
            this.textBoxPrimaryDNS.Location = new System.Drawing.Point(161, 105);
            this.textBoxPrimaryDNS.Name = "textBoxPrimaryDNS";
            this.textBoxPrimaryDNS.Size = new System.Drawing.Size(124, 20);
            this.textBoxPrimaryDNS.TabIndex = 5;
            this.textBoxPrimaryDNS.TextChanged += new System.EventHandler(this.textBoxPrimaryDNS_TextChanged);
            // 
            // labelPrimaryDNS
            // 
            this.labelPrimaryDNS.AutoSize = true;
            this.labelPrimaryDNS.Location = new System.Drawing.Point(9, 108);
            this.labelPrimaryDNS.Name = "labelPrimaryDNS";
            this.labelPrimaryDNS.Size = new System.Drawing.Size(86, 13);
            this.labelPrimaryDNS.TabIndex = 6;
            this.labelPrimaryDNS.Text = "labelPrimaryDNS";
            // 
            // textBoxPrimaryGateway
            // 
            this.textBoxPrimaryGateway.Location = new System.Drawing.Point(161, 79);
            this.textBoxPrimaryGateway.Name = "textBoxPrimaryGateway";
            this.textBoxPrimaryGateway.Size = new System.Drawing.Size(124, 20);
            this.textBoxPrimaryGateway.TabIndex = 4;
            this.textBoxPrimaryGateway.TextChanged += new System.EventHandler(this.textBoxPrimaryGateway_TextChanged);
            // 
            // labelPrimaryGateway
            // 
            this.labelPrimaryGateway.AutoSize = true;
            this.labelPrimaryGateway.Location = new System.Drawing.Point(9, 82);
            this.labelPrimaryGateway.Name = "labelPrimaryGateway";
            this.labelPrimaryGateway.Size = new System.Drawing.Size(105, 13);
            this.labelPrimaryGateway.TabIndex = 4;
            this.labelPrimaryGateway.Text = "labelPrimaryGateway";
            // 
            // textBoxPrimarySubnet
            // 
            this.textBoxPrimarySubnet.Location = new System.Drawing.Point(161, 53);
            this.textBoxPrimarySubnet.Name = "textBoxPrimarySubnet";
            this.textBoxPrimarySubnet.Size = new System.Drawing.Size(124, 20);
            this.textBoxPrimarySubnet.TabIndex = 3;
            this.textBoxPrimarySubnet.TextChanged += new System.EventHandler(this.textBoxPrimarySubnet_TextChanged);
            // 
            // labelPrimarySubnet
            // 
            this.labelPrimarySubnet.AutoSize = true;
            this.labelPrimarySubnet.Location = new System.Drawing.Point(9, 56);
            this.labelPrimarySubnet.Name = "labelPrimarySubnet";
            this.labelPrimarySubnet.Size = new System.Drawing.Size(97, 13);
            this.labelPrimarySubnet.TabIndex = 2;
            this.labelPrimarySubnet.Text = "labelPrimarySubnet";
            // 
            // textBoxPrimaryAddress
            // 
            this.textBoxPrimaryAddress.Location = new System.Drawing.Point(161, 27);
            this.textBoxPrimaryAddress.Name = "textBoxPrimaryAddress";
            this.textBoxPrimaryAddress.Size = new System.Drawing.Size(124, 20);
            this.textBoxPrimaryAddress.TabIndex = 2;
            this.textBoxPrimaryAddress.TextChanged += new System.EventHandler(this.textBoxPrimaryAddress_TextChanged);
            // 
            // labelPrimaryAddress
            // 
            this.labelPrimaryAddress.AutoSize = true;
            this.labelPrimaryAddress.Location = new System.Drawing.Point(9, 30);
            this.labelPrimaryAddress.Name = "labelPrimaryAddress";
            this.labelPrimaryAddress.Size = new System.Drawing.Size(101, 13);
            this.labelPrimaryAddress.TabIndex = 0;
            this.labelPrimaryAddress.Text = "labelPrimaryAddress";
            // 
            // groupBoxSecondaryNetworkDevice
            // 
            this.groupBoxSecondaryNetworkDevice.Controls.Add(this.labelSecondaryMacAddress);
            this.groupBoxSecondaryNetworkDevice.Controls.Add(this.buttonSecondaryCancel);
            this.groupBoxSecondaryNetworkDevice.Controls.Add(this.buttonSecondaryApply);
            this.groupBoxSecondaryNetworkDevice.Controls.Add(this.radioButtonSecondaryStatic);
            this.groupBoxSecondaryNetworkDevice.Controls.Add(this.radioButtonSecondaryDHCP);
            this.groupBoxSecondaryNetworkDevice.Controls.Add(this.groupBoxSecondaryStatic);
            this.groupBoxSecondaryNetworkDevice.Enabled = false;
            this.groupBoxSecondaryNetworkDevice.Location = new System.Drawing.Point(12, 245);
            this.groupBoxSecondaryNetworkDevice.Name = "groupBoxSecondaryNetworkDevice";
            this.groupBoxSecondaryNetworkDevice.Size = new System.Drawing.Size(338, 234);
            this.groupBoxSecondaryNetworkDevice.TabIndex = 5;
            this.groupBoxSecondaryNetworkDevice.TabStop = false;
            this.groupBoxSecondaryNetworkDevice.Text = "LAN2";
            this.groupBoxSecondaryNetworkDevice.Visible = false;
            // 
            // labelSecondaryMacAddress
            // 
            this.labelSecondaryMacAddress.AutoSize = true;
            this.labelSecondaryMacAddress.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelSecondaryMacAddress.Location = new System.Drawing.Point(223, 0);
            this.labelSecondaryMacAddress.Name = "labelSecondaryMacAddress";
            this.labelSecondaryMacAddress.Size = new System.Drawing.Size(94, 13);
            this.labelSecondaryMacAddress.TabIndex = 8;
            this.labelSecondaryMacAddress.Text = "00:00:00:00:00:00";
            this.labelSecondaryMacAddress.Visible = false;
            // 
            // buttonSecondaryCancel
            // 
            this.buttonSecondaryCancel.Location = new System.Drawing.Point(187, 202);
            this.buttonSecondaryCancel.Name = "buttonSecondaryCancel";
            this.buttonSecondaryCancel.Size = new System.Drawing.Size(130, 25);
            this.buttonSecondaryCancel.TabIndex = 15;
            this.buttonSecondaryCancel.Text = "buttonSecondaryCancel";
            this.buttonSecondaryCancel.UseVisualStyleBackColor = true;
            this.buttonSecondaryCancel.Click += new System.EventHandler(this.buttonSecondaryCancel_Click);
            // 
            // buttonSecondaryApply
            // 
            this.buttonSecondaryApply.Location = new System.Drawing.Point(19, 202);
            this.buttonSecondaryApply.Name = "buttonSecondaryApply";
            this.buttonSecondaryApply.Size = new System.Drawing.Size(130, 25);
            this.buttonSecondaryApply.TabIndex = 14;
            this.buttonSecondaryApply.Text = "buttonSecondaryApply";
            this.buttonSecondaryApply.UseVisualStyleBackColor = true;
            this.buttonSecondaryApply.Click += new System.EventHandler(this.buttonSecondaryApply_Click);
            // 
            // radioButtonSecondaryStatic
            // 
            this.radioButtonSecondaryStatic.AutoSize = true;
            this.radioButtonSecondaryStatic.Location = new System.Drawing.Point(28, 54);
            this.radioButtonSecondaryStatic.Name = "radioButtonSecondaryStatic";
            this.radioButtonSecondaryStatic.Size = new System.Drawing.Size(157, 17);
            this.radioButtonSecondaryStatic.TabIndex = 9;
            this.radioButtonSecondaryStatic.TabStop = true;
            this.radioButtonSecondaryStatic.Text = "radioButtonSecondaryStatic";
            this.radioButtonSecondaryStatic.UseVisualStyleBackColor = true;
            this.radioButtonSecondaryStatic.CheckedChanged += new System.EventHandler(this.radioButtonSecondaryStatic_CheckedChanged);
            // 
            // radioButtonSecondaryDHCP
            // 
            this.radioButtonSecondaryDHCP.AutoSize = true;
            this.radioButtonSecondaryDHCP.Location = new System.Drawing.Point(28, 29);
            this.radioButtonSecondaryDHCP.Name = "radioButtonSecondaryDHCP";
            this.radioButtonSecondaryDHCP.Size = new System.Drawing.Size(160, 17);
            this.radioButtonSecondaryDHCP.TabIndex = 8;
            this.radioButtonSecondaryDHCP.TabStop = true;
            this.radioButtonSecondaryDHCP.Text = "radioButtonSecondaryDHCP";
            this.radioButtonSecondaryDHCP.UseVisualStyleBackColor = true;
            this.radioButtonSecondaryDHCP.CheckedChanged += new System.EventHandler(this.radioButtonSecondaryDHCP_CheckedChanged);
            // 
            // groupBoxSecondaryStatic
            // 
            this.groupBoxSecondaryStatic.Controls.Add(this.pictureBoxSecondaryDnsError);
            this.groupBoxSecondaryStatic.Controls.Add(this.pictureBoxSecondaryGatewayError);
            this.groupBoxSecondaryStatic.Controls.Add(this.pictureBoxSecondarySubnetError);
            this.groupBoxSecondaryStatic.Controls.Add(this.pictureBoxSecondaryAddressError);
            this.groupBoxSecondaryStatic.Controls.Add(this.textBoxSecondaryDNS);
            this.groupBoxSecondaryStatic.Controls.Add(this.labelSecondaryDNS);
            this.groupBoxSecondaryStatic.Controls.Add(this.textBoxSecondaryGateway);
            this.groupBoxSecondaryStatic.Controls.Add(this.labelSecondaryGateway);
            this.groupBoxSecondaryStatic.Controls.Add(this.textBoxSecondarySubnet);
            this.groupBoxSecondaryStatic.Controls.Add(this.labelSecondarySubnet);
            this.groupBoxSecondaryStatic.Controls.Add(this.textBoxSecondaryAddress);
            this.groupBoxSecondaryStatic.Controls.Add(this.labelSecondaryAddress);
            this.groupBoxSecondaryStatic.Location = new System.Drawing.Point(19, 55);
            this.groupBoxSecondaryStatic.Name = "groupBoxSecondaryStatic";
            this.groupBoxSecondaryStatic.Size = new System.Drawing.Size(298, 140);
            this.groupBoxSecondaryStatic.TabIndex = 2;
            this.groupBoxSecondaryStatic.TabStop = false;
            // 
            // pictureBoxSecondaryDnsError
            // 
            this.pictureBoxSecondaryDnsError.ErrorImage = null;
            this.pictureBoxSecondaryDnsError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxSecondaryDnsError.Location = new System.Drawing.Point(144, 106);
            this.pictureBoxSecondaryDnsError.Name = "pictureBoxSecondaryDnsError";
            this.pictureBoxSecondaryDnsError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxSecondaryDnsError.TabIndex = 15;
            this.pictureBoxSecondaryDnsError.TabStop = false;
            this.pictureBoxSecondaryDnsError.Visible = false;
            // 
            // pictureBoxSecondaryGatewayError
            // 
            this.pictureBoxSecondaryGatewayError.ErrorImage = null;
            this.pictureBoxSecondaryGatewayError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxSecondaryGatewayError.Location = new System.Drawing.Point(144, 81);
            this.pictureBoxSecondaryGatewayError.Name = "pictureBoxSecondaryGatewayError";
            this.pictureBoxSecondaryGatewayError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxSecondaryGatewayError.TabIndex = 14;
            this.pictureBoxSecondaryGatewayError.TabStop = false;
            this.pictureBoxSecondaryGatewayError.Visible = false;
            // 
            // pictureBoxSecondarySubnetError
            // 
            this.pictureBoxSecondarySubnetError.ErrorImage = null;
            this.pictureBoxSecondarySubnetError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxSecondarySubnetError.Location = new System.Drawing.Point(144, 55);
            this.pictureBoxSecondarySubnetError.Name = "pictureBoxSecondarySubnetError";
            this.pictureBoxSecondarySubnetError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxSecondarySubnetError.TabIndex = 13;
            this.pictureBoxSecondarySubnetError.TabStop = false;
            this.pictureBoxSecondarySubnetError.Visible = false;
            // 
            // pictureBoxSecondaryAddressError
            // 
            this.pictureBoxSecondaryAddressError.ErrorImage = null;
            this.pictureBoxSecondaryAddressError.Image = global::Sv2Updater.Properties.PrivateResources.Stop;
            this.pictureBoxSecondaryAddressError.Location = new System.Drawing.Point(145, 29);
            this.pictureBoxSecondaryAddressError.Name = "pictureBoxSecondaryAddressError";
            this.pictureBoxSecondaryAddressError.Size = new System.Drawing.Size(17, 17);
            this.pictureBoxSecondaryAddressError.TabIndex = 12;
            this.pictureBoxSecondaryAddressError.TabStop = false;
            this.pictureBoxSecondaryAddressError.Visible = false;
            // 
            // textBoxSecondaryDNS
            // 
            this.textBoxSecondaryDNS.Location = new System.Drawing.Point(161, 105);
            this.textBoxSecondaryDNS.Name = "textBoxSecondaryDNS";
            this.textBoxSecondaryDNS.Size = new System.Drawing.Size(124, 20);
            this.textBoxSecondaryDNS.TabIndex = 13;
            this.textBoxSecondaryDNS.TextChanged += new System.EventHandler(this.textBoxSecondaryDNS_TextChanged);
            // 
            // labelSecondaryDNS
            // 
            this.labelSecondaryDNS.AutoSize = true;
            this.labelSecondaryDNS.Location = new System.Drawing.Point(9, 108);
            this.labelSecondaryDNS.Name = "labelSecondaryDNS";
            this.labelSecondaryDNS.Size = new System.Drawing.Size(103, 13);
            this.labelSecondaryDNS.TabIndex = 8;
            this.labelSecondaryDNS.Text = "labelSecondaryDNS";
            // 
            // textBoxSecondaryGateway
            // 
            this.textBoxSecondaryGateway.Location = new System.Drawing.Point(161, 79);
            this.textBoxSecondaryGateway.Name = "textBoxSecondaryGateway";
            this.textBoxSecondaryGateway.Size = new System.Drawing.Size(124, 20);
            this.textBoxSecondaryGateway.TabIndex = 12;
            this.textBoxSecondaryGateway.TextChanged += new System.EventHandler(this.textBoxSecondaryGateway_TextChanged);
            // 
            // labelSecondaryGateway
            // 
            this.labelSecondaryGateway.AutoSize = true;
            this.labelSecondaryGateway.Location = new System.Drawing.Point(9, 82);
            this.labelSecondaryGateway.Name = "labelSecondaryGateway";
            this.labelSecondaryGateway.Size = new System.Drawing.Size(122, 13);
            this.labelSecondaryGateway.TabIndex = 4;
            this.labelSecondaryGateway.Text = "labelSecondaryGateway";
            // 
            // textBoxSecondarySubnet
            // 
            this.textBoxSecondarySubnet.Location = new System.Drawing.Point(161, 53);
            this.textBoxSecondarySubnet.Name = "textBoxSecondarySubnet";
            this.textBoxSecondarySubnet.Size = new System.Drawing.Size(124, 20);
            this.textBoxSecondarySubnet.TabIndex = 11;
            this.textBoxSecondarySubnet.TextChanged += new System.EventHandler(this.textBoxSecondarySubnet_TextChanged);
            // 
            // labelSecondarySubnet
            // 
            this.labelSecondarySubnet.AutoSize = true;
            this.labelSecondarySubnet.Location = new System.Drawing.Point(9, 56);
            this.labelSecondarySubnet.Name = "labelSecondarySubnet";
            this.labelSecondarySubnet.Size = new System.Drawing.Size(114, 13);
            this.labelSecondarySubnet.TabIndex = 2;
            this.labelSecondarySubnet.Text = "labelSecondarySubnet";
            // 
            // textBoxSecondaryAddress
            // 
            this.textBoxSecondaryAddress.Location = new System.Drawing.Point(161, 27);
            this.textBoxSecondaryAddress.Name = "textBoxSecondaryAddress";
            this.textBoxSecondaryAddress.Size = new System.Drawing.Size(124, 20);
            this.textBoxSecondaryAddress.TabIndex = 10;
            this.textBoxSecondaryAddress.TextChanged += new System.EventHandler(this.textBoxSecondaryAddress_TextChanged);
            // 
            // labelSecondaryAddress
            // 
            this.labelSecondaryAddress.AutoSize = true;
            this.labelSecondaryAddress.Location = new System.Drawing.Point(9, 30);
            this.labelSecondaryAddress.Name = "labelSecondaryAddress";
            this.labelSecondaryAddress.Size = new System.Drawing.Size(118, 13);
            this.labelSecondaryAddress.TabIndex = 0;
            this.labelSecondaryAddress.Text = "labelSecondaryAddress";
            // 
            // labelCertificateValue
            // 
            this.labelCertificateValue.AutoSize = true;
            this.labelCertificateValue.Location = new System.Drawing.Point(133, 170);
            this.labelCertificateValue.Name = "labelCertificateValue";
            this.labelCertificateValue.Size = new System.Drawing.Size(23, 13);
            this.labelCertificateValue.TabIndex = 10;
            this.labelCertificateValue.Text = "null";
            this.labelCertificateValue.Visible = false;
            // 
            // labelCertificate
            // 
            this.labelCertificate.AutoSize = true;
            this.labelCertificate.Location = new System.Drawing.Point(6, 170);
            this.labelCertificate.Name = "labelCertificate";
            this.labelCertificate.Size = new System.Drawing.Size(80, 13);
            this.labelCertificate.TabIndex = 9;
            this.labelCertificate.Text = "LabelCertificate";
            this.labelCertificate.Visible = false;
            // 
            // buttonFormatSSD
            // 
            this.buttonFormatSSD.Enabled = false;
            this.buttonFormatSSD.Location = new System.Drawing.Point(12, 380);
            this.buttonFormatSSD.Name = "buttonFormatSSD";
            this.buttonFormatSSD.Size = new System.Drawing.Size(133, 34);
            this.buttonFormatSSD.TabIndex = 2;
            this.buttonFormatSSD.Text = "ButtonFormatSSD";
            this.buttonFormatSSD.UseVisualStyleBackColor = true;
            this.buttonFormatSSD.Visible = false;
            this.buttonFormatSSD.Click += new System.EventHandler(this.buttonFormatSSD_Click);
            // 
            // labelSubSysIdValue
            // 
            this.labelSubSysIdValue.AutoSize = true;
            this.labelSubSysIdValue.Location = new System.Drawing.Point(133, 126);
            this.labelSubSysIdValue.Name = "labelSubSysIdValue";
            this.labelSubSysIdValue.Size = new System.Drawing.Size(23, 13);
            this.labelSubSysIdValue.TabIndex = 7;
            this.labelSubSysIdValue.Text = "null";
            // 
            // labelSubSysID
            // 
            this.labelSubSysID.AutoSize = true;
            this.labelSubSysID.Location = new System.Drawing.Point(6, 126);
            this.labelSubSysID.Name = "labelSubSysID";
            this.labelSubSysID.Size = new System.Drawing.Size(80, 13);
            this.labelSubSysID.TabIndex = 6;
            this.labelSubSysID.Text = "LabelSubSysID";
            // 
            // labelXmlValue
            // 
            this.labelXmlValue.AutoSize = true;
            this.labelXmlValue.Location = new System.Drawing.Point(133, 148);
            this.labelXmlValue.Name = "labelXmlValue";
            this.labelXmlValue.Size = new System.Drawing.Size(23, 13);
            this.labelXmlValue.TabIndex = 5;
            this.labelXmlValue.Text = "null";
            // 
            // labelPcbValue
            // 
            this.labelPcbValue.AutoSize = true;
            this.labelPcbValue.Location = new System.Drawing.Point(133, 28);
            this.labelPcbValue.Name = "labelPcbValue";
            this.labelPcbValue.Size = new System.Drawing.Size(23, 13);
            this.labelPcbValue.TabIndex = 4;
            this.labelPcbValue.Text = "null";
            // 
            // labelXML
            // 
            this.labelXML.AutoSize = true;
            this.labelXML.Location = new System.Drawing.Point(6, 148);
            this.labelXML.Name = "labelXML";
            this.labelXML.Size = new System.Drawing.Size(55, 13);
            this.labelXML.TabIndex = 3;
            this.labelXML.Text = "LabelXML";
            // 
            // labelPCB
            // 
            this.labelPCB.AutoSize = true;
            this.labelPCB.Location = new System.Drawing.Point(6, 28);
            this.labelPCB.Name = "labelPCB";
            this.labelPCB.Size = new System.Drawing.Size(54, 13);
            this.labelPCB.TabIndex = 1;
            this.labelPCB.Text = "LabelPCB";
            // 
            // buttonGetLogs
            // 
            this.buttonGetLogs.Enabled = false;
            this.buttonGetLogs.Location = new System.Drawing.Point(12, 215);
            this.buttonGetLogs.Name = "buttonGetLogs";
            this.buttonGetLogs.Size = new System.Drawing.Size(133, 34);
            this.buttonGetLogs.TabIndex = 0;
            this.buttonGetLogs.Text = "ButtonGetLogs";
            this.buttonGetLogs.UseVisualStyleBackColor = true;
            this.buttonGetLogs.Click += new System.EventHandler(this.buttonGetLogs_Click);
            // 
            // TabControl
            // 
            this.TabControl.Controls.Add(this.TabPageGeneral);
            this.TabControl.Controls.Add(this.TabPageLan);
            this.TabControl.Controls.Add(this.TabPageStatus);
            this.TabControl.Controls.Add(this.TabPageSessions);
            this.TabControl.Controls.Add(this.TabPageInputs);
            this.TabControl.Controls.Add(this.TabPageOutput);
            this.TabControl.Controls.Add(this.TabPageStreamProxy);
            this.TabControl.Location = new System.Drawing.Point(12, 12);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(371, 567);
            this.TabControl.TabIndex = 10;
            // 
            // TabPageGeneral
            // 
            this.TabPageGeneral.Controls.Add(this.buttonEnableRemoteDebugging);
            this.TabPageGeneral.Controls.Add(this.buttonReboot);
            this.TabPageGeneral.Controls.Add(this.progressBarLogs);
            this.TabPageGeneral.Controls.Add(this.buttonEraseLogs);
            this.TabPageGeneral.Controls.Add(this.ButtonGetJournalUpload);
            this.TabPageGeneral.Controls.Add(this.LabelSerialNumValue);
            this.TabPageGeneral.Controls.Add(this.LabelDeviceSerialNumber);
            this.TabPageGeneral.Controls.Add(this.LabelNameValue);
            this.TabPageGeneral.Controls.Add(this.LabelDeviceName);
            this.TabPageGeneral.Controls.Add(this.LabelFirmwareValue);
            this.TabPageGeneral.Controls.Add(this.LabelFirmwareVersion);
            this.TabPageGeneral.Controls.Add(this.buttonCertificateInformation);
            this.TabPageGeneral.Controls.Add(this.labelCertificateValue);
            this.TabPageGeneral.Controls.Add(this.labelCertificate);
            this.TabPageGeneral.Controls.Add(this.buttonFormatSSD);
            this.TabPageGeneral.Controls.Add(this.labelSubSysIdValue);
            this.TabPageGeneral.Controls.Add(this.labelPCB);
            this.TabPageGeneral.Controls.Add(this.labelSubSysID);
            this.TabPageGeneral.Controls.Add(this.buttonGetLogs);
            this.TabPageGeneral.Controls.Add(this.labelXmlValue);
            this.TabPageGeneral.Controls.Add(this.labelXML);
            this.TabPageGeneral.Controls.Add(this.labelPcbValue);
            this.TabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.TabPageGeneral.Name = "TabPageGeneral";
            this.TabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageGeneral.Size = new System.Drawing.Size(363, 541);
            this.TabPageGeneral.TabIndex = 0;
            this.TabPageGeneral.Text = "General";
            this.TabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // buttonEnableRemoteDebugging
            // 
            this.buttonEnableRemoteDebugging.Location = new System.Drawing.Point(12, 490);
            this.buttonEnableRemoteDebugging.Name = "buttonEnableRemoteDebugging";
            this.buttonEnableRemoteDebugging.Size = new System.Drawing.Size(133, 34);
            this.buttonEnableRemoteDebugging.TabIndex = 23;
            this.buttonEnableRemoteDebugging.Text = "EnableRemoteDebugging";
            this.buttonEnableRemoteDebugging.UseVisualStyleBackColor = true;
            this.buttonEnableRemoteDebugging.Click += new System.EventHandler(this.buttonEnableRemoteDebugging_Click);
            // 
            // buttonReboot
            // 
            this.buttonReboot.Location = new System.Drawing.Point(12, 435);
            this.buttonReboot.Name = "buttonReboot";
            this.buttonReboot.Size = new System.Drawing.Size(133, 34);
            this.buttonReboot.TabIndex = 22;
            this.buttonReboot.Text = "RebootTheDevice";
            this.buttonReboot.UseVisualStyleBackColor = true;
            this.buttonReboot.Click += new System.EventHandler(this.buttonReboot_Click);
            // 
            // progressBarLogs
            // 
            this.progressBarLogs.Location = new System.Drawing.Point(13, 241);
            this.progressBarLogs.Name = "progressBarLogs";
            this.progressBarLogs.Size = new System.Drawing.Size(131, 8);
            this.progressBarLogs.TabIndex = 21;
            this.progressBarLogs.Visible = false;
            // 
            // buttonEraseLogs
            // 
            this.buttonEraseLogs.Enabled = false;
            this.buttonEraseLogs.Location = new System.Drawing.Point(12, 270);
            this.buttonEraseLogs.Name = "buttonEraseLogs";
            this.buttonEraseLogs.Size = new System.Drawing.Size(133, 34);
            this.buttonEraseLogs.TabIndex = 20;
            this.buttonEraseLogs.Text = "ButtonEraseLogs";
            this.buttonEraseLogs.UseVisualStyleBackColor = true;
            this.buttonEraseLogs.Click += new System.EventHandler(this.buttonEraseLogs_ClickAsync);
            // 
            // ButtonGetJournalUpload
            // 
            this.ButtonGetJournalUpload.Location = new System.Drawing.Point(12, 325);
            this.ButtonGetJournalUpload.Name = "ButtonGetJournalUpload";
            this.ButtonGetJournalUpload.Size = new System.Drawing.Size(133, 34);
            this.ButtonGetJournalUpload.TabIndex = 1;
            this.ButtonGetJournalUpload.Text = "Get Upload Journal";
            this.ButtonGetJournalUpload.UseVisualStyleBackColor = true;
            this.ButtonGetJournalUpload.Click += new System.EventHandler(this.ButtonGetJournalUpload_Click);
            // 
            // LabelSerialNumValue
            // 
            this.LabelSerialNumValue.AutoSize = true;
            this.LabelSerialNumValue.Location = new System.Drawing.Point(133, 101);
            this.LabelSerialNumValue.Name = "LabelSerialNumValue";
            this.LabelSerialNumValue.Size = new System.Drawing.Size(23, 13);
            this.LabelSerialNumValue.TabIndex = 19;
            this.LabelSerialNumValue.Text = "null";
            // 
            // LabelDeviceSerialNumber
            // 
            this.LabelDeviceSerialNumber.AutoSize = true;
            this.LabelDeviceSerialNumber.Location = new System.Drawing.Point(6, 101);
            this.LabelDeviceSerialNumber.Name = "LabelDeviceSerialNumber";
            this.LabelDeviceSerialNumber.Size = new System.Drawing.Size(73, 13);
            this.LabelDeviceSerialNumber.TabIndex = 18;
            this.LabelDeviceSerialNumber.Text = "Serial Number";
            // 
            // LabelNameValue
            // 
            this.LabelNameValue.AutoSize = true;
            this.LabelNameValue.Location = new System.Drawing.Point(133, 75);
            this.LabelNameValue.Name = "LabelNameValue";
            this.LabelNameValue.Size = new System.Drawing.Size(23, 13);
            this.LabelNameValue.TabIndex = 17;
            this.LabelNameValue.Text = "null";
            // 
            // LabelDeviceName
            // 
            this.LabelDeviceName.AutoSize = true;
            this.LabelDeviceName.Location = new System.Drawing.Point(6, 75);
            this.LabelDeviceName.Name = "LabelDeviceName";
            this.LabelDeviceName.Size = new System.Drawing.Size(72, 13);
            this.LabelDeviceName.TabIndex = 16;
            this.LabelDeviceName.Text = "Device Name";
            // 
            // LabelFirmwareValue
            // 
            this.LabelFirmwareValue.AutoSize = true;
            this.LabelFirmwareValue.Location = new System.Drawing.Point(133, 51);
            this.LabelFirmwareValue.Name = "LabelFirmwareValue";
            this.LabelFirmwareValue.Size = new System.Drawing.Size(23, 13);
            this.LabelFirmwareValue.TabIndex = 15;
            this.LabelFirmwareValue.Text = "null";
            // 
            // LabelFirmwareVersion
            // 
            this.LabelFirmwareVersion.AutoSize = true;
            this.LabelFirmwareVersion.Location = new System.Drawing.Point(6, 51);
            this.LabelFirmwareVersion.Name = "LabelFirmwareVersion";
            this.LabelFirmwareVersion.Size = new System.Drawing.Size(87, 13);
            this.LabelFirmwareVersion.TabIndex = 14;
            this.LabelFirmwareVersion.Text = "Firmware Version";
            // 
            // buttonCertificateInformation
            // 
            this.buttonCertificateInformation.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCertificateInformation.Enabled = false;
            this.buttonCertificateInformation.FlatAppearance.BorderSize = 0;
            this.buttonCertificateInformation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCertificateInformation.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonCertificateInformation.Image = global::Sv2Updater.Properties.PrivateResources.QuestionMark;
            this.buttonCertificateInformation.Location = new System.Drawing.Point(325, 170);
            this.buttonCertificateInformation.Name = "buttonCertificateInformation";
            this.buttonCertificateInformation.Size = new System.Drawing.Size(21, 18);
            this.buttonCertificateInformation.TabIndex = 3;
            this.buttonCertificateInformation.UseVisualStyleBackColor = false;
            this.buttonCertificateInformation.Visible = false;
            this.buttonCertificateInformation.Click += new System.EventHandler(this.buttonCertificateInformation_Click);
            // 
            // TabPageLan
            // 
            this.TabPageLan.Controls.Add(this.groupBoxSecondaryNetworkDevice);
            this.TabPageLan.Controls.Add(this.groupBoxPrimaryNetworkDevice);
            this.TabPageLan.Location = new System.Drawing.Point(4, 22);
            this.TabPageLan.Name = "TabPageLan";
            this.TabPageLan.Size = new System.Drawing.Size(363, 541);
            this.TabPageLan.TabIndex = 2;
            this.TabPageLan.Text = "Lan";
            this.TabPageLan.UseVisualStyleBackColor = true;
            // 
            // TabPageStatus
            // 
            this.TabPageStatus.Controls.Add(this.TabControlRecording);
            this.TabPageStatus.Controls.Add(this.labelCurrentTimeValue);
            this.TabPageStatus.Controls.Add(this.StatusBox);
            this.TabPageStatus.Controls.Add(this.LabelCurrentTime);
            this.TabPageStatus.Location = new System.Drawing.Point(4, 22);
            this.TabPageStatus.Name = "TabPageStatus";
            this.TabPageStatus.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageStatus.Size = new System.Drawing.Size(363, 541);
            this.TabPageStatus.TabIndex = 3;
            this.TabPageStatus.Text = "Status";
            this.TabPageStatus.UseVisualStyleBackColor = true;
            // 
            // TabControlRecording
            // 
            this.TabControlRecording.Controls.Add(this.TabCurrentScheduleRecording);
            this.TabControlRecording.Controls.Add(this.TabNextScheduleRecording);
            this.TabControlRecording.Location = new System.Drawing.Point(22, 240);
            this.TabControlRecording.Name = "TabControlRecording";
            this.TabControlRecording.SelectedIndex = 0;
            this.TabControlRecording.Size = new System.Drawing.Size(320, 151);
            this.TabControlRecording.TabIndex = 20;
            // 
            // TabCurrentScheduleRecording
            // 
            this.TabCurrentScheduleRecording.AutoScroll = true;
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingNameValue1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingStartValue1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingEndValue1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingBroadcastValue1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingName1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingStart1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingEnd1);
            this.TabCurrentScheduleRecording.Controls.Add(this.labelRecordingBroadcast1);
            this.TabCurrentScheduleRecording.Location = new System.Drawing.Point(4, 22);
            this.TabCurrentScheduleRecording.Name = "TabCurrentScheduleRecording";
            this.TabCurrentScheduleRecording.Padding = new System.Windows.Forms.Padding(3);
            this.TabCurrentScheduleRecording.Size = new System.Drawing.Size(312, 125);
            this.TabCurrentScheduleRecording.TabIndex = 0;
            this.TabCurrentScheduleRecording.Text = "Current Schedule Recording";
            this.TabCurrentScheduleRecording.UseVisualStyleBackColor = true;
            // 
            // labelRecordingNameValue1
            // 
            this.labelRecordingNameValue1.AutoSize = true;
            this.labelRecordingNameValue1.Location = new System.Drawing.Point(154, 11);
            this.labelRecordingNameValue1.Name = "labelRecordingNameValue1";
            this.labelRecordingNameValue1.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingNameValue1.TabIndex = 13;
            this.labelRecordingNameValue1.Text = "null";
            // 
            // labelRecordingStartValue1
            // 
            this.labelRecordingStartValue1.AutoSize = true;
            this.labelRecordingStartValue1.Location = new System.Drawing.Point(154, 36);
            this.labelRecordingStartValue1.Name = "labelRecordingStartValue1";
            this.labelRecordingStartValue1.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingStartValue1.TabIndex = 14;
            this.labelRecordingStartValue1.Text = "null";
            // 
            // labelRecordingEndValue1
            // 
            this.labelRecordingEndValue1.AutoSize = true;
            this.labelRecordingEndValue1.Location = new System.Drawing.Point(154, 61);
            this.labelRecordingEndValue1.Name = "labelRecordingEndValue1";
            this.labelRecordingEndValue1.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingEndValue1.TabIndex = 15;
            this.labelRecordingEndValue1.Text = "null";
            // 
            // labelRecordingBroadcastValue1
            // 
            this.labelRecordingBroadcastValue1.AutoSize = true;
            this.labelRecordingBroadcastValue1.Location = new System.Drawing.Point(154, 86);
            this.labelRecordingBroadcastValue1.Name = "labelRecordingBroadcastValue1";
            this.labelRecordingBroadcastValue1.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingBroadcastValue1.TabIndex = 16;
            this.labelRecordingBroadcastValue1.Text = "null";
            // 
            // labelRecordingName1
            // 
            this.labelRecordingName1.AutoSize = true;
            this.labelRecordingName1.Location = new System.Drawing.Point(6, 11);
            this.labelRecordingName1.Name = "labelRecordingName1";
            this.labelRecordingName1.Size = new System.Drawing.Size(35, 13);
            this.labelRecordingName1.TabIndex = 8;
            this.labelRecordingName1.Text = "Name";
            // 
            // labelRecordingStart1
            // 
            this.labelRecordingStart1.AutoSize = true;
            this.labelRecordingStart1.Location = new System.Drawing.Point(6, 36);
            this.labelRecordingStart1.Name = "labelRecordingStart1";
            this.labelRecordingStart1.Size = new System.Drawing.Size(52, 13);
            this.labelRecordingStart1.TabIndex = 9;
            this.labelRecordingStart1.Text = "StartTime";
            // 
            // labelRecordingEnd1
            // 
            this.labelRecordingEnd1.AutoSize = true;
            this.labelRecordingEnd1.Location = new System.Drawing.Point(6, 61);
            this.labelRecordingEnd1.Name = "labelRecordingEnd1";
            this.labelRecordingEnd1.Size = new System.Drawing.Size(49, 13);
            this.labelRecordingEnd1.TabIndex = 10;
            this.labelRecordingEnd1.Text = "EndTime";
            // 
            // labelRecordingBroadcast1
            // 
            this.labelRecordingBroadcast1.AutoSize = true;
            this.labelRecordingBroadcast1.Location = new System.Drawing.Point(6, 86);
            this.labelRecordingBroadcast1.Name = "labelRecordingBroadcast1";
            this.labelRecordingBroadcast1.Size = new System.Drawing.Size(55, 13);
            this.labelRecordingBroadcast1.TabIndex = 11;
            this.labelRecordingBroadcast1.Text = "Broadcast";
            // 
            // TabNextScheduleRecording
            // 
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingName2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingStart2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingEnd2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingBroadcast2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingNameValue2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingStartValue2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingEndValue2);
            this.TabNextScheduleRecording.Controls.Add(this.labelRecordingBroadcastValue2);
            this.TabNextScheduleRecording.Location = new System.Drawing.Point(4, 22);
            this.TabNextScheduleRecording.Name = "TabNextScheduleRecording";
            this.TabNextScheduleRecording.Padding = new System.Windows.Forms.Padding(3);
            this.TabNextScheduleRecording.Size = new System.Drawing.Size(312, 125);
            this.TabNextScheduleRecording.TabIndex = 1;
            this.TabNextScheduleRecording.Text = "Next Schedule Recording";
            this.TabNextScheduleRecording.UseVisualStyleBackColor = true;
            // 
            // labelRecordingName2
            // 
            this.labelRecordingName2.AutoSize = true;
            this.labelRecordingName2.Location = new System.Drawing.Point(6, 11);
            this.labelRecordingName2.Name = "labelRecordingName2";
            this.labelRecordingName2.Size = new System.Drawing.Size(35, 13);
            this.labelRecordingName2.TabIndex = 18;
            this.labelRecordingName2.Text = "Name";
            // 
            // labelRecordingStart2
            // 
            this.labelRecordingStart2.AutoSize = true;
            this.labelRecordingStart2.Location = new System.Drawing.Point(6, 36);
            this.labelRecordingStart2.Name = "labelRecordingStart2";
            this.labelRecordingStart2.Size = new System.Drawing.Size(52, 13);
            this.labelRecordingStart2.TabIndex = 19;
            this.labelRecordingStart2.Text = "StartTime";
            // 
            // labelRecordingEnd2
            // 
            this.labelRecordingEnd2.AutoSize = true;
            this.labelRecordingEnd2.Location = new System.Drawing.Point(6, 61);
            this.labelRecordingEnd2.Name = "labelRecordingEnd2";
            this.labelRecordingEnd2.Size = new System.Drawing.Size(49, 13);
            this.labelRecordingEnd2.TabIndex = 20;
            this.labelRecordingEnd2.Text = "EndTime";
            // 
            // labelRecordingBroadcast2
            // 
            this.labelRecordingBroadcast2.AutoSize = true;
            this.labelRecordingBroadcast2.Location = new System.Drawing.Point(6, 86);
            this.labelRecordingBroadcast2.Name = "labelRecordingBroadcast2";
            this.labelRecordingBroadcast2.Size = new System.Drawing.Size(55, 13);
            this.labelRecordingBroadcast2.TabIndex = 21;
            this.labelRecordingBroadcast2.Text = "Broadcast";
            // 
            // labelRecordingNameValue2
            // 
            this.labelRecordingNameValue2.AutoSize = true;
            this.labelRecordingNameValue2.Location = new System.Drawing.Point(154, 11);
            this.labelRecordingNameValue2.Name = "labelRecordingNameValue2";
            this.labelRecordingNameValue2.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingNameValue2.TabIndex = 13;
            this.labelRecordingNameValue2.Text = "null";
            // 
            // labelRecordingStartValue2
            // 
            this.labelRecordingStartValue2.AutoSize = true;
            this.labelRecordingStartValue2.Location = new System.Drawing.Point(154, 36);
            this.labelRecordingStartValue2.Name = "labelRecordingStartValue2";
            this.labelRecordingStartValue2.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingStartValue2.TabIndex = 14;
            this.labelRecordingStartValue2.Text = "null";
            // 
            // labelRecordingEndValue2
            // 
            this.labelRecordingEndValue2.AutoSize = true;
            this.labelRecordingEndValue2.Location = new System.Drawing.Point(154, 61);
            this.labelRecordingEndValue2.Name = "labelRecordingEndValue2";
            this.labelRecordingEndValue2.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingEndValue2.TabIndex = 15;
            this.labelRecordingEndValue2.Text = "null";
            // 
            // labelRecordingBroadcastValue2
            // 
            this.labelRecordingBroadcastValue2.AutoSize = true;
            this.labelRecordingBroadcastValue2.Location = new System.Drawing.Point(154, 86);
            this.labelRecordingBroadcastValue2.Name = "labelRecordingBroadcastValue2";
            this.labelRecordingBroadcastValue2.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingBroadcastValue2.TabIndex = 16;
            this.labelRecordingBroadcastValue2.Text = "null";
            // 
            // labelCurrentTimeValue
            // 
            this.labelCurrentTimeValue.AutoSize = true;
            this.labelCurrentTimeValue.Location = new System.Drawing.Point(160, 18);
            this.labelCurrentTimeValue.Name = "labelCurrentTimeValue";
            this.labelCurrentTimeValue.Size = new System.Drawing.Size(23, 13);
            this.labelCurrentTimeValue.TabIndex = 18;
            this.labelCurrentTimeValue.Text = "null";
            // 
            // StatusBox
            // 
            this.StatusBox.Controls.Add(this.labelCurrentUploadStatusValue);
            this.StatusBox.Controls.Add(this.labelLastUploadStatusValue);
            this.StatusBox.Controls.Add(this.LabelCurrentUploadStatus);
            this.StatusBox.Controls.Add(this.LabelLastUploadStatus);
            this.StatusBox.Controls.Add(this.labelWebConnectionValue);
            this.StatusBox.Controls.Add(this.labelNtpValue);
            this.StatusBox.Controls.Add(this.labelRecordingStateValue);
            this.StatusBox.Controls.Add(this.labelTemperatureValue);
            this.StatusBox.Controls.Add(this.labelSSDUsageValue);
            this.StatusBox.Controls.Add(this.LabelWebConnection);
            this.StatusBox.Controls.Add(this.LabelNtp);
            this.StatusBox.Controls.Add(this.LabelRecordingState);
            this.StatusBox.Controls.Add(this.LabelTemperature);
            this.StatusBox.Controls.Add(this.LabelSSDUsage);
            this.StatusBox.Location = new System.Drawing.Point(22, 47);
            this.StatusBox.Name = "StatusBox";
            this.StatusBox.Size = new System.Drawing.Size(320, 180);
            this.StatusBox.TabIndex = 17;
            this.StatusBox.TabStop = false;
            this.StatusBox.Text = "Status";
            // 
            // labelCurrentUploadStatusValue
            // 
            this.labelCurrentUploadStatusValue.AutoSize = true;
            this.labelCurrentUploadStatusValue.Location = new System.Drawing.Point(158, 89);
            this.labelCurrentUploadStatusValue.Name = "labelCurrentUploadStatusValue";
            this.labelCurrentUploadStatusValue.Size = new System.Drawing.Size(23, 13);
            this.labelCurrentUploadStatusValue.TabIndex = 14;
            this.labelCurrentUploadStatusValue.Text = "null";
            // 
            // labelLastUploadStatusValue
            // 
            this.labelLastUploadStatusValue.AutoSize = true;
            this.labelLastUploadStatusValue.Location = new System.Drawing.Point(158, 112);
            this.labelLastUploadStatusValue.Name = "labelLastUploadStatusValue";
            this.labelLastUploadStatusValue.Size = new System.Drawing.Size(23, 13);
            this.labelLastUploadStatusValue.TabIndex = 15;
            this.labelLastUploadStatusValue.Text = "null";
            // 
            // LabelCurrentUploadStatus
            // 
            this.LabelCurrentUploadStatus.AutoSize = true;
            this.LabelCurrentUploadStatus.Location = new System.Drawing.Point(6, 89);
            this.LabelCurrentUploadStatus.Name = "LabelCurrentUploadStatus";
            this.LabelCurrentUploadStatus.Size = new System.Drawing.Size(106, 13);
            this.LabelCurrentUploadStatus.TabIndex = 12;
            this.LabelCurrentUploadStatus.Text = "Current Upload State";
            // 
            // LabelLastUploadStatus
            // 
            this.LabelLastUploadStatus.AutoSize = true;
            this.LabelLastUploadStatus.Location = new System.Drawing.Point(6, 112);
            this.LabelLastUploadStatus.Name = "LabelLastUploadStatus";
            this.LabelLastUploadStatus.Size = new System.Drawing.Size(92, 13);
            this.LabelLastUploadStatus.TabIndex = 13;
            this.LabelLastUploadStatus.Text = "Last Upload State";
            // 
            // labelWebConnectionValue
            // 
            this.labelWebConnectionValue.AutoSize = true;
            this.labelWebConnectionValue.Location = new System.Drawing.Point(158, 20);
            this.labelWebConnectionValue.Name = "labelWebConnectionValue";
            this.labelWebConnectionValue.Size = new System.Drawing.Size(23, 13);
            this.labelWebConnectionValue.TabIndex = 7;
            this.labelWebConnectionValue.Text = "null";
            // 
            // labelNtpValue
            // 
            this.labelNtpValue.AutoSize = true;
            this.labelNtpValue.Location = new System.Drawing.Point(158, 43);
            this.labelNtpValue.Name = "labelNtpValue";
            this.labelNtpValue.Size = new System.Drawing.Size(23, 13);
            this.labelNtpValue.TabIndex = 8;
            this.labelNtpValue.Text = "null";
            // 
            // labelRecordingStateValue
            // 
            this.labelRecordingStateValue.AutoSize = true;
            this.labelRecordingStateValue.Location = new System.Drawing.Point(158, 66);
            this.labelRecordingStateValue.Name = "labelRecordingStateValue";
            this.labelRecordingStateValue.Size = new System.Drawing.Size(23, 13);
            this.labelRecordingStateValue.TabIndex = 9;
            this.labelRecordingStateValue.Text = "null";
            // 
            // labelTemperatureValue
            // 
            this.labelTemperatureValue.AutoSize = true;
            this.labelTemperatureValue.Location = new System.Drawing.Point(158, 135);
            this.labelTemperatureValue.Name = "labelTemperatureValue";
            this.labelTemperatureValue.Size = new System.Drawing.Size(23, 13);
            this.labelTemperatureValue.TabIndex = 10;
            this.labelTemperatureValue.Text = "null";
            // 
            // labelSSDUsageValue
            // 
            this.labelSSDUsageValue.AutoSize = true;
            this.labelSSDUsageValue.Location = new System.Drawing.Point(158, 158);
            this.labelSSDUsageValue.Name = "labelSSDUsageValue";
            this.labelSSDUsageValue.Size = new System.Drawing.Size(23, 13);
            this.labelSSDUsageValue.TabIndex = 11;
            this.labelSSDUsageValue.Text = "null";
            // 
            // LabelWebConnection
            // 
            this.LabelWebConnection.AutoSize = true;
            this.LabelWebConnection.Location = new System.Drawing.Point(6, 20);
            this.LabelWebConnection.Name = "LabelWebConnection";
            this.LabelWebConnection.Size = new System.Drawing.Size(84, 13);
            this.LabelWebConnection.TabIndex = 2;
            this.LabelWebConnection.Text = "WebConnection";
            // 
            // LabelNtp
            // 
            this.LabelNtp.AutoSize = true;
            this.LabelNtp.Location = new System.Drawing.Point(6, 43);
            this.LabelNtp.Name = "LabelNtp";
            this.LabelNtp.Size = new System.Drawing.Size(24, 13);
            this.LabelNtp.TabIndex = 3;
            this.LabelNtp.Text = "Ntp";
            // 
            // LabelRecordingState
            // 
            this.LabelRecordingState.AutoSize = true;
            this.LabelRecordingState.Location = new System.Drawing.Point(6, 66);
            this.LabelRecordingState.Name = "LabelRecordingState";
            this.LabelRecordingState.Size = new System.Drawing.Size(84, 13);
            this.LabelRecordingState.TabIndex = 4;
            this.LabelRecordingState.Text = "Recording State";
            // 
            // LabelTemperature
            // 
            this.LabelTemperature.AutoSize = true;
            this.LabelTemperature.Location = new System.Drawing.Point(6, 135);
            this.LabelTemperature.Name = "LabelTemperature";
            this.LabelTemperature.Size = new System.Drawing.Size(67, 13);
            this.LabelTemperature.TabIndex = 5;
            this.LabelTemperature.Text = "Temperature";
            // 
            // LabelSSDUsage
            // 
            this.LabelSSDUsage.AutoSize = true;
            this.LabelSSDUsage.Location = new System.Drawing.Point(6, 158);
            this.LabelSSDUsage.Name = "LabelSSDUsage";
            this.LabelSSDUsage.Size = new System.Drawing.Size(62, 13);
            this.LabelSSDUsage.TabIndex = 6;
            this.LabelSSDUsage.Text = "Disk Usage";
            // 
            // LabelCurrentTime
            // 
            this.LabelCurrentTime.AutoSize = true;
            this.LabelCurrentTime.Location = new System.Drawing.Point(22, 18);
            this.LabelCurrentTime.Name = "LabelCurrentTime";
            this.LabelCurrentTime.Size = new System.Drawing.Size(67, 13);
            this.LabelCurrentTime.TabIndex = 15;
            this.LabelCurrentTime.Text = "Current Time";
            // 
            // TabPageSessions
            // 
            this.TabPageSessions.Controls.Add(this.PanelListSessions);
            this.TabPageSessions.Location = new System.Drawing.Point(4, 22);
            this.TabPageSessions.Name = "TabPageSessions";
            this.TabPageSessions.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageSessions.Size = new System.Drawing.Size(363, 541);
            this.TabPageSessions.TabIndex = 4;
            this.TabPageSessions.Text = "Sessions";
            this.TabPageSessions.UseVisualStyleBackColor = true;
            // 
            // PanelListSessions
            // 
            this.PanelListSessions.AutoScroll = true;
            this.PanelListSessions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PanelListSessions.Controls.Add(this.LabelSessions);
            this.PanelListSessions.Controls.Add(this.LabelSessionMessage);
            this.PanelListSessions.Location = new System.Drawing.Point(5, 8);
            this.PanelListSessions.Margin = new System.Windows.Forms.Padding(5);
            this.PanelListSessions.Name = "PanelListSessions";
            this.PanelListSessions.Padding = new System.Windows.Forms.Padding(5);
            this.PanelListSessions.Size = new System.Drawing.Size(350, 474);
            this.PanelListSessions.TabIndex = 2;
            // 
            // LabelSessions
            // 
            this.LabelSessions.AutoSize = true;
            this.LabelSessions.Location = new System.Drawing.Point(8, 5);
            this.LabelSessions.Name = "LabelSessions";
            this.LabelSessions.Size = new System.Drawing.Size(49, 13);
            this.LabelSessions.TabIndex = 0;
            this.LabelSessions.Text = "Sessions";
            // 
            // LabelSessionMessage
            // 
            this.LabelSessionMessage.AutoSize = true;
            this.LabelSessionMessage.Location = new System.Drawing.Point(63, 5);
            this.LabelSessionMessage.Name = "LabelSessionMessage";
            this.LabelSessionMessage.Padding = new System.Windows.Forms.Padding(60, 25, 5, 5);
            this.LabelSessionMessage.Size = new System.Drawing.Size(162, 43);
            this.LabelSessionMessage.TabIndex = 1;
            this.LabelSessionMessage.Text = "No sessions found.";
            // 
            // TabPageInputs
            // 
            this.TabPageInputs.Controls.Add(this.LabelPrimaryVideoValue);
            this.TabPageInputs.Controls.Add(this.LabelPrimaryAudioValue);
            this.TabPageInputs.Controls.Add(this.GroupBoxHDMIs);
            this.TabPageInputs.Controls.Add(this.GroupBoxAnalogAudio);
            this.TabPageInputs.Controls.Add(this.LabelPrimaryVideo);
            this.TabPageInputs.Controls.Add(this.LabelPrimaryAudio);
            this.TabPageInputs.Location = new System.Drawing.Point(4, 22);
            this.TabPageInputs.Name = "TabPageInputs";
            this.TabPageInputs.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageInputs.Size = new System.Drawing.Size(363, 541);
            this.TabPageInputs.TabIndex = 5;
            this.TabPageInputs.Text = "Inputs";
            this.TabPageInputs.UseVisualStyleBackColor = true;
            // 
            // LabelPrimaryVideoValue
            // 
            this.LabelPrimaryVideoValue.AutoSize = true;
            this.LabelPrimaryVideoValue.Location = new System.Drawing.Point(164, 460);
            this.LabelPrimaryVideoValue.Name = "LabelPrimaryVideoValue";
            this.LabelPrimaryVideoValue.Size = new System.Drawing.Size(23, 13);
            this.LabelPrimaryVideoValue.TabIndex = 8;
            this.LabelPrimaryVideoValue.Text = "null";
            // 
            // LabelPrimaryAudioValue
            // 
            this.LabelPrimaryAudioValue.AutoSize = true;
            this.LabelPrimaryAudioValue.Location = new System.Drawing.Point(164, 435);
            this.LabelPrimaryAudioValue.Name = "LabelPrimaryAudioValue";
            this.LabelPrimaryAudioValue.Size = new System.Drawing.Size(23, 13);
            this.LabelPrimaryAudioValue.TabIndex = 7;
            this.LabelPrimaryAudioValue.Text = "null";
            // 
            // GroupBoxHDMIs
            // 
            this.GroupBoxHDMIs.Controls.Add(this.PanelHDMI);
            this.GroupBoxHDMIs.Location = new System.Drawing.Point(12, 8);
            this.GroupBoxHDMIs.Name = "GroupBoxHDMIs";
            this.GroupBoxHDMIs.Size = new System.Drawing.Size(338, 324);
            this.GroupBoxHDMIs.TabIndex = 6;
            this.GroupBoxHDMIs.TabStop = false;
            this.GroupBoxHDMIs.Text = "HDMIs";
            // 
            // PanelHDMI
            // 
            this.PanelHDMI.AutoScroll = true;
            this.PanelHDMI.Location = new System.Drawing.Point(7, 12);
            this.PanelHDMI.Name = "PanelHDMI";
            this.PanelHDMI.Size = new System.Drawing.Size(325, 306);
            this.PanelHDMI.TabIndex = 0;
            // 
            // GroupBoxAnalogAudio
            // 
            this.GroupBoxAnalogAudio.Controls.Add(this.LabelMicIsConnected);
            this.GroupBoxAnalogAudio.Controls.Add(this.LabelLineIn2IsConnected);
            this.GroupBoxAnalogAudio.Controls.Add(this.LabelLineIn1IsConnected);
            this.GroupBoxAnalogAudio.Controls.Add(this.LabelMic);
            this.GroupBoxAnalogAudio.Controls.Add(this.LabelLineIn2);
            this.GroupBoxAnalogAudio.Controls.Add(this.LabelLineIn1);
            this.GroupBoxAnalogAudio.Location = new System.Drawing.Point(12, 335);
            this.GroupBoxAnalogAudio.Name = "GroupBoxAnalogAudio";
            this.GroupBoxAnalogAudio.Size = new System.Drawing.Size(338, 94);
            this.GroupBoxAnalogAudio.TabIndex = 5;
            this.GroupBoxAnalogAudio.TabStop = false;
            this.GroupBoxAnalogAudio.Text = "Analog Audio";
            // 
            // LabelMicIsConnected
            // 
            this.LabelMicIsConnected.AutoSize = true;
            this.LabelMicIsConnected.Location = new System.Drawing.Point(151, 72);
            this.LabelMicIsConnected.Name = "LabelMicIsConnected";
            this.LabelMicIsConnected.Size = new System.Drawing.Size(23, 13);
            this.LabelMicIsConnected.TabIndex = 5;
            this.LabelMicIsConnected.Text = "null";
            // 
            // LabelLineIn2IsConnected
            // 
            this.LabelLineIn2IsConnected.AutoSize = true;
            this.LabelLineIn2IsConnected.Location = new System.Drawing.Point(151, 47);
            this.LabelLineIn2IsConnected.Name = "LabelLineIn2IsConnected";
            this.LabelLineIn2IsConnected.Size = new System.Drawing.Size(23, 13);
            this.LabelLineIn2IsConnected.TabIndex = 4;
            this.LabelLineIn2IsConnected.Text = "null";
            // 
            // LabelLineIn1IsConnected
            // 
            this.LabelLineIn1IsConnected.AutoSize = true;
            this.LabelLineIn1IsConnected.Location = new System.Drawing.Point(151, 22);
            this.LabelLineIn1IsConnected.Name = "LabelLineIn1IsConnected";
            this.LabelLineIn1IsConnected.Size = new System.Drawing.Size(23, 13);
            this.LabelLineIn1IsConnected.TabIndex = 3;
            this.LabelLineIn1IsConnected.Text = "null";
            // 
            // LabelMic
            // 
            this.LabelMic.AutoSize = true;
            this.LabelMic.Location = new System.Drawing.Point(10, 72);
            this.LabelMic.Name = "LabelMic";
            this.LabelMic.Size = new System.Drawing.Size(24, 13);
            this.LabelMic.TabIndex = 2;
            this.LabelMic.Text = "Mic";
            // 
            // LabelLineIn2
            // 
            this.LabelLineIn2.AutoSize = true;
            this.LabelLineIn2.Location = new System.Drawing.Point(10, 47);
            this.LabelLineIn2.Name = "LabelLineIn2";
            this.LabelLineIn2.Size = new System.Drawing.Size(42, 13);
            this.LabelLineIn2.TabIndex = 1;
            this.LabelLineIn2.Text = "LineIn2";
            // 
            // LabelLineIn1
            // 
            this.LabelLineIn1.AutoSize = true;
            this.LabelLineIn1.Location = new System.Drawing.Point(10, 22);
            this.LabelLineIn1.Name = "LabelLineIn1";
            this.LabelLineIn1.Size = new System.Drawing.Size(42, 13);
            this.LabelLineIn1.TabIndex = 0;
            this.LabelLineIn1.Text = "LineIn1";
            // 
            // LabelPrimaryVideo
            // 
            this.LabelPrimaryVideo.AutoSize = true;
            this.LabelPrimaryVideo.Location = new System.Drawing.Point(20, 460);
            this.LabelPrimaryVideo.Name = "LabelPrimaryVideo";
            this.LabelPrimaryVideo.Size = new System.Drawing.Size(71, 13);
            this.LabelPrimaryVideo.TabIndex = 3;
            this.LabelPrimaryVideo.Text = "Primary Video";
            // 
            // LabelPrimaryAudio
            // 
            this.LabelPrimaryAudio.AutoSize = true;
            this.LabelPrimaryAudio.Location = new System.Drawing.Point(20, 435);
            this.LabelPrimaryAudio.Name = "LabelPrimaryAudio";
            this.LabelPrimaryAudio.Size = new System.Drawing.Size(71, 13);
            this.LabelPrimaryAudio.TabIndex = 2;
            this.LabelPrimaryAudio.Text = "Primary Audio";
            // 
            // TabPageOutput
            // 
            this.TabPageOutput.Controls.Add(this.DisplayPortBox);
            this.TabPageOutput.Controls.Add(this.HeadphonesBox);
            this.TabPageOutput.Location = new System.Drawing.Point(4, 22);
            this.TabPageOutput.Name = "TabPageOutput";
            this.TabPageOutput.Size = new System.Drawing.Size(363, 541);
            this.TabPageOutput.TabIndex = 5;
            this.TabPageOutput.Text = "Outputs";
            this.TabPageOutput.UseVisualStyleBackColor = true;
            // 
            // DisplayPortBox
            // 
            this.DisplayPortBox.Controls.Add(this.LabelPreviewModeValue);
            this.DisplayPortBox.Controls.Add(this.LabelPreviewMode);
            this.DisplayPortBox.Controls.Add(this.LabelResolutionValue);
            this.DisplayPortBox.Controls.Add(this.LabelResolution);
            this.DisplayPortBox.Controls.Add(this.LabelFramesPerSecValue);
            this.DisplayPortBox.Controls.Add(this.LabelFramesPerSec);
            this.DisplayPortBox.Controls.Add(this.LabelIsActiveValue);
            this.DisplayPortBox.Controls.Add(this.LabelResolutionHeightValue);
            this.DisplayPortBox.Controls.Add(this.LabelResolutionWidthValue);
            this.DisplayPortBox.Controls.Add(this.LabelDisplayPortText);
            this.DisplayPortBox.Controls.Add(this.LabelResolutionHeight);
            this.DisplayPortBox.Controls.Add(this.LabelResolutionWidth);
            this.DisplayPortBox.Location = new System.Drawing.Point(12, 13);
            this.DisplayPortBox.Name = "DisplayPortBox";
            this.DisplayPortBox.Size = new System.Drawing.Size(337, 190);
            this.DisplayPortBox.TabIndex = 17;
            this.DisplayPortBox.TabStop = false;
            this.DisplayPortBox.Text = "Display Port";
            // 
            // LabelPreviewModeValue
            // 
            this.LabelPreviewModeValue.AutoSize = true;
            this.LabelPreviewModeValue.Location = new System.Drawing.Point(154, 135);
            this.LabelPreviewModeValue.Name = "LabelPreviewModeValue";
            this.LabelPreviewModeValue.Size = new System.Drawing.Size(23, 13);
            this.LabelPreviewModeValue.TabIndex = 20;
            this.LabelPreviewModeValue.Text = "null";
            // 
            // LabelPreviewMode
            // 
            this.LabelPreviewMode.AutoSize = true;
            this.LabelPreviewMode.Location = new System.Drawing.Point(28, 135);
            this.LabelPreviewMode.Name = "LabelPreviewMode";
            this.LabelPreviewMode.Size = new System.Drawing.Size(78, 13);
            this.LabelPreviewMode.TabIndex = 19;
            this.LabelPreviewMode.Text = "Preview Mode:";
            // 
            // LabelResolutionValue
            // 
            this.LabelResolutionValue.AutoSize = true;
            this.LabelResolutionValue.Location = new System.Drawing.Point(154, 53);
            this.LabelResolutionValue.Name = "LabelResolutionValue";
            this.LabelResolutionValue.Size = new System.Drawing.Size(23, 13);
            this.LabelResolutionValue.TabIndex = 18;
            this.LabelResolutionValue.Text = "null";
            // 
            // LabelResolution
            // 
            this.LabelResolution.AutoSize = true;
            this.LabelResolution.Location = new System.Drawing.Point(28, 53);
            this.LabelResolution.Name = "LabelResolution";
            this.LabelResolution.Size = new System.Drawing.Size(60, 13);
            this.LabelResolution.TabIndex = 17;
            this.LabelResolution.Text = "Resolution:";
            // 
            // LabelFramesPerSecValue
            // 
            this.LabelFramesPerSecValue.AutoSize = true;
            this.LabelFramesPerSecValue.Location = new System.Drawing.Point(154, 161);
            this.LabelFramesPerSecValue.Name = "LabelFramesPerSecValue";
            this.LabelFramesPerSecValue.Size = new System.Drawing.Size(23, 13);
            this.LabelFramesPerSecValue.TabIndex = 16;
            this.LabelFramesPerSecValue.Text = "null";
            // 
            // LabelFramesPerSec
            // 
            this.LabelFramesPerSec.AutoSize = true;
            this.LabelFramesPerSec.Location = new System.Drawing.Point(28, 161);
            this.LabelFramesPerSec.Name = "LabelFramesPerSec";
            this.LabelFramesPerSec.Size = new System.Drawing.Size(91, 13);
            this.LabelFramesPerSec.TabIndex = 15;
            this.LabelFramesPerSec.Text = "Frames/Seconds:";
            // 
            // LabelIsActiveValue
            // 
            this.LabelIsActiveValue.AutoSize = true;
            this.LabelIsActiveValue.Location = new System.Drawing.Point(154, 27);
            this.LabelIsActiveValue.Name = "LabelIsActiveValue";
            this.LabelIsActiveValue.Size = new System.Drawing.Size(23, 13);
            this.LabelIsActiveValue.TabIndex = 12;
            this.LabelIsActiveValue.Text = "null";
            // 
            // LabelResolutionHeightValue
            // 
            this.LabelResolutionHeightValue.AutoSize = true;
            this.LabelResolutionHeightValue.Location = new System.Drawing.Point(154, 109);
            this.LabelResolutionHeightValue.Name = "LabelResolutionHeightValue";
            this.LabelResolutionHeightValue.Size = new System.Drawing.Size(23, 13);
            this.LabelResolutionHeightValue.TabIndex = 9;
            this.LabelResolutionHeightValue.Text = "null";
            // 
            // LabelResolutionWidthValue
            // 
            this.LabelResolutionWidthValue.AutoSize = true;
            this.LabelResolutionWidthValue.Location = new System.Drawing.Point(154, 82);
            this.LabelResolutionWidthValue.Name = "LabelResolutionWidthValue";
            this.LabelResolutionWidthValue.Size = new System.Drawing.Size(23, 13);
            this.LabelResolutionWidthValue.TabIndex = 8;
            this.LabelResolutionWidthValue.Text = "null";
            // 
            // LabelDisplayPortText
            // 
            this.LabelDisplayPortText.AutoSize = true;
            this.LabelDisplayPortText.Location = new System.Drawing.Point(28, 27);
            this.LabelDisplayPortText.Name = "LabelDisplayPortText";
            this.LabelDisplayPortText.Size = new System.Drawing.Size(29, 13);
            this.LabelDisplayPortText.TabIndex = 4;
            this.LabelDisplayPortText.Text = "Port:";
            // 
            // LabelResolutionHeight
            // 
            this.LabelResolutionHeight.AutoSize = true;
            this.LabelResolutionHeight.Location = new System.Drawing.Point(47, 109);
            this.LabelResolutionHeight.Name = "LabelResolutionHeight";
            this.LabelResolutionHeight.Size = new System.Drawing.Size(41, 13);
            this.LabelResolutionHeight.TabIndex = 1;
            this.LabelResolutionHeight.Text = "Height:";
            // 
            // LabelResolutionWidth
            // 
            this.LabelResolutionWidth.AutoSize = true;
            this.LabelResolutionWidth.Location = new System.Drawing.Point(47, 82);
            this.LabelResolutionWidth.Name = "LabelResolutionWidth";
            this.LabelResolutionWidth.Size = new System.Drawing.Size(38, 13);
            this.LabelResolutionWidth.TabIndex = 0;
            this.LabelResolutionWidth.Text = "Width:";
            // 
            // HeadphonesBox
            // 
            this.HeadphonesBox.Controls.Add(this.LabelHeadphonesLineOut);
            this.HeadphonesBox.Controls.Add(this.LabelIsConnectedValue);
            this.HeadphonesBox.Location = new System.Drawing.Point(12, 213);
            this.HeadphonesBox.Name = "HeadphonesBox";
            this.HeadphonesBox.Size = new System.Drawing.Size(337, 69);
            this.HeadphonesBox.TabIndex = 18;
            this.HeadphonesBox.TabStop = false;
            this.HeadphonesBox.Text = "Headphones";
            // 
            // LabelHeadphonesLineOut
            // 
            this.LabelHeadphonesLineOut.AutoSize = true;
            this.LabelHeadphonesLineOut.Location = new System.Drawing.Point(28, 31);
            this.LabelHeadphonesLineOut.Name = "LabelHeadphonesLineOut";
            this.LabelHeadphonesLineOut.Size = new System.Drawing.Size(48, 13);
            this.LabelHeadphonesLineOut.TabIndex = 5;
            this.LabelHeadphonesLineOut.Text = "Line out:";
            // 
            // LabelIsConnectedValue
            // 
            this.LabelIsConnectedValue.AutoSize = true;
            this.LabelIsConnectedValue.Location = new System.Drawing.Point(154, 31);
            this.LabelIsConnectedValue.Name = "LabelIsConnectedValue";
            this.LabelIsConnectedValue.Size = new System.Drawing.Size(23, 13);
            this.LabelIsConnectedValue.TabIndex = 13;
            this.LabelIsConnectedValue.Text = "null";
            // 
            // TabPageStreamProxy
            // 
            this.TabPageStreamProxy.Controls.Add(this.GroupBoxProxyRtsp);
            this.TabPageStreamProxy.Location = new System.Drawing.Point(4, 22);
            this.TabPageStreamProxy.Name = "TabPageStreamProxy";
            this.TabPageStreamProxy.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageStreamProxy.Size = new System.Drawing.Size(363, 541);
            this.TabPageStreamProxy.TabIndex = 6;
            this.TabPageStreamProxy.Text = "Proxy Stream";
            this.TabPageStreamProxy.UseVisualStyleBackColor = true;
            // 
            // GroupBoxProxyRtsp
            // 
            this.GroupBoxProxyRtsp.Controls.Add(this.labelStream2Type);
            this.GroupBoxProxyRtsp.Controls.Add(this.labelStream1Type);
            this.GroupBoxProxyRtsp.Controls.Add(this.RtspPrimaryUri);
            this.GroupBoxProxyRtsp.Controls.Add(this.RtspSecondaryUri);
            this.GroupBoxProxyRtsp.Controls.Add(this.LabelProxyRtspPrimary);
            this.GroupBoxProxyRtsp.Controls.Add(this.LabelProxyRtspSecondary);
            this.GroupBoxProxyRtsp.Location = new System.Drawing.Point(20, 18);
            this.GroupBoxProxyRtsp.Name = "GroupBoxProxyRtsp";
            this.GroupBoxProxyRtsp.Size = new System.Drawing.Size(320, 167);
            this.GroupBoxProxyRtsp.TabIndex = 18;
            this.GroupBoxProxyRtsp.TabStop = false;
            this.GroupBoxProxyRtsp.Text = "RTSP Proxy Stream";
            // 
            // labelStream2Type
            // 
            this.labelStream2Type.AutoSize = true;
            this.labelStream2Type.Location = new System.Drawing.Point(89, 95);
            this.labelStream2Type.Name = "labelStream2Type";
            this.labelStream2Type.Size = new System.Drawing.Size(70, 13);
            this.labelStream2Type.TabIndex = 20;
            this.labelStream2Type.Text = "( Secondary )";
            // 
            // labelStream1Type
            // 
            this.labelStream1Type.AutoSize = true;
            this.labelStream1Type.Location = new System.Drawing.Point(89, 29);
            this.labelStream1Type.Name = "labelStream1Type";
            this.labelStream1Type.Size = new System.Drawing.Size(53, 13);
            this.labelStream1Type.TabIndex = 19;
            this.labelStream1Type.Text = "( Primary )";
            this.labelStream1Type.Click += new System.EventHandler(this.label1_Click);
            // 
            // RtspPrimaryUri
            // 
            this.RtspPrimaryUri.BackColor = System.Drawing.SystemColors.Window;
            this.RtspPrimaryUri.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RtspPrimaryUri.CausesValidation = false;
            this.RtspPrimaryUri.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RtspPrimaryUri.Location = new System.Drawing.Point(9, 52);
            this.RtspPrimaryUri.Multiline = true;
            this.RtspPrimaryUri.Name = "RtspPrimaryUri";
            this.RtspPrimaryUri.ReadOnly = true;
            this.RtspPrimaryUri.Size = new System.Drawing.Size(295, 35);
            this.RtspPrimaryUri.TabIndex = 19;
            // 
            // RtspSecondaryUri
            // 
            this.RtspSecondaryUri.BackColor = System.Drawing.SystemColors.Window;
            this.RtspSecondaryUri.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RtspSecondaryUri.CausesValidation = false;
            this.RtspSecondaryUri.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RtspSecondaryUri.Location = new System.Drawing.Point(9, 117);
            this.RtspSecondaryUri.Multiline = true;
            this.RtspSecondaryUri.Name = "RtspSecondaryUri";
            this.RtspSecondaryUri.ReadOnly = true;
            this.RtspSecondaryUri.Size = new System.Drawing.Size(295, 33);
            this.RtspSecondaryUri.TabIndex = 9;
            // 
            // LabelProxyRtspPrimary
            // 
            this.LabelProxyRtspPrimary.AutoSize = true;
            this.LabelProxyRtspPrimary.Location = new System.Drawing.Point(6, 29);
            this.LabelProxyRtspPrimary.Name = "LabelProxyRtspPrimary";
            this.LabelProxyRtspPrimary.Size = new System.Drawing.Size(68, 13);
            this.LabelProxyRtspPrimary.TabIndex = 2;
            this.LabelProxyRtspPrimary.Text = "Stream 1 Uri:";
            // 
            // LabelProxyRtspSecondary
            // 
            this.LabelProxyRtspSecondary.AutoSize = true;
            this.LabelProxyRtspSecondary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelProxyRtspSecondary.Location = new System.Drawing.Point(6, 95);
            this.LabelProxyRtspSecondary.Name = "LabelProxyRtspSecondary";
            this.LabelProxyRtspSecondary.Size = new System.Drawing.Size(68, 13);
            this.LabelProxyRtspSecondary.TabIndex = 3;
            this.LabelProxyRtspSecondary.Text = "Stream 2 Uri:";
            // 
            // FormAdvanced
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(391, 588);
            this.Controls.Add(this.TabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAdvanced";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormAdvanced";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAdvanced_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormAdvanced_FormClosed);
            this.groupBoxPrimaryNetworkDevice.ResumeLayout(false);
            this.groupBoxPrimaryNetworkDevice.PerformLayout();
            this.groupBoxPrimaryStatic.ResumeLayout(false);
            this.groupBoxPrimaryStatic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimaryDnsError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimaryGatewayError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimarySubnetError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrimaryAddressError)).EndInit();
            this.groupBoxSecondaryNetworkDevice.ResumeLayout(false);
            this.groupBoxSecondaryNetworkDevice.PerformLayout();
            this.groupBoxSecondaryStatic.ResumeLayout(false);
            this.groupBoxSecondaryStatic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondaryDnsError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondaryGatewayError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondarySubnetError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSecondaryAddressError)).EndInit();
            this.TabControl.ResumeLayout(false);
            this.TabPageGeneral.ResumeLayout(false);
            this.TabPageGeneral.PerformLayout();
            this.TabPageLan.ResumeLayout(false);
            this.TabPageStatus.ResumeLayout(false);
            this.TabPageStatus.PerformLayout();
            this.TabControlRecording.ResumeLayout(false);
            this.TabCurrentScheduleRecording.ResumeLayout(false);
            this.TabCurrentScheduleRecording.PerformLayout();
            this.TabNextScheduleRecording.ResumeLayout(false);
            this.TabNextScheduleRecording.PerformLayout();
            this.StatusBox.ResumeLayout(false);
            this.StatusBox.PerformLayout();
            this.TabPageSessions.ResumeLayout(false);
            this.PanelListSessions.ResumeLayout(false);
            this.PanelListSessions.PerformLayout();
            this.TabPageInputs.ResumeLayout(false);
            this.TabPageInputs.PerformLayout();
            this.GroupBoxHDMIs.ResumeLayout(false);
            this.GroupBoxAnalogAudio.ResumeLayout(false);
            this.GroupBoxAnalogAudio.PerformLayout();
            this.TabPageOutput.ResumeLayout(false);
            this.DisplayPortBox.ResumeLayout(false);
            this.DisplayPortBox.PerformLayout();
            this.HeadphonesBox.ResumeLayout(false);
            this.HeadphonesBox.PerformLayout();
            this.TabPageStreamProxy.ResumeLayout(false);
            this.GroupBoxProxyRtsp.ResumeLayout(false);
            this.GroupBoxProxyRtsp.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxPrimaryNetworkDevice;
        private System.Windows.Forms.RadioButton radioButtonPrimaryStatic;
        private System.Windows.Forms.RadioButton radioButtonPrimaryDHCP;
        private System.Windows.Forms.GroupBox groupBoxPrimaryStatic;
        private System.Windows.Forms.Label labelPrimaryAddress;
        private System.Windows.Forms.TextBox textBoxPrimaryGateway;
        private System.Windows.Forms.Label labelPrimaryGateway;
        private System.Windows.Forms.TextBox textBoxPrimarySubnet;
        private System.Windows.Forms.Label labelPrimarySubnet;
        private System.Windows.Forms.TextBox textBoxPrimaryAddress;
        private System.Windows.Forms.Button buttonPrimaryCancel;
        private System.Windows.Forms.Button buttonPrimaryApply;
        private System.Windows.Forms.GroupBox groupBoxSecondaryNetworkDevice;
        private System.Windows.Forms.Button buttonSecondaryCancel;
        private System.Windows.Forms.Button buttonSecondaryApply;
        private System.Windows.Forms.RadioButton radioButtonSecondaryStatic;
        private System.Windows.Forms.RadioButton radioButtonSecondaryDHCP;
        private System.Windows.Forms.GroupBox groupBoxSecondaryStatic;
        private System.Windows.Forms.TextBox textBoxSecondaryGateway;
        private System.Windows.Forms.Label labelSecondaryGateway;
        private System.Windows.Forms.TextBox textBoxSecondarySubnet;
        private System.Windows.Forms.Label labelSecondarySubnet;
        private System.Windows.Forms.TextBox textBoxSecondaryAddress;
        private System.Windows.Forms.Label labelSecondaryAddress;
        private System.Windows.Forms.TextBox textBoxPrimaryDNS;
        private System.Windows.Forms.Label labelPrimaryDNS;
        private System.Windows.Forms.TextBox textBoxSecondaryDNS;
        private System.Windows.Forms.Label labelSecondaryDNS;
        private System.Windows.Forms.PictureBox pictureBoxPrimaryDnsError;
        private System.Windows.Forms.PictureBox pictureBoxPrimaryGatewayError;
        private System.Windows.Forms.PictureBox pictureBoxPrimarySubnetError;
        private System.Windows.Forms.PictureBox pictureBoxPrimaryAddressError;
        private System.Windows.Forms.PictureBox pictureBoxSecondaryDnsError;
        private System.Windows.Forms.PictureBox pictureBoxSecondaryGatewayError;
        private System.Windows.Forms.PictureBox pictureBoxSecondarySubnetError;
        private System.Windows.Forms.PictureBox pictureBoxSecondaryAddressError;
        private System.Windows.Forms.ToolTip toolTipErrorMessages;
        private System.Windows.Forms.Button buttonGetLogs;
        private System.Windows.Forms.Label labelXML;
        private System.Windows.Forms.Label labelPCB;
        private System.Windows.Forms.Label labelPrimaryMacAddress;
        private System.Windows.Forms.Label labelSecondaryMacAddress;
        private System.Windows.Forms.Label labelXmlValue;
        private System.Windows.Forms.Label labelPcbValue;
        private System.Windows.Forms.Label labelSubSysIdValue;
        private System.Windows.Forms.Label labelSubSysID;
        private System.Windows.Forms.Button buttonFormatSSD;
        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.TabPage TabPageGeneral;
        private System.Windows.Forms.TabPage TabPageLan;
        private System.Windows.Forms.Label labelCertificateValue;
        private System.Windows.Forms.Label labelCertificate;
        private System.Windows.Forms.Button buttonCertificateInformation;
        private System.Windows.Forms.TabPage TabPageStatus;
        private System.Windows.Forms.TabControl TabControlRecording;
        private System.Windows.Forms.TabPage TabCurrentScheduleRecording;
        private System.Windows.Forms.Label labelRecordingNameValue1;
        private System.Windows.Forms.Label labelRecordingStartValue1;
        private System.Windows.Forms.Label labelRecordingEndValue1;
        private System.Windows.Forms.Label labelRecordingBroadcastValue1;
        private System.Windows.Forms.Label labelRecordingName1;
        private System.Windows.Forms.Label labelRecordingStart1;
        private System.Windows.Forms.Label labelRecordingEnd1;
        private System.Windows.Forms.Label labelRecordingBroadcast1;
        private System.Windows.Forms.TabPage TabNextScheduleRecording;
        private System.Windows.Forms.Label labelRecordingName2;
        private System.Windows.Forms.Label labelRecordingStart2;
        private System.Windows.Forms.Label labelRecordingEnd2;
        private System.Windows.Forms.Label labelRecordingBroadcast2;
        private System.Windows.Forms.Label labelRecordingNameValue2;
        private System.Windows.Forms.Label labelRecordingStartValue2;
        private System.Windows.Forms.Label labelRecordingEndValue2;
        private System.Windows.Forms.Label labelRecordingBroadcastValue2;
        private System.Windows.Forms.Label labelCurrentTimeValue;
        private System.Windows.Forms.GroupBox StatusBox;
        private System.Windows.Forms.Label labelWebConnectionValue;
        private System.Windows.Forms.Label labelNtpValue;
        private System.Windows.Forms.Label labelRecordingStateValue;
        private System.Windows.Forms.Label labelTemperatureValue;
        private System.Windows.Forms.Label labelSSDUsageValue;
        private System.Windows.Forms.Label LabelWebConnection;
        private System.Windows.Forms.Label LabelNtp;
        private System.Windows.Forms.Label LabelRecordingState;
        private System.Windows.Forms.Label LabelTemperature;
        private System.Windows.Forms.Label LabelSSDUsage;
        private System.Windows.Forms.Label LabelCurrentTime;
        private System.Windows.Forms.Label LabelSerialNumValue;
        private System.Windows.Forms.Label LabelDeviceSerialNumber;
        private System.Windows.Forms.Label LabelNameValue;
        private System.Windows.Forms.Label LabelDeviceName;
        private System.Windows.Forms.Label LabelFirmwareValue;
        private System.Windows.Forms.Label LabelFirmwareVersion;
        private System.Windows.Forms.TabPage TabPageSessions;
        private System.Windows.Forms.Label LabelSessions;
        private System.Windows.Forms.FlowLayoutPanel PanelListSessions;
        private System.Windows.Forms.Label LabelSessionMessage;
        private System.Windows.Forms.Label labelCurrentUploadStatusValue;
        private System.Windows.Forms.Label labelLastUploadStatusValue;
        private System.Windows.Forms.Label LabelCurrentUploadStatus;
        private System.Windows.Forms.Label LabelLastUploadStatus;
        private System.Windows.Forms.Button ButtonGetJournalUpload;
        private System.Windows.Forms.TabPage TabPageInputs;
        private System.Windows.Forms.Label LabelPrimaryVideoValue;
        private System.Windows.Forms.Label LabelPrimaryAudioValue;
        private System.Windows.Forms.GroupBox GroupBoxHDMIs;
        private System.Windows.Forms.GroupBox GroupBoxAnalogAudio;
        private System.Windows.Forms.Label LabelMicIsConnected;
        private System.Windows.Forms.Label LabelLineIn2IsConnected;
        private System.Windows.Forms.Label LabelLineIn1IsConnected;
        private System.Windows.Forms.Label LabelMic;
        private System.Windows.Forms.Label LabelLineIn2;
        private System.Windows.Forms.Label LabelLineIn1;
        private System.Windows.Forms.Label LabelPrimaryVideo;
        private System.Windows.Forms.Label LabelPrimaryAudio;
        private System.Windows.Forms.FlowLayoutPanel PanelHDMI;
        private System.Windows.Forms.TabPage TabPageOutput;
        private System.Windows.Forms.Label LabelHeadphones;
        private System.Windows.Forms.Label LabelHeadphonesLineOut;
        private System.Windows.Forms.Label LabelDisplayPortText;
        private System.Windows.Forms.Label LabelResolutionHeight;
        private System.Windows.Forms.Label LabelResolutionWidth;
        private System.Windows.Forms.Label LabelResolutionHeightValue;
        private System.Windows.Forms.Label LabelResolutionWidthValue;
        private System.Windows.Forms.Label LabelIsConnectedValue;
        private System.Windows.Forms.Label LabelIsActiveValue;
        private System.Windows.Forms.Label LabelFramesPerSec;
        private System.Windows.Forms.Label LabelFramesPerSecValue;
        private System.Windows.Forms.GroupBox DisplayPortBox;
        private System.Windows.Forms.GroupBox HeadphonesBox;
        private System.Windows.Forms.Label LabelResolution;
        private System.Windows.Forms.Label LabelResolutionValue;
        private System.Windows.Forms.Label LabelPreviewModeValue;
        private System.Windows.Forms.Label LabelPreviewMode;
        private System.Windows.Forms.Button buttonEraseLogs;
        private System.Windows.Forms.ProgressBar progressBarLogs;
        private System.Windows.Forms.Button buttonReboot;
        private System.Windows.Forms.Button buttonEnableRemoteDebugging;
        private System.Windows.Forms.TabPage TabPageStreamProxy;
        private System.Windows.Forms.GroupBox GroupBoxProxyRtsp;
        private System.Windows.Forms.Label LabelProxyRtspPrimary;
        private System.Windows.Forms.Label LabelProxyRtspSecondary;
        private System.Windows.Forms.TextBox RtspSecondaryUri;
        private System.Windows.Forms.TextBox RtspPrimaryUri;
        private System.Windows.Forms.Label labelStream1Type;
        private System.Windows.Forms.Label labelStream2Type;
    }
}
