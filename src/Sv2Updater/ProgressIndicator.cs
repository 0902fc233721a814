using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using log4net;

namespace Sv2Updater
{
    /// <summary>
    /// Wraps a ProgressBar. Changes are posted to the bar's UI thread with BeginInvoke, so callers
    /// on other threads can use it. Failures are logged at debug level and swallowed.
    /// </summary>
    public class ProgressIndicator
    {
        #region Fields

        /// <summary>
        /// The high byte is nonzero, so this never equals a COLORREF from ToWin32. Sending it
        /// restores the default bar colour.
        /// </summary>
        const uint CLR_DEFAULT = 0xFF000000;

        // Windows API constants
        const Int32 PBM_SETBARCOLOR = 0x409;
        const Int32 PBM_SETSTATE = 0x410;

        // Progress Bar
        private ProgressBar progressBar;

        #endregion

        #region Constructors

        public ProgressIndicator(ProgressBar bar)
        {
            progressBar = bar;
        }

        /// <summary>
        /// Blocks construction without a bar, since every member dereferences it.
        /// </summary>
        private ProgressIndicator()
        {}

        #endregion

        #region Properties

        public int PercentComplete
        {
            get
            {
                int returnValue = 0;
                try
                {
	                returnValue = progressBar.Value;
                }
                catch (Exception exc)
                {
	                Log.Debug("Get PercentComplete threw an exception:", exc);
                }

                return returnValue;
            }
            // Skipping equal values avoids posting redundant updates. The post is asynchronous, so
            // an immediate read may still return the old value.
            set
            {
                if (value != progressBar.Value)
                {
                    try
                    {
                        // BeginInvoke throws when the bar has no window handle, for example before
                        // it is shown or after disposal.
                        progressBar.BeginInvoke(new MethodInvoker(() => SetProgressBarValue(value)));
                    }
                    catch (Exception exc)
                    {
	                    Log.Debug("Invoking SetProgressBarValue threw an exception:", exc);
                    }
                }
            }
        }
        #endregion

        #region Methods

        public void SetProgressBarState(ProgressBarState state)
        {
            try
            {
                progressBar.BeginInvoke(new MethodInvoker(() => SetState(state)));
            }
            catch (Exception exc)
            {
	            Log.Debug("Invoking SetState threw an exception:", exc);
            }
        }

        public void SetProgressBarColor(Color newColor)
        {
            try
            {
                progressBar.BeginInvoke(new MethodInvoker(() => SetColor(newColor)));
            }
            catch (Exception exc)
            {
	            Log.Debug("Invoking SetColor threw an exception:", exc);
            }
        }

        internal Color GetProgressBarColor()
        {
            Color colorTemp = System.Drawing.Color.Transparent;
            
            try
            {
                progressBar.Invoke(new MethodInvoker(() => GetColor(ref colorTemp)));
            }
            catch(Exception exc)
            {
	            Log.Debug("Invoking GetColor threw an exception:", exc);
            }
            
            // Read on the UI thread after any colour set posted before, or Transparent (the normal
            // colour) when the bar has no window handle.
            return colorTemp;
        }

        private void SetProgressBarValue(int value)
        {
            progressBar.Value = value;
            progressBar.Refresh();
        }

        private void SetColor(Color newColor)
        {
            // ForeColor records the colour so GetColor can report it. The message changes the
            // drawn bar; the colour goes through int so that CLR_DEFAULT fits a 32-bit IntPtr.
            progressBar.ForeColor = newColor;
            NativeMethods.SendMessage(progressBar.Handle, PBM_SETBARCOLOR, IntPtr.Zero, (IntPtr)unchecked((int)DotNetColorToProgressBarColor(newColor)));
        }

        private void GetColor(ref Color color)
        {
            color = progressBar.ForeColor;
        }

        uint DotNetColorToProgressBarColor(System.Drawing.Color color)
        {
            if (color == System.Drawing.Color.Transparent)
            {
                // If color is Transparent, then it means the "normal" color. To get the normal color,
                // you set the color to an invalid color and this will do the trick (it must not match 
                // any RBG combination).
                return CLR_DEFAULT;
            }
            else
            {
                // Yields 0x00BBGGRR. For example, pure red (255, 0, 0) becomes 0x000000FF.
                return (uint)System.Drawing.ColorTranslator.ToWin32(color);
            }
        }

        private void SetState(ProgressBarState state)
        {
	        // The enum value is sent as wParam.
	        NativeMethods.SendMessage(progressBar.Handle, PBM_SETSTATE, (IntPtr)state, IntPtr.Zero);
        }

        #endregion

        #region Enums and Structures

        /// <summary>
        /// Values match the native progress bar states: 1 normal, 2 error, 3 paused.
        /// </summary>
        public enum ProgressBarState : int
        {
            Normal = 1,
            Error = 2,
            Paused = 3
        }

        #endregion

        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
