using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Legacy
{
    /// <summary>
    /// Shows the licence agreement (EULA.rtf in the current folder, the program's) that a package
    /// requires to be accepted; Accepted tells the answer.
    /// </summary>
    public class FormEula : Form
    {
        private readonly RichTextBox richTextBoxEula = new RichTextBox();
        private readonly Button buttonAccept = new Button();
        private readonly Button buttonDecline = new Button();

        public FormEula(ResourceManager resources)
        {
            Text = resources.GetString("NetworkUpdaterTitle");
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            richTextBoxEula.ReadOnly = true;
            richTextBoxEula.BackColor = SystemColors.Window;
            richTextBoxEula.SetBounds(12, 12, 616, 420);
            richTextBoxEula.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            buttonAccept.Text = resources.GetString("ButtonAccept");
            buttonAccept.SetBounds(412, 442, 105, 28);
            buttonAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonAccept.Click += (sender, e) =>
            {
                Accepted = true;
                Close();
            };

            buttonDecline.Text = resources.GetString("ButtonDecline");
            buttonDecline.SetBounds(523, 442, 105, 28);
            buttonDecline.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonDecline.DialogResult = DialogResult.Cancel;

            CancelButton = buttonDecline;
            Controls.AddRange(new Control[] { richTextBoxEula, buttonAccept, buttonDecline });
        }

        /// <summary>
        /// The text is loaded here, on the thread that shows the window: the window may be made
        /// on another one.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            richTextBoxEula.LoadFile("EULA.rtf");
        }

        /// <summary>
        /// True once the agreement was accepted; closing the window otherwise declines it.
        /// </summary>
        public bool Accepted { get; private set; }
    }
}
