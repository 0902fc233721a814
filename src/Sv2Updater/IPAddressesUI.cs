using System;
using System.Drawing;
using System.Windows.Forms;
using Matrox;

namespace Sv2Updater.DevModeLib
{
    /// <summary>
    /// The addresses dialog of the main window's "..." button: the addresses of its address box,
    /// one per line, to edit at ease.
    /// </summary>
    public class IPAddressesUI : Form
    {
        private static readonly string[] Separators = { " ", ";", ",", "\r", "\n" };

        private readonly TextBox textBoxAddresses = new TextBox();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public IPAddressesUI()
        {
            Text = MatroxCommon.GetResourceString("IPAddressesTitle");
            ClientSize = new Size(320, 300);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;

            textBoxAddresses.Multiline = true;
            textBoxAddresses.AcceptsReturn = true;
            textBoxAddresses.ScrollBars = ScrollBars.Vertical;
            textBoxAddresses.SetBounds(12, 12, 296, 238);
            textBoxAddresses.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            buttonOK.Text = MatroxCommon.GetResourceString("ButtonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(122, 262, 90, 26);
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            buttonCancel.Text = MatroxCommon.GetResourceString("ButtonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(218, 262, 90, 26);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { textBoxAddresses, buttonOK, buttonCancel });
        }

        /// <summary>
        /// The addresses, separated by spaces as in the address box; set, they may be separated
        /// as the address search allows (space, ';' or ',') or by line breaks.
        /// </summary>
        public string Addresses
        {
            get
            {
                return string.Join(" ", textBoxAddresses.Text.Split(Separators, StringSplitOptions.RemoveEmptyEntries));
            }
            set
            {
                textBoxAddresses.Text = string.Join(Environment.NewLine, (value ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
