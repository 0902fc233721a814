using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Resources;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Matrox;

namespace Sv2Updater
{
  internal class AuthenticatorGarvevik1 : Authenticator
  {
    internal const string UserNameGarvevik1 = "admin";
    private const string OldDefaultPassword = "matrox";
    private string OldDefaultPasswordSecure;
    private int usedGarvevik1PasswordCount;
    private static bool tryDefaultPasswordGarvevik1;
    private static ReaderWriterLockSlim passwordListLockerGarvevik1;
    public static string newDefaultPassword;

    private bool useNewMethod;

    public static volatile bool SkipRemainingUnknown5100;

    public AuthenticatorGarvevik1(NetworkUpdaterUI parentWindow, ResourceManager resources, bool includeUserName)
    : base(parentWindow, resources, includeUserName)
    {
      OldDefaultPasswordSecure = MatroxCommon.GetSecureString(OldDefaultPassword);
    }

    static AuthenticatorGarvevik1()
    {
      tryDefaultPasswordGarvevik1 = true;
      passwordListLockerGarvevik1 = new ReaderWriterLockSlim();
      newDefaultPassword = MatroxCommon.GetSecureString("DEFAULT_PASSWORD_PLACEHOLDER");
    }

    public override bool Authenticate(string address, string serialNumber, bool useNewMethod = false)
    {
      bool found = false;
      bool saveUserNamePassword = false;

      string userSuppliedPassword = string.Empty;
      bool alreadyTriedDefaultCredentials = false;

      // initialize class variables with client data
      Address = address;
      this.serialNumber = serialNumber;
      this.useNewMethod = useNewMethod;


      while (!found)
      {
        if (UnusedGarvevik1PasswordAvailable())
        {
          // attempt authentication with an unused password, if available
          State = AttemptAuthenticationWithUnusedGarvevik1Passwords();

          // end search if found
          if (State == ReturnState.Success)
          {
            found = true;
            break;
          }

          // end search on unknown error
          if (State == ReturnState.Error)
          {
            return false;
          }
        }
        else if (SkipRemainingUnknown5100)
          return false;

        if (!found)
        {
          // no unused password available, attempt authentication with supplied username and password
          bool ok = false;

          // Maintains queue, only one MessageBox active at time.
          lock (DialogLocker)
          {
            if (!UnusedGarvevik1PasswordAvailable())
            {
              State = ReturnState.Error;
              if (!alreadyTriedDefaultCredentials)
              {
                // in GarvevikIV, default password matrox works for both 5100 and 6100 devices, determine whether to ask user
                SecureNameValuePair defaultPair = new SecureNameValuePair(UserNameGarvevik1, OldDefaultPasswordSecure);
                bool alreadyContainsDefaultPair = PasswordList.Any(p => p == defaultPair);

                // in some cases we may not have tried the default credentials that are known to work on the device.
                // in UpdaterGarvevik1.RequestFirmware or QuerySerialNumberGarvevik1.Query, in its instantiation of the AuthenticatorGarvevik1
                // PasswordList could have changed, so we might not need to ask the user anymore.
                // also, what if tryDefaultPasswordGarvevik1 is false, but we are trying out the default password again as we told the user
                // to change it ? In this case, we skip asking for authentication and just use that password
                if (tryDefaultPasswordGarvevik1 || !alreadyContainsDefaultPair)
                {
                  // attempt authentication with default password
                  if (useNewMethod)
                  {
                    State = CheckPasswordGarvevik1(MatroxCommon.GetString(newDefaultPassword));
                    if (State != ReturnState.Success)
                    {
                      State = CheckPasswordGarvevik1(OldDefaultPassword);
                    }
                  }
                  else
                  {
                    State = CheckPasswordLegacyMethod(OldDefaultPassword);
                  }

                  // skip inner loop if found
                  if (State == ReturnState.Success)
                  {
                    if (tryDefaultPasswordGarvevik1)
                    {
                      string titleText = null;
                      try
                      {
                        titleText = MatroxCommon.GetResourceString("NetworkUpdaterShortTitle");
                      }
                      catch
                      {
                        titleText = MatroxCommon.GetResourceString("NetworkUpdaterTitle");
                      }

                      MessageBoxWithCheckBox askToUseDefaultPassword = new MessageBoxWithCheckBox(
                        titleText,
                        MatroxCommon.GetResourceString("UseDefaultPassword").Replace("{0}", this.serialNumber),
                        MatroxCommon.GetResourceString("DoForAllUnits"), parentWindow);
                      parentWindow.Invoke((MethodInvoker)delegate
                      {
                        askToUseDefaultPassword.Show();
                      });

                      // don't ask again for the next authentication if the user choose to remember the answer
                      if (askToUseDefaultPassword.RememberAnswer)
                      {
                        tryDefaultPasswordGarvevik1 = false;
                        if (askToUseDefaultPassword.DialogResultYes)
                        {
                          // the default credentials will not be tested again
                          passwordListLockerGarvevik1.EnterWriteLock();
                          PasswordList.Add(defaultPair);

                          // also add the new default password to the list
                          PasswordList.Add(new SecureNameValuePair(UserNameGarvevik1, newDefaultPassword));
                          passwordListLockerGarvevik1.ExitWriteLock();
                        }
                      }

                      return askToUseDefaultPassword.DialogResultYes;
                    }
                    else
                      return false;
                  }
                }
                alreadyTriedDefaultCredentials = true;
              }

              if (!SkipRemainingUnknown5100)
              {
                // create fresh form
                parentWindow.Invoke((MethodInvoker)delegate { SetUserNameFields(false); });

                // attempt authentication with supplied password
                parentWindow.Invoke((MethodInvoker)delegate { DisplayAuthenticateForm(ref ok, ref userSuppliedPassword, ref saveUserNamePassword, serialNumber, parentWindow); });

                if (ok)
                {
                  // optionally add supplied password to list
                  if (saveUserNamePassword)
                  {
                    try
                    {
                      passwordListLockerGarvevik1.EnterUpgradeableReadLock();
                      string secureString = MatroxCommon.GetSecureString(userSuppliedPassword);
                      SecureNameValuePair userSuppliedPair = new SecureNameValuePair(UserNameGarvevik1, secureString);
                      if (!PasswordList.Any(p => p == userSuppliedPair))
                      {
                        passwordListLockerGarvevik1.EnterWriteLock();
                        PasswordList.Add(userSuppliedPair);
                        passwordListLockerGarvevik1.ExitWriteLock();
                      }
                    }
                    catch (Exception ex)
                    {
                      Log.Warn("Failed to authenticate with supplied password. Caught exception: " + ex);
                    }
                    finally
                    {
                      passwordListLockerGarvevik1.ExitUpgradeableReadLock();
                    }
                  }
                  else
                  {
                    State = ReturnState.Error;

                    if (this.useNewMethod)
                    {
                      State = CheckPasswordGarvevik1(userSuppliedPassword);
                    }
                    else
                    {
                      State = CheckPasswordLegacyMethod(userSuppliedPassword);
                    }

                    // found
                    if (State == ReturnState.Success)
                    {
                      found = true;
                      break;
                    }
                    else if (State == ReturnState.Error)
                    {
                      return false;
                    }
                  }
                }
                else
                {
                  // user canceled dialog
                  return false;
                }
              }
            }
          }
        }
      }

      // authentication completed and successful
      return found;
    }

