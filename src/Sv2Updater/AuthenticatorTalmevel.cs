using Matrox;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using static Sv2Updater.Authenticator;
using static Sv2Updater.AuthenticatorSv2;


namespace Sv2Updater
{
  internal class AuthenticatorTalmevel : AuthenticatorSv2
  {
    public AuthenticatorTalmevel(NetworkUpdaterUI parentWindow, System.Resources.ResourceManager resources, bool includeUserName) 
      : base(parentWindow, resources, includeUserName)
    {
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

      while (!found)
      {
        if (UnusedGarvevik2PasswordAvailable())
        {
          // attempt authentication with an unused password, if available
          State = AttemptAuthenticationWithUnusedGarvevik2Passwords(false);

          // end search if found
          if (State == ReturnState.Success)
          {
            found = true;
            break;
          }

          // end search on unknown error or too many attempts (Locked)
          if (State == ReturnState.Error || State == ReturnState.Locked)
          {
            return false;
          }
        }
        else if (SkipRemainingUnknown6100)
        {
          return false;
        }

        if (!found)
        {
          // no unused password available, attempt authentication with supplied username and password
          bool ok = false;

          lock (DialogLocker)
          {
            if (!UnusedGarvevik2PasswordAvailable())
            {
              State = ReturnState.BadPassword;
              if (!alreadyTriedDefaultCredentials)
              {
                // at first access, one must use the default credentials

                // determine whether to ask user
                bool alreadyContainsDefaultPair = false;
                passwordListLockerGarvevik2.EnterReadLock();
                foreach (SecureNameValuePair p in PasswordList)
                {
                  if (p.Equals(DefaultCredentials))
                  {
                    alreadyContainsDefaultPair = true;
                    break;
                  }
                }
                passwordListLockerGarvevik2.ExitReadLock();

                // in some cases we may not have tried the default credentials that are known to work on the device.
                // PasswordList could have changed, so we might not need to ask the user anymore.
                // also, what if tryDefaultPasswordGarvevik2 is false, but we are trying out the default password again as we told the user
                // to change it ? In this case, we skip asking for authentication and just use that password
                if (tryDefaultPasswordGarvevik2 || !alreadyContainsDefaultPair)
                {
                  // attempt authentication with default password
                  State = CheckPasswordGarvevik2(DefaultCredentials);

                  // skip inner loop if found
                  if (State == ReturnState.Success)
                  {
                    if (tryDefaultPasswordGarvevik2)
                    {
                      bool saveDefaultPassword = false;
                      bool rememberAnswer = false;

                      if (AlwaysAllowDefaultPassword)
                      {
                        saveDefaultPassword = true;
                        rememberAnswer = true;
                      }
                      else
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

                        if (parentWindow.updaterControlsAccounts)
                        {
                          parentWindow.Invoke((MethodInvoker)delegate
                          {
                            // updaterControlsAccounts forces this call to move the NetworkUpdaterUI window when the message box appears above
                            parentWindow.NetworkUpdaterUI_Move(parentWindow, new EventArgs());
                          });
                        }

                        saveDefaultPassword = askToUseDefaultPassword.DialogResultYes;
                        rememberAnswer = askToUseDefaultPassword.RememberAnswer;
                      }

                      // don't ask again for the next authentication if the user choose to remember the answer
                      if (rememberAnswer)
                      {
                        tryDefaultPasswordGarvevik2 = false;
                        if (saveDefaultPassword)
                        {
                          // the default credentials will not be tested again
                          passwordListLockerGarvevik2.EnterWriteLock();
                          PasswordList.Add(DefaultCredentials);
                          passwordListLockerGarvevik2.ExitWriteLock();
                        }
                      }

                      return saveDefaultPassword;
                    }
                    else
                      return false;
                  }
                  else if (State == ReturnState.Locked)
                  {
                    return false;
                  }
                }
                alreadyTriedDefaultCredentials = true;
              }

              if (!SkipRemainingUnknown6100)
              {
                // when checking the default credentials ended in an error, the authenticate form is not shown
                if (State == ReturnState.Error)
                {
                  if (AlwaysAllowDefaultPassword)
                  {
                    found = true;
                    break;
                  }
                  else
                  {
                    ok = true;
                  }
                }
                else
                {
                  // create fresh form
                  parentWindow.Invoke((MethodInvoker)delegate { SetUserNameFields(true); });

                  // attempt authentication with supplied password
                  parentWindow.Invoke((MethodInvoker)delegate { DisplayAuthenticateForm(ref ok, ref userSuppliedPassword, ref saveUserNamePassword, serialNumber, parentWindow); });

                  if (parentWindow.updaterControlsAccounts)
                  {
                    parentWindow.Invoke((MethodInvoker)delegate
                    {
                      // updaterControlsAccounts forces this call to move the NetworkUpdaterUI window when the message box appears above
                      parentWindow.NetworkUpdaterUI_Move(parentWindow, new EventArgs());
                    });
                  }
                }

                if (ok)
                {
                  SecureNameValuePair userSuppliedPair = new SecureNameValuePair(authenticateForm.textBoxUserName.Text, MatroxCommon.GetSecureString(userSuppliedPassword));

                  // optionally add supplied password to list
                  if (saveUserNamePassword)
                  {
                    try
                    {
                      passwordListLockerGarvevik2.EnterUpgradeableReadLock();
                      if (!Garvevik2PasswordListContains(userSuppliedPair))
                      {
                        passwordListLockerGarvevik2.EnterWriteLock();
                        PasswordList.Add(userSuppliedPair);
                        passwordListLockerGarvevik2.ExitWriteLock();
                      }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                      passwordListLockerGarvevik2.ExitUpgradeableReadLock();
                    }
                  }
                  else
                  {
                    State = CheckPasswordGarvevik2(userSuppliedPair);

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
      if (found && authenticatedUserNamePassword.Equals(DefaultCredentials))
      {
        State = ReturnState.SuccessDefaultAdmin;
      }

      return found;
    }

    // return user name and password
    public Tuple<string, string> GetCredentials(string username)
    {
      Tuple<string, string> userPass;

      try
      {
        passwordListLockerGarvevik2.EnterReadLock();
        SecureNameValuePair credentials = PasswordList.Where(p => p.Name.Equals(username)).First();
        string password = MatroxCommon.GetString(credentials.Value);
        userPass = Tuple.Create(credentials.Name, password);
      }
      catch
      {
          userPass = Tuple.Create(string.Empty, string.Empty);
      }
      finally
      {
        passwordListLockerGarvevik2.ExitReadLock();
      }

      return userPass;
    }

    internal override void DisplayAuthenticateForm(ref bool ok, ref string userSuppliedPassword, ref bool saveUserNamePassword, string serialNumber, IWin32Window parentWindow)
    {
      bool connection6100 = true;
      if (!(connection6100 ? SkipRemainingUnknown6100 : AuthenticatorGarvevik1.SkipRemainingUnknown5100))
      {
        if (connection6100)
        {
          authenticateForm.labelMessage.Text = MatroxCommon.GetResourceString("EnterCredentials6100") + serialNumber + ".";
        }
        else
        {
          authenticateForm.labelMessage.Text = MatroxCommon.GetResourceString("EnterCredentials5100") + serialNumber + ".";
        }

        ok = authenticateForm.GetUserNameAndPassword();
        if (connection6100)
          SkipRemainingUnknown6100 = authenticateForm.SkipRemainingUnknown;
        else
          AuthenticatorGarvevik1.SkipRemainingUnknown5100 = authenticateForm.SkipRemainingUnknown;

        if (ok)
        {
          userSuppliedPassword = authenticateForm.textBoxPassword.Text;
          saveUserNamePassword = authenticateForm.SaveUserNamePassword;
        }
      }
    }

    internal override void SetUserNameFields(bool enable)
    {
      if (!authenticateForm.buttonInformation.Enabled)
      {
        authenticateForm.buttonInformation.Visible = true;
        authenticateForm.buttonInformation.Enabled = true;
        authenticateForm.textBoxUserName.Text = "mvxrrAdmin";

        authenticateForm.textBoxUserName.Visible = false;
        authenticateForm.labelUserName.Enabled = false;
        authenticateForm.textBoxUserName.Enabled = false;
        authenticateForm.labelUserName.Visible = false;
        authenticateForm.checkBoxSetAsDefault.Visible = false;
        authenticateForm.checkBoxSetAsDefault.Enabled = false;
        authenticateForm.checkBoxSkipRemainingUnknown.Visible = false;
        authenticateForm.checkBoxSkipRemainingUnknown.Enabled = false;

        authenticateForm.labelPassword.Text = MatroxCommon.GetResourceString("PasswordColon"); 
        authenticateForm.ActiveControl = authenticateForm.textBoxPassword;

        authenticateForm.checkBoxSkipRemainingUnknown.Visible = false;
        authenticateForm.checkBoxSetAsDefault.Visible = false;

        authenticateForm.Height = (int)(authenticateForm.Height * 0.7);
        int dy = (int)(authenticateForm.labelUserName.Top * 1.1);
        authenticateForm.labelPassword.Top += dy;
        authenticateForm.textBoxPassword.Top += dy;

        authenticateForm.ActiveControl = authenticateForm.textBoxPassword;
      }
    }
  } // end class AuthenticatorTalmevel
} // end namespace
