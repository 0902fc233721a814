/*
 * Authenticates to a device over HTTPS on port 8443 and, on success, creates the WebUpdaterClient
 * used for later updates. Authenticate loops until it succeeds or gives up. Each pass first tries
 * shared-list credentials not yet used, then the default credentials once, and then asks the user
 * through dialogs raised on the parent window's thread. Every candidate goes through
 * CheckPasswordSelmeNia. For names containing '@', that method first gets a token from GetToken
 * and then queries device info. The shared PasswordList and usedGarvevik2PasswordCount are read
 * under passwordListLockerGarvevik2, and prompts are serialized through DialogLocker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// Besides setting State, a successful check stores authenticatedUserNamePassword,
    /// UpdaterClient and, for '@' names, authenticatedToken, which later code reads.
    /// </summary>
    class AuthenticatorSelmeNia : AuthenticatorSv2
    {
        public string Token { get; private set; }

        /// <summary>
        /// Within this class, userName and password are set only when credentials typed into the
        /// form pass the direct check. Credentials accepted from the list or the default leave them
        /// unchanged.
        /// </summary>
        public string userName { get; private set; }

        public string password { get; private set; }

        public AuthenticatorSelmeNia(NetworkUpdaterUI parentWindow, System.Resources.ResourceManager resources, bool includeUserName) : base(parentWindow, resources, includeUserName)
        {

        }

        /// <summary>
        /// A name counts as a domain login whenever it contains '@'. That choice decides both how
        /// the typed password is wrapped and whether a token is fetched before the device query.
        /// </summary>
        public bool IsDomain(string userName)
        {
            return userName.Contains(@"@");
        }
        /// <summary>
        /// Returns true only after some credentials pass CheckPasswordSelmeNia. Error, Locked or
        /// BadGateway from the list, Locked from the default, and Error or BadGateway from a typed
        /// password all end with false. So does a cancelled prompt, or SkipRemainingUnknown6100
        /// being set when no list entries remain.
        /// </summary>
        public override bool Authenticate(string address, string serialNumber, bool useNewMethod = false)
        {
            bool authenticationSucceeded = false;
            bool saveUserNamePassword = false;
            string userSuppliedPassword = string.Empty;
            // Ensures the default credentials are checked at most once per call, even though the
            // loop may prompt many times.
            bool checkedPasswordList = false;

            this.Address = address;
            this.serialNumber = serialNumber;

            while (!authenticationSucceeded)
            {
                // Only the State left by the last list entry tried is acted on. A BadPassword
                // result falls through to the prompt below.
                if (UnusedGarvevik2PasswordAvailable())
                {
                    State = AttemptAuthenticationWithUnusedGarvevik2Passwords();
                    if (State == ReturnState.Success)
                    {
                        authenticationSucceeded = true;
                        break;
                    }
                    else if (State == ReturnState.Error || State == ReturnState.Locked || State == ReturnState.BadGateway)
                    {
                        return false;
                    }
                }
                else if (SkipRemainingUnknown6100)
                {
                    return false;
                }

                if (!authenticationSucceeded)
                {
                    bool okPressed = false;
                    lock (DialogLocker)
                    {
                        // Another thread may have added credentials while this one waited for
                        // DialogLocker. Those are tried first, so the user is not prompted
                        // needlessly.
                        if (UnusedGarvevik2PasswordAvailable())
                        {
                            // Use recently added passwords first
                            continue;
                        }

                        State = ReturnState.BadPassword;
                        if (!checkedPasswordList)
                        {
                            bool defaultPasswordIsInList = false;
                            passwordListLockerGarvevik2.EnterReadLock();
                            foreach (SecureNameValuePair nvp in PasswordList)
                            {
                                if (nvp.Equals(DefaultCredentials))
                                {
                                    defaultPasswordIsInList = true;
                                    break;
                                }
                            }
                            passwordListLockerGarvevik2.ExitReadLock();

                            // The default is skipped only when it is already saved in the list and
                            // tryDefaultPasswordGarvevik2 is false, because the list pass above
                            // would then have tried it.
                            if (tryDefaultPasswordGarvevik2 || !defaultPasswordIsInList)
                            {
                                State = CheckPasswordSelmeNia(DefaultCredentials);
                                if (State == ReturnState.Success)
                                {
                                    // The default worked but the user must agree to use it; with
                                    // tryDefaultPasswordGarvevik2 cleared, a working default that is
                                    // not confirmed ends the attempt with false.
                                    if (tryDefaultPasswordGarvevik2)
                                    {
                                        bool useDefaultPassword = false;
                                        bool rememberAnswer = false;
                                        // AlwaysAllowDefaultPassword both accepts the default and
                                        // remembers that answer, so no dialog is shown.
                                        if (AlwaysAllowDefaultPassword)
                                        {
                                            useDefaultPassword = true;
                                            rememberAnswer = true;
                                        }
                                        else
                                        {
                                            string windowTitle;
                                            // following also handled in Garvevik1Authenticator
                                            try
                                            {
                                                windowTitle = MatroxCommon.GetResourceString("NetworkUpdaterShortTitle");
                                            }
                                            catch
                                            {
                                                windowTitle = MatroxCommon.GetResourceString("NetworkUpdaterTitle");
                                            }
                                            MessageBoxWithCheckBox askToUseDefaultPassword = new MessageBoxWithCheckBox(windowTitle, MatroxCommon.GetResourceString("UseDefaultPassword").Replace("{0}", this.serialNumber), MatroxCommon.GetResourceString("DoForAllUnits"), parentWindow);
                                            // Show runs on the window's thread through Invoke, and
                                            // its answer is read afterwards from DialogResultYes
                                            // and RememberAnswer.
                                            parentWindow.Invoke(new MethodInvoker(delegate { askToUseDefaultPassword.Show(); }));

                                            useDefaultPassword = askToUseDefaultPassword.DialogResultYes;
                                            rememberAnswer = askToUseDefaultPassword.RememberAnswer;
                                        }

                                        // Remembering the answer clears
                                        // tryDefaultPasswordGarvevik2 for later calls. A "yes"
                                        // also saves the default to the shared list, so later
                                        // units pick it up in the list pass.
                                        if (rememberAnswer)
                                        {
                                            tryDefaultPasswordGarvevik2 = false;
                                            if (useDefaultPassword)
                                            {
                                                passwordListLockerGarvevik2.EnterWriteLock();
                                                PasswordList.Add(DefaultCredentials);
                                                passwordListLockerGarvevik2.ExitWriteLock();
                                            }
                                        }
                                        // Returns directly, so the final SuccessDefaultAdmin step
                                        // is not reached and State stays Success.
                                        return useDefaultPassword;
                                    }
                                    return false;
                                }
                                else if (State == ReturnState.Locked)
                                {
                                    return false;
                                }
                            }
                            checkedPasswordList = true;
                        }

                        // authentication failed, prompt user for password
                        if (!SkipRemainingUnknown6100)
                        {
                            // Error here comes from the default-credentials check. No form is
                            // shown on this path, so the credentials built below come from the
                            // form fields and userSuppliedPassword as they currently stand.
                            if (State == ReturnState.Error)
                            {
                                // allow user to continue - slow password checking could be the cause,
                                // user can report problem with product if desired.
                                if (AlwaysAllowDefaultPassword)
                                {
                                    authenticationSucceeded = true;
                                    break;
                                }
                                okPressed = true;
                            }
                            else
                            {

                                // SetUserNameFields and DisplayAuthenticateForm touch form
                                // controls, so both run on the parent window's thread through
                                // Invoke. okPressed and userSuppliedPassword come back through the
                                // ref arguments.
                                parentWindow.Invoke(new MethodInvoker(delegate { SetUserNameFields(true); }));

                                parentWindow.Invoke(new MethodInvoker(delegate { DisplayAuthenticateForm(ref okPressed, ref userSuppliedPassword, ref saveUserNamePassword, serialNumber, parentWindow); }));
                            }
                            if (okPressed)
                            {
                                SecureNameValuePair userNamePassword;

                                // For a name with '@', the typed string is passed to the pair as
                                // is. Otherwise it is first converted through GetSecureString.
                                if (IsDomain(authenticateForm.textBoxUserName.Text))
                                    userNamePassword = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, userSuppliedPassword);
                                else
                                    userNamePassword = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, MatroxCommon.GetSecureString(userSuppliedPassword));

                                // Saved credentials are not checked here. They are added to the
                                // shared list, and the next pass finds them as unused and tries
                                // them through AttemptAuthenticationWithUnusedGarvevik2Passwords.
                                if (saveUserNamePassword)
                                {
                                    try
                                    {
                                        passwordListLockerGarvevik2.EnterUpgradeableReadLock();
                                        // The upgradeable read lock lets the contains check and
                                        // the add happen without another writer getting in
                                        // between, so the list gains no duplicate entry.
                                        if (!Garvevik2PasswordListContains(userNamePassword))
                                        {
                                            passwordListLockerGarvevik2.EnterWriteLock();
                                            PasswordList.Add(userNamePassword);
                                            passwordListLockerGarvevik2.ExitWriteLock();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // The finally block still releases the upgradeable lock
                                        // before the loop goes around again.
                                        continue;
                                    }
                                    finally
                                    {
                                        passwordListLockerGarvevik2.ExitUpgradeableReadLock();
                                    }
                                }
                                else
                                {
                                    State = CheckPasswordSelmeNia(userNamePassword);
                                    if (State == ReturnState.Success)
                                    {
                                        authenticationSucceeded = true;
                                        userName = userNamePassword.Name;
                                        password = userNamePassword.Value;
                                        break;
                                    }
                                    else if (State == ReturnState.Error || State == ReturnState.BadGateway)
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Reports SuccessDefaultAdmin when the credentials that last passed
            // CheckPasswordSelmeNia equal the default.
            if (authenticationSucceeded && authenticatedUserNamePassword.Equals(DefaultCredentials))
            {
                State = ReturnState.SuccessDefaultAdmin;
            }
            return authenticationSucceeded;
        }

        /// <summary>
        /// Compares entries with SecureNameValuePair.Equals and takes no lock itself. Authenticate
        /// calls it while holding the upgradeable read lock.
        /// </summary>
        internal bool Garvevik2PasswordListContains(SecureNameValuePair newUserNamePassword)
        {
            bool found = false;

            foreach (SecureNameValuePair nvp in PasswordList)
            {
                if (nvp.Equals(newUserNamePassword))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Each entry is tried at most once across calls, because usedGarvevik2PasswordCount grows
        /// even when a check fails. For example, with three entries and a count of 1, entries 1 and
        /// 2 are tried. If entry 1 succeeds, the count becomes 2 and entry 2 is left for a later
        /// call.
        /// </summary>
        internal ReturnState AttemptAuthenticationWithUnusedGarvevik2Passwords()
        {
            ReturnState result = ReturnState.Error;
            // Entries are copied under the read lock, so the slow network checks below run without
            // holding it.
            List<SecureNameValuePair> tempPasswordList = new List<SecureNameValuePair>();
            try
            {
                passwordListLockerGarvevik2.EnterReadLock();
                foreach (SecureNameValuePair password in Authenticator.PasswordList)
                {
                    tempPasswordList.Add(password);
                }
            }
            catch (Exception exc)
            {
                Log.Warn(string.Format("Fail to authenticate with supplied credentials. Caught exception: {0}", exc));
            }
            finally
            {
                passwordListLockerGarvevik2.ExitReadLock();
            }

            // check each password from list until success
            while (usedGarvevik2PasswordCount < tempPasswordList.Count)
            {
                result = CheckPasswordSelmeNia(tempPasswordList[usedGarvevik2PasswordCount]);
                usedGarvevik2PasswordCount++;
                if (result == ReturnState.Success)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Check if there are passwords that haven't been used for authentication yet.
        /// </summary>
        internal bool UnusedGarvevik2PasswordAvailable()
        {
            bool result = false;
            try
            {
                passwordListLockerGarvevik2.EnterReadLock();
                result = Authenticator.PasswordList.Count > usedGarvevik2PasswordCount;
            }
            catch (Exception) { }
            finally
            {
                passwordListLockerGarvevik2.ExitReadLock();
            }
            return result;
        }

        /// <summary>
        /// Sends the login and password as a JSON body with a GET request to the device's LDAP
        /// login endpoint, and returns the token field of the reply. A non-success HTTP status
        /// makes GetResponse throw a WebException, and CheckPasswordSelmeNia maps that by the
        /// status code in its message.
        /// </summary>
        public override string GetToken(string user, string password) 
        {
 
            TokenInfo token = new TokenInfo();

            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(String.Format("https://{0}:8443/api/v1/system/ldap/login", Address));
            req.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => true;
            req.ContentType = "application/json";
            req.Method = "GET";

            // HttpWebRequest normally refuses to write a body for GET. Clearing the internal
            // ContentBodyNotAllowed flag of its current method lets GetRequestStream below
            // succeed.
            var currentMethod = req.GetType().GetProperty("CurrentMethod", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(req);
            currentMethod.GetType().GetField("ContentBodyNotAllowed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(currentMethod, false);

            using (var streamWriter = new StreamWriter(req.GetRequestStream()))
            {
                // The password arrives in its stored form and is turned back into plain text by
                // GetString for the JSON field.
                streamWriter.Write(JsonConvert.SerializeObject(new Dictionary<string, string> { { "user", user }, { "password", MatroxCommon.GetString(password) } }));
            }

            using (var httpResponse = (HttpWebResponse)req.GetResponse())
            {
                if (httpResponse != null)
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        string result = streamReader.ReadToEnd();
                        streamReader.Close();
                        token = JsonConvert.DeserializeObject<TokenInfo>(result);
                    }
                    httpResponse.Close();
                }
            }

            return token.token;
        }

        /// <summary>
        /// A non-empty device-info reply means the credentials work. An empty reply means
        /// BadPassword. Exceptions are sorted by the HTTP code in their message, so 401 gives
        /// BadPassword, 502 gives BadGateway, and anything else gives Error.
        /// </summary>
        internal ReturnState CheckPasswordSelmeNia(SecureNameValuePair userNamePassword)
        {
            Log.Debug("Starting CheckPasswordSelmeNia with IP address=" + Address + ", username=" + userNamePassword.Name);

            ReturnState result = ReturnState.Error;

            try
            {
                string token = "";

                // The JSON login takes only the part before '@', so "jdoe@corp" is sent as "jdoe".
                // Names without '@' send an empty token with the device-info request.
                if (IsDomain(userNamePassword.Name))
                {
                    // split domain, JSON expects login not UPN: login@domain
                    token = GetToken(userNamePassword.Name.Split('@')[0], userNamePassword.Value);
                    authenticatedToken = token;
                }

                if (WebUpdaterClient.GetDeviceInfo(Address, ":8443/api/v1/device/info", userNamePassword.Name, userNamePassword.Value, IsDomain(userNamePassword.Name), token).Count > 0)
                {
                    result = ReturnState.Success;

                    // The client is created only after a successful check, so UpdaterClient and
                    // authenticatedUserNamePassword always refer to the most recently accepted
                    // credentials.
                    UpdaterClient = new WebUpdaterClient(Address, userNamePassword.Name, userNamePassword.Value, parentWindow.SourceFolder, useSharedClient: true, skipVerifyFileOnUpload: false);
                    authenticatedUserNamePassword = userNamePassword;
                }
                else
                {
                    result = ReturnState.BadPassword;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("(401)"))
                {
                    result = ReturnState.BadPassword;
                }
                else if (ex.Message.Contains("(502)"))
                {
                    result = ReturnState.BadGateway;
                }
                else
                {
                    result = ReturnState.Error;
                }
            }
            return result;
        }

        /// <summary>
        /// Field names match the JSON keys of the login reply. Only token is read.
        /// </summary>
        private class TokenInfo
        {
            public string user;
            public string token;
            public string exp_min;
        }
    }
}