    // continue authenticating with unused password from PasswordList
    private ReturnState AttemptAuthenticationWithUnusedGarvevik1Passwords()
    {
      ReturnState returnState = ReturnState.Error;
      List<string> unusedGarvevik1Passwords = new List<string>();

      try
      {
        passwordListLockerGarvevik1.EnterReadLock();
        foreach (SecureNameValuePair pair in PasswordList.Where(p => p.Name == UserNameGarvevik1))
        {
          string password = MatroxCommon.GetString(pair.Value);
          unusedGarvevik1Passwords.Add(password);
        }
      }
      catch (Exception ex)
      {
        Log.Warn("Failed to authenticate. Caught exception: " + ex);
      }
      finally
      {
        passwordListLockerGarvevik1.ExitReadLock();
      }

      while (usedGarvevik1PasswordCount < unusedGarvevik1Passwords.Count)
      {
        // attempt authentication with an unused password
        if (useNewMethod)
        {
          returnState = CheckPasswordGarvevik1(unusedGarvevik1Passwords[usedGarvevik1PasswordCount]);
        }
        else
        {
          returnState = CheckPasswordLegacyMethod(unusedGarvevik1Passwords[usedGarvevik1PasswordCount]);
        }

        // increment for next time, even on success in case authentication needs to continue
        usedGarvevik1PasswordCount++;

        // found
        if (returnState == ReturnState.Success)
        {
          break;
        }
      }

      return returnState;
    }

