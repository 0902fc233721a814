using System.Drawing;
using System.Windows.Forms;
using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// A yes/no question with a check box, such as "do the same for all units".
    /// </summary>
    internal class MessageBoxWithCheckBox
    {
        private readonly string title;
        private readonly string text;
        private readonly string checkBoxText;
        private readonly IWin32Window owner;

        public MessageBoxWithCheckBox(string title, string text, string checkBoxText, IWin32Window owner)
        {
            this.title = title;
            this.text = text;
            this.checkBoxText = checkBoxText;
            this.owner = owner;
        }

        /// <summary>
        /// True when the user answered yes.
        /// </summary>
        public bool DialogResultYes { get; private set; }

        /// <summary>
        /// True when the user checked the box.
        /// </summary>
        public bool RememberAnswer { get; private set; }

        /// <summary>
        /// Shows the question over the owner and waits for the answer.
        /// </summary>
        public void Show()
        {
            using (Form form = new Form())
            {
                Label label = new Label();
                CheckBox checkBox = new CheckBox();
                Button buttonYes = new Button();
                Button buttonNo = new Button();

                label.Location = new Point(12, 12);
                label.Size = new Size(356, TextRenderer.MeasureText(text, label.Font, new Size(356, 0), TextFormatFlags.WordBreak).Height);
                label.Text = text;

                checkBox.AutoSize = true;
                checkBox.Text = checkBoxText;

                buttonYes.DialogResult = DialogResult.Yes;
                buttonYes.Text = MatroxCommon.GetResourceString("ButtonYes");
                buttonNo.DialogResult = DialogResult.No;
                buttonNo.Text = MatroxCommon.GetResourceString("ButtonNo");

                form.Controls.AddRange(new Control[] { label, checkBox, buttonYes, buttonNo });
                checkBox.Location = new Point(12, label.Bottom + 15);
                buttonYes.Location = new Point(212, checkBox.Bottom + 15);
                buttonNo.Location = new Point(293, checkBox.Bottom + 15);

                form.Text = title;
                form.ClientSize = new Size(380, buttonYes.Bottom + 12);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.AcceptButton = buttonYes;
                form.CancelButton = buttonNo;

                DialogResultYes = form.ShowDialog(owner) == DialogResult.Yes;
                RememberAnswer = checkBox.Checked;
            }
        }
    }
}
