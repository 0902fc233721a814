using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELVELIN.SSDP;

namespace Sv2Updater
{
	public partial class NetworkUpdaterUI : System.Windows.Forms.Form
	{
		/// <summary>
		/// Designer layout; panelSetDevicePassword starts hidden, overlapping the device list group
		/// box.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.groupBoxControls = new System.Windows.Forms.GroupBox();
			this.flowLayoutPanelDeviceList = new System.Windows.Forms.FlowLayoutPanel();
			this.contextMenuStripDeviceList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemSort = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSortByName = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSortBySerialNumber = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSortByAddress = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSortByRequiresUpdate = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDeselectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.btnConfigureDevices = new System.Windows.Forms.Button();
			this.CheckBoxResetConfiguration = new System.Windows.Forms.CheckBox();
			this.CheckBoxDeployLocally = new System.Windows.Forms.CheckBox();
			this.CheckBoxSyncTime = new System.Windows.Forms.CheckBox();
			this.buttonUpdate = new System.Windows.Forms.Button();
			this.labelIPAddress = new System.Windows.Forms.Label();
			this.buttonStartuPnPDetection = new System.Windows.Forms.Button();
			this.textBoxIPAddress = new System.Windows.Forms.TextBox();
			this.labelStatus = new System.Windows.Forms.Label();
			this.backgroundWorkerUpdateFirmware = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerAddDevices = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerCheckSelection = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerAutomaticallyStart = new System.ComponentModel.BackgroundWorker();
			this.labelCheckTextWidth = new System.Windows.Forms.Label();
			this.panelDetection = new System.Windows.Forms.Panel();
			this.PanelRadioButtonIP = new System.Windows.Forms.Panel();
			this.PanelIP = new System.Windows.Forms.Panel();
			this.ButtonIP = new System.Windows.Forms.Button();
			this.radioAutomatic = new System.Windows.Forms.RadioButton();
			this.radioManual = new System.Windows.Forms.RadioButton();
			this.LabelSearch = new System.Windows.Forms.Label();
			this.pictureStep1 = new System.Windows.Forms.PictureBox();
			this.panelConfiguration = new System.Windows.Forms.Panel();
			this.LabelConfiguration = new System.Windows.Forms.Label();
			this.pictureStep2 = new System.Windows.Forms.PictureBox();
			this.panelUpdate = new System.Windows.Forms.Panel();
			this.LabelUpdate = new System.Windows.Forms.Label();
			this.pictureStep3 = new System.Windows.Forms.PictureBox();
			this.buttonShowHideLog = new System.Windows.Forms.Button();
			this.buttonSilent = new System.Windows.Forms.Button();
			this.panelSetDevicePassword = new System.Windows.Forms.Panel();
			this.labelSetDevicePassword = new System.Windows.Forms.Label();
			this.pictureStep0 = new System.Windows.Forms.PictureBox();
			this.buttonSetDevicePassword = new System.Windows.Forms.Button();
			this.listBoxLog = new System.Windows.Forms.ListBox();
			this.groupBoxControls.SuspendLayout();
			this.contextMenuStripDeviceList.SuspendLayout();
			this.panelDetection.SuspendLayout();
			this.PanelRadioButtonIP.SuspendLayout();
			this.PanelIP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep1)).BeginInit();
			this.panelConfiguration.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep2)).BeginInit();
			this.panelUpdate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep3)).BeginInit();
			this.panelSetDevicePassword.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep0)).BeginInit();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(12, 496);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(957, 20);
			this.progressBar.TabIndex = 6;
			this.progressBar.Visible = false;
			// 
			// groupBoxControls
			// 
			this.groupBoxControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxControls.Controls.Add(this.flowLayoutPanelDeviceList);
			this.groupBoxControls.Location = new System.Drawing.Point(394, 12);
			this.groupBoxControls.Name = "groupBoxControls";
			this.groupBoxControls.Size = new System.Drawing.Size(575, 442);
			this.groupBoxControls.TabIndex = 9;
			this.groupBoxControls.TabStop = false;
			// 
			// flowLayoutPanelDeviceList
			// 
			this.flowLayoutPanelDeviceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.flowLayoutPanelDeviceList.AutoScroll = true;
			this.flowLayoutPanelDeviceList.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flowLayoutPanelDeviceList.ContextMenuStrip = this.contextMenuStripDeviceList;
			this.flowLayoutPanelDeviceList.Location = new System.Drawing.Point(6, 16);
			this.flowLayoutPanelDeviceList.Name = "flowLayoutPanelDeviceList";
			this.flowLayoutPanelDeviceList.Size = new System.Drawing.Size(563, 420);
			this.flowLayoutPanelDeviceList.TabIndex = 0;
			// 
			// contextMenuStripDeviceList
			// 
			this.contextMenuStripDeviceList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemSort,
			this.toolStripMenuItemDeselectAll});
			this.contextMenuStripDeviceList.Name = "contextMenuStripDeviceList";
			this.contextMenuStripDeviceList.ShowItemToolTips = false;
			this.contextMenuStripDeviceList.Size = new System.Drawing.Size(233, 48);
			// 
			// toolStripMenuItemSort
			// 
			this.toolStripMenuItemSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuItemSortByName,
			this.menuItemSortBySerialNumber,
			this.menuItemSortByAddress,
			this.menuItemSortByRequiresUpdate});
			this.toolStripMenuItemSort.Name = "toolStripMenuItemSort";
			this.toolStripMenuItemSort.Size = new System.Drawing.Size(232, 22);
			this.toolStripMenuItemSort.Text = "toolStripMenuItemSort";
			// 
			// menuItemSortByName
			// 
			this.menuItemSortByName.Name = "menuItemSortByName";
			this.menuItemSortByName.Size = new System.Drawing.Size(246, 22);
			this.menuItemSortByName.Text = "menuItemSortByName";
			this.menuItemSortByName.Click += new System.EventHandler(this.menuItemSortByName_Click);
			// 
			// menuItemSortBySerialNumber
			// 
			this.menuItemSortBySerialNumber.Name = "menuItemSortBySerialNumber";
			this.menuItemSortBySerialNumber.Size = new System.Drawing.Size(246, 22);
			this.menuItemSortBySerialNumber.Text = "menuItemSortBySerialNumber";
			this.menuItemSortBySerialNumber.Click += new System.EventHandler(this.menuItemSortBySerialNumber_Click);
			// 
			// menuItemSortByAddress
			// 
			this.menuItemSortByAddress.Name = "menuItemSortByAddress";
			this.menuItemSortByAddress.Size = new System.Drawing.Size(246, 22);
			this.menuItemSortByAddress.Text = "menuItemSortByAddress";
			this.menuItemSortByAddress.Click += new System.EventHandler(this.menuItemSortByAddress_Click);
			// 
			// menuItemSortByRequiresUpdate
			// 
			this.menuItemSortByRequiresUpdate.Name = "menuItemSortByRequiresUpdate";
			this.menuItemSortByRequiresUpdate.Size = new System.Drawing.Size(246, 22);
			this.menuItemSortByRequiresUpdate.Text = "menuItemSortByRequiresUpdate";
			this.menuItemSortByRequiresUpdate.Click += new System.EventHandler(this.menuItemSortByRequiresUpdate_Click);
			// 
			// toolStripMenuItemDeselectAll
			// 
			this.toolStripMenuItemDeselectAll.Name = "toolStripMenuItemDeselectAll";
			this.toolStripMenuItemDeselectAll.Size = new System.Drawing.Size(232, 22);
			this.toolStripMenuItemDeselectAll.Text = "toolStripMenuItemDeselectAll";
			this.toolStripMenuItemDeselectAll.Click += new System.EventHandler(this.toolStripMenuItemDeselectAll_Click);
			// 
			// btnConfigureDevices
			// 
			this.btnConfigureDevices.BackColor = System.Drawing.SystemColors.ControlLight;
			this.btnConfigureDevices.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnConfigureDevices.Location = new System.Drawing.Point(216, 51);
			this.btnConfigureDevices.Name = "btnConfigureDevices";
			this.btnConfigureDevices.Size = new System.Drawing.Size(160, 30);
			this.btnConfigureDevices.TabIndex = 60;
			this.btnConfigureDevices.Text = "Options...";
			this.btnConfigureDevices.UseVisualStyleBackColor = false;
			this.btnConfigureDevices.Click += new System.EventHandler(this.btnConfigureDevices_Click);
			// 
			// CheckBoxResetConfiguration
			// 
			this.CheckBoxResetConfiguration.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CheckBoxResetConfiguration.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
			this.CheckBoxResetConfiguration.Location = new System.Drawing.Point(76, 70);
			this.CheckBoxResetConfiguration.Name = "CheckBoxResetConfiguration";
			this.CheckBoxResetConfiguration.Size = new System.Drawing.Size(273, 25);
			this.CheckBoxResetConfiguration.TabIndex = 71;
			this.CheckBoxResetConfiguration.Text = "CheckBoxResetConfiguration";
			this.CheckBoxResetConfiguration.UseVisualStyleBackColor = true;
			this.CheckBoxResetConfiguration.CheckedChanged += new System.EventHandler(this.CheckBoxResetConfiguration_CheckedChanged);
			// 
			// CheckBoxDeployLocally
			// 
			this.CheckBoxDeployLocally.Checked = true;
			this.CheckBoxDeployLocally.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckBoxDeployLocally.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CheckBoxDeployLocally.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
			this.CheckBoxDeployLocally.Location = new System.Drawing.Point(76, 93);
			this.CheckBoxDeployLocally.Name = "CheckBoxDeployLocally";
			this.CheckBoxDeployLocally.Size = new System.Drawing.Size(226, 25);
			this.CheckBoxDeployLocally.TabIndex = 72;
			this.CheckBoxDeployLocally.Text = "CheckBoxDeployLocally";
			this.CheckBoxDeployLocally.UseVisualStyleBackColor = true;
			this.CheckBoxDeployLocally.CheckedChanged += new System.EventHandler(this.CheckBoxDeployLocally_CheckedChanged);
			// 
			// CheckBoxSyncTime
			// 
			this.CheckBoxSyncTime.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.CheckBoxSyncTime.Checked = true;
			this.CheckBoxSyncTime.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckBoxSyncTime.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CheckBoxSyncTime.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
			this.CheckBoxSyncTime.Location = new System.Drawing.Point(76, 47);
			this.CheckBoxSyncTime.Name = "CheckBoxSyncTime";
			this.CheckBoxSyncTime.Size = new System.Drawing.Size(270, 25);
			this.CheckBoxSyncTime.TabIndex = 70;
			this.CheckBoxSyncTime.Text = "CheckBoxSyncTime";
			this.CheckBoxSyncTime.UseVisualStyleBackColor = true;
			this.CheckBoxSyncTime.CheckedChanged += new System.EventHandler(this.CheckBoxSyncTime_CheckedChanged);
			// 
			// buttonUpdate
			// 
			this.buttonUpdate.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonUpdate.BackColor = System.Drawing.SystemColors.ControlLight;
			this.buttonUpdate.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUpdate.Location = new System.Drawing.Point(216, 124);
			this.buttonUpdate.Name = "buttonUpdate";
			this.buttonUpdate.Size = new System.Drawing.Size(160, 30);
			this.buttonUpdate.TabIndex = 80;
			this.buttonUpdate.Text = "Update";
			this.buttonUpdate.UseVisualStyleBackColor = false;
			this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
			// 
			// labelIPAddress
			// 
			this.labelIPAddress.AutoSize = true;
			this.labelIPAddress.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelIPAddress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
			this.labelIPAddress.Location = new System.Drawing.Point(2, 4);
			this.labelIPAddress.Name = "labelIPAddress";
			this.labelIPAddress.Size = new System.Drawing.Size(30, 13);
			this.labelIPAddress.TabIndex = 10;
			this.labelIPAddress.Text = "URL:";
			// 
			// buttonStartuPnPDetection
			// 
			this.buttonStartuPnPDetection.BackColor = System.Drawing.SystemColors.ControlLight;
			this.buttonStartuPnPDetection.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonStartuPnPDetection.Location = new System.Drawing.Point(216, 146);
			this.buttonStartuPnPDetection.Name = "buttonStartuPnPDetection";
			this.buttonStartuPnPDetection.Size = new System.Drawing.Size(160, 30);
			this.buttonStartuPnPDetection.TabIndex = 50;
			this.buttonStartuPnPDetection.Text = "Search";
			this.buttonStartuPnPDetection.UseVisualStyleBackColor = false;
			this.buttonStartuPnPDetection.Click += new System.EventHandler(this.buttonStartuPnPDetection_Click);
			// 
			// textBoxIPAddress
			// 
			this.textBoxIPAddress.Location = new System.Drawing.Point(3, 23);
			this.textBoxIPAddress.Name = "textBoxIPAddress";
			this.textBoxIPAddress.Size = new System.Drawing.Size(251, 22);
			this.textBoxIPAddress.TabIndex = 30;
			this.textBoxIPAddress.TextChanged += new System.EventHandler(this.textBoxIPAddress_TextChanged);
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelStatus.BackColor = System.Drawing.Color.Gainsboro;
			this.labelStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelStatus.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelStatus.Location = new System.Drawing.Point(12, 466);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(929, 23);
			this.labelStatus.TabIndex = 10;
			this.labelStatus.Text = "labelStatus";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// backgroundWorkerUpdateFirmware
			// 
			this.backgroundWorkerUpdateFirmware.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerUpdateFirmware_DoWork);

			// 
			// backgroundWorkerAddDevices
			// 
			this.backgroundWorkerAddDevices.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerAddDevices_DoWork);
			// 
			// backgroundWorkerCheckSelection
			// 
			this.backgroundWorkerCheckSelection.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCheckSelection_DoWork);
			// 
			// backgroundWorkerAutomaticallyStart
			// 
			this.backgroundWorkerAutomaticallyStart.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerAutomaticallyStart_DoWork);
			// 
			// labelCheckTextWidth
			// 
			this.labelCheckTextWidth.AutoSize = true;
			this.labelCheckTextWidth.Location = new System.Drawing.Point(364, 4);
			this.labelCheckTextWidth.Name = "labelCheckTextWidth";
			this.labelCheckTextWidth.Size = new System.Drawing.Size(0, 13);
			this.labelCheckTextWidth.TabIndex = 14;
			this.labelCheckTextWidth.Visible = false;
			// 
			// panelDetection
			// 
			this.panelDetection.Controls.Add(this.PanelRadioButtonIP);
			this.panelDetection.Controls.Add(this.LabelSearch);
			this.panelDetection.Controls.Add(this.buttonStartuPnPDetection);
			this.panelDetection.Controls.Add(this.pictureStep1);
			this.panelDetection.Location = new System.Drawing.Point(12, 12);
			this.panelDetection.Name = "panelDetection";
			this.panelDetection.Size = new System.Drawing.Size(376, 176);
			this.panelDetection.TabIndex = 15;
			// 
			// PanelRadioButtonIP
			// 
			this.PanelRadioButtonIP.Controls.Add(this.PanelIP);
			this.PanelRadioButtonIP.Controls.Add(this.radioAutomatic);
			this.PanelRadioButtonIP.Controls.Add(this.radioManual);
			this.PanelRadioButtonIP.Location = new System.Drawing.Point(76, 47);
			this.PanelRadioButtonIP.Name = "PanelRadioButtonIP";
			this.PanelRadioButtonIP.Size = new System.Drawing.Size(297, 99);
			this.PanelRadioButtonIP.TabIndex = 18;
			// 
			// PanelIP
			// 
			this.PanelIP.Controls.Add(this.labelIPAddress);
			this.PanelIP.Controls.Add(this.ButtonIP);
			this.PanelIP.Controls.Add(this.textBoxIPAddress);
			this.PanelIP.Enabled = false;
			this.PanelIP.Location = new System.Drawing.Point(16, 46);
			this.PanelIP.Name = "PanelIP";
			this.PanelIP.Size = new System.Drawing.Size(278, 47);
			this.PanelIP.TabIndex = 17;
			// 
			// ButtonIP
			// 
			this.ButtonIP.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ButtonIP.Location = new System.Drawing.Point(254, 22);
			this.ButtonIP.Name = "ButtonIP";
			this.ButtonIP.Size = new System.Drawing.Size(24, 24);
			this.ButtonIP.TabIndex = 31;
			this.ButtonIP.Text = "...";
			this.ButtonIP.UseVisualStyleBackColor = true;
			this.ButtonIP.Click += new System.EventHandler(this.ButtonIP_Click);
			// 
			// radioAutomatic
			// 
			this.radioAutomatic.AutoSize = true;
			this.radioAutomatic.Checked = true;
			this.radioAutomatic.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioAutomatic.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
			this.radioAutomatic.Location = new System.Drawing.Point(0, 0);
			this.radioAutomatic.Name = "radioAutomatic";
			this.radioAutomatic.Size = new System.Drawing.Size(77, 17);
			this.radioAutomatic.TabIndex = 10;
			this.radioAutomatic.TabStop = true;
			this.radioAutomatic.Text = "Automatic";
			this.radioAutomatic.UseVisualStyleBackColor = true;
			this.radioAutomatic.CheckedChanged += new System.EventHandler(this.radioAutomatic_CheckedChanged);
			// 
			// radioManual
			// 
			this.radioManual.AutoSize = true;
			this.radioManual.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioManual.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
			this.radioManual.Location = new System.Drawing.Point(0, 23);
			this.radioManual.Name = "radioManual";
			this.radioManual.Size = new System.Drawing.Size(64, 17);
			this.radioManual.TabIndex = 11;
			this.radioManual.Text = "Manual";
			this.radioManual.UseVisualStyleBackColor = true;
			this.radioManual.CheckedChanged += new System.EventHandler(this.radioAutomatic_CheckedChanged);
			this.radioManual.Click += new System.EventHandler(this.radioManual_Click);
			// 
			// LabelSearch
			// 
			this.LabelSearch.AutoSize = true;
			this.LabelSearch.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LabelSearch.Location = new System.Drawing.Point(64, 14);
			this.LabelSearch.Name = "LabelSearch";
			this.LabelSearch.Size = new System.Drawing.Size(150, 25);
			this.LabelSearch.TabIndex = 15;
			this.LabelSearch.Text = "SearchForDevices";
			// 
			// pictureStep1
			// 
			this.pictureStep1.Location = new System.Drawing.Point(0, 0);
			this.pictureStep1.Name = "pictureStep1";
			this.pictureStep1.Size = new System.Drawing.Size(64, 64);
			this.pictureStep1.TabIndex = 12;
			this.pictureStep1.TabStop = false;
			// 
			// panelConfiguration
			// 
			this.panelConfiguration.Controls.Add(this.LabelConfiguration);
			this.panelConfiguration.Controls.Add(this.pictureStep2);
			this.panelConfiguration.Controls.Add(this.btnConfigureDevices);
			this.panelConfiguration.Location = new System.Drawing.Point(12, 204);
			this.panelConfiguration.Name = "panelConfiguration";
			this.panelConfiguration.Size = new System.Drawing.Size(376, 81);
			this.panelConfiguration.TabIndex = 16;
			// 
			// LabelConfiguration
			// 
			this.LabelConfiguration.AutoSize = true;
			this.LabelConfiguration.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LabelConfiguration.Location = new System.Drawing.Point(64, 12);
			this.LabelConfiguration.Name = "LabelConfiguration";
			this.LabelConfiguration.Size = new System.Drawing.Size(150, 25);
			this.LabelConfiguration.TabIndex = 16;
			this.LabelConfiguration.Text = "ConfigureDevices";
			// 
			// pictureStep2
			// 
			this.pictureStep2.Location = new System.Drawing.Point(0, 0);
			this.pictureStep2.Name = "pictureStep2";
			this.pictureStep2.Size = new System.Drawing.Size(64, 64);
			this.pictureStep2.TabIndex = 1;
			this.pictureStep2.TabStop = false;
			// 
			// panelUpdate
			// 
			this.panelUpdate.Controls.Add(this.LabelUpdate);
			this.panelUpdate.Controls.Add(this.pictureStep3);
			this.panelUpdate.Controls.Add(this.buttonUpdate);
			this.panelUpdate.Controls.Add(this.CheckBoxResetConfiguration);
			this.panelUpdate.Controls.Add(this.CheckBoxDeployLocally);
			this.panelUpdate.Controls.Add(this.CheckBoxSyncTime);
			this.panelUpdate.Location = new System.Drawing.Point(12, 300);
			this.panelUpdate.Name = "panelUpdate";
			this.panelUpdate.Size = new System.Drawing.Size(376, 154);
			this.panelUpdate.TabIndex = 17;
			// 
			// LabelUpdate
			// 
			this.LabelUpdate.AutoSize = true;
			this.LabelUpdate.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LabelUpdate.Location = new System.Drawing.Point(64, 14);
			this.LabelUpdate.Name = "LabelUpdate";
			this.LabelUpdate.Size = new System.Drawing.Size(196, 25);
			this.LabelUpdate.TabIndex = 17;
			this.LabelUpdate.Text = "UpdateSelectedDevices";
			// 
			// pictureStep3
			// 
			this.pictureStep3.Location = new System.Drawing.Point(0, 0);
			this.pictureStep3.Name = "pictureStep3";
			this.pictureStep3.Size = new System.Drawing.Size(64, 64);
			this.pictureStep3.TabIndex = 15;
			this.pictureStep3.TabStop = false;
			// 
			// buttonShowHideLog
			// 
			this.buttonShowHideLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonShowHideLog.BackColor = System.Drawing.SystemColors.ControlLight;
			this.buttonShowHideLog.BackgroundImage = global::Sv2Updater.Properties.PrivateResources.arrow_down;
			this.buttonShowHideLog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.buttonShowHideLog.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonShowHideLog.FlatAppearance.BorderSize = 0;
			this.buttonShowHideLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonShowHideLog.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonShowHideLog.Location = new System.Drawing.Point(947, 466);
			this.buttonShowHideLog.Name = "buttonShowHideLog";
			this.buttonShowHideLog.Size = new System.Drawing.Size(22, 22);
			this.buttonShowHideLog.TabIndex = 100;
			this.buttonShowHideLog.UseVisualStyleBackColor = false;
			this.buttonShowHideLog.Click += new System.EventHandler(this.buttonShowHideLog_Click);
			// 
			// buttonSilent
			// 
			this.buttonSilent.BackColor = System.Drawing.Color.Black;
			this.buttonSilent.Enabled = false;
			this.buttonSilent.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonSilent.ForeColor = System.Drawing.Color.Black;
			this.buttonSilent.Location = new System.Drawing.Point(969, -13);
			this.buttonSilent.Name = "buttonSilent";
			this.buttonSilent.Size = new System.Drawing.Size(196, 64);
			this.buttonSilent.TabIndex = 18;
			this.buttonSilent.UseVisualStyleBackColor = false;
			this.buttonSilent.Visible = false;
			// 
			// panelSetDevicePassword
			// 
			this.panelSetDevicePassword.Controls.Add(this.labelSetDevicePassword);
			this.panelSetDevicePassword.Controls.Add(this.pictureStep0);
			this.panelSetDevicePassword.Controls.Add(this.buttonSetDevicePassword);
			this.panelSetDevicePassword.Location = new System.Drawing.Point(394, 4);
			this.panelSetDevicePassword.Name = "panelSetDevicePassword";
			this.panelSetDevicePassword.Size = new System.Drawing.Size(376, 81);
			this.panelSetDevicePassword.TabIndex = 0;
			this.panelSetDevicePassword.Visible = false;
			// 
			// labelSetDevicePassword
			// 
			this.labelSetDevicePassword.AutoSize = true;
			this.labelSetDevicePassword.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelSetDevicePassword.Location = new System.Drawing.Point(64, 12);
			this.labelSetDevicePassword.Name = "labelSetDevicePassword";
			this.labelSetDevicePassword.Size = new System.Drawing.Size(205, 25);
			this.labelSetDevicePassword.TabIndex = 16;
			this.labelSetDevicePassword.Text = "LabelSetDevicePassword";
			// 
			// pictureStep0
			// 
			this.pictureStep0.Location = new System.Drawing.Point(0, 0);
			this.pictureStep0.Name = "pictureStep0";
			this.pictureStep0.Size = new System.Drawing.Size(64, 64);
			this.pictureStep0.TabIndex = 1;
			this.pictureStep0.TabStop = false;
			// 
			// buttonSetDevicePassword
			// 
			this.buttonSetDevicePassword.BackColor = System.Drawing.SystemColors.ControlLight;
			this.buttonSetDevicePassword.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonSetDevicePassword.Location = new System.Drawing.Point(216, 51);
			this.buttonSetDevicePassword.Name = "buttonSetDevicePassword";
			this.buttonSetDevicePassword.Size = new System.Drawing.Size(160, 30);
			this.buttonSetDevicePassword.TabIndex = 1;
			this.buttonSetDevicePassword.Text = "ButtonSetDevicePassword";
			this.buttonSetDevicePassword.UseVisualStyleBackColor = false;
			this.buttonSetDevicePassword.Click += new System.EventHandler(this.buttonSetDevicePassword_Click);
			// 
			// listBoxLog
			// 
			this.listBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxLog.FormattingEnabled = true;
			this.listBoxLog.Location = new System.Drawing.Point(15, 542);
			this.listBoxLog.Name = "listBoxLog";
			this.listBoxLog.ScrollAlwaysVisible = true;
			this.listBoxLog.Size = new System.Drawing.Size(954, 147);
			this.listBoxLog.TabIndex = 8;
			// 
			// NetworkUpdaterUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(981, 528);
			this.Controls.Add(this.listBoxLog);
			this.Controls.Add(this.panelSetDevicePassword);
			this.Controls.Add(this.buttonSilent);
			this.Controls.Add(this.panelUpdate);
			this.Controls.Add(this.panelConfiguration);
			this.Controls.Add(this.panelDetection);
			this.Controls.Add(this.groupBoxControls);
			this.Controls.Add(this.buttonShowHideLog);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelCheckTextWidth);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(997, 567);
			this.Name = "NetworkUpdaterUI";
			this.Text = NetworkUpdaterTitle;
			this.Load += new System.EventHandler(this.NetworkUpdaterUI_Load);
			this.Move += new System.EventHandler(this.NetworkUpdaterUI_Move);
			this.groupBoxControls.ResumeLayout(false);
			this.contextMenuStripDeviceList.ResumeLayout(false);
			this.panelDetection.ResumeLayout(false);
			this.panelDetection.PerformLayout();
			this.PanelRadioButtonIP.ResumeLayout(false);
			this.PanelRadioButtonIP.PerformLayout();
			this.PanelIP.ResumeLayout(false);
			this.PanelIP.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep1)).EndInit();
			this.panelConfiguration.ResumeLayout(false);
			this.panelConfiguration.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep2)).EndInit();
			this.panelUpdate.ResumeLayout(false);
			this.panelUpdate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep3)).EndInit();
			this.panelSetDevicePassword.ResumeLayout(false);
			this.panelSetDevicePassword.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureStep0)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
