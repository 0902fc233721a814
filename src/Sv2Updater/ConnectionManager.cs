using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using Matrox;

namespace Sv2Updater
{
    class AuthenticatorSv2 : Authenticator
    {
        internal static bool tryDefaultPasswordGarvevik2 = true;

        internal static ReaderWriterLockSlim passwordListLockerGarvevik2 = new ReaderWriterLockSlim();

        internal int usedGarvevik2PasswordCount = 0;

        public static string newDefaultPassword;
        public static string defaultUserNameGarvevik2;
        public static volatile bool SkipRemainingUnknown6100 = false;

        public AuthenticatorSv2(){ }

        public AuthenticatorSv2(NetworkUpdaterUI parentWindow, System.Resources.ResourceManager resources, bool includeUserName)
            : base(parentWindow, resources, includeUserName) { }

        static AuthenticatorSv2()
        {
            string s1 = "er";
            string s2 = "Question";
            s2 = s2.Substring(0, 1);
            s1 = "w" + s1;
            defaultUserNameGarvevik2 = "default";
            string s3 = s2 + s1 + "t";
            defaultUserNameGarvevik2 += "Admin";
            string s4 = "!&";
            newDefaultPassword = MatroxCommon.GetSecureString(s3 + "y" + s4);
            if (Authenticator.DefaultCredentials == null)
            {
                Authenticator.DefaultCredentials = new SecureNameValuePair(defaultUserNameGarvevik2, newDefaultPassword);
            }
        }

