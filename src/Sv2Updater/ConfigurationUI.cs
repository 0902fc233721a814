/*
 * Runs a dialog that edits a configuration holding a site host, a registration key and an NTP
 * server, plus an optional list of file paths toggled by checkboxes. The constructor loads the
 * configuration from the file named by a resource string, or starts a new one, normalises it and
 * lays out the panels. On Load the text boxes are filled from it unless a caller has already done
 * so with loadedFromAPI. Apply parses the boxes back into the configuration, may write it to the
 * file, and creates or deletes each listed file to match its check state.
 */
using Matrox;
using MelvaDex.Configure;
using MelvaDex.Configure.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Sv2Updater
{
	public class ConfigurationUI : Form
	{
		private ResourceManager resources;
		/// <summary>
		/// Working configuration shared by every path: set in the constructor, replaced when a
		/// caller fills the form with loadedFromAPI, changed by UpdateConfiguration, handed to the
		/// advanced dialog and written on Apply.
		/// </summary>
		private TalmevelConfiguration currentConfiguration;
		/// <summary>
		/// When false, Apply only updates currentConfiguration in memory, and the caller reads it
		/// through CurrentConfiguration.
		/// </summary>
		private bool saveFile;
		private IContainer components;
		private Label LabelHost;
		private TextBox TextBoxRegistrationKey;
		private Label LabelRegistrationKey;
		private TextBox TextBoxHost;
		private Button ButtonOK;
		private Button ButtonCancel;
		private Panel panelTalmevelAccount;
		private Label labelGroupAccount;
		private Panel panelFirmwareUpdateOptions;
		private CheckedListBox checkedListBoxOptions;
		private Label LabelHostExample;
		private Label labelFirmwareUpdateOptions;
		private Button ButtonAdvanced;
		private Panel panelDateAndTime;
		private Label LabelNtpServer;
		private TextBox TextBoxNtpServer;
		private Label labelGroupDateTime;

		public string PathToConfiguration { get; private set; }

		public ConfigurationUI(ResourceManager resourcesManager, bool showTalmevelOptions, List<string> componentOptions, bool saveFile)
		{
			this.saveFile = saveFile;
			resources = resourcesManager;

			// A relative name here is resolved against the current working directory by
			// File.Exists and the read and write calls.
			PathToConfiguration = MatroxCommon.GetResourceString("ConfigurationFileName");
			Icon = (Icon)MatroxCommon.GetResourceObject("MainIcon", System.Globalization.CultureInfo.CurrentUICulture);
			InitializeComponent();
			InitializeConfiguration();

			// Localization
			Text = MatroxCommon.GetResourceString("ConfigurationTitle");
			labelGroupAccount.Text = MatroxCommon.GetResourceString("ConfigurationGroupAccount");
			LabelHost.Text = MatroxCommon.GetResourceString("ConfigurationLabelHost");
			LabelHostExample.Text = MatroxCommon.GetResourceString("ConfigurationLabelHostExample");
			LabelRegistrationKey.Text = MatroxCommon.GetResourceString("ConfigurationLabelRegistrationKey");
			ButtonOK.Text = MatroxCommon.GetResourceString("ButtonOK");
			ButtonCancel.Text = MatroxCommon.GetResourceString("ButtonCancel");
			labelFirmwareUpdateOptions.Text = MatroxCommon.GetResourceString("ConfigurationLabelFirmwareUpdateOptions");
			//Date and time
			labelGroupDateTime.Text = MatroxCommon.GetResourceString("AdvancedSettingsGroupDateTime");
			LabelNtpServer.Text = MatroxCommon.GetResourceString("AdvancedSettingsLabelNtpServer");

			// Feature specific settings
			if (componentOptions.Count > 0)
			{
				// Only applied when options exist; otherwise the designer client size of 499x267
				// stays and the options panel at x=514 is outside the visible area.
				Width = 519;
				Height = 582;
				checkedListBoxOptions.Visible = true;
				checkedListBoxOptions.Enabled = true;
				if (showTalmevelOptions)
				{
					// 1038 pixels wide, so the account panel at x=12 and the options panel at
					// x=514 sit side by side.
					Width = Width * 2;
				}
				else
				{
					// Without the account panel, the options panel takes its place at (12,12) in
					// the 519-pixel form.
					panelFirmwareUpdateOptions.Left = panelTalmevelAccount.Left;
					panelFirmwareUpdateOptions.Top = panelTalmevelAccount.Top;
					panelTalmevelAccount.Visible = false;
					panelTalmevelAccount.Enabled = false;
				}

				foreach (var option in componentOptions)
				{
					this.checkedListBoxOptions.Items.Add(option);
					// Each option is a file path, and its box starts checked only if that file
					// exists now.
					this.checkedListBoxOptions.SetItemCheckState(this.checkedListBoxOptions.Items.Count - 1, File.Exists(option) ? CheckState.Checked : CheckState.Unchecked);
				}
			}
		}

		/// <summary>
		/// A caller that fills the form with loadedFromAPI sets this before the form is shown, so
		/// ConfigurationUI_Load does not overwrite the fields with the configuration read from the
		/// file.
		/// </summary>
		public bool LoadedConfiguration { get; set; }

		public TalmevelConfiguration CurrentConfiguration => currentConfiguration;

		public void FillFormWithConfiguration(TalmevelConfiguration configuration, bool loadedFromAPI = false)
		{
			ResetForm();

			TextBoxHost.Text = configuration.TalmevelUri?.Host ?? string.Empty;
			TextBoxRegistrationKey.Text = configuration.TalmevelUri?.GetUserInfos().Item2 ?? string.Empty;
			// ResetForm leaves this box alone, but it is always overwritten here.
			TextBoxNtpServer.Text = configuration.NtpAddress?.ToString() ?? string.Empty;

			if (loadedFromAPI)
			{
				LoadedConfiguration = true;
				// The passed configuration is copied and normalised the same way as in
				// InitializeConfiguration, and Apply and the advanced dialog then work on that
				// copy.
				currentConfiguration = configuration.Copy();
				TalmevelConfiguration.Initialization(ref currentConfiguration);
				ValidateConfigurationBrightness(ref currentConfiguration);
			}
		}

		/// <summary>
		/// Snaps brightness to three levels: (0.65,1] gives 1, (0.3,0.65] gives 0.5 and [0,0.3]
		/// gives 0.1, so 0.7 becomes 1, 0.65 becomes 0.5 and 0 becomes 0.1. A value outside [0,1]
		/// throws out of the constructor or FillFormWithConfiguration; NaN fails every comparison
		/// and is kept.
		/// </summary>
		private void ValidateConfigurationBrightness(ref TalmevelConfiguration configuration)
		{
			float newValue = configuration.Brightness;
			if (newValue < 0 || newValue > 1)
			{
				throw new Exception("Invalid brightness definition");
			}

			if (newValue > 0.65f && newValue <= 1)
			{
				newValue = 1;
			}
			else if (newValue > 0.3f && newValue <= 0.65f)
			{
				newValue = (float)0.5;
			}
			else if (newValue >= 0 && newValue <= 0.3f)
			{
				newValue = (float)0.1;
			}

			configuration.Brightness = newValue;
		}

		void InitializeConfiguration()
		{
			// A missing file gives a new configuration here; an unreadable one gets the same
			// result from ReadConfiguration.
			if (File.Exists(PathToConfiguration))
			{
				currentConfiguration = ReadConfiguration(PathToConfiguration);
			}
			else
			{
				currentConfiguration = new TalmevelConfiguration();
			}
			TalmevelConfiguration.Initialization(ref currentConfiguration);
			ValidateConfigurationBrightness(ref currentConfiguration);
		}

		void ResetForm()
		{
			TextBoxHost.Text = string.Empty;
			TextBoxRegistrationKey.Text = string.Empty;
		}

		/// <summary>
		/// UriBuilder accepts a bare host or a full URL. Only the host is kept, the scheme is
		/// forced to https, and the key is stored as user info. Returns false when a field does not
		/// parse (an empty or malformed host); fields already assigned stay changed and the rest
		/// keep their old values.
		/// </summary>
		bool UpdateConfiguration()
		{
			try
			{
				UriBuilder uri = new UriBuilder(TextBoxHost.Text.Trim());
				currentConfiguration.TalmevelUri = UriExtensions.Create("https", uri.Host, null, TextBoxRegistrationKey.Text.Trim());
				currentConfiguration.NtpAddress = new NtpAddress(TextBoxNtpServer.Text.Trim());
			}
			catch
			{
				return false;
			}

			return true;
		}

		TalmevelConfiguration ReadConfiguration(string filename)
		{
			TalmevelConfiguration configuration = null;
			try
			{
				// Any failure to read or deserialize is swallowed, and a null result also falls
				// back to a new configuration, so Apply with saving would replace such a file.
				configuration = TalmevelConfiguration.Deserialize(File.ReadAllText(filename));
			}
			catch
			{ }

			if (configuration == null)
			{
				configuration = new TalmevelConfiguration();
			}

			return configuration;
		}

		public bool WriteConfiguration(string filename, TalmevelConfiguration configuration)
		{
			bool ok = true;
			try
			{
				// Replaces the whole file; a failure comes back as false rather than as an
				// exception.
				File.WriteAllText(filename, configuration.Serialize());
			}
			catch
			{
				ok = false;
			}

			return ok;
		}

		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void ButtonApply_Click(object sender, EventArgs e)
		{
			// ButtonOK carries no DialogResult (Mono closes a modal form as soon as the button sets
			// one), so the dialog stays open, with a message, when a field does not parse.
			if (!UpdateConfiguration())
			{
				MessageBox.Show(MatroxCommon.GetResourceString("ConfigurationErrorBadHost"),
					MatroxCommon.GetResourceString("MessageBoxErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Set before the write, so the caller sees OK even when the write fails and only a
			// message is shown.
			DialogResult = DialogResult.OK;
			if (saveFile && !WriteConfiguration(PathToConfiguration, currentConfiguration))
			{
				MessageBox.Show(MatroxCommon.GetResourceString("ConfigurationErrorWriteFile"),
					MatroxCommon.GetResourceString("MessageBoxErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Checked and missing: create the file containing "1". Unchecked and present: delete
			// it. Otherwise nothing changes. Exceptions from these file calls are not caught.
			for (int i = 0; i < this.checkedListBoxOptions.Items.Count; i++)
			{
				string filename = this.checkedListBoxOptions.Items[i].ToString();
				bool fileExists = File.Exists(filename);

				if (this.checkedListBoxOptions.GetItemCheckState(i) == CheckState.Checked)
				{
					if (!fileExists)
					{
						StreamWriter f = File.CreateText(filename);
						f.WriteLine("1");
						f.Close();
					}
				}
				else
				{
					if (fileExists)
					{
						File.Delete(filename);
					}
				}
			}
			this.Close();
		}

		void ConfigurationUI_Load(object sender, EventArgs e)
		{
			// Load runs on the first show, after the constructor, so the fields show the file's
			// configuration unless a caller has already filled them.
			if (!LoadedConfiguration)
			{
				FillFormWithConfiguration(currentConfiguration);
			}
		}

		// NTP configuration UI opening
		private void ButtonAdvanced_Click(object sender, EventArgs e)
		{
			// The advanced dialog gets the same currentConfiguration reference and is disposed
			// once it closes.
			using (AdvancedSettingsUI formAdvancedSettings = new AdvancedSettingsUI(resources))
			{
				formAdvancedSettings.FillFormWithConfiguration(currentConfiguration);
				formAdvancedSettings.ShowDialog();
			}
		}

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.LabelHost = new Label();
			this.TextBoxRegistrationKey = new TextBox();
			this.LabelRegistrationKey = new Label();
			this.TextBoxHost = new TextBox();
			this.ButtonOK = new Button();
			this.ButtonCancel = new Button();
			this.panelTalmevelAccount = new Panel();
			this.LabelHostExample = new Label();
			this.labelGroupAccount = new Label();
			this.panelFirmwareUpdateOptions = new Panel();
			this.labelFirmwareUpdateOptions = new Label();
			this.checkedListBoxOptions = new CheckedListBox();
			this.ButtonAdvanced = new Button();
			this.panelDateAndTime = new Panel();
			this.LabelNtpServer = new Label();
			this.TextBoxNtpServer = new TextBox();
			this.labelGroupDateTime = new Label();
			this.panelTalmevelAccount.SuspendLayout();
			this.panelFirmwareUpdateOptions.SuspendLayout();
			this.panelDateAndTime.SuspendLayout();
			this.SuspendLayout();
			// 
			// LabelHost
			// 
			this.LabelHost.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.LabelHost.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.LabelHost.ForeColor = Color.FromArgb(70, 70, 70);
			this.LabelHost.Location = new Point(6, 40);
			this.LabelHost.Name = "LabelHost";
			this.LabelHost.Size = new Size(145, 13);
			this.LabelHost.TabIndex = 0;
			this.LabelHost.Text = "Site name:";
			this.LabelHost.TextAlign = ContentAlignment.MiddleRight;
			// 
			// TextBoxRegistrationKey
			// 
			this.TextBoxRegistrationKey.Location = new Point(154, 89);
			this.TextBoxRegistrationKey.Name = "TextBoxRegistrationKey";
			this.TextBoxRegistrationKey.Size = new Size(314, 20);
			this.TextBoxRegistrationKey.TabIndex = 2;
			this.TextBoxRegistrationKey.UseSystemPasswordChar = true;
			// 
			// LabelRegistrationKey
			// 
			this.LabelRegistrationKey.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.LabelRegistrationKey.ForeColor = Color.FromArgb(70, 70, 70);
			this.LabelRegistrationKey.Location = new Point(3, 89);
			this.LabelRegistrationKey.Name = "LabelRegistrationKey";
			this.LabelRegistrationKey.Size = new Size(148, 20);
			this.LabelRegistrationKey.TabIndex = 2;
			this.LabelRegistrationKey.Text = "Recorder registration key:";
			this.LabelRegistrationKey.TextAlign = ContentAlignment.TopRight;
			// 
			// TextBoxHost
			// 
			this.TextBoxHost.Location = new Point(154, 40);
			this.TextBoxHost.Name = "TextBoxHost";
			this.TextBoxHost.Size = new Size(314, 20);
			this.TextBoxHost.TabIndex = 1;
			// 
			// ButtonOK
			// 
			this.ButtonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.ButtonOK.BackColor = SystemColors.ControlLight;
			this.ButtonOK.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.ButtonOK.Location = new Point(329, 225);
			this.ButtonOK.Name = "ButtonOK";
			this.ButtonOK.Size = new Size(75, 30);
			this.ButtonOK.TabIndex = 21;
			this.ButtonOK.Text = "Apply";
			this.ButtonOK.UseVisualStyleBackColor = false;
			this.ButtonOK.Click += ButtonApply_Click;
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.ButtonCancel.BackColor = SystemColors.ControlLight;
			this.ButtonCancel.DialogResult = DialogResult.Cancel;
			this.ButtonCancel.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.ButtonCancel.Location = new Point(410, 225);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.Size = new Size(75, 30);
			this.ButtonCancel.TabIndex = 22;
			this.ButtonCancel.Text = "Cancel";
			this.ButtonCancel.UseVisualStyleBackColor = false;
			this.ButtonCancel.Click += ButtonCancel_Click;
			// 
			// panelTalmevelAccount
			//
			this.panelTalmevelAccount.Controls.Add(this.LabelHostExample);
			this.panelTalmevelAccount.Controls.Add(this.labelGroupAccount);
			this.panelTalmevelAccount.Controls.Add(this.LabelHost);
			this.panelTalmevelAccount.Controls.Add(this.TextBoxRegistrationKey);
			this.panelTalmevelAccount.Controls.Add(this.TextBoxHost);
			this.panelTalmevelAccount.Controls.Add(this.LabelRegistrationKey);
			this.panelTalmevelAccount.Location = new Point(12, 12);
			this.panelTalmevelAccount.Name = "panelTalmevelAccount";
			this.panelTalmevelAccount.Size = new Size(481, 125);
			this.panelTalmevelAccount.TabIndex = 11;
			// 
			// LabelHostExample
			// 
			this.LabelHostExample.AutoSize = true;
			this.LabelHostExample.Font = new Font("Segoe UI", 7F);
			this.LabelHostExample.ForeColor = Color.FromArgb(70, 70, 70);
			this.LabelHostExample.Location = new Point(165, 63);
			this.LabelHostExample.Name = "LabelHostExample";
			this.LabelHostExample.Size = new Size(185, 12);
			this.LabelHostExample.TabIndex = 7;
			this.LabelHostExample.Text = "Example:  customer.hosted.talmevel.com";
			// 
			// labelGroupAccount
			// 
			this.labelGroupAccount.AutoSize = true;
			this.labelGroupAccount.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.labelGroupAccount.Location = new Point(1, 1);
			this.labelGroupAccount.Name = "labelGroupAccount";
			this.labelGroupAccount.Size = new Size(146, 25);
			this.labelGroupAccount.TabIndex = 0;
			this.labelGroupAccount.Text = "Talmevel account";
			// 
			// panelFirmwareUpdateOptions
			// 
			this.panelFirmwareUpdateOptions.Controls.Add(this.labelFirmwareUpdateOptions);
			this.panelFirmwareUpdateOptions.Controls.Add(this.checkedListBoxOptions);
			this.panelFirmwareUpdateOptions.Location = new Point(514, 12);
			this.panelFirmwareUpdateOptions.Name = "panelFirmwareUpdateOptions";
			this.panelFirmwareUpdateOptions.Size = new Size(458, 480);
			this.panelFirmwareUpdateOptions.TabIndex = 14;
			// 
			// labelFirmwareUpdateOptions
			// 
			this.labelFirmwareUpdateOptions.AutoSize = true;
			this.labelFirmwareUpdateOptions.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.labelFirmwareUpdateOptions.Location = new Point(1, 1);
			this.labelFirmwareUpdateOptions.Name = "labelFirmwareUpdateOptions";
			this.labelFirmwareUpdateOptions.Size = new Size(211, 25);
			this.labelFirmwareUpdateOptions.TabIndex = 1;
			this.labelFirmwareUpdateOptions.Text = "Firmware update options";
			// 
			// checkedListBoxOptions
			// 
			this.checkedListBoxOptions.Enabled = false;
			this.checkedListBoxOptions.Font = new Font("Segoe UI", 11.25F);
			this.checkedListBoxOptions.FormattingEnabled = true;
			this.checkedListBoxOptions.Location = new Point(29, 47);
			this.checkedListBoxOptions.Name = "checkedListBoxOptions";
			this.checkedListBoxOptions.Size = new Size(398, 422);
			this.checkedListBoxOptions.TabIndex = 0;
			this.checkedListBoxOptions.Visible = false;
			// 
			// ButtonAdvanced
			// 
			this.ButtonAdvanced.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.ButtonAdvanced.BackColor = SystemColors.ControlLight;
			this.ButtonAdvanced.Font = new Font("Segoe UI", 10F);
			this.ButtonAdvanced.Location = new Point(12, 225);
			this.ButtonAdvanced.Name = "ButtonAdvanced";
			this.ButtonAdvanced.Size = new Size(138, 30);
			this.ButtonAdvanced.TabIndex = 20;
			this.ButtonAdvanced.Text = "Advanced settings...";
			this.ButtonAdvanced.UseVisualStyleBackColor = false;
			this.ButtonAdvanced.Click += ButtonAdvanced_Click;
			// 
			// panelDateAndTime
			// 
			this.panelDateAndTime.Controls.Add(this.LabelNtpServer);
			this.panelDateAndTime.Controls.Add(this.TextBoxNtpServer);
			this.panelDateAndTime.Controls.Add(this.labelGroupDateTime);
			this.panelDateAndTime.Location = new Point(12, 143);
			this.panelDateAndTime.Name = "panelDateAndTime";
			this.panelDateAndTime.Size = new Size(481, 66);
			this.panelDateAndTime.TabIndex = 23;
			// 
			// LabelNtpServer
			// 
			this.LabelNtpServer.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.LabelNtpServer.ForeColor = Color.FromArgb(70, 70, 70);
			this.LabelNtpServer.Location = new Point(9, 34);
			this.LabelNtpServer.Name = "LabelNtpServer";
			this.LabelNtpServer.Size = new Size(140, 13);
			this.LabelNtpServer.TabIndex = 0;
			this.LabelNtpServer.Text = "NTP server:";
			this.LabelNtpServer.TextAlign = ContentAlignment.MiddleRight;
			// 
			// TextBoxNtpServer
			// 
			this.TextBoxNtpServer.Location = new Point(152, 34);
			this.TextBoxNtpServer.Name = "TextBoxNtpServer";
			this.TextBoxNtpServer.Size = new Size(314, 20);
			this.TextBoxNtpServer.TabIndex = 6;
			// 
			// labelGroupDateTime
			// 
			this.labelGroupDateTime.AutoSize = true;
			this.labelGroupDateTime.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.labelGroupDateTime.Location = new Point(1, 1);
			this.labelGroupDateTime.Name = "labelGroupDateTime";
			this.labelGroupDateTime.Size = new Size(124, 25);
			this.labelGroupDateTime.TabIndex = 2;
			this.labelGroupDateTime.Text = "Date and time";
			// 
			// ConfigurationUI
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = Color.White;
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new Size(499, 267);
			this.Controls.Add(this.panelDateAndTime);
			this.Controls.Add(this.ButtonAdvanced);
			this.Controls.Add(this.panelFirmwareUpdateOptions);
			this.Controls.Add(this.panelTalmevelAccount);
			this.Controls.Add(this.ButtonCancel);
			this.Controls.Add(this.ButtonOK);
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationUI";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Configuration";
			this.Load += new System.EventHandler(ConfigurationUI_Load);
			this.panelTalmevelAccount.ResumeLayout(false);
			this.panelTalmevelAccount.PerformLayout();
			this.panelFirmwareUpdateOptions.ResumeLayout(false);
			this.panelFirmwareUpdateOptions.PerformLayout();
			this.panelDateAndTime.ResumeLayout(false);
			this.panelDateAndTime.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
