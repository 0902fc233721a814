using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Matrox;
using MelvaDex.Net.MatroxRESTAPI.Types;

namespace Sv2Updater
{
    /// <summary>
    /// Shows one HDMI input of a recorder: its resolution, whether audio is detected, whether the
    /// port is active and in pass-through, and the quality ladder, one level at a time.
    /// </summary>
    public class HDMIPanel : UserControl
    {
        private InputsResponse.QualityLevel[] qualityLevels = new InputsResponse.QualityLevel[] { };

        public HDMIPanel(ResourceManager resourcesManager)
        {
            InitializeComponent();

            // The English fallback applies when the resource lookup returns null.
            LabelResolution.Text = MatroxCommon.GetResourceString("LabelHDMIResolution") ?? "Resolution";
            LabelAudio.Text = MatroxCommon.GetResourceString("LabelHDMIAudio") ?? "Audio detected";
            LabelPort.Text = MatroxCommon.GetResourceString("LabelHDMIPort") ?? "Port";
            LabelPassThrough.Text = MatroxCommon.GetResourceString("LabelHDMIPassThrough") ?? "Pass-through";
            LabelQualityLevel.Text = MatroxCommon.GetResourceString("LabelHDMIQualityLevel") ?? "Quality level";
        }

        /// <summary>
        /// Shows the input's name as the title of the panel.
        /// </summary>
        public void SetName(string name)
        {
            GroupBoxHDMI.Text = name;
        }

        /// <summary>
        /// Shows the resolution of the input.
        /// </summary>
        public void SetResolution(string resolution)
        {
            LabelResolutionValue.Text = resolution;
        }

        /// <summary>
        /// Shows whether audio is detected on the input.
        /// </summary>
        public void SetAudioDetected(bool detected)
        {
            SetYesNo(LabelAudioValue, detected, "LabelIsTrue", "Yes", "LabelIsFalse", "No");
        }

        /// <summary>
        /// Shows whether the port is active.
        /// </summary>
        public void SetPortActive(bool active)
        {
            SetYesNo(LabelPortValue, active, "LabelIsActive", "Active", "LabelIsNotActive", "Not Active");
        }

        /// <summary>
        /// Shows whether the input is passed through.
        /// </summary>
        public void SetPassThrough(bool passThrough)
        {
            SetYesNo(LabelPassThroughValue, passThrough, "LabelIsTrue", "Yes", "LabelIsFalse", "No");
        }

        /// <summary>
        /// The numbers the quality level box can take, 1 to the ladder length.
        /// </summary>
        public void SetNumericRange(int min, int max)
        {
            NumericQualityLevel.Minimum = min;
            NumericQualityLevel.Maximum = Math.Max(min, max);
            NumericQualityLevel.Enabled = max >= min;
        }

        /// <summary>
        /// Keeps the ladder and shows the level the box selects.
        /// </summary>
        public void SetQualityLevel(InputsResponse.QualityLevel[] levels)
        {
            qualityLevels = levels ?? new InputsResponse.QualityLevel[] { };
            ShowQualityLevel();
        }

        private void ShowQualityLevel()
        {
            int index = (int)NumericQualityLevel.Value - 1;

            if (index < 0 || index >= qualityLevels.Length)
            {
                LabelQualityLevelValue.Text = string.Empty;
                return;
            }

            // For example "1920 x 1080, video 6000000, audio 128000": the bit rates as the device
            // gives them.
            InputsResponse.QualityLevel level = qualityLevels[index];
            string size = level.Resolution == null ? string.Empty : level.Resolution.Width.ToString() + " x " + level.Resolution.Height.ToString() + ", ";
            LabelQualityLevelValue.Text = size + "video " + level.VideoBitRate.ToString() + ", audio " + level.AudioBitRate.ToString();
        }

        private static void SetYesNo(Label label, bool value, string trueKey, string trueText, string falseKey, string falseText)
        {
            label.Text = value ? MatroxCommon.GetResourceString(trueKey) ?? trueText : MatroxCommon.GetResourceString(falseKey) ?? falseText;
            label.ForeColor = value ? Color.Green : Color.Red;
        }

        private void NumericQualityLevel_ValueChanged(object sender, EventArgs e)
        {
            ShowQualityLevel();
        }