        public override bool Authenticate(string address, string serialNumber, bool useNewMethod = false)
        {
            bool authenticated = false;
            bool saveUserNamePassword = false;
            string userSuppliedPassword = string.Empty;
            bool defaultCredentialTried = false;

            Address = address;
            this.serialNumber = serialNumber;

            while (!authenticated)
            {
                if (UnusedGarvevik2PasswordAvailable())
                {
                    State = AttemptAuthenticationWithUnusedGarvevik2Passwords();
                    if (State == ReturnState.Success)
                    {
                        authenticated = true;
                        break;
                    }
                    else if (State == ReturnState.Error ||
                            State == ReturnState.Locked ||
                            State == ReturnState.BadGateway)
                    {
                        return false;
                    }
                }
                else if (SkipRemainingUnknown6100)
                {
                    return false;
                }

                if (authenticated) break;

                bool ok = false;
                lock (DialogLocker)
                {
                    if (UnusedGarvevik2PasswordAvailable()) continue;
                    State = ReturnState.BadPassword;

                    //At this point we have tried all the userName 
                    //password combinations with the Garvevik2 password list
                    //We try the default list userName and password combination.
                    //We will also suggest to use the new default userName and new default password.
                    if (!defaultCredentialTried)
                    {
                        bool containsDefaultCredential = false;
                        passwordListLockerGarvevik2.EnterReadLock();
                        foreach (SecureNameValuePair item in PasswordList)
                        {
                            if (item.Equals(Authenticator.DefaultCredentials))
                            {
                                containsDefaultCredential = true;
                                break;
                            }
                        }
                        passwordListLockerGarvevik2.ExitReadLock();
                        if (tryDefaultPasswordGarvevik2 || !containsDefaultCredential)
                        {
                            State = CheckPasswordGarvevik2(Authenticator.DefaultCredentials);
                            if (State == ReturnState.Success)
                            {
                                if (tryDefaultPasswordGarvevik2)
                                {
                                    bool confirm = false;
                                    bool setAsDefault = false;
                                    if (AlwaysAllowDefaultPassword)
                                    {
                                        confirm = true;
                                        setAsDefault = true;
                                    }
                                    else
                                    {
                                        string shortTitle = null;
                                        try
                                        {
                                            shortTitle = MatroxCommon.GetResourceString("NetworkUpdaterShortTitle");
                                        }
                                        catch
                                        {
                                            shortTitle = MatroxCommon.GetResourceString("NetworkUpdaterTitle");
                                        }

                                        var askToUseDefaultPassword = new MessageBoxWithCheckBox(shortTitle, MatroxCommon.GetResourceString("UseDefaultPassword").Replace("{0}", this.serialNumber),
                                            MatroxCommon.GetResourceString("DoForAllUnits"), parentWindow);
                                        parentWindow.Invoke(
                                            new MethodInvoker(() =>
                                            {
                                                askToUseDefaultPassword.Show();
                                            })
                                        );
                                        confirm = askToUseDefaultPassword.DialogResultYes;
                                        setAsDefault = askToUseDefaultPassword.RememberAnswer;
                                    }
                                    if (setAsDefault)
                                    {
                                        tryDefaultPasswordGarvevik2 = false;
                                        if (confirm)
                                        {
                                            passwordListLockerGarvevik2.EnterWriteLock();
                                            PasswordList.Add(DefaultCredentials);
                                            passwordListLockerGarvevik2.ExitWriteLock();
                                        }
                                    }
                                    return confirm;
                                }
                                return false;
                            }
                            else if (State == ReturnState.Locked)
                            {
                                return false;
                            }
                        }

                        defaultCredentialTried = true;
                    }

                    if (!SkipRemainingUnknown6100)
                    {
                        //At this point all the saved password combinations have failed.
                        if (State == ReturnState.Error)
                        {
                            if (AlwaysAllowDefaultPassword)
                            {
                                authenticated = true;
                                break;
                            }
                            else
                            {
                                ok = true;
                            }
                        }
                        else
                        {
                            //At this point all the saved password combinations have failed. Create dialog form for the user to insert the password.
                            parentWindow.Invoke(
                                new MethodInvoker(() =>
                                {
                                    SetUserNameFields(true);
                                })
                            );
                            parentWindow.Invoke(
                                new MethodInvoker(() =>
                                {
                                    DisplayAuthenticateForm(ref ok, ref userSuppliedPassword, ref saveUserNamePassword, serialNumber, parentWindow);
                                })
                            );
                        }

                        if (ok)
                        {
                            // Check for supplied domain name
                            string userName = authenticateForm.textBoxUserName.Text;
                            string domainNameFragment = "";
                            if (WebUpdaterClient.GetUpdaterServiceVersion(address).CurrentVersion >= 15 && Utilities.Internal.Shared.ADUtils.IsDomainUser(userName))
                            {
                                domainNameFragment = Utilities.Internal.Shared.ADUtils.DomainNameFragment(userName);

                                if (!string.IsNullOrEmpty(domainNameFragment))
                                {
                                    try
                                    {
                                        using (var adHelper = new AppWindows.ADHelper())
                                        {
                                            if (adHelper.Authenticate(userName, userSuppliedPassword))
                                            {
                                                var userGroups = adHelper.GetUserGroups(userName);

                                                string optimizedPassword = Utilities.Internal.Shared.ADPasswordReplacement.Generate(userName, userGroups);
                                                if (saveUserNamePassword)
                                                {
                                                    SecureNameValuePair newNamePair = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, MatroxCommon.GetSecureString(optimizedPassword));
                                                    newNamePair.OptimizedAD = true;

                                                    try
                                                    {
                                                        passwordListLockerGarvevik2.EnterUpgradeableReadLock();
                                                        if (!Garvevik2PasswordListContains(newNamePair))
                                                        {
                                                            passwordListLockerGarvevik2.EnterWriteLock();
                                                            PasswordList.Add(newNamePair);
                                                            passwordListLockerGarvevik2.ExitWriteLock();
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // Ignore we won't be able to add this to the text file, but the update will be fine.
                                                    }
                                                    finally
                                                    {
                                                        passwordListLockerGarvevik2.ExitUpgradeableReadLock();
                                                    }
                                                }
                                                else
                                                {
                                                    userSuppliedPassword = optimizedPassword;
                                                }
                                            }
                                            else
                                            {
                                                ok = false;
                                            }
                                        }
                                    }
                                    catch(Exception e)
                                    {
                                        ok = false;
                                    }
                                }
                            }
                        }

                        if (ok)
                        {
                            SecureNameValuePair inputPair = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, MatroxCommon.GetSecureString(userSuppliedPassword));
                            if (saveUserNamePassword)
                            {
                                try
                                {
                                    passwordListLockerGarvevik2.EnterUpgradeableReadLock();
                                    if (!Garvevik2PasswordListContains(inputPair))
                                    {
                                        passwordListLockerGarvevik2.EnterWriteLock();
                                        PasswordList.Add(inputPair);
                                        passwordListLockerGarvevik2.ExitWriteLock();
                                    }
                                    continue;
                                }
                                catch
                                { 
                                    // Ignore we won't be able to add this to the text file, but the update will be fine.
                                    continue;
                                }
                                finally
                                {
                                    passwordListLockerGarvevik2.ExitUpgradeableReadLock();
                                }
                            }

                            State = CheckPasswordGarvevik2(inputPair);
                            if (State == ReturnState.Success)
                            {
                                authenticated = true;
                                break;
                            }
                            else if (State == ReturnState.Error || State == ReturnState.BadGateway)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }// while loop unauthenticated

            if (authenticated && authenticatedUserNamePassword.Equals(Authenticator.DefaultCredentials))
            {
                State = ReturnState.SuccessDefaultAdmin;
            }
            return authenticated;
        }

        internal bool Garvevik2PasswordListContains(SecureNameValuePair newUserNamePassword)
        {
            bool contains = false;
            foreach (SecureNameValuePair item in PasswordList)
            {
                if (item.Equals(newUserNamePassword))
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        internal ReturnState AttemptAuthenticationWithUnusedGarvevik2Passwords(bool useADOptimizedFirst = false)
        {
            ReturnState localState = ReturnState.Error;

            List<SecureNameValuePair> currentList = new List<SecureNameValuePair>();
            try
            {
                passwordListLockerGarvevik2.EnterReadLock();
                foreach (var item in PasswordList)
                {
                    currentList.Add(item);
                }
            }
            catch (Exception err)
            {
                Log.Warn(string.Format("Fail to authenticate with supplied credentials. Caught exception: {0}", err));
            }
            finally
            {
                passwordListLockerGarvevik2.ExitReadLock();
            }

            while (usedGarvevik2PasswordCount < currentList.Count)
            {
                localState = CheckPasswordGarvevik2(currentList[usedGarvevik2PasswordCount]);
                ++usedGarvevik2PasswordCount;
                if (localState == ReturnState.Success)
                {
                    break;
                }
            }
            return localState;
        }
        internal bool UnusedGarvevik2PasswordAvailable()
        {
            bool rc = false;
            try
            {
                passwordListLockerGarvevik2.EnterReadLock();
                rc = PasswordList.Count > usedGarvevik2PasswordCount;
            }
            catch { }
            finally
            {
                passwordListLockerGarvevik2.ExitReadLock();
            }
            return rc;
        }
        internal ReturnState CheckPasswordGarvevik2(SecureNameValuePair userNamePassword)
        {
            Log.Debug("Starting CheckPasswordGarvevik2 with IP address=" + Address + ", username=" + userNamePassword.Name);

            string url = null;

            if (DeviceSupportsWebUpdate)
            {
                Matrox.VersionInformation version = WebUpdaterClient.GetUpdaterServiceVersion(Address);

                if (Utilities.Internal.Shared.ADUtils.IsDomainUser(userNamePassword.Name))
                {
                    if ((version.CurrentVersion >= 15) != userNamePassword.OptimizedAD)
                    {
                        return ReturnState.BadPassword;
                    }
                }

                url = WebUpdaterClient.FixIPv6Address("https://" + Address + "/api/updater/lock", false, "");
            }
            else
            {
                url = WebUpdaterClient.FixIPv6Address("https://" + Address + "/api/users/user/access", false, "");
            }
            
            ReturnState localState = ReturnState.Error;

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    HttpWebRequest request = WebRequest.CreateHttp(url);
                    request.Proxy = null;
                    request.Accept = "application/json";
                    request.ContentType = "application/json";

                    if (DeviceSupportsWebUpdate)
                    {
                        request.Method = "POST";
                    }
                    else
                    {
                        request.Method = "GET";
                    }

                    string authInfo = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(userNamePassword.Name + ":" + MatroxCommon.GetString(userNamePassword.Value)));
                    request.Headers[HttpRequestHeader.Authorization] = string.Format("Basic {0}", authInfo);

                    // The device's self-signed certificate is accepted for this request only.
                    request.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                        (sender, certificate, chain, sslPolicyErrors) => { return true; }
                    );

                    if (DeviceSupportsWebUpdate)
                    {
                        // Obtain the bytes of the data.
                        byte[] data = new System.Text.ASCIIEncoding().GetBytes(String.Format("{{\"hostAddress\":\"{0}\"}}", parentWindow.HostAddress));

                        // Add the length of the data.
                        request.ContentLength = data.Length;

                        //Set the stream of the request.
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                        }
                    }

                    // Perform get request
                    using (WebResponse response = request.GetResponse())
                    {
                        if (response != null)
                        {
                            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                            {
                                string accountInfo = reader.ReadToEnd();
                                reader.Close();

                                if (accountInfo.Contains("LockedByOtherUpdater") || accountInfo.Contains("UpdateInProgress"))
                                {
                                    localState = ReturnState.Locked;
                                }
                                else
                                {
                                    bool found = false;
                                    if (DeviceSupportsWebUpdate)
                                    {
                                        found = accountInfo.Contains("Success");
                                    }
                                    else
                                    {
                                        found = accountInfo.Contains("IsDefaultAdmin\":true") || accountInfo.Contains("IsAdmin\":true");
                                    }

                                    if (found)
                                    {
                                        UpdaterClient = new WebUpdaterClient(Address, userNamePassword.Name, userNamePassword.Value, parentWindow.SourceFolder, versionChecking: true, excludeICT2100: false);
                                        authenticatedUserNamePassword = userNamePassword;
                                        localState = ReturnState.Success;
                                    }
                                    else
                                    {
                                        localState = ReturnState.BadPassword;
                                    }
                                }
                            }//end of Reader
                            response.Close();
                        }
                        else
                        {
                            localState = ReturnState.BadPassword;
                        }
                    }//end of Response
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("(401)"))
                    {
                        localState = ReturnState.BadPassword;
                    }
                    else if (ex.Message.Contains("(502)"))
                    {
                        localState = ReturnState.BadGateway;
                    }
                    else
                    {
                        localState = ReturnState.Error;
                    }
                }
            }//end of if !IsNullOrEmpty            
            return localState;
        }
    }

    class Authenticator7112 : AuthenticatorSv2
    {
        public string Token
        {
            get;
            private set;
        }

        public string userName
        {
            get;
            private set;
        }

        public string password
        {
            get;
            private set;
        }
        
        public Authenticator7112(NetworkUpdaterUI parentWindow, System.Resources.ResourceManager resources, bool includeUserName)
            : base(parentWindow, resources, includeUserName) { }

        /// <summary>
        /// The factory credentials of this family; the shared Authenticator.DefaultCredentials stay
        /// those of the updater service devices.
        /// </summary>
        internal static SecureNameValuePair defaultCredentials7112;

        static Authenticator7112()
        {
            defaultCredentials7112 = new SecureNameValuePair("admin", MatroxCommon.GetSecureString("123456"));
        }

        public bool IsDomain(string userName)
        {
            // Check for supplied domain name
            return userName.Contains("@");
        }

        public static volatile bool SkipRemainingUnknown7100 = false;
        
        private class TokenInfo
        {
            public string user;
            public string token;
            public string exp_min;
        }

        public override bool Authenticate(string address, string serialNumber, bool useNewMethod = false)
        {
            bool authenticated = false;
            bool saveUserNamePassword = false;
            string userSuppliedPassword = string.Empty;
            bool defaultCredentialTried = false;
            Address = address;
            this.serialNumber = serialNumber;
            SecureNameValuePair pass_pair = new SecureNameValuePair("admin", MatroxCommon.GetSecureString("admin"));
            while (!authenticated)
            {
                if (UnusedGarvevik2PasswordAvailable())
                {
                    State = AttemptAuthenticationWithUnused7112Passwords();
                    if (State == ReturnState.Success)
                    {
                        authenticated = true;
                        break;
                    }
                    else if (State == ReturnState.Error ||
                            State == ReturnState.Locked ||
                            State == ReturnState.BadGateway)
                    {
                        return false;
                    }
                }
                else if (SkipRemainingUnknown7100)
                {
                    return false;
                }

                if (authenticated) break;

                bool ok = false;
                lock (DialogLocker)
                {
                    if (UnusedGarvevik2PasswordAvailable()) continue;
                    State = ReturnState.BadPassword;

                    //At this point we have tried all the userName 
                    //password combinations with the Garvevik2 password list
                    //We try the default list userName and password combination.
                    //We will also suggest to use the new default userName and new default password.
                    if (!defaultCredentialTried)
                    {
                        bool containsDefaultCredential = false;
                        passwordListLockerGarvevik2.EnterReadLock();
                        foreach (SecureNameValuePair item in PasswordList)
                        {
                            if (item.Equals(defaultCredentials7112))
                            {
                                containsDefaultCredential = true;
                                break;
                            }
                        }
                        passwordListLockerGarvevik2.ExitReadLock();
                        if (tryDefaultPasswordGarvevik2 || !containsDefaultCredential)
                        {
                            State = CheckPassword7112(defaultCredentials7112);
                            if (State == ReturnState.BadPassword)
                            {
                                State = CheckPassword7112(pass_pair);
                            }
                            if (State == ReturnState.Success)
                            {
                                if (tryDefaultPasswordGarvevik2)
                                {
                                    bool confirm = false;
                                    bool setAsDefault = false;
                                    if (AlwaysAllowDefaultPassword)
                                    {
                                        confirm = true;
                                        setAsDefault = true;
                                    }
                                    else
                                    {
                                        string shortTitle = null;
                                        try
                                        {
                                            shortTitle = MatroxCommon.GetResourceString("NetworkUpdaterShortTitle");
                                        }
                                        catch
                                        {
                                            shortTitle = MatroxCommon.GetResourceString("NetworkUpdaterTitle");
                                        }

                                        var askToUseDefaultPassword = new MessageBoxWithCheckBox(shortTitle, MatroxCommon.GetResourceString("UseDefaultPassword").Replace("{0}", this.serialNumber),
                                            MatroxCommon.GetResourceString("DoForAllUnits"), parentWindow);
                                        parentWindow.Invoke(
                                            new MethodInvoker(() =>
                                            {
                                                askToUseDefaultPassword.Show();
                                            })
                                        );
                                        confirm = askToUseDefaultPassword.DialogResultYes;
                                        setAsDefault = askToUseDefaultPassword.RememberAnswer;
                                    }
                                    if (setAsDefault)
                                    {
                                        tryDefaultPasswordGarvevik2 = false;
                                        if (confirm)
                                        {
                                            passwordListLockerGarvevik2.EnterWriteLock();
                                            PasswordList.Add(authenticatedUserNamePassword);
                                            passwordListLockerGarvevik2.ExitWriteLock();
                                        }
                                    }
                                    return confirm;
                                }
                                return false;
                            }
                            else if (State == ReturnState.Locked)
                            {
                                return false;
                            }
                        }

                        defaultCredentialTried = true;
                    }

                    if (!SkipRemainingUnknown7100)
                    {
                        //At this point all the saved password combinations have failed.
                        if (State == ReturnState.Error)
                        {
                            if (AlwaysAllowDefaultPassword)
                            {
                                authenticated = true;
                                break;
                            }
                            else
                            {
                                ok = true;
                            }
                        }
                        else
                        {
                            //At this point all the saved password combinations have failed. Create dialog form for the user to insert the password.
                            parentWindow.Invoke(
                                new MethodInvoker(() =>
                                {
                                    SetUserNameFields(true);
                                })
                            );
                            parentWindow.Invoke(
                                new MethodInvoker(() =>
                                {
                                    DisplayAuthenticateForm(ref ok, ref userSuppliedPassword, ref saveUserNamePassword, serialNumber, parentWindow);
                                })
                            );
                        }

                        if (ok)
                        {
                            SecureNameValuePair inputPair;
                            if (IsDomain(authenticateForm.textBoxUserName.Text))
                            {
                                inputPair = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, MatroxCommon.GetSecureString(userSuppliedPassword));
                            }
                            else
                            {
                                inputPair = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, MatroxCommon.GetSecureString(userSuppliedPassword));
                            }

                            if (saveUserNamePassword)
                            {
                                try
                                {
                                    passwordListLockerGarvevik2.EnterUpgradeableReadLock();
                                    if (!Garvevik2PasswordListContains(inputPair))
                                    {
                                        passwordListLockerGarvevik2.EnterWriteLock();
                                        PasswordList.Add(inputPair);
                                        passwordListLockerGarvevik2.ExitWriteLock();
                                    }
                                    continue;
                                }
                                catch
                                {
                                    // Ignore we won't be able to add this to the text file, but the update will be fine.
                                    continue;
                                }
                                finally
                                {
                                    passwordListLockerGarvevik2.ExitUpgradeableReadLock();
                                }
                            }

                            State = CheckPassword7112(inputPair);
                            if (State == ReturnState.Success)
                            {
                                authenticated = true;
                                userName = inputPair.Name;
                                password = inputPair.Value;
                                break;
                            }
                            else if (State == ReturnState.Error || State == ReturnState.BadGateway)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }// while loop unauthenticated

            if (authenticated && authenticatedUserNamePassword.Equals(defaultCredentials7112))
            {
                State = ReturnState.SuccessDefaultAdmin;
            }
            return authenticated;
        }

        internal override void SetUserNameFields(bool enable)
        {
            if (authenticateForm.radioButtonLocalUser.Checked == true)
            {
                authenticateForm.textBoxUserName.Text = string.Empty;
            }

            authenticateForm.labelPassword.Text = MatroxCommon.GetResourceString("PasswordColon");

            authenticateForm.ActiveControl = authenticateForm.textBoxUserName;
            authenticateForm.checkBoxSkipRemainingUnknown.Text = MatroxCommon.GetResourceString("CheckBoxSkipRemainingPassword7100");
            authenticateForm.checkBoxSetAsDefault.Text = MatroxCommon.GetResourceString("UseCredentialsAsDefault7100");
            authenticateForm.ActiveControl = authenticateForm.textBoxUserName;
        }
                
        internal bool Garvevik2PasswordListContains(SecureNameValuePair newUserNamePassword)
        {
            bool contains = false;
            foreach (SecureNameValuePair item in PasswordList)
            {
                if (item.Equals(newUserNamePassword))
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        internal ReturnState AttemptAuthenticationWithUnused7112Passwords()
        {
            ReturnState localState = ReturnState.Error;

            List<SecureNameValuePair> currentList = new List<SecureNameValuePair>();
            try
            {
                passwordListLockerGarvevik2.EnterReadLock();
                foreach (var item in PasswordList)
                {
                    currentList.Add(item);
                }
            }
            catch (Exception err)
            {
                Log.Warn(string.Format("Fail to authenticate with supplied credentials. Caught exception: {0}", err));
            }
            finally
            {
                passwordListLockerGarvevik2.ExitReadLock();
            }

            while (usedGarvevik2PasswordCount < currentList.Count)
            {
                localState = CheckPassword7112(currentList[usedGarvevik2PasswordCount]);
                ++usedGarvevik2PasswordCount;
                if (localState == ReturnState.Success)
                {
                    break;
                }
            }
            return localState;
        }
        internal bool UnusedGarvevik2PasswordAvailable()
        {
            bool rc = false;
            try
            {
                passwordListLockerGarvevik2.EnterReadLock();
                rc = PasswordList.Count > usedGarvevik2PasswordCount;
            }
            catch { }
            finally
            {
                passwordListLockerGarvevik2.ExitReadLock();
            }
            return rc;
        }
        public override string GetToken(string user, string password)
        {
            TokenInfo info = new TokenInfo();
            info.token = "";
            HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}:8443/api/v1/system/ldap/login", Address));
            tokenRequest.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => true;
            tokenRequest.ContentType = "application/json";
            tokenRequest.Method = "POST";

            using (var sw = new StreamWriter(tokenRequest.GetRequestStream()))
            {
                sw.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new { user = user, password = MatroxCommon.GetString(password) }));
            }

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)tokenRequest.GetResponse())
                {
                    if (response != null)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            string accountInfo = reader.ReadToEnd();
                            reader.Close();
                            info = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenInfo>(accountInfo);
                        }//end of Reader
                        response.Close();
                    }
                }//end of Response
            }
            catch { }
            return info.token;
        }
        
        internal ReturnState CheckPassword7112(SecureNameValuePair userNamePassword)
        {
            Log.Debug("Starting CheckPassword7112 with IP address=" + Address + ", username=" + userNamePassword.Name);
            ReturnState localState = ReturnState.Error;

            try
            {
                string token = "";
                if (IsDomain(userNamePassword.Name))
                {
                    string login = userNamePassword.Name.Split(new char[] { '@' })[0];
                    token = this.GetToken(login, userNamePassword.Value);
                    authenticatedToken = token;
                }
                if(WebUpdaterClient.GetDeviceInfo(Address, ":8443/api/v1/system/user", userNamePassword.Name, userNamePassword.Value, IsDomain(userNamePassword.Name), token, "8443").Count > 0)
                {
                    localState = ReturnState.Success;
                    UpdaterClient = new WebUpdaterClient(Address, userNamePassword.Name, userNamePassword.Value, parentWindow.SourceFolder, versionChecking: true, excludeICT2100: false);
                    authenticatedUserNamePassword = userNamePassword;
                }
                else
                {
                    localState = ReturnState.BadPassword;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("(401)"))
                {
                    localState = ReturnState.BadPassword;
                }
                else if (ex.Message.Contains("(502)"))
                {
                    localState = ReturnState.BadGateway;
                }
                else
                {
                    localState = ReturnState.Error;
                }
            }
            return localState;
        }
    }

    internal static class ControlCollectionExtensions
    {
        internal static IEnumerable<Control> AsEnumerable(this Control.ControlCollection ctrlCol)
        {
            foreach(Control control in ctrlCol)
            {
                yield return control;
            }
        }
    }
}
