/*
 * A Windows Forms control that shows one upload session: its total size, failed-upload count,
 * upload state and a collapsible grid of its media files. UpdateSessionData pushes a session
 * record through private setters that write straight into labels, so the labels are the only place
 * most of these values are stored. It then brings the grid rows in line with the record's ".mp4"
 * entries. The show/hide button toggles the grid and resizes the group box and the control, and it
 * is enabled only while the grid holds rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.Resources;
using System.Windows.Forms;

using Matrox;

// ReSharper disable once CheckNamespace
namespace Sv2Updater
{
    public class SessionPanel : UserControl
    {
        /// <summary>
        /// Extra vertical gap added with the grid height on expanding; with the designer sizes the
        /// group box grows from 130 to 130 + 92 + 12 = 234.
        /// </summary>
        const int offset = 12;

        private ResourceManager resources;

        private IContainer components;

        #region Constructors and Destructors

        public SessionPanel(ResourceManager resourcesManager)
        {
            // Must run first, since every line after it touches controls this call creates.
            InitializeComponent();

            FilesGrid.Visible = false;

            resources = resourcesManager;

            // Each caption falls back to its English text when the resource lookup returns null.
            LabelSessionFiles.Text = MatroxCommon.GetResourceString("LabelSessionFiles") ?? "Media files";
            LabelSessionSize.Text = MatroxCommon.GetResourceString("LabelSessionSize") ?? "Total size";
            LabelSessionUnsuccessfulUploads.Text = MatroxCommon.GetResourceString("LabelSessionUnsuccessfulUploads") ?? "Unsuccessful Uploads";
            LabelSessionUploading.Text = MatroxCommon.GetResourceString("LabelSessionUploading") ?? "Uploading";
            ButtonShowFiles.Text = MatroxCommon.GetResourceString("ButtonShowFiles") ?? "Show files";
            FilesGrid.ReadOnly = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The only property not backed by a control; it is set from the record on each update.
        /// </summary>
        public string SessionId { get; private set; }

        public string SessionTitle
        {
            get
            {
                return SessionBoxTitle.Text;
            }
            private set
            {
                SessionBoxTitle.Text = value;
            }
        }

        public string SessionSize
        {
            get
            {
                return LabelSessionSizeValue.Text;
            }
            private set
            {
                LabelSessionSizeValue.Text = value;
            }
        }

        /// <summary>
        /// The getter parses the label text, so it is valid only after an update; before that the
        /// label holds the designer's non-numeric text and int.Parse throws FormatException.
        /// </summary>
        public int UnsuccessfullUploads
        {
            get
            {
                return int.Parse(LabelSessionUnsuccessfulUploadsValue.Text);
            }
            private set
            {
                // Any count above zero shows red; zero, and any negative value, shows green.
                LabelSessionUnsuccessfulUploadsValue.ForeColor = value > 0 ? Color.Red : Color.Green;
                LabelSessionUnsuccessfulUploadsValue.Text = value.ToString();
            }
        }

        public string SessionUploading
        {
            get
            {
                return LabelSessionUploadingValue.Text;
            }
            private set
            {
                LabelSessionUploadingValue.Text = value;
            }
        }

        /// <summary>
        /// Stored as the label colour rather than a field, so it must be set together with
        /// SessionUploading, as the update does.
        /// </summary>
        public bool IsBeingUploaded
        {
            get
            {
                return (LabelSessionUploadingValue.ForeColor == Color.Green);
            }
            private set
            {
                LabelSessionUploadingValue.ForeColor = value ? Color.Green : Color.Red;
            }
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// The state is read from the button text, compared with freshly looked-up strings; if the
        /// text matches neither, the click does nothing. Collapsing restores the fixed sizes rather
        /// than undoing the added height.
        /// </summary>
        private void ButtonShowFiles_Click(object sender, EventArgs e)
        {
            string hide = MatroxCommon.GetResourceString("ButtonHideFiles") ?? "Hide files";
            string show = MatroxCommon.GetResourceString("ButtonShowFiles") ?? "Show files";

            if (ButtonShowFiles.Text.Equals(show))
            {
                FilesGrid.Visible = true;
                ButtonShowFiles.Text = hide;

                int height = SessionBoxTitle.Height + FilesGrid.Height + offset;
                this.SessionBoxTitle.Size = new System.Drawing.Size(320, height);
                height = this.Size.Height + FilesGrid.Height + offset;
                this.Size = new System.Drawing.Size(320, height);
            }
            else if(ButtonShowFiles.Text.Equals(hide))
            {
                FilesGrid.Visible = false;
                ButtonShowFiles.Text = show;

                this.SessionBoxTitle.Size = new System.Drawing.Size(320, 130);
                this.Size = new System.Drawing.Size(320, 135);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The grid is kept in sync with the record by name: rows with no matching file are
        /// removed, matches are rewritten, and unmatched files are appended.
        /// </summary>
        internal void UpdateSessionData(MelvaDex.Net.MatroxRESTAPI.Types.SessionResponse.SessionData sessionData)
        {
            string yes = MatroxCommon.GetResourceString("LabelIsTrue") ?? "Yes";
            string no = MatroxCommon.GetResourceString("LabelIsFalse") ?? "No";

            SessionId = sessionData.Id;
            SessionTitle = sessionData.Title;

            // For example, a TotalSize of 2048 is shown as "2048  bytes", with two spaces.
            SessionSize = sessionData.TotalSize.ToString() + "  bytes";
            UnsuccessfullUploads = sessionData.NbOfUnsuccessfulUploads;
            SessionUploading = sessionData.IsBeingUploaded ? yes : no;
            IsBeingUploaded = sessionData.IsBeingUploaded;

            // The match is an ordinal substring test, so "clip.MP4" is skipped while "a.mp4.bak"
            // is kept.
            var mediaFiles = sessionData.MediaFiles.Select(p => p).Where(p => p.FileName.Contains(".mp4")).ToList();

            // The last row is the grid's new row, so it is never updated or removed here. The rows
            // are walked in a copy, since rows are removed on the way.
            foreach (DataGridViewRow fileInfoControl in FilesGrid.Rows.Cast<DataGridViewRow>().ToList())
            {
                int index = fileInfoControl.Index;
                if (index < 0)
                    continue;

                if (index >= FilesGrid.Rows.Count - 1)
                    continue;

                // Matches on exact file name, first hit only; if two entries share a name, the
                // second stays in the list and is appended as a new row.
                var fileInfo = mediaFiles.FirstOrDefault(p => p.FileName == (string)fileInfoControl.Cells[0].Value);

                if (fileInfo == null)
                {
                    FilesGrid.Rows.Remove(fileInfoControl);
                }
                else
                {
                    
                    UpdateMediaFile(fileInfoControl, fileInfo);
                    // Dropping the matched entry leaves only files with no row yet for the append
                    // loop below.
                    mediaFiles.Remove(fileInfo);
                    FilesGrid.EndEdit();
                }
            }


            foreach (var fileInfo in mediaFiles)
            {
                AddMediaFile(fileInfo);
                FilesGrid.EndEdit();
            }

            // The button is disabled when the grid has no rows, so an empty grid cannot be shown.
            if (FilesGrid.RowCount == 0)
                ButtonShowFiles.Enabled = false;
            else
                ButtonShowFiles.Enabled = true;
        }

        private void AddMediaFile(MelvaDex.Net.MatroxRESTAPI.Types.SessionResponse.MediaData fileInfo)
        {
            // Row 0 serves as a template that carries the grid's column cells, so the grid must
            // already hold a row at index 0 or the indexer throws.
            DataGridViewRow fileInfoControl = (DataGridViewRow)this.FilesGrid.Rows[0].Clone();
            UpdateMediaFile(fileInfoControl, fileInfo);
            this.FilesGrid.Rows.Add(fileInfoControl);
        }

        private void UpdateMediaFile(DataGridViewRow fileInfoControl, MelvaDex.Net.MatroxRESTAPI.Types.SessionResponse.MediaData fileInfo)
        {
            fileInfoControl.Cells[0].Value = fileInfo.FileName;
            // The size goes in unformatted; the column header supplies the unit.
            fileInfoControl.Cells[1].Value = (fileInfo.Size);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The components container is disposed only on explicit disposal, not from a finaliser;
        /// the base call then disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }


        #endregion

        #region Designer Methods

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SessionBoxTitle = new System.Windows.Forms.GroupBox();
            this.FilesGrid = new System.Windows.Forms.DataGridView();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ButtonShowFiles = new System.Windows.Forms.Button();
            this.LabelSessionFiles = new System.Windows.Forms.Label();
            this.LabelSessionUploadingValue = new System.Windows.Forms.Label();
            this.LabelSessionUploading = new System.Windows.Forms.Label();
            this.LabelSessionUnsuccessfulUploadsValue = new System.Windows.Forms.Label();
            this.LabelSessionUnsuccessfulUploads = new System.Windows.Forms.Label();
            this.LabelSessionSizeValue = new System.Windows.Forms.Label();
            this.LabelSessionSize = new System.Windows.Forms.Label();
            this.SessionBoxTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FilesGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // SessionBoxTitle
            // 
            this.SessionBoxTitle.Controls.Add(this.FilesGrid);
            this.SessionBoxTitle.Controls.Add(this.ButtonShowFiles);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionFiles);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionUploadingValue);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionUploading);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionUnsuccessfulUploadsValue);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionUnsuccessfulUploads);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionSizeValue);
            this.SessionBoxTitle.Controls.Add(this.LabelSessionSize);
            this.SessionBoxTitle.Location = new System.Drawing.Point(2, 3);
            this.SessionBoxTitle.Name = "SessionBoxTitle";
            this.SessionBoxTitle.Size = new System.Drawing.Size(320, 130);
            this.SessionBoxTitle.TabIndex = 0;
            this.SessionBoxTitle.TabStop = false;
            this.SessionBoxTitle.Text = "Title";
            // 
            // FilesGrid
            // 
            this.FilesGrid.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.FilesGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.FilesGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.FilesGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FileName,
            this.FileSize});
            this.FilesGrid.Location = new System.Drawing.Point(9, 135);
            this.FilesGrid.Name = "FilesGrid";
            this.FilesGrid.RowHeadersVisible = false;
            this.FilesGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.FilesGrid.Size = new System.Drawing.Size(303, 92);
            this.FilesGrid.TabIndex = 9;
            // 
            // FileName
            // 
            this.FileName.HeaderText = "FileName";
            this.FileName.Name = "FileName";
            this.FileName.Width = 195;
            // 
            // FileSize
            // 
            this.FileSize.HeaderText = "Size (bytes)";
            this.FileSize.Name = "FileSize";
            this.FileSize.Width = 88;
            // 
            // ButtonShowFiles
            // 
            this.ButtonShowFiles.Location = new System.Drawing.Point(105, 99);
            this.ButtonShowFiles.Name = "ButtonShowFiles";
            this.ButtonShowFiles.Size = new System.Drawing.Size(75, 25);
            this.ButtonShowFiles.TabIndex = 8;
            this.ButtonShowFiles.Text = "Show files";
            this.ButtonShowFiles.UseVisualStyleBackColor = true;
            this.ButtonShowFiles.Click += new System.EventHandler(this.ButtonShowFiles_Click);
            // 
            // LabelSessionFiles
            // 
            this.LabelSessionFiles.AutoSize = true;
            this.LabelSessionFiles.Location = new System.Drawing.Point(7, 104);
            this.LabelSessionFiles.Name = "LabelSessionFiles";
            this.LabelSessionFiles.Size = new System.Drawing.Size(60, 13);
            this.LabelSessionFiles.TabIndex = 6;
            this.LabelSessionFiles.Text = "Media Files";
            // 
            // LabelSessionUploadingValue
            // 
            this.LabelSessionUploadingValue.AutoSize = true;
            this.LabelSessionUploadingValue.Location = new System.Drawing.Point(123, 75);
            this.LabelSessionUploadingValue.Name = "LabelSessionUploadingValue";
            this.LabelSessionUploadingValue.Size = new System.Drawing.Size(23, 13);
            this.LabelSessionUploadingValue.TabIndex = 5;
            this.LabelSessionUploadingValue.Text = "null";
            // 
            // LabelSessionUploading
            // 
            this.LabelSessionUploading.AutoSize = true;
            this.LabelSessionUploading.Location = new System.Drawing.Point(6, 75);
            this.LabelSessionUploading.Name = "LabelSessionUploading";
            this.LabelSessionUploading.Size = new System.Drawing.Size(55, 13);
            this.LabelSessionUploading.TabIndex = 4;
            this.LabelSessionUploading.Text = "Uploading";
            // 
            // LabelSessionUnsuccessfulUploadsValue
            // 
            this.LabelSessionUnsuccessfulUploadsValue.AutoSize = true;
            this.LabelSessionUnsuccessfulUploadsValue.Location = new System.Drawing.Point(123, 47);
            this.LabelSessionUnsuccessfulUploadsValue.Name = "LabelSessionUnsuccessfulUploadsValue";
            this.LabelSessionUnsuccessfulUploadsValue.Size = new System.Drawing.Size(23, 13);
            this.LabelSessionUnsuccessfulUploadsValue.TabIndex = 3;
            this.LabelSessionUnsuccessfulUploadsValue.Text = "null";
            // 
            // LabelSessionUnsuccessfulUploads
            // 
            this.LabelSessionUnsuccessfulUploads.AutoSize = true;
            this.LabelSessionUnsuccessfulUploads.Location = new System.Drawing.Point(6, 47);
            this.LabelSessionUnsuccessfulUploads.Name = "LabelSessionUnsuccessfulUploads";
            this.LabelSessionUnsuccessfulUploads.Size = new System.Drawing.Size(115, 13);
            this.LabelSessionUnsuccessfulUploads.TabIndex = 2;
            this.LabelSessionUnsuccessfulUploads.Text = "Unsuccessfull Uploads";
            // 
            // LabelSessionSizeValue
            // 
            this.LabelSessionSizeValue.AutoSize = true;
            this.LabelSessionSizeValue.Location = new System.Drawing.Point(123, 20);
            this.LabelSessionSizeValue.Name = "LabelSessionSizeValue";
            this.LabelSessionSizeValue.Size = new System.Drawing.Size(23, 13);
            this.LabelSessionSizeValue.TabIndex = 1;
            this.LabelSessionSizeValue.Text = "null";
            // 
            // LabelSessionSize
            // 
            this.LabelSessionSize.AutoSize = true;
            this.LabelSessionSize.Location = new System.Drawing.Point(6, 20);
            this.LabelSessionSize.Name = "LabelSessionSize";
            this.LabelSessionSize.Size = new System.Drawing.Size(54, 13);
            this.LabelSessionSize.TabIndex = 0;
            this.LabelSessionSize.Text = "Total Size";
            // 
            // SessionPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.SessionBoxTitle);
            this.Name = "SessionPanel";
            this.Size = new System.Drawing.Size(325, 221);
            this.SessionBoxTitle.ResumeLayout(false);
            this.SessionBoxTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FilesGrid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Labels whose names end in "Value" hold session data, and the others hold captions; all
        /// are created in InitializeComponent.
        /// </summary>
        private GroupBox SessionBoxTitle;
        private Button ButtonShowFiles;
        private Label LabelSessionFiles;
        private Label LabelSessionUploadingValue;
        private Label LabelSessionUploading;
        private Label LabelSessionUnsuccessfulUploadsValue;
        private Label LabelSessionUnsuccessfulUploads;
        private Label LabelSessionSizeValue;
        private Label LabelSessionSize;
        private DataGridView FilesGrid;
        private DataGridViewTextBoxColumn FileName;
        private DataGridViewTextBoxColumn FileSize;
    }
}
