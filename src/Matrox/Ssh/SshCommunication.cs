/*
 * Runs shell commands and copies files over SSH to a remote appliance, opening a fresh SshNet
 * connection for every command batch and every copy attempt. CopyFile picks the transfer direction
 * from which path is absolute, measures the source with GetFileSize, transfers by SCP, then
 * measures the destination and repeats until the sizes match. RunCommand and its overloads all
 * lead into the RunCommands overload that takes a timeout, which picks a per-command timeout from
 * the command text and collects stderr and then stdout lines. Host, user name, password and the
 * Retry flag are shared state set by Initialize and read on every call, so a change takes effect
 * on the next connection.
 */
using BrandingExtension;
using log4net;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Compression;
using Renci.SshNet.Security;
using Sv2Updater;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Matrox.Ssh
{
    /// <summary>
    /// Class to handle SSH communication to Matrox V2 FP Series
    /// </summary>
    public class SshCommunication
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const bool EnableDebugLogging = false;
        /// <summary>
        /// Counts copy attempts, not seconds: CopyFile makes at most this many transfers while
        /// Retry is on.
        /// </summary>
        private const int TimeOutRetries = 30;

        /// <summary>
        /// Credentials are kept as given and passed to every new SshClient or ScpClient; only
        /// Initialize sets them.
        /// </summary>
        private string userName;
        private string password;
        private LogDelegate logDelegate;

        public SshCommunication(string hostAddress, string userName, string password, LogDelegate logDelegate)
        {
            Log.Debug("Entering construtor with logDelegate");
            // Initialize turns Retry on, so objects built by either public constructor get the
            // long per-command timeouts and repeated copies.
            Initialize(hostAddress, userName, password, logDelegate);
        }

        public SshCommunication(string hostAddress, string userName, string password)
        {
            Log.Debug("Entering construtor no logDelegate");
            Initialize(hostAddress, userName, password, null);
        }

        /// <summary>
        /// Leaves every field at its default, so Retry is false and the credentials and host are
        /// null.
        /// </summary>
        private SshCommunication()
        {
            Log.Debug("Entering basic construtor");
        }

        public static bool SlowDNS { get; set; }
        /// <summary>
        /// When false, CopyFile stops after one attempt and RunCommands caps every command at 10
        /// seconds.
        /// </summary>
        public bool Retry { get; set; }
        public string HostAddress { get; set; }
        /// <summary>
        /// When true, LogCommunication also appends each command and response line to a per-host
        /// file.
        /// </summary>
        public bool WriteLog { get; set; }

        /// <summary>
        /// Performs an SSH and SCP call, First it connects to the address that the user passed in using SSH.
        /// Once connected, we authenticate the user using the username and password that was passed in.
        /// After authentication, we create the SSH and SFTP streams that we will use later to call commands in the appliance.
        /// We call all commands without user interaction
        /// </summary>
        /// <param name="sourceFile">Source File</param>
        /// <param name="destinationFile">Destination File</param>
        /// <returns></returns>
        public SshConnectionResult CopyFile(string sourceFile, string destinationFile)
        {
            Log.Debug("Entering CopyFile");
            Log.InfoFormat("Source File: {0}", sourceFile);
            Log.InfoFormat("Destination File: {0}", destinationFile);

            SshConnectionResult returnVal = SshConnectionResult.NotAttempted;

            // Both paths must be non-empty, which also keeps the Substring calls below from
            // throwing.
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(destinationFile))
            {
                return SshConnectionResult.InvalidParameter;
            }

            // Direction comes from which path starts with a slash. An absolute destination means
            // upload, and it wins even when the source is absolute too. An absolute source alone
            // means download, and two relative paths are rejected. Example: "C:\fw.bin" to
            // "/tmp/fw.bin" uploads.
            bool uploadToRemote;
            if (destinationFile.Substring(0, 1) == "/")
            {
                Log.Debug("Copying file to remote system.");
                uploadToRemote = true;
            }
            else if (sourceFile.Substring(0, 1) == "/")
            {
                Log.Debug("Copying file from remote system.");
                uploadToRemote = false;
            }
            else
            {
                Log.Debug("CopyFile received an invalid parameter: sourceFile = \"" +
                    sourceFile + "\"   destinationFile = \"" + destinationFile + "\"");
                return SshConnectionResult.InvalidParameter;
            }

            bool copySuccessful = false;
            // The source is remote only when downloading. A missing local source makes
            // FileInfo.Length throw here, outside any catch, so the exception leaves CopyFile.
            var fileSize = GetFileSize(sourceFile, !uploadToRemote);
            Log.Debug("CopyFile source file size is " + fileSize.ToString());


            // We retry the copy of the SCP because the Low level SCP file transfer as used by the .NET OSS http://sshdotnet.codeplex.com/ project
            // has a file size limit, so even though the copy may/should be successful to begin with, as the file gets transferred, the .NET OSS
            // will hand if the file is close to 500MB, so on that particular transfer we need to loop and keep retrying until the file gets transferred
            // completely, up to TimeOutRetries tries. Since Matrox code can updated in the field, we have included it in the future if certain conditions need the standard .NET
            // scp method to be used.
            int triesLeft = TimeOutRetries;
            while (!copySuccessful)
            {
                Log.Debug("CopyFile starting \"while (!copySuccessful)\" loop");
                Renci.SshNet.ScpClient s = null;
                try
                {
                    // A new client is made for each attempt, so each retry reconnects from scratch
                    // using the current HostAddress.
                    s = new ScpClient(WebUpdaterClient.GetIPAddressFromUnknownAddress(HostAddress), userName, password);

                    s.Connect();
                    if (uploadToRemote)
                    {
                        // The old remote file is removed first over a separate SSH connection; the
                        // result of that command is ignored and the upload goes ahead regardless.
                        RunCommand("rm -f " + QuoteArgument(destinationFile));
                        s.Upload(new FileInfo(sourceFile), destinationFile);
                    }
                    else
                    {
                        // The local target is deleted because FileMode.CreateNew below throws when
                        // the file already exists.
                        if (File.Exists(destinationFile))
                        {
                            File.Delete(destinationFile);
                        }

                        using (FileStream destinationFileStream = new FileStream(destinationFile, FileMode.CreateNew, FileAccess.Write))
                        {
                            s.Download(sourceFile, destinationFileStream);
                        }
                    }

                    // The client is not in a using block, so it is disposed here on success and in
                    // the catch on failure.
                    s.Disconnect();
                    s.Dispose();
                    returnVal = SshConnectionResult.Success;
                }
                catch (Exception e)
                {
                    // Any failure, including connect or authentication errors, is reported as
                    // ConnectionLost, and the client is disposed so the next attempt starts clean.
                    Log.Error("Exception occurred in CopyFile method during SSHConnection.ExecuteSCP()", e);
                    returnVal = SshConnectionResult.ConnectionLost;
                    if (s != null)
                    {
                        s.Dispose();
                    }
                }

                if (returnVal == SshConnectionResult.Success)
                {
                    Log.Debug("CopyFile SSHConnection.ExecuteSCP() completed");
                    // A finished transfer counts only if the destination size equals the source
                    // size. A remote size that cannot be read comes back as 0, which fails the
                    // comparison unless the source is empty too.
                    var destinationFileSize = GetFileSize(destinationFile, uploadToRemote);
                    Log.Debug("CopyFile destination file size is " + destinationFileSize.ToString());
                    if (fileSize == destinationFileSize)
                    {
                        copySuccessful = true;
                    }
                    else
                    {
                        returnVal = SshConnectionResult.FileNotCopied;
                    }
                }
                // The loop ends after the first attempt when Retry is false, and otherwise after
                // TimeOutRetries attempts. With Retry on and sizes that never match, 30 transfers
                // run and FileNotCopied is returned. Setting copySuccessful here only ends the
                // loop and leaves returnVal as the last attempt produced.
                if (Retry == false || --triesLeft == 0)
                {
                    copySuccessful = true;
                }
            }

            return returnVal;
        }



        // Both RunCommand and RunCommands Binaries:
        // LocalUpdater.exe is called asynchronously using a time out, so increase only this if needed
        // If MtxFpgaFlasher, MtxPmcMicroCtrlFlasher or reboot commands are called, timeout is reduced to 15 seconds since the operation can be unstable
        // User connman_static.sh commands timeout is reduced to 15 seconds since the this operation can be unstable; it usually reset the connection by putting it temporarily off/on

        /// <summary>
        /// Run an individual command and wait for a response
        /// </summary>
        /// <param name="commandToRun">command to run</param>
        /// <returns>A SSH connection result enum, use IsSuccess() and IsFailure() extensions to test</returns>
        public  SshConnectionResult RunCommand(string commandToRun)
        {
            // The out assignment in the overload replaces this list; the responses are thrown away
            // and only the result is returned.
            List<string> responseText = new List<string>();

            return this.RunCommand(commandToRun, out responseText);
        }


        /// <summary>
        /// Run an individual command and wait for a response
        /// </summary>
        /// <param name="commandToRun">command to run</param>
        /// <param name="responseText">A list of strings that contain text from the call</param>
        /// <returns>A SSH connection result enum, use IsSuccess() and IsFailure() extensions to test</returns>
        public SshConnectionResult RunCommand(string commandToRun, out List<string> responseText)
        {
            // Wraps the single command so it takes the same connection, timeout and response path
            // as a batch.
            List<string> commandToRunList = new List<string>();
            commandToRunList.Add(commandToRun);
            return this.RunCommands(commandToRunList, out responseText);
        }

        /// <summary>
        /// Run a collection of commands and wait for a response
        /// </summary>
        /// <param name="commandsToRun">List of commands to run</param>
        /// <param name="responseText">A list of strings that contain text from the call</param>
        /// <returns>A SSH connection result enum, use IsSuccess() and IsFailure() extensions to test</returns>
        public SshConnectionResult RunCommands(IEnumerable<string> commandsToRun, out List<string> responseText)
        {
            // The default wait is 360 seconds, the value kept by commands that match none of the
            // special cases in the overload.
            return this.RunCommands(commandsToRun, out responseText, 360);  // This timeout of six minutes should hopefully be enough for an update
        }

        /// <summary>
        /// Run a collection of commands and wait for a response
        /// </summary>
        /// <param name="commandsToRun">List of commands to run</param>
        /// <param name="responseMaximumWaitTime">Time to wait for response</param>
        /// <param name="responseText">A list of strings that contain text from the call</param>
        /// <returns>A SSH connection result enum, use IsSuccess() and IsFailure() extensions to test</returns>
        public SshConnectionResult RunCommands(IEnumerable<string> commandsToRun, out List<string> responseText, int responseMaximumWaitTime)
        {
            SshConnectionResult returnVal = SshConnectionResult.NotAttempted;

            // Assigned before connecting, so callers get an empty list rather than null when the
            // connection fails.
            responseText = new List<string>();

            // Once any command in the batch sets this flag, it stays set for the rest of the batch
            // and forces a Success result at the end.
            bool commandRunTimeout = false;
            SshClient s = null;
            bool connectSuccessful = false;

            try
            {
                //The following 2 lines of code can take time in the field with some network appliances
                s = new SshClient(WebUpdaterClient.GetIPAddressFromUnknownAddress(HostAddress), userName, password);
                s.Connect();

                connectSuccessful = true;
            }
            catch (Exception ex)
            {
                //Was the exception due to bad user name or password?
                if (ex is Renci.SshNet.Common.SshAuthenticationException)
                {
                    returnVal = SshConnectionResult.InvalidUserOrPassword;
                }
                else
                {
                    returnVal = SshConnectionResult.NoConnection;
                }
            }

            if (connectSuccessful)
            {
                try
                {
                    foreach (string command in commandsToRun)
                    {
                        LogCommunication("COMMAND: " + command);

                        // User connman_static.sh commands timeout is reduced to 15 seconds since the this operation usually reset the connection by putting it temporarily off/on
                        int timeoutValue = responseMaximumWaitTime;
                        if (Retry)
                        {
                            if (command.Contains("mono ./LocalUpdater.exe"))
                            {
                                commandRunTimeout = true;
                                timeoutValue = 8000;
                            }
                            else if (command.Contains(" -zcvf")) // Technically this check is useless since values are identical but allow quick update for the future
                            {
                                timeoutValue = 8000;
                            }
                            else if (command.Contains("MtxFpgaFlasher"))
                            {
                                timeoutValue = 1800;
                            }
                            else if (command.Contains(" -zxf"))
                            {
                                timeoutValue = 1200;
                            }
                            else if (command.StartsWith("/tmp/connman_static.sh") | command.Contains("MtxPmcMicroCtrlFlasher") | command.Contains("/sbin/reboot"))
                            {
                                commandRunTimeout = true;
                                timeoutValue = 15;
                            }
                        }
                        else
                        {
                            timeoutValue = 10;
                        }

                        Renci.SshNet.SshCommand r = s.CreateCommand(command);

                        r.CommandTimeout = new TimeSpan(0, 0, timeoutValue);

                        // Execute blocks until the command finishes or the timeout passes; a
                        // timeout surfaces as an exception caught below, which skips the rest of
                        // the batch.
                        r.Execute();

                        // Output is split on newlines and blank or whitespace-only lines are
                        // dropped. For each command, all stderr lines are added before its stdout
                        // lines, so callers cannot tell the two apart.
                        string[] errors = r.Error.Split('\n');
                        string[] results = r.Result.Split('\n');
                        foreach (string resultmess in errors)
                        {
                            if (!String.IsNullOrWhiteSpace(resultmess))
                            {
                                LogCommunication("RESPONSE: " + resultmess);
                                responseText.Add(resultmess);
                            }
                        }

                        foreach (string resultmess in results)
                        {
                            if (!String.IsNullOrWhiteSpace(resultmess))
                            {
                                LogCommunication("RESPONSE: " + resultmess);
                                responseText.Add(resultmess);
                            }
                        }
                    }

                    // Disconnect runs only when every command finished; after an exception the
                    // client is still disposed below.
                    s.Disconnect();

                    returnVal = SshConnectionResult.Success;
                }
                catch (Exception ex)
                {
                    LogCommunication("SshCommunication.RunCommands threw an exception: " + ex.ToString());
                    returnVal = SshConnectionResult.ConnectionLost;
                }

                // For flagged commands such as reboot, the connection dropping is expected. A
                // ConnectionLost from the loop therefore becomes Success, and a single "0" line is
                // appended after any output already collected.
                if (commandRunTimeout == true)
                {
                    //WORKAROUND:
                    //Something odd is occurring...
                    //There seems to be a timeout happening on SFTP transfers, it causes the
                    //local process that's executed to wait till it's complete, so we
                    //shouldn't bother waiting for the responseText...
                    responseText.Add("0");
                    returnVal = SshConnectionResult.Success;
                }
            }


            // The client is disposed on every path, including a failed connect where construction
            // succeeded.
            if (s != null)
            {
                s.Dispose();
            }

            return returnVal;
        }

        /// <summary>
        /// Returns 0 when the size cannot be read; see GetFileSize.
        /// </summary>
        public long GetRemoteFileSize(string fileLocation)
        {
            return GetFileSize(fileLocation, true);
        }

        private static string UnScramble(string originalText)
        {
            byte[] originalBytes = Encoding.ASCII.GetBytes(originalText);
            for (int i = 0; i < originalText.Length; i++)
            {
                originalBytes[i] -= (byte)(i + 1);
            }

            return Encoding.ASCII.GetString(originalBytes);
        }

        /// <summary>
        /// Wraps the text in single quotes for the remote shell and turns each embedded quote into
        /// '\'' (close, escaped quote, reopen). Example: O'Neil becomes 'O'\''Neil'. Null yields an
        /// empty string, so the command gets no argument at all.
        /// </summary>
        private static string QuoteArgument(string argument)
        {
            if (argument == null)
            {
                return string.Empty;
            }

            return "'" + argument.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Remote sizes come from the fifth space-separated field of a single ls -l output line.
        /// Any other line count, a short line or a parse failure leaves the result at 0, and errors
        /// are logged rather than thrown. Example: "-rw-r--r-- 1 root root 1048576 ..." yields
        /// 1048576. Local sizes come from FileInfo, which throws for a missing file, and nothing
        /// here catches it.
        /// </summary>
        private long GetFileSize(string file, bool remoteFile)
        {
            long returnvalue = 0;
            if (remoteFile)
            {
                try
                {
                    List<string> commandResult;
                    this.RunCommand("ls -l " + QuoteArgument(file), out commandResult);

                    if (commandResult.Count == 1)
                    {
                        string[] components = commandResult[0].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (components.Length > 4)
                        {
                            returnvalue = Convert.ToInt64(components[4], CultureInfo.InvariantCulture.NumberFormat);
                            Log.InfoFormat("fileLocation : {0}", returnvalue);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Log.Error("Exception occurred in GetRemoteFileSize", e);
                }
            }
            else
            {
                FileInfo fileInfo = new FileInfo(file);
                returnvalue = fileInfo.Length;
            }
            return returnvalue;
        }

        private void Initialize(string hostIPAddress, string userName, string password, LogDelegate logDelegate)
        {
            Log.Debug("Starting Initialize method.");
            // Retry defaults to true here; callers must clear it after construction to get single
            // attempts and short timeouts.
            Retry = true;
            this.userName = userName;
            this.password = password;
            this.HostAddress = hostIPAddress;
            this.logDelegate = logDelegate;
            Log.Debug("Finishing Initialize method.");
        }

        /// <summary>
        /// Every message goes to the debug log. When WriteLog is set, the message is also appended
        /// to a file named after HostAddress in the current working directory, which is opened and
        /// closed for each message, and any write error is ignored.
        /// </summary>
        private void LogCommunication(string message)
        {
            Log.Debug(message);
            if (WriteLog)
            {
                try
                {
                    StreamWriter logFile = File.AppendText(this.HostAddress + ".log");
                    logFile.WriteLine(message);
                    logFile.Close();
                }
                catch { }
            }

        }
    }
}
