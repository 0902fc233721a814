using System.Windows.Forms;

namespace Sv2Updater
{
    /// <summary>
    /// Starts the Windows Forms user interface.
    /// </summary>
    internal static class WindowsFormsLoader
    {
        /// <summary>
        /// Runs the program with the updater window as its main window; returns when it closes.
        /// </summary>
        public static void Load()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new NetworkUpdaterUI());
        }
    }
}