        private void InitializeComponent()
        {
            this.GroupBoxHDMI = new System.Windows.Forms.GroupBox();
            this.LabelResolution = new System.Windows.Forms.Label();
            this.LabelResolutionValue = new System.Windows.Forms.Label();
            this.LabelAudio = new System.Windows.Forms.Label();
            this.LabelAudioValue = new System.Windows.Forms.Label();
            this.LabelPort = new System.Windows.Forms.Label();
            this.LabelPortValue = new System.Windows.Forms.Label();
            this.LabelPassThrough = new System.Windows.Forms.Label();
            this.LabelPassThroughValue = new System.Windows.Forms.Label();
            this.LabelQualityLevel = new System.Windows.Forms.Label();
            this.NumericQualityLevel = new System.Windows.Forms.NumericUpDown();
            this.LabelQualityLevelValue = new System.Windows.Forms.Label();
            this.GroupBoxHDMI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericQualityLevel)).BeginInit();
            this.SuspendLayout();
            // 
            // GroupBoxHDMI
            // 
            this.GroupBoxHDMI.Controls.Add(this.LabelResolution);
            this.GroupBoxHDMI.Controls.Add(this.LabelResolutionValue);
            this.GroupBoxHDMI.Controls.Add(this.LabelAudio);
            this.GroupBoxHDMI.Controls.Add(this.LabelAudioValue);
            this.GroupBoxHDMI.Controls.Add(this.LabelPort);
            this.GroupBoxHDMI.Controls.Add(this.LabelPortValue);
            this.GroupBoxHDMI.Controls.Add(this.LabelPassThrough);
            this.GroupBoxHDMI.Controls.Add(this.LabelPassThroughValue);
            this.GroupBoxHDMI.Controls.Add(this.LabelQualityLevel);
            this.GroupBoxHDMI.Controls.Add(this.NumericQualityLevel);
            this.GroupBoxHDMI.Controls.Add(this.LabelQualityLevelValue);
            this.GroupBoxHDMI.Location = new System.Drawing.Point(2, 3);
            this.GroupBoxHDMI.Name = "GroupBoxHDMI";
            this.GroupBoxHDMI.Size = new System.Drawing.Size(265, 158);
            this.GroupBoxHDMI.TabIndex = 0;
            this.GroupBoxHDMI.TabStop = false;
            this.GroupBoxHDMI.Text = "HDMI";
            // 
            // LabelResolution
            // 
            this.LabelResolution.AutoSize = true;
            this.LabelResolution.Location = new System.Drawing.Point(6, 20);
            this.LabelResolution.Name = "LabelResolution";
            this.LabelResolution.Text = "Resolution";
            // 
            // LabelResolutionValue
            // 
            this.LabelResolutionValue.AutoSize = true;
            this.LabelResolutionValue.Location = new System.Drawing.Point(100, 20);
            this.LabelResolutionValue.Name = "LabelResolutionValue";
            // 
            // LabelAudio
            // 
            this.LabelAudio.AutoSize = true;
            this.LabelAudio.Location = new System.Drawing.Point(6, 42);
            this.LabelAudio.Name = "LabelAudio";
            this.LabelAudio.Text = "Audio detected";
            // 
            // LabelAudioValue
            // 
            this.LabelAudioValue.AutoSize = true;
            this.LabelAudioValue.Location = new System.Drawing.Point(100, 42);
            this.LabelAudioValue.Name = "LabelAudioValue";
            // 
            // LabelPort
            // 
            this.LabelPort.AutoSize = true;
            this.LabelPort.Location = new System.Drawing.Point(6, 64);
            this.LabelPort.Name = "LabelPort";
            this.LabelPort.Text = "Port";
            // 
            // LabelPortValue
            // 
            this.LabelPortValue.AutoSize = true;
            this.LabelPortValue.Location = new System.Drawing.Point(100, 64);
            this.LabelPortValue.Name = "LabelPortValue";
            // 
            // LabelPassThrough
            // 
            this.LabelPassThrough.AutoSize = true;
            this.LabelPassThrough.Location = new System.Drawing.Point(6, 86);
            this.LabelPassThrough.Name = "LabelPassThrough";
            this.LabelPassThrough.Text = "Pass-through";
            // 
            // LabelPassThroughValue
            // 
            this.LabelPassThroughValue.AutoSize = true;
            this.LabelPassThroughValue.Location = new System.Drawing.Point(100, 86);
            this.LabelPassThroughValue.Name = "LabelPassThroughValue";
            // 
            // LabelQualityLevel
            // 
            this.LabelQualityLevel.AutoSize = true;
            this.LabelQualityLevel.Location = new System.Drawing.Point(6, 112);
            this.LabelQualityLevel.Name = "LabelQualityLevel";
            this.LabelQualityLevel.Text = "Quality level";
            // 
            // NumericQualityLevel
            // 
            this.NumericQualityLevel.Location = new System.Drawing.Point(100, 109);
            this.NumericQualityLevel.Name = "NumericQualityLevel";
            this.NumericQualityLevel.Size = new System.Drawing.Size(40, 20);
            this.NumericQualityLevel.TabIndex = 1;
            this.NumericQualityLevel.ValueChanged += new System.EventHandler(this.NumericQualityLevel_ValueChanged);
            // 
            // LabelQualityLevelValue
            // 
            this.LabelQualityLevelValue.AutoSize = true;
            this.LabelQualityLevelValue.Location = new System.Drawing.Point(6, 134);
            this.LabelQualityLevelValue.Name = "LabelQualityLevelValue";
            // 
            // HDMIPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GroupBoxHDMI);
            this.Name = "HDMIPanel";
            this.Size = new System.Drawing.Size(270, 164);
            this.GroupBoxHDMI.ResumeLayout(false);
            this.GroupBoxHDMI.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericQualityLevel)).EndInit();
            this.ResumeLayout(false);
        }

        private GroupBox GroupBoxHDMI;
        private Label LabelResolution;
        private Label LabelResolutionValue;
        private Label LabelAudio;
        private Label LabelAudioValue;
        private Label LabelPort;
        private Label LabelPortValue;
        private Label LabelPassThrough;
        private Label LabelPassThroughValue;
        private Label LabelQualityLevel;
        private NumericUpDown NumericQualityLevel;
        private Label LabelQualityLevelValue;
    }
}
