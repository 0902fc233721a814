using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// Signs in to one device. Each device family has its own subclass; they share the saved
    /// credentials, the default credentials and the credentials dialog shown when none work.
    /// </summary>
    public abstract class Authenticator
    {
        /// <summary>
        /// Outcome of the last sign-in attempt.
        /// </summary>
        public enum ReturnState
        {
            Success,
            SuccessDefaultAdmin,
            BadPassword,
            Error,
            Locked,
            BadGateway
        }

        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Credentials tried on every device before the user is asked; passwords in their protected form.
        /// </summary>
        public static List<SecureNameValuePair> PasswordList { get; set; } = new List<SecureNameValuePair>();

        /// <summary>
        /// The factory credentials of the updater service devices (the 7112 family keeps its own).
        /// </summary>
        public static SecureNameValuePair DefaultCredentials { get; set; }

        /// <summary>
        /// Held while a sign-in dialog is shown, so that one dialog at a time is shown.
        /// </summary>
        public static readonly object DialogLocker = new object();

        public string Address { get; set; }

        public ReturnState State { get; set; }

        /// <summary>
        /// Client of the device's updater service, made with the credentials that signed in.
        /// </summary>
        public WebUpdaterClient UpdaterClient { get; set; }

        public bool DeviceSupportsWebUpdate { get; set; }

        /// <summary>
        /// When set, the default credentials are used without asking the user.
        /// </summary>
        public bool AlwaysAllowDefaultPassword { get; set; }

        /// <summary>
        /// The credentials that signed in, password in its protected form.
        /// </summary>
        public SecureNameValuePair authenticatedUserNamePassword { get; set; }

        /// <summary>
        /// Token of a domain user who signed in.
        /// </summary>
        public string authenticatedToken { get; set; }

        internal NetworkUpdaterUI parentWindow;
        internal FormAuthenticate authenticateForm;
        internal string serialNumber;

        protected Authenticator() { }

        protected Authenticator(NetworkUpdaterUI parentWindow, ResourceManager resources, bool includeUserName)
        {
            this.parentWindow = parentWindow;
            this.authenticateForm = new FormAuthenticate(includeUserName);
        }

        /// <summary>
        /// Signs in to the device at <paramref name="address"/>, trying the saved credentials, then the
        /// default credentials, then asking the user. Sets <see cref="State"/>.
        /// </summary>
        public abstract bool Authenticate(string address, string serialNumber, bool useNewMethod = false);

        /// <summary>
        /// Returns the token of a domain user; <paramref name="password"/> is in its protected form.
        /// The families that sign in with basic authentication have no token.
        /// </summary>
        public virtual string GetToken(string user, string password)
        {
            return string.Empty;
        }

        /// <summary>
        /// Enables the user name fields of the credentials dialog, or disables them when the family has one user.
        /// </summary>
        internal virtual void SetUserNameFields(bool enable)
        {
            authenticateForm.labelUserName.Enabled = enable;
            authenticateForm.textBoxUserName.Enabled = enable;
            authenticateForm.ActiveControl = enable ? authenticateForm.textBoxUserName : authenticateForm.textBoxPassword;
        }

        /// <summary>
        /// Shows the credentials dialog over <paramref name="parentWindow"/> unless the user chose to skip the
        /// remaining units of this family; <paramref name="ok"/> tells whether the user pressed OK.
        /// </summary>
        internal virtual void DisplayAuthenticateForm(ref bool ok, ref string userSuppliedPassword, ref bool saveUserNamePassword, string serialNumber, IWin32Window parentWindow)
        {
            bool is7112 = this is Authenticator7112, isSv2 = this is AuthenticatorSv2;
            if (is7112 ? Authenticator7112.SkipRemainingUnknown7100 : isSv2 ? AuthenticatorSv2.SkipRemainingUnknown6100 : AuthenticatorGarvevik1.SkipRemainingUnknown5100) return;
            authenticateForm.labelMessage.Text = MatroxCommon.GetResourceString(is7112 ? "EnterCredentials7100" : isSv2 ? "EnterCredentials6100" : "EnterCredentials5100") + serialNumber + ".";
            ok = authenticateForm.GetUserNameAndPassword(parentWindow);
            if (is7112)
                Authenticator7112.SkipRemainingUnknown7100 = authenticateForm.SkipRemainingUnknown;
            else if (isSv2)
                AuthenticatorSv2.SkipRemainingUnknown6100 = authenticateForm.SkipRemainingUnknown;
            else
                AuthenticatorGarvevik1.SkipRemainingUnknown5100 = authenticateForm.SkipRemainingUnknown;

            if (ok)
            {
                userSuppliedPassword = authenticateForm.textBoxPassword.Text;
                saveUserNamePassword = authenticateForm.SaveUserNamePassword;
            }
        }
    }
}
