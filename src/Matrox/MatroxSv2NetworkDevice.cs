using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using Sv2Updater;
using Matrox.Ssh;
using static Matrox.MatroxSv2FirmwareComponents;
using ServiceStack;
using Utilities.Device;

namespace Matrox
{
	/// <summary>
    /// Represents a specific type of SV2 device that contains version 3.x
    /// firmware.
    /// </summary>
    public class MatroxSv2NetworkDevice : MatroxSv2Device
    {
        #region Properties related to updating devices
        /// <summary>
        /// Used to abort and retry updates safely.
        /// </summary>
        public Authenticator Authenticator { get; set; }

        /// <summary>
        /// Used to communicate with a device.
        /// </summary>
        public SshCommunication SshCommunication { get; set; }

        /// <summary>
        /// Used to transport bulk files.
        /// </summary>
        public FtpCommunication FtpCommunication { get; private set; }

        /// <summary>
        /// Indicates if the device has supplied credentials allowing it to
        /// operate.
        /// </summary>
        public bool Authenticated { get; set; }

        public bool LinkLocalAddress { get; set; }

        /// <summary>
        /// Assumes a network address and can be used to change the network address if that is needed.
        /// </summary>
        public string NetworkAddress { get; set; }

        /// <summary>
        /// Indicates if the device supports the web update API.
        /// </summary>
        public bool DeviceSupportsWebUpdate
        {
            get
            {
                // This is false until an Authenticator is assigned, so devices without one use the
                // SSH firmware paths.
                bool returnValue = false;

                if (this.Authenticator != null)
                {
                    returnValue = this.Authenticator.DeviceSupportsWebUpdate;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Indicates that the device requires an update - no update
        /// is really performed if it does not.
        /// </summary>
        public bool RequiresUpdate { get; set; }

        /// <summary>
        /// Indicates that the device should have its default branding
        /// replaced with the one in the .zip file.
        /// </summary>
        public bool Branded { get; set; }

        /// <summary>
        /// The Talmevel configuration for this device.
        /// </summary>
        public MelvaDex.Configure.TalmevelConfiguration TalmevelConfiguration { get; set; }

        /// <summary>
        /// The address of the host performing the update.
        /// </summary>
        protected string HostAddress { get; set; }

        /// <summary>
        /// The user name used to log in to the device.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The password used to log in to the device, in its protected form (MatroxCommon.GetSecureString).
        /// </summary>
        public string Password { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Resources used for localized messages.
        /// </summary>
        protected ResourceManager LocalizationResources { get; set; }

        /// <summary>
        /// The file transfer protocol currently in use, for logging.
        /// </summary>
        protected string Protocol { get; private set; }

        public bool CanUseHttps { get; set; }

        public bool UseHttps { get; set; }

        public string OperationalMode { get; set; }

        #endregion // Properties related to updating devices

		#region Private/Protected fields
		protected const char ForwardSlash = '/';
		protected const char BackSlash = '\\';

        protected const string RemoteSourceFolder = "/tmp/firmwareupdate/";

        /// <summary>
        /// The delimiter used in paths.
        /// </summary>
        protected char FolderCharacter { get; set; }
		#endregion

		#region InSync support methods

		public MatroxSv2NetworkDevice(string address, UpdateDelegate updateDelegate, string localSourceFolder, string hostAddress, string uniqueIdentifier, ResourceManager resources, string userName, string password, bool extraLogging = false, DevicePersistentInfoUpdater devicePersistentInfoUpdater = null)
        {
			this.HostAddress = hostAddress;
			this.SourceFolder = localSourceFolder;
			this.Identifier = address;
            this.NetworkAddress = address;

			// Store username and password
			this.UserName = userName;
			this.Password = MatroxCommon.GetSecureString(password);

            this.UpdateHandler = updateDelegate;
            this.UniqueIdentifier = uniqueIdentifier;
            this.LocalizationResources = resources;

			this.LinkLocalAddress = this.NetworkAddress.StartsWith("169.254");


            if (Path.DirectorySeparatorChar == BackSlash)
            {
            	this.FolderCharacter = BackSlash;
            }
            else
            {
            	this.FolderCharacter = ForwardSlash;
			}

			// Without a user name there is no SSH object, so CommandDelegate returns 0 with a null
			// response and RespondsToNetworkQuery always returns false.
			if (!string.IsNullOrWhiteSpace(userName))
			{
				// Create the SSH communication object.
				this.SshCommunication = new SshCommunication(address, userName, password, this.LogDelegate);

				// Turn on extra logging if needed
				if (extraLogging)
				{
					this.SshCommunication.WriteLog = true;
				}
			}

            // Change the device strategy to use the correct firmware components.
            this.Firmware = new MatroxSv2Firmware(this.CommandDelegate, this.ReportUpdate, RemoteSourceFolder, resources, CopyFilesRecursively, devicePersistentInfoUpdater);
        }
        #endregion

        /// <summary>
        /// Required for inheritors of this class to work correctly
        /// </summary>
        protected MatroxSv2NetworkDevice()
		{ }

		/// <summary>
        /// Copies the tools: normally used for updates but also called when first checking if a device to update is detected.
        /// </summary>
        public virtual bool CopyTools(bool onlyCopyIfMissing = false)
        {
            bool success = true;

            List<string> results = null;

            CheckFtpSupport();

            bool doCopy = true;

            if (MatroxSv2FirmwareComponents.ForceScpFileCopy)
            {
                this.Firmware.RunCommand("mkdir -p /tmp/firmwareupdate");
            }

            if (onlyCopyIfMissing)
            {
                this.Firmware.RunCommand("ls -l /tmp/tools/*", out results);

                // Fewer than 19 entries under /tmp/tools is taken as an incomplete tool set, so
                // the whole archive is copied again; if the listing fails or the folder is empty,
                // the count is also low and the copy goes ahead.
                doCopy = results.Count < 19;
            }

            if (doCopy)
            {
                List<string> commands = new List<string>();

                // Remove any updated firmware files that are already present.
                commands.Add("rm -f /tmp/firmwareupdate/*");
                commands.Add("mkdir -p /tmp/tools ; echo $?");
                this.Firmware.RunCommands(commands, out results);

                // The archive always lands in /tmp/firmwareupdate/ and is unpacked from there, so
                // the rm that runs first must come before this copy, never after it.
                success = this.CopyFile(this.SourceFolder + "Tools.tar.gz", RemoteSourceFolder, false);

                if (success)
                {
                    commands.Clear();
                    commands.Add("tar -zxf /tmp/firmwareupdate/Tools.tar.gz -C /tmp/tools/");
                    commands.Add("/bin/chmod +x /tmp/tools/* ; echo $?");
                    this.Firmware.RunCommands(commands, out results);
                }
            }

			return success;
        }


        public void CopyFileThread(out bool returnSuccess, string sourceFile, string destinationFolder, bool useHttp, string fileMd5Sum = null)
        {
            returnSuccess = this.CopyFile(sourceFile, destinationFolder, useHttp, fileMd5Sum);
		}


        public bool CopyFile(string sourceFile, string destinationFolder, bool useHttp, string fileMd5Sum = null)
        {
            // This uses the local path separator, so a path built with the other separator is
            // treated whole as the file name.
            string sourceFilename = sourceFile.Substring(sourceFile.LastIndexOf(this.FolderCharacter) + 1);

            // Done this way because I might fail and retry if I do a checksum on a file while
            // the device is restarting.
            if (String.IsNullOrWhiteSpace(fileMd5Sum))
            {
                long fileSize = 0;
                MatroxSv2FirmwareComponents.GetFileInfo(sourceFile, false, out fileSize, out fileMd5Sum, forceMd5Calculation: true);
            }

            fileMd5Sum = fileMd5Sum.ToLower();

            bool fileIsValid = false;
            string remoteName = sourceFilename;

            // A .prq file is stored on the device without that extension, so "tools.prq" becomes
            // "tools", and both the checksum lookup and the destination use the shortened name.
            if (sourceFilename.EndsWith(".prq"))
            {
                remoteName = sourceFilename.Substring(0, sourceFilename.Length - 4);
            }

            string destinationFile = destinationFolder + remoteName;


            int attempts = 0;

            long lastBytesTransferred = -1;

            // Each pass first checks the remote checksum and only sends when it does not match, so
            // a file already present with the right MD5 is never sent again. At most 10 sends are
            // made.
            while (!fileIsValid && attempts < 10)
            {
                string md5 = null;

                if (this.DeviceSupportsWebUpdate)
                {
                    // The web API can return an empty sum while the file is being written, so the
                    // request is repeated up to 5 times before this pass gives up on it.
                    int loopCount = 5;

                    while (String.IsNullOrWhiteSpace(md5) && loopCount > 0)
                    {
                        loopCount--;
                        md5 = this.Authenticator.UpdaterClient.GetFileMd5(remoteName);
                    }
                }
                else
                {
                    md5 = this.Firmware.GetFileMD5(destinationFile);
                }

                // An empty checksum is tolerated on the first two passes because the device may be
                // restarting; from the third pass on, it ends the copy instead of resending the
                // file.
                if (String.IsNullOrWhiteSpace(md5) && attempts > 1)
                {
                    // String is empty after attempting MD5 detection more than once,
                    // so exit rather than transferring the same file multiple times.
                    return false;
                }

                // The comparison ignores case on both sides, because the expected sum was lowered
                // above.
                fileIsValid = md5 != null && md5.ToLower() == fileMd5Sum;

                if (!fileIsValid)
                {
                    bool success = false;
                    long bytesTransferred = 0;

                    if (useHttp)
                    {
                        success = this.Authenticator.UpdaterClient.SendFileHttpsChunks(sourceFile, out bytesTransferred);
                    }
                    else if (this.FtpCommunication != null && destinationFolder.StartsWith(RemoteSourceFolder))
                    {
                        string nameToTransfer = "ftp://" + this.NetworkAddress + "/" + destinationFolder.Substring(RemoteSourceFolder.Length) + remoteName;

                        // Always try and delete the file first in case last time was a partial download, so remote file is we will try to download is always a pristine one
                        this.FtpCommunication.DeleteFile(nameToTransfer);

                        success = this.FtpCommunication.SendFile(sourceFile, nameToTransfer, out bytesTransferred);
                    }
                    else
                    {
                        if (this.SshCommunication == null)
                        {
                            return false;
                        }

                        this.SshCommunication.CopyFile(sourceFile, destinationFile);
                        success = true;
                    }

                    if (!success)
                    {
                        // Ignore failures if we are stuck re-transmitting the same amount of data.
                        // This can happen when trying to send high-bandwidth data through the super-cap.
                        if (bytesTransferred == 0 || (lastBytesTransferred > -1 && lastBytesTransferred == bytesTransferred))
                        {
                            return false;
                        }
                    }

                    lastBytesTransferred = bytesTransferred;

                    // This maybe fixes getting a valid MD5SUM on the next pass.
                    Thread.Sleep(1);
                    attempts++;
                }
            }

            return fileIsValid;
        }


        #region Device specific implementations of some of MatroxSv2Device
        public override bool Lock()
        {
            if (this.DeviceSupportsWebUpdate)
            {
                // Only a Success status counts as locked.
                return this.Authenticator.UpdaterClient.Lock() == WebUpdaterClient.Status.Success;
            }
            else
            {
                return this.Firmware.Lock(this.HostAddress);
            }
        }


        public override void Unlock()
        {
            if (this.DeviceSupportsWebUpdate)
            {
                if (this.Authenticator.UpdaterClient != null)
                {
                    this.Authenticator.UpdaterClient.Unlock();
                }
            }
            else
            {
                this.Firmware.Unlock();
            }
        }

        public override UpdateReturnState CanUpdate(UpdatePackageContents fileContents = null,
                                                    UpdateParameters updateParameters = UpdateParameters.Default, List<NameValuePair> versionList = null)
        {
            // The files needed to read version and serial number are copied only when the result
            // is not cached and no version list was given, which avoids transfers during repeated
            // checks.
            if (fileContents != null && !this.Firmware.CanUpdateResultCached &&
                versionList == null)
            {
                // Ensure the files that are required to get version/serial are present.
                foreach (FirmwareComponent firmwareComponent in fileContents.FirmwareComponentList)
                {
                    CopyFilesRecursively(firmwareComponent, true, false);
                }
            }

            // This calls Firmware.UpdateDeviceProperties to populate the device (or firmware) specific properties
            var canUpdate = this.Firmware.CanUpdate(fileContents, updateParameters, versionList);

            if ((updateParameters & UpdateParameters.BackupDuringDetection) == UpdateParameters.BackupDuringDetection)
            {
                List<string> results;

                // The serial number is quoted so the shell reads it literally, while the trailing
                // "-*" outside the quotes still expands as a wildcard.
                this.Firmware.RunCommand("ls -1 /tmp/firmwareupdate/" + QuoteShellArgument(this.Firmware.ProductInformation.SerialNumber) + "-*", out results);

                // The last line is the exit status that RunCommand appends, so every listed backup
                // is fetched. The RemoteSourceFolder prefix is removed to give the FTP path and the
                // local file name; without FTP the backup is fetched over SCP.
                if (results.Count > 1)
                {
                    for (int index = 0; index < results.Count - 1; index++)
                    {
                        string fileToGet = results[index].Substring(RemoteSourceFolder.Length);
                        if (this.FtpCommunication != null)
                        {
                            this.FtpCommunication.ReceiveFile("ftp://" + this.NetworkAddress + "/" + fileToGet, fileToGet);
                        }
                        else
                        {
                            this.SshCommunication.CopyFile(results[index], fileToGet);
                        }
                    }
                }

                // Remove the backup flag before continuing with normal clean up.
                updateParameters &= ~UpdateParameters.BackupDuringDetection;
            }

            return canUpdate;
        }

        public virtual UpdateReturnState PerformUpdate7112(out UpdateReturnState returnState, string path)
        {
            // The out value says the device cannot be updated while the return value reports
            // Success; callers need to check the out value.
            returnState = UpdateReturnState.DeviceCannotBeUpdated;
            return UpdateReturnState.Success;
        }

        public override UpdateReturnState PerformUpdate(UpdatePackageContents fileContents = null, UpdateParameters updateParameters = UpdateParameters.Default)
        {
            UpdateReturnState returnState = UpdateReturnState.MissingSourceFiles;

            string newNetworkAddress = string.Empty;

            DateTime startTime = DateTime.Now;

            if (fileContents != null)
            {
                // Lock the thread count locker to bump up the thread count.
                // we need to limit how many threads can be in use for updates
                // because everything slows down when we try to update too
                // many (like 50) devices at once.
                bool threadCountReady = false;

                while (!threadCountReady)
                {
                    updateThreadCountLocker.EnterWriteLock();

                    if (updateThreadCount < MaximumThreadUsage)
                    {
                        threadCountReady = true;
                    }
                    else
                    {
                        updateThreadCountLocker.ExitWriteLock();
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                updateThreadCount++;
                updateThreadCountLocker.ExitWriteLock();

                if ((updateParameters & UpdateParameters.SetCurrentDateTime) == UpdateParameters.SetCurrentDateTime)
                {
                    this.Firmware.SetDateTime();
                }

                this.CopyTools(true);

                do
                {
                    if (fileContents.FirmwareComponentList.Count > 0)
                    {
                        // Zero means a restart is needed before any file can be sent, so no reboot
                        // is marked per component and the outer loop restarts the device first.
                        int maximumFilesToUpload = this.Firmware.ComponentRequiresRestart(fileContents, false);

                        if (maximumFilesToUpload == 0)
                        {
                            foreach (FirmwareComponent component in fileContents.FirmwareComponentList)
                            {
                                component.RebootRequired = false;
                            }

                            returnState = UpdateReturnState.RequiresRestartToContinue;
                        }
                        else
                        {
                            if (this.Firmware is MatroxGarvevikLegacyFirmware)
                            {
                                ((MatroxGarvevikLegacyFirmware)this.Firmware).SetLedFlashing();
                            }
                            else
                            {
                                this.Firmware.SetLedFlashState(LedColor.Amber, LedBlink.Fast);
                            }

                            this.Firmware.RunCommand("mkdir -p " + RemoteSourceFolder + " ; rm " + RemoteSourceFolder + "* ; echo $?");

                            Protocol = (this.FtpCommunication == null ? " (SCP)" : " (FTP)");

                            bool fileCopySuccessful = true;

                            // Get the files.
                            for (int index = 0; index < maximumFilesToUpload; index++)
                            {
                                // Skip recursive copies of files we have already placed.
                                bool shouldCopy = true;

                                // Neighbouring components that share one update file are copied
                                // only once. Only the immediately previous entry is compared, so
                                // duplicates that are not next to each other are copied again.
                                if (index > 0 && fileContents.FirmwareComponentList[index - 1].UpdateFileName == fileContents.FirmwareComponentList[index].UpdateFileName)
                                {
                                    shouldCopy = false;
                                }

                                if (shouldCopy)
                                {
                                    fileCopySuccessful = this.CopyFilesRecursively(fileContents.FirmwareComponentList[index], false, false);

                                    // After an FTP failure, FTP is turned off for every device
                                    // through the static flag, and the same component is retried
                                    // once over SCP.
                                    if (!fileCopySuccessful)
                                    {
                                        if (this.FtpCommunication != null)
                                        {
                                            this.FtpCommunication = null;

                                            MatroxSv2FirmwareComponents.ForceScpFileCopy = true;

                                            Protocol = " (SCP)";

                                            fileCopySuccessful = this.CopyFilesRecursively(fileContents.FirmwareComponentList[index], false, false);
                                        }

                                        if (!fileCopySuccessful)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Should always be the last item we copy so we can leave the log window open until the
                                // user clicks Finish.
                                if (fileContents.FirmwareComponentList[index] is NetworkAddress networkComponent)
                                {
                                    // Load the MAC address from the device's current settings so it can be used as a registry lookup.
                                    if (string.IsNullOrWhiteSpace(networkComponent.MacAddress))
                                    {
                                        this.Firmware.GetNetworkAddress(networkComponent);
                                    }

                                    // Very convoluted check to see if the version is the same so we can decide if we are updating over the wire.
                                    if (networkComponent.CurrentAddress == this.NetworkAddress || networkComponent.CurrentAddress == null)
                                    {
                                        newNetworkAddress = networkComponent.VersionList[0];
                                    }
                                }
                            }

                            if (fileCopySuccessful)
                            {
                                returnState = this.Firmware.PerformUpdate(fileContents, updateParameters);
                            }
                            else
                            {
                                returnState = UpdateReturnState.ErrorCommunicationFailed;
                            }
                        }

                        if (returnState == UpdateReturnState.RequiresRestartToContinue)
                        {
                            // Sometimes we never get a response because the reboot happens too quickly...
                            bool acceptable = false;

                            // The restart command may throw when the device reboots before
                            // replying, so the error is ignored. The loop resends it until
                            // /tmp/rebooting is gone, meaning the restart has finished. This loop
                            // and the wait below have no time limit.
                            while (!acceptable)
                            {

                                try
                                {
                                    this.Firmware.SendRestartCommand();
                                    // The FTP session belonged to the device before the restart,
                                    // so it is dropped and CheckFtpSupport rebuilds it for the
                                    // possibly new address.
                                    this.FtpCommunication = null;
                                }
                                catch
                                {
                                }

                                // Wait for a bit and see if the device responds.
                                System.Threading.Thread.Sleep(10000);

                                // set the new address we will look for
                                if (!string.IsNullOrWhiteSpace(newNetworkAddress))
                                {
                                    this.NetworkAddress = newNetworkAddress;
                                }

                                // wait for the ssh to be available again
                                while (!this.RespondsToNetworkQuery())
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }

                                // make sure the device has finished rebooting
                                List<string> results;
                                this.Firmware.RunCommand("ls /tmp/rebooting > /dev/null 2> /dev/null ; echo $?", out results);
                                acceptable = (results[0] != "0");
                            }

                            // After a reboot /tmp is empty, so the tools are copied again in full
                            // before the next pass of the loop.
                            if (!this.CopyTools())
                            {
                                returnState = UpdateReturnState.ErrorCommunicationFailed;
                                break;
                            }
                        }
                        else if (returnState == UpdateReturnState.CanContinueUpdate)
                        {
                            // if this is network address, we need to reconnect
                            if (!string.IsNullOrWhiteSpace(newNetworkAddress))
                            {
                                // reconnect
                                this.NetworkAddress = newNetworkAddress;
                                while (!this.RespondsToNetworkQuery())
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        }
                    }
                    else
                    {
                        returnState = UpdateReturnState.UpdateNotRequired;
                    }
                }
                // MissingSourceFiles, the starting value, also keeps the loop running, so the loop
                // ends only on a final success or failure state.
                while (returnState == UpdateReturnState.RequiresRestartToContinue ||
                       returnState == UpdateReturnState.CanContinueUpdate ||
                       returnState == UpdateReturnState.MissingSourceFiles);

                // The count is lowered only after the loop ends. A break or exception inside the
                // loop that skips this line keeps the slot taken for good.
                updateThreadCountLocker.EnterWriteLock();
                updateThreadCount--;
                updateThreadCountLocker.ExitWriteLock();
            }

            // Only these two states report failure; any other final state, including
            // DeviceCannotBeUpdated, is reported with the completion time.
            if (returnState == UpdateReturnState.AbortedComponentUpdateFailed || returnState == UpdateReturnState.ErrorCommunicationFailed)
            {
				this.ReportUpdate(100, MatroxCommon.GetResourceString("UpdateFailed"));
            }
            else
            {
				TimeSpan completionTime = DateTime.Now - startTime;

				int completionTimeInSeconds = (int) completionTime.TotalSeconds;

				this.ReportUpdate(100, MatroxCommon.GetResourceString("UpdateCompleteTime").Replace("%seconds%", completionTimeInSeconds.ToString()));
            }

            return returnState;
        }
        #endregion

        #region Communication helper methods
        public int CommandDelegate(IEnumerable<string> commands, out List<string> response)
        {
            response = null;
            int result = 0;

            if (this.SshCommunication != null)
            {
                // The return value is cast to int; the response stays null when there is no SSH
                // connection.
                result = (int)this.SshCommunication.RunCommands(commands, out response);
            }

            return result;
        }

        public bool RespondsToNetworkQuery()
        {
            Log.Debug("Entering RespondsToSsh");

            bool success = false;

            if (this.SshCommunication != null)
            {
                bool isPingable = false;
                int attempts = 3;
                Ping pingSender = new Ping();

                while (!isPingable && attempts > 0)
                {
                    // Up to 3 pings with a 60 ms timeout and a 2 s pause between tries. SSH is
                    // attempted only when one of them succeeds.
                    isPingable = (pingSender.Send(this.NetworkAddress, 60).Status == IPStatus.Success);

                    if (!isPingable)
                    {
                        attempts--;
                        Thread.Sleep(2000);
                    }
                }

                if (isPingable)
                {
                    bool originalRetry = this.SshCommunication.Retry;
                    // Retries are turned off for this check so that an unreachable device fails
                    // fast; the caller keeps polling. The earlier setting is restored right after.
                    this.SshCommunication.Retry = false;
                    this.SshCommunication.HostAddress = this.NetworkAddress;

                    List<string> commandOutput = null;
                    SshConnectionResult result = this.SshCommunication.RunCommand("ifconfig | grep 'addr:'", out commandOutput);
                    this.SshCommunication.Retry = originalRetry;

                    success = (result == SshConnectionResult.Success);


                    // For an IPv6 address, the line before the one holding the address is expected
                    // to be the interface header, and the part between its first and second ':' is
                    // used as the new address. A match on the first line has no line before it, so
                    // the search starts at the second line.
                    if (this.NetworkAddress.Contains(':'))
                    {
                        // if it's ipv6, we have to figure out the scoped id $%interface
                        for (int index = 1; index < commandOutput.Count; index++)
                        {
                            if (commandOutput[index].Contains(this.NetworkAddress))
                            {
                                // found it, get the scope id
                                string[] scope = commandOutput[index - 1].Split(':');
                                scope = scope[1].Split(' ');

                                // fix his address
                                this.NetworkAddress = scope[0];
                                this.SshCommunication.HostAddress = this.NetworkAddress;
                                break;
                            }
                        }
                    }
                }
            }

            Log.Debug("Exiting RespondsToSsh returning " + success);
            return success;
        }

        protected bool CopyFilesRecursively(FirmwareComponent firmwareComponent, bool copyForCanUpdateMethod, bool useHttp)
        {
            // CopyTools(true) runs for every component, including children, but copies only when
            // the tool set looks incomplete.
            bool fileCopySuccessful = this.CopyTools(true);

            if (fileCopySuccessful)
            {
                string fileName = firmwareComponent.UpdateFileName;

                if (!String.IsNullOrWhiteSpace(fileName))
                {
                    if (firmwareComponent.FileRequiredToGetVersion || !copyForCanUpdateMethod)
                    {
                        // A name with "%index%" is treated as a wildcard pattern over
                        // SourceFolder; a name with spaces is a list of paths used exactly as
                        // written, without SourceFolder added.
                        if (fileName.Contains("%index%") || fileName.Contains(" "))
                        {
                            string[] files = null;
                            bool shouldLog = true;

                            // Copy multiple files: either by wildcards over SCP, or for TX7112, specifying space-delimited files.
                            if (fileName.Contains("%index%"))
                            {
                                fileName = fileName.Replace("%index%", "*");

                                files = Directory.GetFiles(this.SourceFolder, fileName);

                                // PR_RX_MMA_11886 : Distance between EDIDs is too short to make the logging interesting.
                                shouldLog = !fileName.ToLower().Contains("edid");
                            }
                            else
                            {
                                files = fileName.Split(' ');
                            }

                            foreach (string file in files)
                            {
                                if (shouldLog)
                                {
                                    this.LogDelegate(MatroxCommon.GetResourceString("CopyingFiles").Replace("%name%", file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar) + 1)) + this.Protocol);
                                }

                                fileCopySuccessful = this.CopyFile(file, RemoteSourceFolder, useHttp);

                                if (!fileCopySuccessful)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            this.LogDelegate(MatroxCommon.GetResourceString("CopyingFiles").Replace("%name%", fileName) + this.Protocol);
                            fileCopySuccessful = this.CopyFile(SourceFolder + fileName, RemoteSourceFolder, useHttp, firmwareComponent.UpdateFileMD5);
                        }
                    }
                }

                // Always copy any children.
                if (fileCopySuccessful && firmwareComponent.ChildPrototypeList.Count > 0 && !firmwareComponent.ChildrenFound)
                {
                    foreach (FirmwareComponent componentChild in firmwareComponent.ChildPrototypeList)
                    {
                        fileCopySuccessful = this.CopyFilesRecursively(componentChild, copyForCanUpdateMethod, useHttp);

                        if (!fileCopySuccessful)
                        {
                            break;
                        }
                    }
                }
            }

            return fileCopySuccessful;
        }


        public virtual bool CheckFtpSupport()
        {
            bool ftpRunning = false;

            if (!MatroxSv2FirmwareComponents.ForceScpFileCopy)
            {
                if (this.DeviceSupportsWebUpdate)
                {
                    ftpRunning = true;
                }
                else
                {
                    List<string> results = null;

                    // The exit status shows whether this ps accepts "-ef". The bracket in "[f]tpd"
                    // keeps grep from matching its own process line.
                    this.Firmware.RunCommand("ps -ef >& /dev/null ; echo $?", out results);

                    string extendedPs = string.Empty;

                    if (results[0] == "0")
                    {
                        extendedPs = " -ef";
                    }

                    this.Firmware.RunCommand("ps" + extendedPs + " | grep '[f]tpd -w /tmp/firmwareupdate' >& /dev/null ; echo $?", out results);

                    if (results[0] == "0")
                    {
                        ftpRunning = true;
                    }
                    else
                    {
                        bool remoteDirectoryFound = false;
                        int retryCount = 30;

                        // Up to 30 checks, 50 ms apart, that the upload folder exists, because
                        // ftpd is started with that folder as its root.
                        while (!remoteDirectoryFound && retryCount-- > 0)
                        {
                            // FTP daemon is not running.  Make sure the remote folder exists
                            // before starting it with tcpsvd.
                            Thread.Sleep(50);
                            this.Firmware.RunCommand("mkdir -p /tmp/firmwareupdate >& /dev/null ; ls /tmp/firmwareupdate >& /dev/null ; echo $?", out results);
                            remoteDirectoryFound = (results[0] == "0");
                        }

                        this.Firmware.RunCommand("busybox | grep 'ftpd' >& /dev/null ; echo $?", out results);

                        if (results[0] == "0")
                        {
                            // Currently only devices with version 3.6 and higher support this
                            this.Firmware.RunCommand("/sbin/start-stop-daemon --start --background --verbose --chuid root -m --pidfile /tmp/FTP_pid --exec /usr/bin/tcpsvd -- -c 1 -C 1 -vE 0 21 ftpd -w /tmp/firmwareupdate ; echo $?", out results);
                            ftpRunning = true;
                        }
                    }
                }

                if (ftpRunning && this.FtpCommunication == null)
                {
                    this.FtpCommunication = new FtpCommunication(this.UserName, this.Password);

                    // After a failed connection test the FtpCommunication object is dropped, so
                    // copies do not choose FTP and later calls test the connection again.
                    ftpRunning = this.FtpCommunication.CheckFtpConnection("ftp://" + this.NetworkAddress + "/");
                    if (!ftpRunning)
                    {
                        this.FtpCommunication = null;
                    }
                }
            }

            return ftpRunning;
        }

        public void LogDelegate(string message)
        {
            Log.Debug("Entering SshLogger");
            this.ReportUpdate(-1, message);
            Log.Debug("Exiting SshLogger");
        }

        /// <summary>
        /// Wraps a value in single quotes so the remote shell treats it as literal text.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            // Each ' becomes '\'' (close the quote, an escaped quote, reopen the quote), so
            // O'Brien becomes 'O'\''Brien'. A null value becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }
        #endregion

        /// <summary>
        /// How many devices are we currently updating?
        /// </summary>
        private static volatile int updateThreadCount;

        /// <summary>
        /// What is the highest number of devices we are allowing at once?
        /// </summary>
        public static int MaximumThreadUsage = 100;

        /// <summary>
        /// Lock to keep updateThreadCount from colliding.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim updateThreadCountLocker = new System.Threading.ReaderWriterLockSlim();

        public static string FixIPv6Address(string address)
		{
			string addrout = address;
			// Test if IPV6 and also not already in brackets
		    try
			{
                // Text that does not parse as an IP address, such as a host name, is returned
                // unchanged.
                if (IPAddress.TryParse(address, out var newAddress))
                {
                    if (newAddress.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        // https://en.wikipedia.org/wiki/IPv6#Literal_IPv6_addresses_in_network_resource_identifiers
                        if (!Regex.IsMatch(address, @"^\[.*?\]$"))
                        {
                            addrout = addrout.Replace(address, "[" + address + "]");
                        }
                    }
                }
			}
            catch
			{
                // do nothing
			}
			return addrout;
		}

    }
}