    private bool UnusedGarvevik1PasswordAvailable()
    {
      bool available = false;

      try
      {
        passwordListLockerGarvevik1.EnterReadLock();
        available = ((PasswordList.Where(p => (p.Name == UserNameGarvevik1))).Count() > usedGarvevik1PasswordCount);
      }
      catch (Exception)
      {
      }
      finally
      {
        passwordListLockerGarvevik1.ExitReadLock();
      }

      return available;
    }

    private ReturnState CheckPasswordGarvevik1(string password)
    {
      Log.Debug("Starting CheckPasswordGarvevik1 with IP address=" + Address);

      string baseUrl = "https://" + Address;
      ReturnState returnState = ReturnState.Error;

      // send request
      if (!string.IsNullOrEmpty(baseUrl))
      {
        try
        {
          HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseUrl);
          request.Proxy = null;

          request.Accept = "application/json";
          request.ContentType = "application/json";
          request.Method = "GET";

          string username = "admin";
          string authInfo = username + ":" + password;
          authInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(authInfo));
          request.Headers["Authorization"] = string.Format("Basic {0}", authInfo);
          // The device's self-signed certificate is accepted for this request only.
          request.ServerCertificateValidationCallback =
              (sender, certificate, chain, sslPolicyErrors) => true;

          using (WebResponse response = request.GetResponse())
          {
            if (response != null)
            {
              using (StreamReader sr = new StreamReader(response.GetResponseStream()))
              {
                string str = sr.ReadToEnd();
                sr.Close();
                if (str.Contains("It works"))
                  returnState = ReturnState.Success;
                else
                  returnState = ReturnState.BadPassword;
              }
              response.Close();
            }
            else
            {
              returnState = ReturnState.BadPassword;
            }
          }
        }
        catch (Exception e)
        {       
          if (e.Message.Contains("(401)"))
          {
            returnState = ReturnState.BadPassword;
          }
          else
          {
            returnState = ReturnState.Error;
          }
        }
      }

      return returnState;
    }

    private ReturnState CheckPasswordLegacyMethod(string password)
    {
      Log.Debug("Starting CheckPassword with IP address=" + Address);

      ReturnState returnState = ReturnState.Error;

      DateTime start = DateTime.Now;

      int remainingAttempts = 5;
      Uri baseUri = new Uri("https://" + Address + "/Garvevik.WebServices/here.html");
      while (remainingAttempts > 0)
      {
        try
        {
          HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseUri);
          request.Proxy = null;
          request.Credentials = new NetworkCredential(UserNameGarvevik1, password);
          request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(delegate { return true; });
          ((HttpWebResponse)request.GetResponse()).Close();

          // no exception thrown, authentication is okay.
          returnState = ReturnState.Success;
          break;
        }
        catch (WebException we)
        {
          // getting a 404 indicates that we were authenticated fine, but the file doesnt exist
          if (we.Message.Contains("(404)"))
          {
            Log.Warn("The remote server returned an error: (404) Not Found.");
            returnState = ReturnState.Success;
            break;
          }
          // if the message contains unauthorized we know we have bad password
          if (we.Message.Contains("(401)"))
          {
            Log.Warn("The remote server returned an error: (401) Unauthorized.");
            returnState = ReturnState.BadPassword;
            break;
          }

          // if its any other message check if there is an inner exception
          // if the inner exception is a socket relating to our address we can assume session was down
          if (we.InnerException is System.Net.Sockets.SocketException && ((System.Net.Sockets.SocketException)we.InnerException).Message.Contains(this.Address))
          {
            Thread.Sleep(2000);
            remainingAttempts--;
          }
          else
          {
            // otherwise, its some other unknown web error...so we can display it and close
            string message = MatroxCommon.GetResourceString("WebException").Replace("{0}", serialNumber) + we.Message;
            if (parentWindow == null)
              Console.WriteLine(message);
            else
              MessageBox.Show(message, MatroxCommon.GetResourceString("TitleText"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            Log.Error(MatroxCommon.GetResourceString("WebException") + we.Message);
            returnState = ReturnState.Error;

            break;
          }
        }
        catch (Exception e)
        {
          Log.Error("Unknown exception occurred in CheckPassword while attempting to contact device.", e);
          returnState = ReturnState.Error;
          break;
        }
      }
      TimeSpan took = DateTime.Now - start;
      Log.Debug("Authentication completed in " + ((int)took.TotalSeconds).ToString() + " seconds.");

      Log.Debug("Exiting CheckPassword with returnState=" + returnState.ToString());
      return returnState;
    }

  } // end class

} // end namespace
