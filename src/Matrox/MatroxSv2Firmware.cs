/*
 * Drives a firmware update of an embedded Linux device entirely through shell commands sent via
 * the command delegate, where the last response line is normally the exit status. CanUpdate runs
 * first: it settles the hardware revision, queries each component's current version and trims the
 * package's component list down to what must be installed, caching its verdict. PerformUpdate then
 * works through that list in batches. ComponentRequiresRestart decides how many leading components
 * can run in the current boot, each component group of a batch runs on its own thread through
 * UpdateComponentsThread, and SetNextBoot writes marker files on partition 2 so an updater
 * restarted after a reboot resumes with the remaining list. Mount state, the group locks, the
 * progress percentage and the persistent version cache are shared between those threads and
 * guarded by reader/writer locks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;


namespace Matrox
{
	/// <summary>
	/// Class to encapsulate all firmware related methods and properties to allow update
	/// related action to be performed.
	/// </summary>
	public class MatroxSv2Firmware
	{
		/// <summary>
		/// Logger resolved through reflection on the declaring type; it carries trace output only,
		/// while user-facing text goes through ProgressReport and updateDelegate.
		/// </summary>
		protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Description of the hardware property for hardware version
		/// </summary>
		public const string HardwareVersion = "HardwareVersion";
		/// <summary>
		/// Folder location of tools on the device
		/// </summary>
		public const string ToolsFolder = "/tmp/tools/";

		// Default firmware version if a valid string cannot be provided
		private const string DefaultVersion = "1.00.00.001";
		// Constant to describe hardware version file
		private const string HardwareVersionFile = "/rw/firmware/hardwareversion";
		/// <summary>
		/// Script that SetNetworkAddressSystemd appends connman commands to and then runs;
		/// RunCommands sends any command starting with this path only once, outside its retry loop.
		/// </summary>
		private const string ConnmanStaticScript = "/tmp/connman_static.sh";
		/// <summary>
		/// When this file exists under /etc/device, UpdateComponentsThread copies every info?.gg
		/// file into a freshly extracted file-system image that is not on partition 2.
		/// </summary>
		private const string Info1File = "info1.gg";
		private const string ParfileBackupfile = "infoP.gg";
		/// <summary>
		/// Folder on each root file system that holds the device info files and the backup archives
		/// written by ParfileBackup and ReadWriteBackUp; both methods copy their result to the same
		/// path on the other root partition.
		/// </summary>
		private const string InfoFolder = "/etc/device/";
		/// <summary>
		/// Group name whose components are kept out of the parallel threads in PerformUpdate and
		/// run alone afterwards. They are always re-queried before installing and are never
		/// validated after it.
		/// </summary>
		private const string ExclusiveComponent = "EXCLUSIVE";
		/// <summary>
		/// Update file that UpdateComponentsThread never deletes from a /tmp source folder after
		/// its component completes.
		/// </summary>
		private const string FirmwareUpdaterBackground = "FirmwareUpdaterbackground.png";
		/// <summary>
		/// Component name treated like POWER_MICROCONTROLLER when FPGA components are reordered.
		/// Its version is always re-checked before install unless every selected component is
		/// forced.
		/// </summary>
		private const string PRODUCTION_PARAMETERS = "PRODUCTION_PARAMETERS";
		/// <summary>
		/// Component name whose version string is appended to the overall version text during
		/// offline comparison. Its stored entry is removed from persistent info when the package no
		/// longer carries it.
		/// </summary>
		private const string OEM_VERSION_SUFFIX = "OEM_VERSION_SUFFIX";
		/// <summary>
		/// Progress file under partition 2. SetNextBoot writes it and PerformUpdate reads it back,
		/// so the percentage continues across reboots instead of starting over.
		/// </summary>
		private const string PERCENTCOMPLETEFILE = "/firmware/cc";

		/// <summary>
		/// Sends shell command lists to the device and fills the response lines; RunCommands treats
		/// a return of 0 with at least one line as a completed call.
		/// </summary>
		private RunCommands commandDelegate;
		/// <summary>
		/// Receives every progress percent and message from ProgressReport.
		/// </summary>
		private UpdateDelegate updateDelegate;
		/// <summary>
		/// Lock file handler on /rw/lock, created by the constructor; Lock, Unlock, IsLocked and
		/// GetLockAddress all go through it.
		/// </summary>
		private IDeviceLock deviceLocker;
		private string lockAddress;
		/// <summary>
		/// Verdict of the first full CanUpdate pass; later calls return it unchanged while
		/// CanUpdateResultCached is true.
		/// </summary>
		private UpdateReturnState cachedCanUpdateResult;
		/// <summary>
		/// Total number of components in the whole update, used as the progress denominator. Zero
		/// marks the first PerformUpdate call of this process; the value is then loaded from the ct
		/// file or taken from the list, and SetNextBoot writes it back before each restart.
		/// </summary>
		private int totalComponentCount;
		/// <summary>
		/// One ItemLock per distinct component group, rebuilt by every CanUpdate call.
		/// GetComponentVersion serializes on it, and PerformUpdate uses it to split a batch into
		/// per-group threads, so CanUpdate must run before either of them.
		/// </summary>
		private List<ItemLock> itemLockList;
		/// <summary>
		/// Accumulated progress from 0 to 100. It changes only inside ProgressReport under
		/// logLocker and is volatile because several update threads reach it.
		/// </summary>
		private volatile int percentage;
		private System.Resources.ResourceManager localizationResources;
		/// <summary>
		/// Write lock taken by ProgressReport, so messages, percentage changes and update-time file
		/// edits from parallel threads never interleave.
		/// </summary>
		private System.Threading.ReaderWriterLockSlim logLocker;
		/// <summary>
		/// Guards writes to the persistent component version cache from parallel update threads.
		/// </summary>
		private System.Threading.ReaderWriterLockSlim componentVersionCacheFileLocker;

		/// <summary>
		/// Serializes mount changes. Callers hold the upgradeable read lock while they inspect the
		/// mount table and take the write lock only around the commands that change it.
		/// </summary>
		private System.Threading.ReaderWriterLockSlim mountLocker = new System.Threading.ReaderWriterLockSlim();
		/// <summary>
		/// Set from UpdateParameters.UpdateAllSelectedComponents. It forces every targeted
		/// non-partition component into the update list and lets children be added whatever their
		/// version.
		/// </summary>
		private bool updateAllSelectedComponents;
		/// <summary>
		/// IPv4 addresses that have a broadcast address, gathered once during detection; the last
		/// line of the ifconfig pipeline is its exit status and is left out.
		/// </summary>
		private List<string> addressList;
		/// <summary>
		/// Delegate for the live update process copy files commands, indicating if the call is made when performing CanUpdate or not; true for canUpdate
		/// </summary>
		public delegate bool CopyFilesDelegate(MatroxSv2FirmwareComponents.FirmwareComponent firmwareComponent, bool copyForCanUpdateMethod, bool useHttp);
		/// <summary>
		/// Optional callback that fetches a component's update file; UpdateComponentsThread calls
		/// it when the file is absent or fails the MD5 or size check.
		/// </summary>
		private CopyFilesDelegate copyFilesDelegate;
		/// <summary>
		/// True if the process is the local updater running on the device
		/// </summary>
		private bool localUpdaterProcess;
		/// <summary>
		/// Set while a NetworkAddress component whose name lacks eth is updated. It skips
		/// validation and version caching, and it makes a non-local PerformUpdate return after that
		/// batch, which clears it.
		/// </summary>
		private bool immediateAddressChange;
		/// <summary>
		/// Raised by any update thread whose non-optional component fails. PerformUpdate checks it
		/// once every thread of a batch has ended, then aborts the update.
		/// </summary>
		private volatile bool componentInstallFailed;

		/// <summary>
		/// Reader Writer lock to protect the progress display state of the components being updated
		/// </summary>
		private System.Threading.ReaderWriterLockSlim registerAccessLocker = new System.Threading.ReaderWriterLockSlim();
		/// <summary>
		/// Becomes true once SetNextBoot has copied the source folder into firmware/new on
		/// partition 2, so that copy happens at most once per instance.
		/// </summary>
		private bool filesCopiedLocally;
		/// <summary>
		/// Set by CanUpdate when the package lists FWUPDATER_IMAGE and the hardware revision is
		/// auto-detected. SV2 group updates then toggle updatingSv2Components and afterwards stop
		/// the progress bar display process.
		/// </summary>
		private bool sv2DisplayProgress;
		private UpdateRegisterState state;
		/// <summary>
		/// Makes MountForChroot bind the runtime file systems only once per instance, whatever
		/// mount point later calls pass.
		/// </summary>
		private bool mountChrootComplete;
		/// <summary>
		/// List of partitions mounted by the updater and will require cleanup
		/// </summary>
		protected List<string> UpdaterMounts { get; private set; }
		/// <summary>
		/// The reader writer locker for the updater partition list
		/// </summary>
		protected System.Threading.ReaderWriterLockSlim UpdaterMountsLocker { get; private set; }
		/// <summary>
		/// Indicate that the configuration should be reset
		/// </summary>
		protected bool ResetConfiguration { get; set; }
		public static bool Rebrand { get; set; }
		/// <summary>
		/// Hardware revision to use; -1 to detect it from the device
		/// </summary>
		public static int DefaultHardwareRevision { get; set; } = -1;
		/// <summary>
		/// Indicate if the updater should only do a firmware version check and exclude the update of the firmware
		/// </summary>
		public static bool OnlyCheckFirmwareVersion { get; set; }
		/// <summary>
		/// Bypass device locking mechanism
		/// </summary>
		public static bool IgnoreLock { get; set; }
		/// <summary>
		/// Force device locking mechanism
		/// </summary>
		public static bool TakeOverLock { get; set; }
		public static bool LogFileSerialNumber { get; set; }
		/// <summary>
		/// Command line written for the updater when it is restarted
		/// </summary>
		public static string CommandLine { get; set; }
		/// <summary>
		/// True while an SV2 group component is being installed; it is written under
		/// registerAccessLocker.
		/// </summary>
		private volatile bool updatingSv2Components;
		/// <summary>
		/// Set during version detection when an FPGA component's version command prints nothing.
		/// PerformUpdate then moves FPGA components ahead of the power microcontroller and the
		/// production parameters.
		/// </summary>
		private bool updateFpgaBeforePmc;

		/// <summary>
		/// Update file content.
		/// </summary>
		private MatroxSv2FirmwareComponents.UpdatePackageContents fileContents { get; set; }
		private UpdateParameters updateParameters { get; set; }
		/// <summary>
		/// Stores the delegates and resources and creates the lock file handler and the locks. It
		/// binds the persistent info object to this instance; a supplied object is pointed back at
		/// this instance through its firmware field, so the two refer to each other in either case.
		/// </summary>
		public MatroxSv2Firmware(RunCommands commandDelegate, UpdateDelegate updateDelegate, string sourceFolder, ResourceManager resources, CopyFilesDelegate copyFilesDelegate = null, Utilities.Device.DevicePersistentInfoUpdater devicePersistentInfoUpdater = null)
		{
			logLocker = new System.Threading.ReaderWriterLockSlim();
			componentVersionCacheFileLocker = new System.Threading.ReaderWriterLockSlim();
			localizationResources = resources;
			this.commandDelegate = commandDelegate;
			this.updateDelegate = updateDelegate;
			SourceFolder = sourceFolder;
			deviceLocker = new DeviceLock(commandDelegate, "/rw/lock", 60);

			this.copyFilesDelegate = copyFilesDelegate;

			UpdaterMounts = new List<string>();
			UpdaterMountsLocker = new System.Threading.ReaderWriterLockSlim();
			if (devicePersistentInfoUpdater == null)
			{
				DevicePersistentInfo = new Utilities.Device.DevicePersistentInfoUpdater(this);
			}
			else
			{
				DevicePersistentInfo = devicePersistentInfoUpdater;
				devicePersistentInfoUpdater.firmware = this;
			}
		}

		/// <summary>
		/// Leaves every delegate, lock and list null; a subclass that uses it must supply them
		/// before calling members that rely on them.
		/// </summary>
		protected MatroxSv2Firmware()
		{
		}

		/// <summary>
		/// Folder location of software to be used to update the firmware; each update instance should have its own folder
		/// </summary>
		public string SourceFolder { get; set; }
		/// <summary>
		/// Current firmware version
		/// </summary>
		public string Version { get; set; }
		/// <summary>
		/// Indicate if the CanUpdate result is a cached result or queries the components
		/// </summary>
		public bool CanUpdateResultCached { get; set; }
		/// <summary>
		/// Product information of device (like serial number, Model ID)
		/// </summary>
		public ProductInformation ProductInformation { get; set; }
		/// <summary>
		/// Indicate if the par file needs to be modified particularly Pin file
		/// </summary>
		public bool ModifyParFile { get; set; }
		/// <summary>
		/// Indicate if the par file needs to be modified because of rebrand
		/// </summary>
		public bool ModifyParFileRebrand { get; set; }
		/// <summary>
		/// Indicate to the updator that a backup shall be taken in case the process does not complete successfully
		/// </summary>
		public bool BackupDuringDetection { get; set; }

		/// <summary>
		/// Object encapsulating persistent firmware information
		/// </summary>
		public Utilities.Device.DevicePersistentInfoUpdater DevicePersistentInfo { get; private set; }

		/// <summary>
		/// Flag used indicate to the detection process that it should be aborted; this is required because the detection process can sometimes retrieve a line as
		/// part of its standard output meant for an external command and then cause it to stall
		/// </summary>
		public bool DetectionAborted { get; set; }

		/// <summary>
		/// Static helper for callers without an instance: it returns the files needed from
		/// sourceFolder and discards the total byte size that the component helper also computes.
		/// </summary>
		public static List<string> GetRequiredFilesList(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, string sourceFolder, bool includeAllComponentFiles = false)
		{
			long totalFileSize = 0;
			return MatroxSv2FirmwareComponents.GetRequiredFilesList(fileContents, sourceFolder, includeAllComponentFiles, out totalFileSize);
		}

		/// <summary>
		/// Same as the static overload, but reads from this instance's SourceFolder.
		/// </summary>
		public List<string> GetRequiredFilesList(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, bool includeAllComponentFiles = false)
		{
			long totalFileSize = 0;
			return MatroxSv2FirmwareComponents.GetRequiredFilesList(fileContents, SourceFolder, includeAllComponentFiles, out totalFileSize);
		}

		/// <summary>
		/// Also returns the total size of the listed files, as computed by the component helper.
		/// </summary>
		public List<string> GetRequiredFilesList(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, bool includeAllComponentFiles, out long totalFileSize)
		{
			return MatroxSv2FirmwareComponents.GetRequiredFilesList(fileContents, SourceFolder, includeAllComponentFiles, out totalFileSize);
		}

		/// <summary>
		/// Checks if the device components can be updated.
		/// </summary>
		public UpdateReturnState CanUpdate(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, UpdateParameters updateParameters, List<NameValuePair> versionList = null)
		{
			// The result starts as Success and is only ever downgraded. Any exception below,
			// including one from parsing shell output, turns into ErrorCommunicationFailed.
			UpdateReturnState returnValue = UpdateReturnState.Success;
			// Don't reset because multi phase processes arn't worded correctly
			localUpdaterProcess = localUpdaterProcess;
			try
			{
				string rootMountDevice;

				// Read the update options and prepare the group lockers
				updateAllSelectedComponents = (updateParameters & UpdateParameters.UpdateAllSelectedComponents) == UpdateParameters.UpdateAllSelectedComponents;
				// A rebrand forces PINS and HOSTNAME components into the list even when their
				// versions match.
				ModifyParFileRebrand = (updateParameters & UpdateParameters.ForceParFileUpdate) == UpdateParameters.ForceParFileUpdate;
				BackupDuringDetection = (updateParameters & UpdateParameters.BackupDuringDetection) == UpdateParameters.BackupDuringDetection;
				// Fresh group locks on every call: each distinct Group in the package gets one.
				// Any PINS component marks the parameter file for modification.
				itemLockList = new List<ItemLock>();
				foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
				{
					AddItemLockToList(component.Group);
					if (component.Name.ToUpper().Contains("PINS"))
					{
						ModifyParFile = true;
					}
				}

				// A cached verdict skips all device queries; on that path the component list in
				// fileContents is not trimmed again.
				if (CanUpdateResultCached)
				{
					returnValue = cachedCanUpdateResult;
				}
				else
				{
					string[] currentVersions;

					// Progress and the displayed version are reset before a full detection pass;
					// Version is overwritten only when a Primary component is seen.
					percentage = 0;
					Version = GetResource("Unknown");

					// With automatic revision detection, a FWUPDATER_IMAGE component in the
					// complete package turns on the SV2 progress display handling.
					if (DefaultHardwareRevision == -1)
					{
						foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.CompleteFirmwareComponentList)
						{
							if (component.Name == "FWUPDATER_IMAGE")
							{
								sv2DisplayProgress = true;
								break;
							}
						}
					}

					// The hardware revision comes from, in order: the HardwareVersion persistent
					// entry; the hardwareversion file on the device; the package maximum when that
					// file is unreadable or not numeric; or DefaultHardwareRevision when set. A
					// freshly determined value is committed to persistent info. The legacy
					// subclass skips the file and keeps whatever revision ProductInformation
					// already holds.
					if (versionList == null)
					{
						string value = DevicePersistentInfo.GetValueFromCombinedPersistentInfo(HardwareVersion);
						if (string.IsNullOrWhiteSpace(value))
						{
							if (DefaultHardwareRevision == -1)
							{
								if (!(this is MatroxGarvevikLegacyFirmware))
								{
									List<string> response;
									// RunCommand output ends with the exit status line, so a
									// successful cat yields the revision in the first line and 0
									// in the last.
									RunCommand("cat " + HardwareVersionFile + " ; echo $?", out response);
									int hardwareVersion = -1;
									if (response[response.Count - 1] == "0" && int.TryParse(response[0], out hardwareVersion))
									{
										ProductInformation.HardwareRevision = hardwareVersion;
									}
									if (hardwareVersion == -1)
									{
										ProductInformation.HardwareRevision = fileContents.MaximumHardwareVersion;
									}
								}
							}
							else
							{
								ProductInformation.HardwareRevision = DefaultHardwareRevision;
							}
							DevicePersistentInfo.ComponentListChanged = true;
							DevicePersistentInfo.CommitChangesToFile(fileContents.DevicePath);
						}
						else
						{
							ProductInformation.HardwareRevision = Convert.ToInt32(value);
						}
					}
					else
					{
						// An offline version list names the revision as Hardware Version,
						// HardwareVersion or HWREV. The first such entry ends the search, and a
						// non-numeric value leaves the revision unchanged.
						foreach (NameValuePair pair in versionList)
						{
							if (pair.Name == "Hardware Version" || pair.Name == HardwareVersion || pair.Name == "HWREV")
							{
								int bfidHardwareRevision = 0;
								if (!int.TryParse(pair.Value, out bfidHardwareRevision))
								{
									break;
								}
								ProductInformation.HardwareRevision = bfidHardwareRevision;
								break;
							}
						}
					}

					// A revision outside the package's inclusive minimum to maximum range stops
					// here; the message goes out with -200 in place of a percentage.
					if (ProductInformation.HardwareRevision > fileContents.MaximumHardwareVersion || ProductInformation.HardwareRevision < fileContents.MinimumHardwareVersion)
					{
						ProgressReport(-200, GetResource("ErrorUnsupported") + GetResource("ErrorUpdateCannotProceed"), false);
						returnValue = UpdateReturnState.DeviceCannotBeUpdated;
					}
					else
					{
						string newVersion = string.Empty;
						if (versionList == null)
						{
							List<string> response;
							// When the device boots from the second MMC device, the package device
							// path is switched from mmcblk0 to mmcblk1, so all later partition
							// paths address the disk actually in use.
							rootMountDevice = GetRootMountDevice();
							if (rootMountDevice.Contains("mmcblk1"))
							{
								fileContents.DevicePath = fileContents.DevicePath.Replace("mmcblk0", "mmcblk1");
							}
							// A cl file holds the remaining component names that SetNextBoot wrote
							// before a reboot. When it exists, the list is rebuilt from those
							// names instead of querying versions.
							RunCommand("ls /rw/firmware/cl >& /dev/null ; echo $?", out response);
							if (response[response.Count - 1] == "0")
							{
								List<MatroxSv2FirmwareComponents.FirmwareComponent> firmwareComponentList = new List<MatroxSv2FirmwareComponents.FirmwareComponent>();
								RunCommand("cat /rw/firmware/cl", out response);
								// The trailing 0 is the exit status added by RunCommand, not a
								// component name. Names found directly are kept in file order and
								// get their children checked. A name that is not itself a package
								// component is searched as a descendant of some component, whose
								// children are then expanded just far enough to reach it.
								foreach (string componenetName in response)
								{
									if (componenetName != "0")
									{
										bool componentFound = false;
										foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
										{
											if (componenetName == component.Name)
											{
												componentFound = true;
												firmwareComponentList.Add(component);
												CheckForComponentChildren(firmwareComponentList, fileContents.DevicePath, firmwareComponentList.Count - 1, rootMountDevice, true);
												break;
											}
										}
										if (!componentFound)
										{
											bool componentPresent = false;
											foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in firmwareComponentList)
											{
												if (component.Name == componenetName)
												{
													componentPresent = true;
													break;
												}
											}
											if (!componentPresent)
											{
												foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
												{
													// The parent is appended only for the duration of
													// the child search and removed again, so only the
													// child matching the saved name stays in the list;
													// ChildrenFound is cleared first so the search is
													// not skipped.
													if (MatroxSv2FirmwareComponents.ComponentContainsChildRecursive(component, componenetName))
													{
														component.ChildrenFound = false;
														int indexOfParent = -1;
														if (firmwareComponentList.Contains(component))
														{
															indexOfParent = firmwareComponentList.IndexOf(component);
														}
														if (indexOfParent == -1)
														{
															firmwareComponentList.Add(component);
															CheckForComponentChildren(firmwareComponentList, fileContents.DevicePath, firmwareComponentList.Count - 1, rootMountDevice, true, componenetName);
															firmwareComponentList.Remove(component);
														}
														else
														{
															CheckForComponentChildren(firmwareComponentList, fileContents.DevicePath, indexOfParent, rootMountDevice, true, componenetName);
														}
													}
												}
											}
										}
									}
								}
								fileContents.FirmwareComponentList = firmwareComponentList;
								returnValue = UpdateReturnState.Success;
							}
							else if (CanCreateTempFolders())
							{
								// With no device path there is no disk to probe, so the path check
								// passes; otherwise ls must succeed on the path.
								bool componentPathExist = false;
								if (string.IsNullOrWhiteSpace(fileContents.DevicePath))
								{
									componentPathExist = true;
								}
								else
								{
									RunCommand("ls " + fileContents.DevicePath + " ; echo $?", out response);
									componentPathExist = response[response.Count - 1] == "0";
								}

								if (componentPathExist)
								{
									// An empty package list needs nothing, and this is checked
									// before any device query.
									if (fileContents.FirmwareComponentList.Count == 0)
									{
										returnValue = UpdateReturnState.UpdateNotRequired;
									}
									else
									{
										List<MatroxSv2FirmwareComponents.FirmwareComponent> firmwareComponentList = new List<MatroxSv2FirmwareComponents.FirmwareComponent>();

										// Backup detection also writes the output of ifconfig,
										// lspci and minfo.sh to the progress log, one -1 message
										// per line.
										if (BackupDuringDetection)
										{
											ProgressReport(-1, "ifconfig:", false);
											RunCommand("ifconfig", out response);
											foreach (string s in response)
											{
												ProgressReport(-1, s, false);
											}
											ProgressReport(-1, "lspci:", false);
											RunCommand("lspci", out response);
											foreach (string s in response)
											{
												ProgressReport(-1, s, false);
											}
											ProgressReport(-1, "minfo.sh:", false);
											RunCommand("/usr/local/bin/minfo.sh", out response);
											foreach (string s in response)
											{
												ProgressReport(-1, s, false);
											}
										}
										if (addressList == null)
										{
											addressList = new List<string>();
											// Collected only on the first detection; the loop
											// stops before the last response line, which is the
											// pipeline's exit status.
											RunCommand("ifconfig | grep 'inet addr:' | grep 'Bcast:' | cut -f2 -d':' | cut -f1 -d' ' ; echo $?", out response);
											if (response.Count > 1)
											{
												for (int i = 0; i < response.Count - 1; i++)
												{
													addressList.Add(response[i].Trim());
												}
											}
										}
										{
											int weight;
											int maxThreads = fileContents.FirmwareComponentList.Count;
											// Versions are stored by list position. The array has
											// 100 slots, which also bounds the list length after
											// CheckForComponentChildren inserts children.
											currentVersions = new string[100];

											// The legacy subclass queries versions inline.
											// Otherwise each query runs on its own thread polled
											// every millisecond, so queries still run one after
											// another, but a stalled one can be abandoned: setting
											// DetectionAborted aborts the thread, clears the flag
											// and ends detection with ErrorCommunicationFailed.
											if (this is MatroxGarvevikLegacyFirmware)
											{
												for (int i = 0; i < fileContents.FirmwareComponentList.Count; i++)
												{
													GetComponentVersion(fileContents.FirmwareComponentList[i], fileContents.DevicePath, rootMountDevice, out currentVersions[i], true);
												}
											}
											else
											{
												for (int i = 0; i < fileContents.FirmwareComponentList.Count; i++)
												{
													if (!string.IsNullOrWhiteSpace(fileContents.FirmwareComponentList[i].Name))
													{
														int indexCopy = i;

														System.Threading.Thread thread = new System.Threading.Thread(() => { GetComponentVersion(fileContents.FirmwareComponentList[indexCopy], fileContents.DevicePath, rootMountDevice, out currentVersions[indexCopy]); });
														thread.Start();
														while (thread.IsAlive)
														{
															System.Threading.Thread.Sleep(1);
															if (DetectionAborted)
															{
																thread.Abort();
																break;
															}
														}
														if (DetectionAborted)
														{
															DetectionAborted = false;
															return UpdateReturnState.ErrorCommunicationFailed;
														}
													}
												}
											}

											// Each component's share of the detection progress:
											// with 7 components each report adds 100 / 7 = 14
											// points. The count is never zero here, because an
											// empty list already returned UpdateNotRequired.
											weight = 100 / maxThreads;
											for (int i = 0; i < fileContents.FirmwareComponentList.Count; i++)
											{
												if (!string.IsNullOrWhiteSpace(fileContents.FirmwareComponentList[i].Name))
												{
													MatroxSv2FirmwareComponents.FirmwareComponent component = fileContents.FirmwareComponentList[i];

													// Components not targeted at this product are
													// skipped entirely and drop out of the update list.
													if (MatroxSv2FirmwareComponents.IsComponentTargetedMatch(component, ProductInformation))
													{
														string version = currentVersions[i];
														bool versionMatch = MatroxSv2FirmwareComponents.ComponentVersionMatch(component, version);
														// An implausible version is replaced with the
														// Unknown text before it is cached.
														// UnknownVersionDetected is cleared only when the
														// reported version was valid and matched.
														if (ValidateVersionString(ref version, component))
														{
															component.UnknownVersionDetected &= !versionMatch;
														}
														// The cache write skips its lock because detection
														// runs on one thread at a time.
														UpdateComponentVersionCacheFile(component, version, true);

														// The Primary component supplies both the displayed
														// current version and the new version shown in the
														// summary message.
														if (component.ComponentImportance == MatroxSv2FirmwareComponents.Importance.Primary)
														{
															newVersion = component.VersionList[0];
															Version = version;
														}

														if (!firmwareComponentList.Contains(component))
														{
															bool addToFirmwareComponentList = true;
															// Production updates never select HMC, PINS or FPGA
															// components, although their versions are still read
															// and their children still detected.
															if ((updateParameters & UpdateParameters.ProductionUpdate) == UpdateParameters.ProductionUpdate)
															{
																addToFirmwareComponentList = !(component.Name == "HMC") && !component.Name.ToUpper().Contains("PINS") && !component.Name.Contains("FPGA");
															}
															if (addToFirmwareComponentList)
															{
																// A version is quoted only when the component has a
																// real version string longer than two characters, is
																// compared for equality, and is not a partition.
																bool willReportVersion = component.RequiresUpdateCondition != MatroxSv2FirmwareComponents.UpdateToCondition.DoesNotEqual && component.VersionList[0].Length > 2 && !(component is MatroxSv2FirmwareComponents.PartitionInformation);
																// A component is selected when all selected
																// components are forced (partitions excepted), when
																// its version differs, or when a rebrand forces PINS
																// or HOSTNAME components. A selected component pulls
																// in its RequiredAfter and RequiredBefore components
																// through IncludeRequiredComponents.
																if ((updateAllSelectedComponents && !(component is MatroxSv2FirmwareComponents.PartitionInformation)) || !versionMatch || (((component.Name.ToUpper().Contains("PINS") || component.Name.ToUpper().Contains("HOSTNAME")) && ModifyParFileRebrand)))
																{
																	if (willReportVersion)
																	{
																		ProgressReport(weight, GetResource("ComponentRequiresUpdateVersion").Replace("%name%", component.FriendlyName).Replace("%version%", version), false);
																	}
																	else
																	{
																		ProgressReport(weight, GetResource("ComponentRequiresUpdate").Replace("%name%", component.FriendlyName), false);
																	}

																	firmwareComponentList.Add(component);

																	IncludeRequiredComponents(component, ref firmwareComponentList, fileContents.FirmwareComponentList, fileContents.DevicePath, rootMountDevice);
																}
																else
																{
																	if (willReportVersion)
																	{
																		ProgressReport(weight, GetResource("ComponentDoesNotRequireUpdateVersion").Replace("%name%", component.FriendlyName).Replace("%version%", version), false);
																	}
																	else
																	{
																		ProgressReport(weight, GetResource("ComponentDoesNotRequireUpdate").Replace("%name%", component.FriendlyName), false);
																	}

																	// Records where a skipped component would have gone,
																	// so IncludeRequiredComponents can insert it at that
																	// position if a selected component later requires it
																	// first.
																	component.RequiredBeforeIndex = firmwareComponentList.Count;
																}
															}
														}

														// Child components are enumerated only when the
														// parent is current, or when the parent declares its
														// children detectable while outdated. Otherwise each
														// child prototype is reported as delayed;
														// UpdateComponentsThread detects those children
														// after the parent's update.
														if (versionMatch || component.CanDetectChildrenWhenOutdated)
														{
															CheckForComponentChildren(fileContents.FirmwareComponentList, fileContents.DevicePath, i, rootMountDevice, ref currentVersions, false);
														}
														else
														{
															foreach (MatroxSv2FirmwareComponents.FirmwareComponent child in component.ChildPrototypeList)
															{
																ProgressReport(weight, GetResource("DelayedDetection").Replace("%name%", component.FriendlyName).Replace("%child%", child.FriendlyName), false);
															}
														}
													}
												}
											}
											// Versions gathered during detection are persisted,
											// then the package list is replaced with only the
											// selected components, in selection order.
											DevicePersistentInfo.CommitChangesToFile(fileContents.DevicePath);
											fileContents.FirmwareComponentList = firmwareComponentList;
										}
									}
								}
								else
								{
									ProgressReport(-200, GetResource("ErrorCannotAccessFlashDevice") + GetResource("ErrorUpdateCannotProceed"), false);
									returnValue = UpdateReturnState.DeviceCannotBeUpdated;
								}

								// Selecting nothing from a non-empty package also means no update
								// is required.
								if (returnValue == UpdateReturnState.Success && fileContents.FirmwareComponentList.Count == 0)
								{
									returnValue = UpdateReturnState.UpdateNotRequired;
								}
							}
							else
							{
								ProgressReport(-200, GetResource("ErrorCannotAccessTmpFolder") + GetResource("ErrorUpdateCannotProceed"), false);
								returnValue = UpdateReturnState.DeviceCannotBeUpdated;
							}

							// On the device itself, a needed update detected from a root device
							// that does not end in 3 must restart first.
							if (returnValue == UpdateReturnState.Success && localUpdaterProcess && !rootMountDevice.EndsWith("3"))
							{
								returnValue = UpdateReturnState.RequiresRestartToContinue;
							}
						}
						else
						{
							// Offline comparison against a supplied version list. An update is
							// required when all components are forced or when any non-optional
							// component differs; optional differences are listed but do not by
							// themselves require an update.
							bool updateRequired = updateAllSelectedComponents;
							string unknownVersion = GetResource("Unknown");
							List<MatroxSv2FirmwareComponents.FirmwareComponent> firmwareComponentList = new List<MatroxSv2FirmwareComponents.FirmwareComponent>();
							foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
							{
								if (MatroxSv2FirmwareComponents.IsComponentTargetedMatch(component, ProductInformation))
								{
									bool willReportVersion = component.RequiresUpdateCondition != MatroxSv2FirmwareComponents.UpdateToCondition.DoesNotEqual && component.VersionList[0].Length > 2 && !(component is MatroxSv2FirmwareComponents.PartitionInformation);
									string version = unknownVersion;
									foreach (NameValuePair pair in versionList)
									{
										// Names compare case-insensitively. The last matching
										// entry whose value is not the Unknown text wins; with
										// none, the version stays Unknown.
										if (pair.Name.ToUpper() == component.Name.ToUpper() && pair.Value != unknownVersion)
										{
											version = pair.Value;
										}
									}

									if (component.ComponentImportance == MatroxSv2FirmwareComponents.Importance.Primary)
									{
										newVersion = component.VersionList[0];
										Version = version;
									}

									if (!firmwareComponentList.Contains(component))
									{
										// Mirrors the detection rule: the component is skipped
										// when it is not forced (or is a partition), its version
										// matches, and no rebrand forces PINS or HOSTNAME.
										if ((!updateAllSelectedComponents || (component is MatroxSv2FirmwareComponents.PartitionInformation)) && MatroxSv2FirmwareComponents.ComponentVersionMatch(component, version) && !((component.Name.ToUpper().Contains("PINS") || component.Name.ToUpper().Contains("HOSTNAME")) && ModifyParFileRebrand))
										{
											if (willReportVersion)
											{
												ProgressReport(-1, GetResource("ComponentDoesNotRequireUpdateVersion").Replace("%name%", component.FriendlyName).Replace("%version%", version), false);
											}
											else
											{
												ProgressReport(-1, GetResource("ComponentDoesNotRequireUpdate").Replace("%name%", component.FriendlyName), false);
											}
											continue;
										}
										else if (component.ComponentImportance != MatroxSv2FirmwareComponents.Importance.Optional)
										{
											updateRequired = true;
										}

										if (willReportVersion)
										{
											ProgressReport(-1, GetResource("ComponentRequiresUpdateVersion").Replace("%name%", component.FriendlyName).Replace("%version%", version), false);
										}
										else
										{
											ProgressReport(-1, GetResource("ComponentRequiresUpdate").Replace("%name%", component.FriendlyName), false);
										}

										firmwareComponentList.Add(component);

										IncludeRequiredComponents(component, ref firmwareComponentList, fileContents.FirmwareComponentList, fileContents.DevicePath, null);
									}
								}
							}

							// The package's OEM suffix is appended to the new version and the
							// list's OEM suffix to the current one, so both summary versions carry
							// their suffix.
							foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.CompleteFirmwareComponentList)
							{
								if (component.Name == OEM_VERSION_SUFFIX)
								{
									if (!string.IsNullOrWhiteSpace(component.VersionList[0]))
									{
										newVersion += component.VersionList[0];
									}
									break;
								}
							}

							foreach (NameValuePair pair in versionList)
							{
								if (pair.Name.ToUpper() == OEM_VERSION_SUFFIX)
								{
									if (pair.Value != unknownVersion)
									{
										Version += pair.Value;
									}

									break;
								}
							}

							fileContents.FirmwareComponentList = firmwareComponentList;
							if (!updateRequired)
							{
								returnValue = UpdateReturnState.UpdateNotRequired;
							}
						}

						if (returnValue == UpdateReturnState.Success)
						{
							if (!string.IsNullOrWhiteSpace(newVersion))
							{
								ProgressReport(-1, GetResource("FirmwareVersionUpdate").Replace("%current%", Version).Replace("%new%", newVersion), false);
							}
						}
						else
						{
							ProgressReport(-1, GetResource("FirmwareVersionNoUpdate").Replace("%current%", Version), false);
						}
					}

					// Failure verdicts are cached too, so later calls repeat the same answer
					// without querying the device until CanUpdateResultCached is cleared.
					CanUpdateResultCached = true;
					cachedCanUpdateResult = returnValue;

					if (returnValue == UpdateReturnState.Success)
					{
						ProgressReport(100, GetResource("UpdateRequired"), false);
					}
				}

				// Every partition this pass mounted is dismounted before returning;
				// DismountPartition never unmounts /.
				if (UpdaterMounts.Count > 0)
				{
					foreach (string partitionDevice in UpdaterMounts)
					{
						DismountPartition(partitionDevice, 99999999);
					}
				}
				UpdaterMounts.Clear();
			}
			catch (Exception)
			{
				returnValue = UpdateReturnState.ErrorCommunicationFailed;
			}

			return returnValue;
		}

		/// <summary>
		/// Check for children components and if preexisting data is setup to detect them in a shortcut method
		/// </summary>
		/// <param name="firmwareComponentList">Full list of firmware components in case required components need to be added</param>
		/// <param name="componentIndex">Index of the firmware component for which to add child prototypes</param>
		/// <param name="rootMountDevice">Current device being booted to; the root device (partition 2 or 3)</param>
		/// <param name="onlyAddIfUpdateRequired">True to only add a child if required due to version differences</param>
		public void CheckForComponentChildren(List<MatroxSv2FirmwareComponents.FirmwareComponent> firmwareComponentList, string devicePath, int componentIndex, string rootMountDevice, bool onlyAddIfUpdateRequired, string requiredComponent = null)
		{
			// Scratch version array for callers that do not need the child versions; it has 100
			// slots indexed by list position, like the detection array.
			string[] currentVersions = new string[100];
			CheckForComponentChildren(firmwareComponentList, devicePath, componentIndex, rootMountDevice, ref currentVersions, onlyAddIfUpdateRequired, requiredComponent);
		}

		/// <summary>
		/// Check for children components and if preexisting data is setup to detect them.
		/// </summary>
		/// <param name="firmwareComponentList">Full list of firmware components in case required components need to be added</param>
		/// <param name="componentIndex">Index of the firmware component for which to add child prototypes</param>
		/// <param name="rootMountDevice">Current device being booted to; the root device (partition 2 or 3)</param>
		/// <param name="onlyAddIfUpdateRequired">True to only add a child if required due to version differences</param>
		public void CheckForComponentChildren(List<MatroxSv2FirmwareComponents.FirmwareComponent> firmwareComponentList, string devicePath, int componentIndex, string rootMountDevice, ref string[] currentVersions, bool onlyAddIfUpdateRequired = false, string requiredComponent = null)
		{
			// The search runs once per component: ChildrenFound is set when the index list command
			// succeeds, and CanUpdate clears it when it needs a fresh search.
			MatroxSv2FirmwareComponents.FirmwareComponent component = firmwareComponentList[componentIndex];
			if (component.ChildPrototypeList.Count > 0 && !component.ChildrenFound)
			{
				List<string> response;
				List<MatroxSv2FirmwareComponents.FirmwareComponent> newComponentsToAdd = new List<MatroxSv2FirmwareComponents.FirmwareComponent>();
				foreach (MatroxSv2FirmwareComponents.FirmwareComponent itemPrototype in component.ChildPrototypeList)
				{
					if (MatroxSv2FirmwareComponents.IsComponentTargetedMatch(component, ProductInformation))
					{
						// The prototype's command prints one instance identifier per line for this
						// parent. %parentindex% is the parent's own ChildIndex, so nested children
						// can be enumerated level by level.
						RunCommand(itemPrototype.PrototypeIndexListCommand.Replace("%tools%", ToolsFolder).Replace("%parentindex%", component.ChildIndex), out response);
						// At least one instance line plus a 0 status line is required. A command
						// that fails or lists nothing leaves ChildrenFound false, so a later call
						// can try again.
						if (response.Count > 1 && response[response.Count - 1] == "0")
						{
							component.ChildrenFound = true;
							for (int i = 0; i < response.Count - 1; i++)
							{
								string instance = response[i].Trim();
								if (!string.IsNullOrWhiteSpace(instance))
								{
									// Each instance becomes an independent copy of the prototype.
									// With AppendIndex, instance 2 of prototype X is named X-2;
									// with AppendParentName and a parent index of 1 as well, the
									// name becomes X-2-1, and the friendly name gains the matching
									// suffixes.
									MatroxSv2FirmwareComponents.FirmwareComponent newItem = MatroxSv2FirmwareComponents.FirmwareComponent.Copy(itemPrototype);
									if (newItem.AppendIndex)
									{
										newItem.FriendlyName += " " + instance;
										newItem.Name += "-" + instance;
									}
									if (newItem.AppendParentName)
									{
										newItem.FriendlyName += " (" + component.ChildIndex + ")";
										newItem.Name += "-" + component.ChildIndex;
									}
									newItem.ChildIndex = instance;
									newItem.UpdateFileName = newItem.UpdateFileName.Replace("%index%", instance);
									// The copy has its index command cleared, and its version and
									// script commands are filled with this instance and the parent
									// index, so it can be queried and run like any static
									// component.
									newItem.PrototypeIndexListCommand = string.Empty;
									if (newItem is MatroxSv2FirmwareComponents.FileSystemComponent)
									{
										MatroxSv2FirmwareComponents.FileSystemComponent fileSystemComponent = (MatroxSv2FirmwareComponents.FileSystemComponent)newItem;
										fileSystemComponent.VersionCommand = fileSystemComponent.VersionCommand.Replace("%index%", instance).Replace("%parentindex%", component.ChildIndex).Replace("%source%", SourceFolder);
										if (newItem is MatroxSv2FirmwareComponents.ScriptComponent)
										{
											MatroxSv2FirmwareComponents.ScriptComponent scriptComponent = (MatroxSv2FirmwareComponents.ScriptComponent)newItem;
											scriptComponent.Command = scriptComponent.Command.Replace("%index%", instance).Replace("%parentindex%", component.ChildIndex);
										}
									}
									// The version lands in the first free slot past the end of the
									// list, then is moved into place if the child is inserted.
									GetComponentVersion(newItem, devicePath, rootMountDevice, out currentVersions[firmwareComponentList.Count]);
									bool add = true;
									// When only needed children are wanted, a child is kept if its
									// version differs or all components are forced. When a
									// required name is given, only the child with exactly that
									// name is kept.
									if (onlyAddIfUpdateRequired)
									{
										if (string.IsNullOrEmpty(requiredComponent))
										{
											add = !MatroxSv2FirmwareComponents.ComponentVersionMatch(newItem, currentVersions[firmwareComponentList.Count]) || updateAllSelectedComponents;
										}
										else
										{
											add = newItem.Name == requiredComponent;
										}
									}
									if (add)
									{
										newComponentsToAdd.Add(newItem);

										// Maintain correct order of versions alongside components
										string priorVersion = currentVersions[firmwareComponentList.Count];
										// Worked example: the parent is at index 2 in a 5-item
										// list. The first kept child's version sits in slot 5;
										// slots 4 and 3 shift up to 5 and 4, the child's version
										// goes into slot 3, and the child is inserted at index 3.
										// A second child would go to index 4, so children keep
										// their discovery order right after the parent.
										for (int i2 = firmwareComponentList.Count; i2 > componentIndex + newComponentsToAdd.Count; i2--)
										{
											currentVersions[i2] = currentVersions[i2 - 1];
										}
										currentVersions[componentIndex + newComponentsToAdd.Count] = priorVersion;

										firmwareComponentList.Insert(componentIndex + newComponentsToAdd.Count, newItem);
									}
									else if (!string.IsNullOrWhiteSpace(requiredComponent) && MatroxSv2FirmwareComponents.ComponentContainsChildRecursive(newItem, requiredComponent))
									{
										// Special case of a child of a child in the required component's parent path for which an update is not required, continue copying
										add = true;
										// The path is followed further only while no list entry
										// has a name contained in the required name. The
										// intermediate child is appended, searched and removed
										// again, so only the required descendant remains.
										foreach (var test in firmwareComponentList)
										{
											if (requiredComponent.Contains(test.Name))
											{
												add = false;
												break;
											}
										}
										if (add && !newItem.ChildrenFound && newItem.ChildPrototypeList.Count > 0)
										{
											firmwareComponentList.Add(newItem);
											CheckForComponentChildren(firmwareComponentList, devicePath, firmwareComponentList.Count - 1, rootMountDevice, onlyAddIfUpdateRequired, requiredComponent);
											firmwareComponentList.Remove(newItem);
										}
									}
								}
							}
						}
					}
					else
					{
						component.ChildrenFound = true;
					}
				}

				// Adjust progress weighting to include children which are required
				if (newComponentsToAdd.Count > 0)
				{
					// Children share the parent's progress weight: with Percentage 30 and two
					// added children, each of the three gets 30 / 3 = 10, and integer division
					// drops any remainder.
					int weight = component.Percentage / (newComponentsToAdd.Count + 1);
					component.Percentage = weight;
					foreach (MatroxSv2FirmwareComponents.FirmwareComponent newItem in newComponentsToAdd)
					{
						newItem.Percentage = weight;
					}
				}
			}
		}

		/// <summary>
		/// Retrieves the firmware component's current version.
		/// </summary>
		/// <param name="firmwareComponent">Component for which to get the firmware component's current version number.</param>
		/// <returns>A version number, of null in case of failure.</returns>
		public void GetComponentVersion(MatroxSv2FirmwareComponents.FirmwareComponent firmwareComponent, string devicePath, string rootMountDevice, out string currentVersion, bool checkSize = true)
		{
			// Null means unknown; callers compare the result with ComponentVersionMatch or replace
			// it through ValidateVersionString.
			currentVersion = null;

			// The component group's write lock is held for the whole query, so two components of
			// the same group are never queried at once; a blank or unregistered group takes no
			// lock.
			LockItem(firmwareComponent.Group, true);

			// Each pass that yields a blank version waits one second and retries, five passes in
			// all (one for the legacy subclass); the first non-blank result ends the loop.
			int attemptsRemaining = this is MatroxGarvevikLegacyFirmware ? 1 : 5;
			while (attemptsRemaining > 0)
			{
				// For the legacy subclass, EDID is compared in full. The package EDID, with the
				// device serial number written in, is compared with the device's EDID, giving 1
				// when they are equal and 0 when they differ or the read fails.
				if (firmwareComponent.Name.Contains("EDID") && this is MatroxGarvevikLegacyFirmware)
				{
					MatroxGarvevikLegacyFirmware legacy = (MatroxGarvevikLegacyFirmware)this;
					Edid sourceEdid = new Edid(legacy.LocalSourceFolder + firmwareComponent.UpdateFileName, 2, true, true);
					sourceEdid.UpdateEdidSerialNumber(ProductInformation.SerialNumber);
					try
					{
						Edid deviceEdid = new Edid(legacy.GetEdid(), 2, true, true);
						if (sourceEdid.Equals(deviceEdid))
						{
							currentVersion = "1";
						}
						else
						{
							currentVersion = "0";
						}
					}
					catch
					{
						currentVersion = "0";
					}
				}
				else if (firmwareComponent is MatroxSv2FirmwareComponents.FileSystemComponent || firmwareComponent is MatroxSv2FirmwareComponents.FileSystemImageComponent || firmwareComponent is MatroxSv2FirmwareComponents.ScriptComponent || firmwareComponent is MatroxSv2FirmwareComponents.ServiceComponent)
				{
					List<string> response;
					string mountFolder = null;
					if (firmwareComponent is MatroxSv2FirmwareComponents.FileSystemComponent || firmwareComponent is MatroxSv2FirmwareComponents.FileSystemImageComponent || firmwareComponent is MatroxSv2FirmwareComponents.ScriptComponent)
					{
						// Script and image components are cast to FileSystemComponent to read
						// their preferred mount folder, which relies on both types deriving from
						// it.
						mountFolder = ((MatroxSv2FirmwareComponents.FileSystemComponent)firmwareComponent).MountFolder;
					}

					string mountPoint = string.Empty;
					if (!string.IsNullOrWhiteSpace(firmwareComponent.Path))
					{
						// A component on the booted partition is reached through /. Any other
						// partition is mounted read-only with a single attempt, and an empty mount
						// point means the mount failed.
						if (rootMountDevice == devicePath + firmwareComponent.Path)
						{
							mountPoint = "/";
						}
						else
						{
							mountPoint = MountPartition(devicePath + firmwareComponent.Path, false, 1, mountFolder);
						}
					}

					if (firmwareComponent is MatroxSv2FirmwareComponents.ServiceComponent)
					{
						// Service state is read only from the running system: systemctl's Loaded
						// line gives mask, disable or enable. All listed services must agree,
						// otherwise the result is unknown. For any other partition, the stored
						// persistent value is used instead.
						if (mountPoint == "/")
						{
							MatroxSv2FirmwareComponents.ServiceComponent serviceComponent = (MatroxSv2FirmwareComponents.ServiceComponent)firmwareComponent;
							string discoveredStatus = null;
							List<string> runTextResponses;
							foreach (string serviceName in serviceComponent.ServiceNameList)
							{
								RunCommand("systemctl status " + serviceName, out runTextResponses);
								foreach (string runTextResponse in runTextResponses)
								{
									if (runTextResponse.Contains("Loaded:"))
									{
										if (runTextResponse.Contains("masked (/dev/null)"))
										{
											discoveredStatus = "mask";
											break;
										}
										if (runTextResponse.Contains("disabled; "))
										{
											discoveredStatus = "disable";
											break;
										}

										discoveredStatus = "enable";
										break;
									}
								}
								if (string.IsNullOrWhiteSpace(currentVersion))
								{
									currentVersion = discoveredStatus;
								}
								else if (currentVersion != discoveredStatus)
								{
									currentVersion = "unknown";
								}
							}
						}
						else
						{
							string value = DevicePersistentInfo.GetValueFromCombinedPersistentInfo(firmwareComponent.Name);
							if (!string.IsNullOrWhiteSpace(value))
							{
								currentVersion = value;
							}
						}
					}
					else
					{
						MatroxSv2FirmwareComponents.FileSystemComponent fileSystemComponent = (MatroxSv2FirmwareComponents.FileSystemComponent)firmwareComponent;
						// The placeholders %mount%, %source%, %tools% and %serialnumber% are
						// filled before the command runs.
						string command = ReplaceCommandVariables(fileSystemComponent.VersionCommand, mountPoint, SourceFolder);
						if (command.StartsWith("rpm") && mountPoint != "/")
						{
							// The rpm version cannot be queried on a file system that is not running; use the stored value instead
							string value = DevicePersistentInfo.GetValueFromCombinedPersistentInfo(firmwareComponent.Name);
							if (!string.IsNullOrWhiteSpace(value))
							{
								currentVersion = value;
							}
						}
						else
						{
							bool issueCommand = true;

							// Backup detection archives a file-system image, or the read-write
							// file system, once per serial number and component into
							// /tmp/firmwareupdate; an existing archive is not made again.
							if (BackupDuringDetection && !string.IsNullOrWhiteSpace(mountPoint))
							{
								if (firmwareComponent is MatroxSv2FirmwareComponents.FileSystemImageComponent || firmwareComponent.Name.ToUpper() == "READ_WRITE_FILE_SYSTEM")
								{
									// The tar.gz will be captured to somewhere external when the process aborts
									string backupTarGz = "/tmp/firmwareupdate/" + ProductInformation.SerialNumber + "-" + firmwareComponent.Name + ".tar.gz";
									RunCommand("ls " + backupTarGz + " >& /dev/null; echo $?", out response);
									// With ls output discarded, the first response line is the
									// exit status that RunCommand appended.
									if (response[0] != "0")
									{
										string exclude = string.Empty;
										// For the main file system the mounted directories are excluded from the backup
										if (mountPoint == "/")
										{
											// When backing up /, the contents of runtime mount
											// directories that exist under the mount point are
											// written to an exclusion file that tar reads through
											// -X.
											RunCommand("rm -f /tmp/exclude.txt");

											List<string> mountDirectories = new List<string>();
											mountDirectories.Add("dev");
											mountDirectories.Add("media");
											mountDirectories.Add("mnt");
											mountDirectories.Add("proc");
											mountDirectories.Add("run");
											mountDirectories.Add("rw");
											mountDirectories.Add("sys");
											mountDirectories.Add("tmp");
											foreach (string mountDirectory in mountDirectories)
											{
												RunCommand("ls " + mountPoint + "/" + mountDirectory + " >& /dev/null; echo $?", out response);
												if (response[0] == "0")
												{
													RunCommand("echo \"" + mountDirectory + "/*\" >> /tmp/exclude.txt");
													exclude = "-X /tmp/exclude.txt ";
												}
											}
										}
										// Archives from inside the mount point, so the paths
										// stored in the archive are relative.
										RunCommand("cd " + mountPoint + " ; tar " + exclude + "-zcvf " + backupTarGz + " ./ ; echo $?", out response);
									}
								}
							}

							if (firmwareComponent is MatroxSv2FirmwareComponents.FileSystemImageComponent)
							{
								MatroxSv2FirmwareComponents.FileSystemImageComponent imageComponent = (MatroxSv2FirmwareComponents.FileSystemImageComponent)firmwareComponent;
								// A file system whose used space, in du -sm megabytes, is below 90
								// percent of ExtractedSize counts as incomplete. The version
								// command is then skipped, the version stays null and the
								// component is selected. With ExtractedSize 500, anything below
								// 450 counts as incomplete. OnlyCheckFirmwareVersion or checkSize
								// false bypasses this.
								if (checkSize && imageComponent.ExtractedSize > 0 && !OnlyCheckFirmwareVersion)
								{
									if (this is MatroxGarvevikLegacyFirmware)
									{
										response = null;
										// Perform operation in a separate thread because there was an issue where the call would not timeout and return
										DateTime lastTime = System.DateTime.Now;
										// For the legacy subclass, du runs on a side thread polled
										// once a second. After 30 seconds the thread is aborted
										// and du is killed, and a null response counts as size 0.
										System.Threading.Thread thread = new System.Threading.Thread(() => { RunCommand("du -sm " + mountPoint + "/ 2> /dev/null | cut -f1 -d'/'", out response); });
										thread.Start();
										while (thread.IsAlive)
										{
											System.Threading.Thread.Sleep(1000);
											if ((int)(System.DateTime.Now - lastTime).TotalSeconds > 30)
											{
												thread.Abort();
												System.Threading.Thread.Sleep(1000);
												RunCommand("killall du");
											}
										}
									}
									else
									{
										RunCommand("du -sm " + mountPoint + "/ 2> /dev/null | cut -f1 -d'/'", out response);
									}
									long currentSize = 0;
									if (response != null && response.Count > 0)
									{
										currentSize = Convert.ToInt64(response[0].Trim());
									}
									if (currentSize < (imageComponent.ExtractedSize * 0.9))
									{
										issueCommand = false;
									}
								}

								// A rebrand leaves the standard file system's version null, so
								// that file system is always selected.
								if (ModifyParFileRebrand && imageComponent.Name == "STANDARD_FILE_SYSTEM")
								{
									// Default assumption is that file system requires update
									issueCommand = false;
								}
							}
							if (issueCommand)
							{
								RunCommand(command, out response);
								// An FPGA version command that prints nothing, or only its status
								// line, raises updateFpgaBeforePmc for PerformUpdate.
								if (response.Count == 1 || string.IsNullOrWhiteSpace(response[0]))
								{
									if (firmwareComponent.Name.Contains("FPGA"))
									{
										updateFpgaBeforePmc = true;
									}
								}
								if (response[response.Count - 1] == "0")
								{
									// Numbered EDID components report a check result rather than a
									// version: 0 from the command means the expected version is
									// present, and anything else gives Unknown.
									if (firmwareComponent.Name.Contains("EDID") && firmwareComponent.Name != "EDID_MICROCONTROLLER" && firmwareComponent.Name != "EDID")
									{
										currentVersion = response[0] == "0" ? firmwareComponent.VersionList[0] : "Unknown";
									}
									else
									{
										currentVersion = response[0];
									}
								}
								else if (!string.IsNullOrWhiteSpace(fileSystemComponent.LegacyVersionCommand))
								{
									// On failure, the legacy command, if there is one, runs with
									// %tools% filled in, and with %mount% filled in when a mount
									// point exists.
									string legacyCommand = fileSystemComponent.LegacyVersionCommand.Replace("%tools%", ToolsFolder);
									if (!string.IsNullOrWhiteSpace(mountPoint))
									{
										legacyCommand = legacyCommand.Replace("%mount%", mountPoint);
									}
									RunCommand(legacyCommand, out response);
									if (response[response.Count - 1] == "0")
									{
										currentVersion = response[0];
									}
								}
							}
						}
					}
				}
				else if (firmwareComponent is MatroxSv2FirmwareComponents.PartitionInformation)
				{
					// Partition size in sectors from GetPartitionSize; 0 when the partition does
					// not exist.
					int partitionSize = GetPartitionSize(devicePath, firmwareComponent.Path);
					// A version written as +N means at least N sectors. A larger partition reports
					// the +N string itself, so it matches; a smaller one reports its size. With
					// +1000, a 2048-sector partition reports +1000 and an 800-sector one reports
					// 800.
					if (firmwareComponent.VersionList[0].StartsWith("+"))
					{
						int recommendedMinSize = Convert.ToInt32(firmwareComponent.VersionList[0].Substring(1));
						if (partitionSize > recommendedMinSize)
						{
							currentVersion = firmwareComponent.VersionList[0];
						}
						else
						{
							currentVersion = partitionSize.ToString();
						}
					}
					else
					{
						currentVersion = partitionSize.ToString();
					}
				}
				else if (firmwareComponent is MatroxSv2FirmwareComponents.NetworkAddress)
				{
					// Network components report their current IPv4 address, which stays null when
					// the interface has no address line.
					MatroxSv2FirmwareComponents.NetworkAddress networkFirmwareComponent = (MatroxSv2FirmwareComponents.NetworkAddress)firmwareComponent;
					GetNetworkAddress(networkFirmwareComponent);
					currentVersion = networkFirmwareComponent.CurrentAddress;
				}

				if (!string.IsNullOrWhiteSpace(currentVersion))
				{
					break;
				}
				attemptsRemaining--;
				System.Threading.Thread.Sleep(1000);
			}

			// Released on every path that reaches here, including after all retries came back
			// blank.
			LockItem(firmwareComponent.Group, false);
		}

		/// <summary>
		/// Validates if the number of components at the beginning of an update requires a reboot
		/// </summary>
		/// <param name="fileContents">File contents</param>
		/// <returns>the number of updated that could be updated without rebooting</returns>
		public int ComponentRequiresRestart(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, bool localUpdaterProcess)
		{
			// Case where there is nothing to update as it should have been detected by CanUpdate
			if (fileContents.FirmwareComponentList.Count == 0)
			{
				// Returning 1 for an empty list keeps PerformUpdate from reading an empty batch as
				// a reboot request, which it signals with 0.
				return 1;
			}

			bool rebootRequired = false;

			// Aligns the device path with the disk actually booted, in either direction, so
			// comparisons with rootMountDevice hold.
			string rootMountDevice = GetRootMountDevice();
			if (rootMountDevice.Contains("mmcblk1"))
			{
				fileContents.DevicePath = fileContents.DevicePath.Replace("mmcblk0", "mmcblk1");
			}
			else
			{
				fileContents.DevicePath = fileContents.DevicePath.Replace("mmcblk1", "mmcblk0");
			}

			int index = 0;
			// Returns how many leading components can be installed in the current boot, stopping
			// at the first one that needs another boot or a reboot. For components A, B and C
			// where C needs a boot change, the result is 2.
			while (!rebootRequired && index < fileContents.FirmwareComponentList.Count)
			{
				MatroxSv2FirmwareComponents.FirmwareComponent component = fileContents.FirmwareComponentList[index];

				// A component that reboots after its update makes the next one require a reboot,
				// which ends the batch just before that next component.
				if (component.RebootAfterUpdate && index < fileContents.FirmwareComponentList.Count - 1)
				{
					fileContents.FirmwareComponentList[index + 1].RebootRequired = true;
				}

				bool bootChangeRequired = false;
				bool maintenanceBoot = false;
				// A boot change is needed in two cases. First, a component that must not run from
				// the current boot, or any file-system image, sits on the booted partition; the
				// target is then maintenance unless the component is on partition 1. Second, a
				// component that must run from the current boot, or a service or SMART component
				// with a fixed hardware revision, sits elsewhere; the target is then maintenance
				// exactly when the component is on partition 1.
				if ((component.MustUpdateWhileNotCurrentBoot || component is MatroxSv2FirmwareComponents.FileSystemImageComponent) && rootMountDevice == (fileContents.DevicePath + component.Path))
				{
					bootChangeRequired = true;
					maintenanceBoot = !component.Path.EndsWith("1");
				}
				else if ((component.MustUpdateWhileCurrentBoot || ((component is MatroxSv2FirmwareComponents.ServiceComponent || component.Name == "SMART") && DefaultHardwareRevision > -1)) && rootMountDevice != (fileContents.DevicePath + component.Path))
				{
					bootChangeRequired = true;
					maintenanceBoot = component.Path.EndsWith("1");
				}

				if (bootChangeRequired)
				{
					// A component allowed to run later is moved to the end, together with its
					// RequiredAfter components, as long as some later component cannot be
					// postponed. Index is stepped back, so the component now at this position is
					// examined next.
					bool postponeComponent = false;
					if (component.CanBePerformedLater)
					{
						for (var index2 = index + 1; index2 < fileContents.FirmwareComponentList.Count; index2++)
						{
							if (!fileContents.FirmwareComponentList[index2].CanBePerformedLater)
							{
								postponeComponent = true;
								break;
							}
						}
					}
					if (postponeComponent)
					{
						// Move this component towards the end of the list
						ProgressReport(-1, GetResource("UpdateComponentLast").Replace("%name%", component.FriendlyName), true);
						fileContents.FirmwareComponentList.RemoveAt(index);
						fileContents.FirmwareComponentList.Add(component);
						index--;

						// Move required after components further towards the end of the list as well
						foreach (string name in component.RequiredAfterList)
						{
							for (int componentIndex = 0; componentIndex < fileContents.FirmwareComponentList.Count; componentIndex++)
							{
								if (fileContents.FirmwareComponentList[componentIndex].Name == name)
								{
									MatroxSv2FirmwareComponents.FirmwareComponent componentRequiredAfter = fileContents.FirmwareComponentList[componentIndex];
									fileContents.FirmwareComponentList.RemoveAt(componentIndex);
									fileContents.FirmwareComponentList.Add(componentRequiredAfter);
									break;
								}
							}
						}
					}
					else
					{
						// When the very first component needs a boot change, the next boot is set
						// here. Later components just end the batch, so the components before them
						// install first.
						if (index == 0)
						{
							ProgressReport(-1, GetResource("MustRebootToUpdateComponent").Replace("%name%", component.FriendlyName), true);
							SetNextBoot(maintenanceBoot, localUpdaterProcess, fileContents);
						}
						rebootRequired = true;
						break;
					}
				}

				// A component flagged RebootRequired ends the batch before itself; at index 0 the
				// result is 0, and PerformUpdate restarts the device.
				if (component.RebootRequired)
				{
					if (index != 0)
					{
						break;
					}
					ProgressReport(-1, GetResource("MustRebootToUpdateComponent").Replace("%name%", component.FriendlyName), true);
					break;
				}

				index++;
			}

			return index;
		}

		/// <summary>
		/// Update the device's components.
		/// </summary>
		/// <param name="fileContents">File contents.</param>
		/// <returns>UpdateReturnState indicating the pass or fail status.</returns>
		public UpdateReturnState PerformUpdate(MatroxSv2FirmwareComponents.UpdatePackageContents fileContents, UpdateParameters updateParameters, bool localUpdaterProcess = true)
		{
			// Records whether this run is the updater on the device, which decides whether it
			// reboots the device itself and keeps restart markers on partition 2.
			this.localUpdaterProcess = localUpdaterProcess;

			string rootMountDevice = GetRootMountDevice();
			if (rootMountDevice.Contains("mmcblk1"))
			{
				fileContents.DevicePath = fileContents.DevicePath.Replace("mmcblk0", "mmcblk1");
			}

			// Check that the preparation process for the update did not reboot to the wrong boot partition
			if (rootMountDevice.EndsWith("1") && RebootRequiredForChroot())
			{
				// The device booted from partition 1 while a chroot bind mount is still present,
				// so maintenance boot is requested and the device restarted before anything else.
				SetNextBoot(true, this.localUpdaterProcess, fileContents);
				if (this.localUpdaterProcess)
				{
					SendRestartCommand();
				}
				return UpdateReturnState.RequiresRestartToContinue;
			}

			// Kept in a field because UpdateComponentsThread passes it to SetNextBoot during SMART
			// updates.
			this.fileContents = fileContents;

			bool maintenanceBootNotRequiredToPerformUpdate = false;
			// A STANDARD_PARTITION component in the package makes the amber LED call of each batch
			// pass with finished set to false.
			foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.CompleteFirmwareComponentList)
			{
				if (component.Name == "STANDARD_PARTITION")
				{
					maintenanceBootNotRequiredToPerformUpdate = true;
				}
				else if (component.ComponentImportance == MatroxSv2FirmwareComponents.Importance.Primary)
				{
					string readVersion = null;
					GetComponentVersion(component, fileContents.DevicePath, rootMountDevice, out readVersion);
					VersionEqualOrNewer(component.VersionList[0], readVersion); // Could validate matching version, but this is checked by each component when the device is rebooted in a new configuration
				}
			}

			// Get updater options
			bool rebootToContinue = false;
			ModifyParFileRebrand = (updateParameters & UpdateParameters.ForceParFileUpdate) == UpdateParameters.ForceParFileUpdate;
			ModifyParFileRebrand = (updateParameters & UpdateParameters.ForceParFileUpdate) == UpdateParameters.ForceParFileUpdate;
			ResetConfiguration = (updateParameters & UpdateParameters.ResetConfigurationSettings) == UpdateParameters.ResetConfigurationSettings;
			// Test tools mode rewrites FPGA commands later in this method.
			bool testTools = (updateParameters & UpdateParameters.TestTools) == UpdateParameters.TestTools;

			string partitionDevice2Path = null;
			// The local updater mounts partition 2 read-write; its firmware folder holds the
			// counters and lists that carry the update across reboots. Disk names starting with
			// /dev/sd number partitions without the p.
			if (localUpdaterProcess)
			{
				partitionDevice2Path = MountPartition(fileContents.DevicePath + (fileContents.DevicePath.StartsWith(@"/dev/sd") ? "2" : "p2"), true);
			}

			// Only the first call in this process sets up progress. A resumed update restores the
			// percentage from cc and the component total from ct, and the displayed start is never
			// below 20 percent.
			if (totalComponentCount == 0)
			{
				percentage = 0;

				int lastPercentage = 0;
				if (localUpdaterProcess)
				{
					if (string.IsNullOrWhiteSpace(partitionDevice2Path))
					{
						totalComponentCount = fileContents.FirmwareComponentList.Count;
					}
					else
					{
						List<string> response;
						RunCommand("cat " + partitionDevice2Path + PERCENTCOMPLETEFILE, out response);
						int value = 0;
						if (Int32.TryParse(response[0], out value))
						{
							lastPercentage = value;
						}
						RunCommand("cat " + partitionDevice2Path + "/firmware/ct", out response);
						value = 0;
						if (Int32.TryParse(response[0], out value))
						{
							totalComponentCount = value;
						}
						else
						{
							totalComponentCount = fileContents.FirmwareComponentList.Count;
						}
					}
				}
				else
				{
					totalComponentCount = fileContents.FirmwareComponentList.Count;
				}

				if (lastPercentage < 20)
				{
					lastPercentage = 20;
				}
				ProgressReport(lastPercentage, GetResource("StartingUpdateProcess"));
			}

			// Install updates
			if (fileContents.FirmwareComponentList.Count > 0)
			{
				List<string> response = null;

				bool updateTarget = false;
				if (this is MatroxGarvevikLegacyFirmware)
				{
					updateTarget = true;
				}
				else
				{
					// The update proceeds only when a PCI device line matching 0550 contains the
					// expected vendor text; the legacy subclass skips this check. Without a match,
					// the next boot is set to normal, the LED goes solid red and the update
					// aborts.
					RunCommand("lspci | grep 0550", out response);
					if (response.Count > 0 && response[0].Contains("Matrox"))
					{
						updateTarget = true;
					}
				}
				if (updateTarget)
				{
					ProgressReport(-1, GetResource("MediaProcessorDetected"));
					// Package services are stopped and started, and package commands run, only
					// when ComponentRequiresRestart reports fewer components than the list holds.
					// That call may also reorder the list and set the next boot.
					if (ComponentRequiresRestart(fileContents, this.localUpdaterProcess) < fileContents.FirmwareComponentList.Count)
					{
						// Stop automatic boot up services and commands
						RunCommand("systemctl stop refreshinfo3.service");
						if (fileContents.ServicesToStopBeforeUpdate.Count > 0)
						{
							foreach (string serviceName in fileContents.ServicesToStopBeforeUpdate)
							{
								RunCommand("systemctl stop " + serviceName);
							}
						}
						if (fileContents.ServicesToStartBeforeUpdate.Count > 0)
						{
							foreach (string serviceName in fileContents.ServicesToStartBeforeUpdate)
								RunCommand("systemctl start " + serviceName);
						}
						if (fileContents.CommandsToRunBeforeUpdate.Count > 0)
						{
							foreach (string command in fileContents.CommandsToRunBeforeUpdate)
							{
								RunCommand(command);
							}
						}
					}
					// Percentages are assigned only once; a zero Percentage on the first component
					// means none have been set yet.
					if (fileContents.FirmwareComponentList[0].Percentage == 0)
					{
						int totalWeight = 0;
						// The total weight is persisted in cw on partition 2, so components left
						// after a reboot keep the shares computed from the original full list.
						if (this.localUpdaterProcess && !string.IsNullOrWhiteSpace(partitionDevice2Path))
						{
							RunCommand("cat " + partitionDevice2Path + "/firmware/cw ; echo $?", out response);
							if (response[response.Count - 1] == "0")
							{
								int.TryParse(response[0], out totalWeight);
							}
						}
						if (totalWeight == 0)
						{
							for (int i = 0; i < fileContents.FirmwareComponentList.Count; i++)
							{
								totalWeight += fileContents.FirmwareComponentList[i].Weight;
							}
							if (this.localUpdaterProcess && !string.IsNullOrWhiteSpace(partitionDevice2Path))
							{
								RunCommand("echo \"" + totalWeight.ToString() + "\" > " + partitionDevice2Path + "/firmware/cw");
							}
						}
						for (int i = 0; i < fileContents.FirmwareComponentList.Count; i++)
						{
							// Components share 70 percent of the bar in proportion to Weight, on
							// top of the 20 percent start. Weights 10, 20 and 40 give 10, 20 and
							// 40; weights 1 and 99 give 0 and 69, and the 0 is raised to 1.
							fileContents.FirmwareComponentList[i].Percentage = (fileContents.FirmwareComponentList[i].Weight * 70) / totalWeight;
							if (fileContents.FirmwareComponentList[i].Percentage == 0)
							{
								fileContents.FirmwareComponentList[i].Percentage = 1;
							}
						}
					}
				}
				else
				{
					ProgressReport(-1, GetResource("MediaProcessorNotDetected"));
					SetNextBoot(false, false, fileContents);
					SetLedFlashState(LedColor.Red, LedBlink.Solid, true);
					return UpdateReturnState.AbortedComponentUpdateFailed;
				}
			}

			// A rebrand with no PINS component in the list, while booted from partition 1, is
			// applied directly with the parameter-file tool, and the flag is cleared so no later
			// step repeats it.
			if (ModifyParFileRebrand)
			{
				bool componentContainsPinsOrHostname = false;
				foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
				{
					if (component.Name.ToUpper().Contains("PINS"))
					{
						componentContainsPinsOrHostname = true;
						break;
					}
				}
				if (!componentContainsPinsOrHostname && rootMountDevice.EndsWith("1"))
				{
					RunCommand("/tmp/tools/MtxParFileInternal -rebrand " + ProductInformation.SubsysID);
					ModifyParFileRebrand = false;
				}
			}

			// Each pass installs one batch from the head of the list and removes the completed
			// components. The loop ends when the list is empty, a reboot is needed, or a non-local
			// run has finished a batch.
			while (fileContents.FirmwareComponentList.Count > 0)
			{
				MatroxSv2FirmwareComponents.FirmwareComponent component = fileContents.FirmwareComponentList[0];
				// A batch that asked to reboot, for instance after a failed partition table write,
				// restarts here unless the next component is another partition.
				if (rebootToContinue && !(component is MatroxSv2FirmwareComponents.PartitionInformation)) // Must update partitions in the correct order; it is not possible to copy files to partitions as they are being updated
				{
					ProgressReport(-1, GetResource("UpdateRequiresReboot"));
					SetNextBoot(true, this.localUpdaterProcess, fileContents);
					if (this.localUpdaterProcess)
					{
						SendRestartCommand();
					}
					return UpdateReturnState.RequiresRestartToContinue;
				}

				// FPGA components placed after the last power microcontroller or production
				// parameters entry are moved before it, keeping their order. For PMC, X, FPGA1,
				// FPGA2 the result is FPGA1, FPGA2, PMC, X.
				if (updateFpgaBeforePmc)
				{
					int pmcIndex = -1;
					for (var index2 = 0; index2 < fileContents.FirmwareComponentList.Count; index2++)
					{
						if (fileContents.FirmwareComponentList[index2].Name == "POWER_MICROCONTROLLER" || fileContents.FirmwareComponentList[index2].Name == PRODUCTION_PARAMETERS)
						{
							pmcIndex = index2;
						}
					}
					if (pmcIndex > -1)
					{
						bool firstMoveComplete = false;
						for (var index2 = 0; index2 < fileContents.FirmwareComponentList.Count; index2++)
						{
							if (fileContents.FirmwareComponentList[index2].Name.Contains("FPGA") && index2 > pmcIndex)
							{
								component = fileContents.FirmwareComponentList[index2];
								fileContents.FirmwareComponentList.RemoveAt(index2);
								fileContents.FirmwareComponentList.Insert(firstMoveComplete ? pmcIndex + 1 : pmcIndex, component);
								firstMoveComplete = true;
							}
						}
					}
				}

				// May reorder the list and set the next boot; 0 means the head component needs a
				// reboot first.
				var componentsRemaining = ComponentRequiresRestart(fileContents, this.localUpdaterProcess);
				if (componentsRemaining == 0)
				{
					if (this.localUpdaterProcess)
					{
						SendRestartCommand();
					}
					return UpdateReturnState.RequiresRestartToContinue;
				}

				// Check that the source files are present
				for (var index2 = 0; index2 < componentsRemaining; index2++)
				{
					// Every file of the batch must exist in SourceFolder, with names split on
					// spaces; since ls output is discarded, the first response line is its exit
					// status. One missing file aborts with a solid red LED before anything is
					// installed.
					component = fileContents.FirmwareComponentList[index2];
					if (!string.IsNullOrWhiteSpace(component.UpdateFileName))
					{
						List<string> response;
						foreach (string fileName in component.UpdateFileName.Split(' '))
						{
							RunCommand("ls " + SourceFolder + fileName + " >& /dev/null", out response);
							if (response[0] != "0")
							{
								SetLedFlashState(LedColor.Red, LedBlink.Solid, true);
								return UpdateReturnState.MissingSourceFiles;
							}
						}
					}
				}

				// Start updating
				SetLedFlashState(LedColor.Amber, LedBlink.Fast, !maintenanceBootNotRequiredToPerformUpdate);
				// The next boot is set to maintenance with an updater restart before anything
				// installs, so an interruption resumes the remaining list.
				if (this.localUpdaterProcess)
				{
					SetNextBoot(true, true, fileContents);
				}

				if (!(this is MatroxGarvevikLegacyFirmware))
				{
					int corebootIndex = -1;
					int maintenanceIndex = -1;

					bool changeResolution = false;
					string changeResolutionCommand = null;
					bool useSmallerSpi = false;

					// Per-device scratch copies of the COREBOOT flash image, used by the
					// resolution edit and by the maintenance finalize step.
					string localCorebootCopy = "/tmp/coreboot_" + ProductInformation.SerialNumber + ".rom";
					string localCorebootCopyTemp = "/tmp/temp_" + ProductInformation.SerialNumber + ".rom";

					foreach (MatroxSv2FirmwareComponents.FirmwareComponent completeComponent in fileContents.CompleteFirmwareComponentList)
					{
						if (completeComponent.Name.Contains("SPLASH"))
						{
							changeResolution = true;
							break;
						}
					}
					// The video mode is added only when the package has a SPLASH component and the
					// COREBOOT update file does not already contain the mode text; the image file
					// name picks one of two edit methods.
					if (changeResolution)
					{
						foreach (MatroxSv2FirmwareComponents.FirmwareComponent completeComponent in fileContents.CompleteFirmwareComponentList)
						{
							if (completeComponent.Name.Contains("COREBOOT"))
							{
								List<string> response = null;
								RunCommand("cat " + SourceFolder + completeComponent.UpdateFileName + " | grep 'video=1280x720-32@60' >& /dev/null ; echo $?", out response);
								if (response[0] == "0")
								{
									changeResolution = false;
								}
								else
								{
									useSmallerSpi = completeComponent.UpdateFileName.Contains("xto3");
								}
								break;
							}
						}
						if (changeResolution)
						{
							if (useSmallerSpi)
							{
								// The smaller image is rebuilt with dd: bytes up to the given
								// offset are copied, a fixed 21-byte sequence is written at that
								// offset, and the rest is copied from just past those 21 bytes of
								// the original, so the image keeps its length.
								changeResolutionCommand = "mv " + localCorebootCopy + " " + localCorebootCopyTemp + " ; dd bs=1 count=1484261 if=" + localCorebootCopyTemp + " of=" + localCorebootCopy + " ; printf \"\\x20\\x76\\x69\\x64\\x65\\x6F\\x3D\\x31\\x32\\x38\\x30\\x78\\x37\\x32\\x30\\x2D\\x33\\x32\\x40\\x36\\x30\" | dd bs=1 count=21 seek=1484261 of=" + localCorebootCopy + " ; dd bs=1 seek=1484282 skip=1484282 if=" + localCorebootCopyTemp + " of=" + localCorebootCopy;
							}
							else
							{
								// For the other image, sed replaces the padding spaces after the
								// rootfstype argument with the video argument, inside the image
								// copy.
								changeResolutionCommand = "sed -i -e 's|rootfstype=ext4                     |rootfstype=ext4 video=1280x720-32@60|g' " + localCorebootCopy;
							}
						}
					}

					for (var index2 = 0; index2 < fileContents.FirmwareComponentList.Count; index2++)
					{
						if (fileContents.FirmwareComponentList[index2].Name == "COREBOOT")
						{
							corebootIndex = index2;
						}
						else if (fileContents.FirmwareComponentList[index2].Name == "MAINTENANCE_FILE_SYSTEM")
						{
							maintenanceIndex = index2;
						}
					}
					// When the maintenance file system is in this batch, a safeguard step is
					// inserted before it and a finalize step after it. All three share the EEPROM
					// group with COREBOOT, so one thread runs them in list order.
					if (maintenanceIndex > -1 && maintenanceIndex < componentsRemaining)
					{
						if (corebootIndex > -1)
						{
							fileContents.FirmwareComponentList[corebootIndex].Group = "EEPROM";
						}

						MatroxSv2FirmwareComponents.ScriptComponent safeguardComponent = new MatroxSv2FirmwareComponents.ScriptComponent();
						safeguardComponent.Name = "MAINTENANCE_UPDATE_SAFEGUARD";
						safeguardComponent.Group = "EEPROM";
						safeguardComponent.VersionList.Add("0");
						safeguardComponent.FriendlyName = "Maintenance update safeguard";
						// Reads the flash image, rewrites the version prefix from 1. to 0. and the
						// partition 1 root reference to partition 3, then writes the image back.
						// Validation is skipped because its version command only echoes 0.
						safeguardComponent.Command = "cd /tmp/tools ; rm -f temp.rom ; ./flashrom -p internal -r ./temp.rom >& /dev/null ; sed -i -e 's|G_LOCALVERSION=\"1.|G_LOCALVERSION=\"0.|g' ./temp.rom ; sed -i -e 's|/dev/mmcblk0p1|/dev/mmcblk0p3|g' ./temp.rom ; ./flashrom -n -p internal:boardmismatch=force -w ./temp.rom";
						safeguardComponent.VersionCommand = "echo 0";
						safeguardComponent.SkipValidation = true;
						fileContents.FirmwareComponentList.Insert(maintenanceIndex, safeguardComponent);

						MatroxSv2FirmwareComponents.ScriptComponent finalizeComponent = new MatroxSv2FirmwareComponents.ScriptComponent();
						finalizeComponent.Name = "FINALIZE_MAINTENANCE_UPDATE";
						finalizeComponent.Group = "EEPROM";
						finalizeComponent.VersionList.Add("0");
						finalizeComponent.FriendlyName = "Finalize maintenance update";
						finalizeComponent.Command = "cd /tmp/tools ; rm -f " + localCorebootCopy + " ; ./flashrom -p internal -r " + localCorebootCopy + " >& /dev/null ; sed -i -e 's|G_LOCALVERSION=\"0.|G_LOCALVERSION=\"1.|g' " + localCorebootCopy + " ; sed -i -e 's|/dev/mmcblk0p3|/dev/mmcblk0p1|g' " + localCorebootCopy + " ; " + (changeResolution ? changeResolutionCommand + " ; " : string.Empty) + " ./flashrom -n -p internal:boardmismatch=force -w " + localCorebootCopy + " ; rm -f " + localCorebootCopy;
						finalizeComponent.VersionCommand = "echo 0";
						finalizeComponent.SkipValidation = true;
						// Inserted at maintenanceIndex + 2 because the safeguard now occupies
						// maintenanceIndex and the maintenance component moved one place later.
						// The finalize step reverses both substitutions, applies the resolution
						// edit when needed and writes the image back.
						fileContents.FirmwareComponentList.Insert(maintenanceIndex + 2, finalizeComponent);

						// Recounted because two components were inserted.
						componentsRemaining = ComponentRequiresRestart(fileContents, this.localUpdaterProcess);
					}
					else if (changeResolution && corebootIndex > -1 && corebootIndex < componentsRemaining)
					{
						// Apply the video resolution to the coreboot image before flashing it
						MatroxSv2FirmwareComponents.ScriptComponent corebootComponent = (MatroxSv2FirmwareComponents.ScriptComponent)fileContents.FirmwareComponentList[corebootIndex];
						// The COREBOOT script copies its image to the scratch file, edits it,
						// flashes the copy and deletes it.
						corebootComponent.Command = "cp %source%" + corebootComponent.UpdateFileName + " " + localCorebootCopy + " ; " + changeResolutionCommand + " ; %tools%flashrom -V -p internal:boardmismatch=force -w " + localCorebootCopy + " ; rm " + localCorebootCopy;
					}
				}

				// Distribute the components to update among their groups
				foreach (ItemLock itemLock in itemLockList)
				{
					// Group lists are refilled for each batch and only the first
					// componentsRemaining components are assigned; a component whose group was
					// never registered by CanUpdate lands in no list.
					itemLock.FirmwareComponentList.Clear();
				}
				List<ItemLock> threadUpdateList = new List<ItemLock>();
				for (var index2 = 0; index2 < componentsRemaining; index2++)
				{
					component = fileContents.FirmwareComponentList[index2];

					// Source parameter file modification
					if (ModifyParFileRebrand && component.Name.ToUpper().Contains("PINS"))
					{
						// For a rebrand, the serial number and subsystem ID lines of each
						// parameter file are rewritten in place. MD5 and size are cleared, so
						// UpdateComponentsThread does not fetch the file again as mismatched, and
						// the command switches to the internal variant of the parameter-file tool.
						MatroxSv2FirmwareComponents.ScriptComponent scriptComponent = (MatroxSv2FirmwareComponents.ScriptComponent)component;
						foreach (string fileName in component.UpdateFileName.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries))
						{
							RunCommand("SNLINE=$(cat " + SourceFolder + fileName + " | grep ';szSerialNumber') ; sed -i -e \"s/$SNLINE/12   16  '" + ProductInformation.SerialNumber + "'         ;szSerialNumber/\" " + SourceFolder + fileName);
							RunCommand("SIDLINE=$(cat " + SourceFolder + fileName + " | grep ':SubSystemVendorID') ; sed -i -e \"s/$SIDLINE/:SubSystemVendorID  " + ProductInformation.SubsysID + "/\" " + SourceFolder + fileName);
						}
						component.UpdateFileMD5 = string.Empty;
						component.Size = 0;
						if (!scriptComponent.Command.Contains("MtxParFileInternal"))
						{
							scriptComponent.Command = scriptComponent.Command.Replace("MtxParFile", "MtxParFileInternal -sn -force -sid ");
						}
					}

					// Source FPGA file modification
					if (testTools && component.Name.ToUpper().Contains("FPGA"))
					{
						// In test tools mode, board-forcing options are dropped or switched to the
						// SPI option, and extracted bitstream files are deleted after unpacking.
						MatroxSv2FirmwareComponents.ScriptComponent scriptComponent = (MatroxSv2FirmwareComponents.ScriptComponent)component;
						scriptComponent.Command = scriptComponent.Command.Replace("-forcemagnidp", "-forcespi");
						scriptComponent.Command = scriptComponent.Command.Replace("-forcemagni", string.Empty);
						scriptComponent.Command = scriptComponent.Command.Replace("-forcexto3", "-forcespi");
						scriptComponent.Command = scriptComponent.Command.Replace("-forcedevkit", string.Empty);
						scriptComponent.Command = scriptComponent.Command.Replace("-forcemaevex2", string.Empty);
						scriptComponent.Command = scriptComponent.Command.Replace(".tar.gz -C %source% ;", ".tar.gz -C %source% ; rm -f %source%/*.bit ;");
					}

					foreach (ItemLock itemLock in itemLockList)
					{
						if (itemLock.Name == component.Group)
						{
							if (!threadUpdateList.Contains(itemLock))
							{
								threadUpdateList.Add(itemLock);
							}
							itemLock.FirmwareComponentList.Add(component);
							break;
						}
					}
				}

				// Perform these updates using threads to cut down on the update time while performing certain component updates together
				bool[] rebootToContinueArray = new bool[threadUpdateList.Count];

				bool exclusiveUpdateQueued = false;
				bool performSeparately = false;
				// A single group runs on this thread. Several groups get one thread each, started
				// 100 ms apart, and the EXCLUSIVE group is held back until all the others finish.
				if (threadUpdateList.Count == 1)
				{
					// Single group; process its component list directly
					if (threadUpdateList[0].Name == ExclusiveComponent)
					{
						performSeparately = true;
					}
					UpdateComponentsThread(threadUpdateList[0].FirmwareComponentList, fileContents.DevicePath, rootMountDevice, out rebootToContinueArray[0]);
				}
				else
				{
					List<System.Threading.Thread> threadList = new List<Thread>();

					// Cleared before the threads start, so a failure from this batch is seen after
					// they are joined.
					componentInstallFailed = false;

					// Perform threadable updates
					for (int index2 = 0; index2 < threadUpdateList.Count; index2++)
					{
						if (threadUpdateList[index2].Name == ExclusiveComponent)
						{
							exclusiveUpdateQueued = true;
						}
						else
						{
							// indexCopy pins the loop value for the lambda; each thread writes
							// only its own slot of the reboot flags.
							int indexCopy = index2;
							System.Threading.Thread thread = new System.Threading.Thread(() => { UpdateComponentsThread(threadUpdateList[indexCopy].FirmwareComponentList, fileContents.DevicePath, rootMountDevice, out rebootToContinueArray[indexCopy]); });
							thread.Start();
							threadList.Add(thread);
							System.Threading.Thread.Sleep(100);
						}
					}

					// Polls every 100 ms until no thread is alive; there is no timeout.
					bool allThreadsFinished = false;
					while (!allThreadsFinished)
					{
						allThreadsFinished = true;
						foreach (System.Threading.Thread thread in threadList)
						{
							if (thread.IsAlive)
							{
								allThreadsFinished = false;
								break;
							}
						}
						System.Threading.Thread.Sleep(100);
					}
				}

				bool oemVersionSuffixPresent = false;
				foreach (var completeComponent in fileContents.CompleteFirmwareComponentList)
				{
					if (completeComponent.Name == OEM_VERSION_SUFFIX)
					{
						oemVersionSuffixPresent = true;
						break;
					}
				}
				// A persistent OEM suffix entry left by an earlier package is deleted when the
				// current package has none.
				if (!oemVersionSuffixPresent)
				{
					foreach (NameValuePair pair in DevicePersistentInfo.GetComponentVersionList())
					{
						if (pair.Name == OEM_VERSION_SUFFIX)
						{
							DevicePersistentInfo.DeleteComponentEntry(OEM_VERSION_SUFFIX, fileContents.DevicePath);
							break;
						}
					}
				}
				// Versions written by the threads are committed before the failure check, so
				// partial progress is kept.
				DevicePersistentInfo.ComponentListChanged = true;
				DevicePersistentInfo.CommitChangesToFile(fileContents.DevicePath);
				// A non-optional failure sets a normal next boot without updater restart, turns
				// the LED solid red and aborts.
				if (componentInstallFailed)
				{
					SetNextBoot(false, false, fileContents);
					SetLedFlashState(LedColor.Red, LedBlink.Solid, true);
					return UpdateReturnState.AbortedComponentUpdateFailed;
				}
				if (ModifyParFileRebrand)
				{
					RunCommand("rm " + SourceFolder + ProductInformation.SerialNumber + ".par");
				}

				// Check if any reboot is required, add completed components without a reboot required to be cleared from the component list in case the device requires a restart
				rebootToContinue = false;
				// If any group asked to reboot, the whole batch reboots before the next
				// non-partition component.
				for (int index2 = 0; index2 < threadUpdateList.Count; index2++)
				{
					rebootToContinue |= rebootToContinueArray[index2];
				}

				foreach (ItemLock updateList in itemLockList)
				{
					// Completed components leave the list; a queued EXCLUSIVE group's components
					// stay until that group has run.
					if (!exclusiveUpdateQueued || (updateList.Name != ExclusiveComponent))
					{
						foreach (MatroxSv2FirmwareComponents.FirmwareComponent groupComponent in updateList.FirmwareComponentList)
						{
							if (groupComponent.Completed)
							{
								fileContents.FirmwareComponentList.Remove(groupComponent);
							}
						}
					}
				}

				// The EXCLUSIVE group runs alone after the rest, right after the next boot is set
				// to normal; if it was the only group, it already ran above. Afterwards the head's
				// RebootRequired is cleared and versions are committed. The local updater then
				// restarts the device; a remote caller gets CanContinueUpdate.
				if (exclusiveUpdateQueued || performSeparately)
				{
					for (int index2 = 0; index2 < threadUpdateList.Count; index2++)
					{
						if (threadUpdateList[index2].Name == ExclusiveComponent)
						{
							if (!performSeparately)
							{
								SetNextBoot(false, this.localUpdaterProcess, fileContents);
								UpdateComponentsThread(threadUpdateList[index2].FirmwareComponentList, fileContents.DevicePath, rootMountDevice, out rebootToContinueArray[index2]);
							}

							if (fileContents.FirmwareComponentList.Count > 0)
							{
								fileContents.FirmwareComponentList[0].RebootRequired = false;
							}

							DevicePersistentInfo.ComponentListChanged = true;
							DevicePersistentInfo.CommitChangesToFile(fileContents.DevicePath);
							SetNextBoot(false, this.localUpdaterProcess, fileContents);
							if (this.localUpdaterProcess)
							{
								SendRestartCommand(false, false);
							}
							else
							{
								return UpdateReturnState.CanContinueUpdate;
							}
						}
					}
				}

				// A head component flagged RebootRequired ends the loop; the code after the loop
				// reports the reboot and clears the flag, so the component installs in the next
				// boot.
				if (fileContents.FirmwareComponentList.Count > 0 && fileContents.FirmwareComponentList[0].RebootRequired)
				{
					break;
				}

				// A remote caller gets control back after each batch while work remains or a
				// network address changed: RequiresRestartToContinue if a reboot was requested,
				// otherwise CanContinueUpdate.
				if (!localUpdaterProcess)
				{
					if (immediateAddressChange || fileContents.FirmwareComponentList.Count > 0)
					{
						immediateAddressChange = false;
						if (rebootToContinue)
						{
							ProgressReport(-1, GetResource("MustRebootToUpdateComponent").Replace("%name%", fileContents.FirmwareComponentList[0].FriendlyName));
							return UpdateReturnState.RequiresRestartToContinue;
						}
						else
						{
							return UpdateReturnState.CanContinueUpdate;
						}
					}
				}
			}

			// When everything is done, a reset postponed by resetlater becomes resetrw for the
			// coming boot, the LED goes fast amber and the next boot is normal.
			if (fileContents.FirmwareComponentList.Count == 0)
			{
				// Apply a postponed configuration reset
				List<string> response;
				RunCommand("ls /rw/boot/resetlater ; echo $?", out response);
				if (response[response.Count - 1] == "0")
				{
					RunCommand("touch /rw/boot/resetrw");
					ResetConfiguration = false;
				}
				SetLedFlashState(LedColor.Amber, LedBlink.Fast, true);
				SetNextBoot(false, this.localUpdaterProcess, fileContents);
				ProgressReport(-1, GetResource("FinalReboot"));
			}
			else
			{
				// Otherwise the head component needs a reboot; its flag is cleared so that after
				// the restart it runs instead of blocking.
				ProgressReport(-1, GetResource("MustRebootToUpdateComponent").Replace("%name%", fileContents.FirmwareComponentList[0].FriendlyName));
				fileContents.FirmwareComponentList[0].RebootRequired = false;
			}

			// With the final reboot suppressed: green LED, a normal next boot, the device lock
			// released, updater mounts dismounted, and Success.
			if (fileContents.SuppressFinalReboot || (updateParameters & UpdateParameters.SuppressFinalReboot) == UpdateParameters.SuppressFinalReboot)
			{
				SetLedFlashState(LedColor.Green, LedBlink.Solid, true);
				SetNextBoot(false, false, fileContents);
				Unlock();
			}
			else
			{
				// The local updater restarts the device. continueFromCore2 is true when booted
				// from partition 1 with automatic revision detection, and driversReboot is true
				// when the package also has SV2 drivers; both are passed to SendRestartCommand.
				if (this.localUpdaterProcess)
				{
					SetNextBoot(false, true, fileContents);

					bool continueFromCore2 = false;
					if (DefaultHardwareRevision == -1)
					{
						continueFromCore2 = rootMountDevice.EndsWith("1");
					}

					bool driversReboot = false;
					if (continueFromCore2)
					{
						foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.CompleteFirmwareComponentList)
						{
							if (component.Name.Contains("SV2_DRIVERS"))
							{
								driversReboot = true;
								break;
							}
						}
					}
					SendRestartCommand(continueFromCore2, driversReboot);
				}
				return UpdateReturnState.RequiresRestartToContinue;
			}

			if (UpdaterMounts.Count > 0)
			{
				foreach (string partitionDevice in UpdaterMounts)
				{
					DismountPartition(partitionDevice, 99999999);
				}
			}
			UpdaterMounts.Clear();

			return UpdateReturnState.Success;
		}

		/// <summary>
		/// Verifies if the device is able to create any required folders in the /tmp/ path.
		/// </summary>
		/// <returns>A boolean indicating if the folder access test passed.</returns>
		public bool CanCreateTempFolders()
		{
			// Removes any leftover test folder and creates it again; the last response line is
			// mkdir's exit status, so 0 means /tmp is writable.
			List<string> commands = new List<string>();
			commands.Add("rm -rf /tmp/testaccess");
			commands.Add("mkdir /tmp/testaccess ; echo $?");
			List<string> response = null;
			RunCommands(commands, out response);
			return response[response.Count - 1] == "0";
		}

		/// <summary>
		/// Gets the size of a partition.
		/// </summary>
		/// <param name="devicePath">Device path to check from.</param>
		/// <returns>A size value.</returns>
		public int GetPartitionSize(string devicePath, string partitionIdentifier)
		{
			int partitionSize = 0;
			List<string> response = null;

			// fdisk -u lists partitions in sectors as device, start, end and further columns. The
			// partition's line gives end minus start: start 2048 and end 206847 give 204799. An
			// absent partition gives 0.
			RunCommand("/sbin/fdisk -u -l " + devicePath, out response);

			foreach (string responseLine in response)
			{
				if (responseLine.StartsWith(devicePath + partitionIdentifier))
				{
					string[] values = responseLine.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

					partitionSize = Convert.ToInt32(values[2]) - Convert.ToInt32(values[1]);
					break;
				}
			}
			return partitionSize;
		}

		/// <summary>
		/// Gets the highest block used by partitions.
		/// </summary>
		/// <param name="devicePath">Device path to check from.</param>
		/// <returns>Size including blocks used by partitions.</returns>
		public int GetLastPartitionBlock(string devicePath)
		{
			// Highest end sector of any partition line for the device, or 0 when there is none;
			// CreatePartition starts a new partition one sector after it.
			int lastBlock = 0;
			List<string> response = null;

			RunCommand("/sbin/fdisk -u -l " + devicePath, out response);

			foreach (string responseLine in response)
			{
				if (responseLine.StartsWith(devicePath))
				{
					int endBlock = Convert.ToInt32(responseLine.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[2]);
					if (endBlock > lastBlock)
					{
						lastBlock = endBlock;
					}
				}
			}
			return lastBlock;
		}

		/// <summary>
		/// Sets the next boot partition to be used.
		/// </summary>
		/// <param name="maintenance">Boolean indicating if the maintenance core should be used.</param>
		/// <param name="restartUpdater">true if the updater should continue once the device restarts</param>
		public virtual void SetNextBoot(bool maintenance, bool restartUpdater, MatroxSv2FirmwareComponents.UpdatePackageContents fileContents)
		{
			// Mounts partition 2 read-write; if that fails, nothing is written at all. The files
			// under boot/ and firmware/ there decide what the next boot does and what the
			// restarted updater resumes.
			string devicePath = MountPartition(fileContents.DevicePath + (fileContents.DevicePath.StartsWith(@"/dev/sd") ? "2" : "p2"), true);
			bool writeFolderFiles = true;
			if ((updateParameters & UpdateParameters.CloudUpdate) == UpdateParameters.CloudUpdate)
			{
				// The cloud update already copied the files
				writeFolderFiles = false;
			}

			if (!string.IsNullOrWhiteSpace(devicePath))
			{
				if (!devicePath.EndsWith("/"))
				{
					devicePath += "/";
				}

				// Make sure that key folders exist before trying to write a file to them
				RunCommand("mkdir -p " + devicePath + "config/ >& /dev/null");
				RunCommand("mkdir -p " + devicePath + "logs/ >& /dev/null");
				string devicePathBoot = devicePath + "boot/";
				RunCommand("mkdir -p " + devicePathBoot + " >& /dev/null");
				string firmwarePath = devicePath + "firmware/";
				RunCommand("mkdir -p " + firmwarePath + " >& /dev/null");
				RunCommand("mkdir -p " + firmwarePath + "new/ >& /dev/null");

				// Bust version cache for good measure
				bool resetCacheFile = true;
				// The version cache is deleted unless the maintenance file system is still to be
				// updated; with a null package there is nothing to scan and the cache is deleted.
				if (fileContents != null)
				{
					foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
					{
						if (component.Name == "MAINTENANCE_FILE_SYSTEM")
						{
							resetCacheFile = false;
							break;
						}
					}
				}
				if (resetCacheFile)
				{
					RunCommand("rm " + devicePath + "/firmware/versioncache");
				}

				// boot/mm requests the maintenance system for the next boot; removing it means a
				// normal boot.
				if (maintenance)
				{
					RunCommand("touch " + devicePathBoot + "mm");
				}
				else
				{
					RunCommand("rm " + devicePathBoot + "mm >& /dev/null");
				}

				// cl and rt are always cleared first; cl is rewritten below only when the updater
				// will resume.
				RunCommand("rm " + firmwarePath + "cl >& /dev/null");
				RunCommand("rm " + devicePathBoot + "rt >& /dev/null");

				// Resume case: a requested reset is deferred as resetlater, the command line is
				// saved in firmware/cmd, the sources are copied once into firmware/new, go points
				// at that folder, and ct, cc and cl record the total count, the current percent
				// and the remaining component names in list order.
				if (restartUpdater)
				{
					if (ResetConfiguration)
					{
						RunCommand("touch " + devicePathBoot + "resetlater");
					}
					if (!string.IsNullOrWhiteSpace(CommandLine))
					{
						string commandLineFile = firmwarePath + "cmd";
						// firmware/cmd is written with the local file API, unlike the other files,
						// which go through device commands.
						if (System.IO.File.Exists(commandLineFile))
						{
							System.IO.File.Delete(commandLineFile);
						}
						System.IO.StreamWriter sw = System.IO.File.AppendText(commandLineFile);
						sw.Write(CommandLine);
						sw.Close();
					}
					if (!filesCopiedLocally && SourceFolder != (firmwarePath + "new/"))
					{
						ProgressReport(-1, GetResource("CopyingUpdateFiles").Replace("%source%", SourceFolder).Replace("%destination%", firmwarePath + "new/"));
						RunCommand("rm -rf " + firmwarePath + "new/*");
						RunCommand("cp " + SourceFolder + "* " + firmwarePath + "new/");
						filesCopiedLocally = true;
					}

					if (writeFolderFiles)
					{
						RunCommand("echo \"/rw/firmware/new/\" > " + firmwarePath + "go");
					}
					RunCommand("echo \"" + totalComponentCount.ToString() + "\" > " + firmwarePath + "ct");
					RunCommand("echo \"" + percentage.ToString() + "\" > " + firmwarePath + "cc");

					// One name per line; CanUpdate reads them back after the reboot and skips the
					// trailing status line.
					foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in fileContents.FirmwareComponentList)
					{
						RunCommand("echo \"" + component.Name + "\" >> " + firmwarePath + "cl");
					}
				}
				else
				{
					// Finish case: go and every one- or two-letter c file (cl, ct, cc, cw) are
					// deleted, and a pending reset becomes resetrw for the coming boot.
					RunCommand("rm -f " + firmwarePath + "go >& /dev/null");
					RunCommand("rm -f " + firmwarePath + "c? >& /dev/null");
					RunCommand("rm -f " + firmwarePath + "c?? >& /dev/null");

					if (ResetConfiguration)
					{
						RunCommand("touch " + devicePathBoot + "resetrw");
						ResetConfiguration = false;
					}
				}

				// Flushes the marker files to disk before any reboot that follows.
				RunCommand("sync");
			}
		}

		/// <summary>
		/// Checks if the device is in locked mode.
		/// </summary>
		/// <param name="systemIdentifier">The network address of the system to check if it holds a lock.</param>
		/// <returns>A boolean indicating if the device is in locked mode.</returns>
		public bool IsLocked(string systemIdentifier)
		{
			bool returnValue = false;
			// With TakeOverLock the device never counts as locked. Otherwise it is locked only
			// when some address holds the lock and that address differs from systemIdentifier:
			// with holder A, asking as A gives false, asking as B gives true, and no holder gives
			// false.
			if (!TakeOverLock)
			{
				string lockAddress = GetLockAddress();
				if (lockAddress != string.Empty)
				{
					returnValue = lockAddress != systemIdentifier;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Gets the currently locked system IP address.
		/// </summary>
		/// <returns>The systems IP address.</returns>
		public string GetLockAddress()
		{
			Log.Debug("Entering MatroxSv2Firmware.GetLockAddress");
			string returnValue = deviceLocker.LockAddress;
			Log.Debug("Exiting MatroxSv2Firmware.GetLockAddress with address=" + returnValue);
			return returnValue;
		}

		/// <summary>
		/// Locks the device from other systems.
		/// </summary>
		/// <param name="systemAddress">The network address of the system requesting the lock.</param>
		/// <returns>A boolean indicating if the system has lock of the device (we can proceed).</returns>
		public bool Lock(string systemAddress)
		{
			bool returnValue = true;
			// IgnoreLock never takes the lock; it only reports whether no lock is currently held.
			// Otherwise the requesting address is remembered and the lock requested, taken over
			// when TakeOverLock is set.
			if (IgnoreLock)
			{
				returnValue = !deviceLocker.IsLocked;
			}
			else
			{
				Log.Debug("Entering MatroxSv2Firmware.Lock with systemAddress=" + systemAddress);
				lockAddress = systemAddress;
				returnValue = deviceLocker.Lock(systemAddress, TakeOverLock);
				Log.Debug("Exiting MatroxSv2Firmware.Lock with returnValue=" + returnValue);
			}

			return returnValue;
		}

		/// <summary>
		/// Releases the device so other systems may gain control over it.
		/// </summary>
		public void Unlock()
		{
			// Nothing to release when IgnoreLock is set, since Lock then never took the lock.
			if (!IgnoreLock)
			{
				Log.Debug("Entering MatroxSv2Firmware.Unlock");
				deviceLocker.Unlock();
				Log.Debug("Exiting MatroxSv2Firmware.Unlock");
			}
		}

		/// <summary>
		/// Checks if a web service is running on the device.
		/// </summary>
		/// <param name="serviceName">Service name to check.</param>
		/// <returns>A boolean indicating if the service is running.</returns>
		public bool IsWebServiceRunning(string serviceName)
		{
			Log.Debug("Entering MatroxSv2Firmware.IsWebServiceRunning checking for " + serviceName);
			bool returnValue = false;
			List<string> response = null;
			// Searches ps output for the service's WebServiceHost process and skips the grep
			// process itself, which also matches.
			RunCommand("ps | grep " + serviceName + ".WebServiceHost", out response);
			foreach (string responseTemp in response)
			{
				if (responseTemp.Contains(serviceName) && !responseTemp.Contains("grep"))
				{
					returnValue = true;
					break;
				}
			}
			Log.Debug("Entering MatroxSv2Firmware.IsWebServiceRunning returning " + returnValue);
			return returnValue;
		}

		/// <summary>
		/// Sends a restart command to the device.
		/// </summary>
		public virtual void SendRestartCommand()
		{
			SendRestartCommand(false, false);
		}

		/// <summary>
		/// Makes the running root writable and mounts the other root partition read-write, pairing
		/// partitions 3 and 1: for /dev/mmcblk0p3 the other is /dev/mmcblk0p1, and any other ending
		/// maps to 3. The other root's mount path, empty when mounting failed, is returned so info
		/// files can be written to both roots.
		/// </summary>
		public void PrepareFileSystemsForInfoFileWrite(out string otherFileSystem)
		{
			string rootMountDevice = GetRootMountDevice();
			MountPartition(rootMountDevice, true);
			string otherRootMountDevice = rootMountDevice.Substring(0, rootMountDevice.Length - 1) + (rootMountDevice.EndsWith("3") ? "1" : "3");
			otherFileSystem = MountPartition(otherRootMountDevice, true);
		}

		/// <summary>
		/// Sends a restart command to the device.
		/// </summary>
		public void SendRestartCommand(bool performPmcReset, bool rearmPmcWatchdog)
		{
			Log.Debug("Entering MatroxSv2Firmware.SendRestartCommand");
			List<string> response;

			// Leaves a /tmp/rebooting marker and flushes the disks before the reboot is issued.
			List<string> commands = new List<string>();
			commands.Add("touch /tmp/rebooting");
			commands.Add("sync");
			commands.Add("echo $?");
			RunCommands(commands, out response);

			// perform reboot implicitly
			System.Threading.Thread thread = new System.Threading.Thread(() => { RunCommand("/sbin/reboot"); });
			// The reboot runs on a separate thread so this call returns; RunCommands sends a
			// reboot only once, never retrying, and the one-second sleep gives the thread time to
			// issue it.
			thread.Start();

			// Wait toensure that the thread has enough time to start the reboot
			System.Threading.Thread.Sleep(1000);

			Log.Debug("Exiting MatroxSv2Firmware.SendRestartCommand");
		}

		/// <summary>
		/// Sends a series of commands to the device.
		/// </summary>
		/// <param name="commands">Commands to send.</param>
		/// <param name="response">The response received from the device.</param>
		/// <returns>UpdateReturnState indicating the pass or fail status.</returns>
		public UpdateReturnState RunCommands(List<string> commands, out List<string> response)
		{
			// Always returns Success; callers judge results from the response lines, whose last
			// entry is normally an exit status.
			UpdateReturnState returnValue = UpdateReturnState.Success;
			int responseCount = 0;
			response = null;
			// Commands that reboot, run the connman script or start the local updater are sent
			// once, whatever the outcome. All others are resent until the delegate returns 0 with
			// at least one response line, with no retry limit; a delegate exception counts as a
			// failed attempt.
			bool forceDelegateInvocation = false;

			foreach (string command in commands)
			{
				if (command.Contains("/sbin/reboot") || command.StartsWith(ConnmanStaticScript) || command.Contains("LocalUpdater.exe"))
				{
					forceDelegateInvocation = true;
					break;
				}
			}
			while (responseCount == 0)
			{
				int result = -1;

				try
				{
					result = commandDelegate.Invoke(commands, out response);
				}
				catch { }

				if (forceDelegateInvocation)
				{
					break;
				}

				if (result == 0)
				{
					responseCount = response.Count;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Runs a command on the device.
		/// </summary>
		/// <param name="command">Command to execute.</param>
		/// <returns>UpdateReturnState indicating the pass or fail status.</returns>
		public UpdateReturnState RunCommand(string command)
		{
			List<string> response = null;
			return RunCommand(command, out response);
		}

		/// <summary>
		/// Runs a command on the device.
		/// </summary>
		/// <param name="command">Command to execute.</param>
		/// <param name="response">The response received from the device.</param>
		/// <returns>UpdateReturnState indicating the pass or fail status.</returns>
		public UpdateReturnState RunCommand(string command, out List<string> response)
		{
			// Append the return value of the command if it is not already requested
			if (!command.Contains("echo $?"))
			{
				// Appending echo $? makes the exit status the last response line, which is what
				// the many response[Count - 1] checks read. It also ensures at least one line, so
				// RunCommands stops retrying once the command has run.
				command += " ; echo $?";
			}

			List<string> commnds = new List<string>();
			commnds.Add(command);
			return RunCommands(commnds, out response);
		}

		/// <summary>
		/// Sets the device's date and time.
		/// </summary>
		public void SetDateTime()
		{
			Log.Debug("Entering SetDateTime");
			// Sets the device clock from this host's local time, then writes it to the hardware
			// clock as UTC.
			RunCommand("date -s \"" + System.DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "\"");
			RunCommand("/sbin/hwclock -u -w");
			Log.Debug("Exiting SetDateTime");
		}

		public void GetNetworkAddress(MatroxSv2FirmwareComponents.NetworkAddress networkComponent)
		{
			// The interface name is the first word of the component name.
			string shortDeviceName = networkComponent.Name.Split(new char[] { ' ' })[0];

			string currentAddress = string.Empty;
			List<string> response = null;
			RunCommand("ifconfig | grep 'HWaddr'", out response);

			for (int index = 0; index < response.Count; index++)
			{
				if (response[index].StartsWith(shortDeviceName))
				{
					// The text after HWaddr is split on colons and joined, so the MAC is stored as
					// bare hex digits and then trimmed. The IPv4 address is taken from the
					// following inet addr line when one is present.
					string[] values = response[index].Split(new string[] { "HWaddr " }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new char[] { ':' });
					networkComponent.MacAddress = string.Empty;
					foreach (string value in values)
					{
						networkComponent.MacAddress += value;
					}
					networkComponent.MacAddress = networkComponent.MacAddress.Trim();
					if (response.Count > index + 1 && response[index + 1].Contains("inet addr:"))
					{
						currentAddress = response[index + 1].Split(new char[] { ':' })[1].Split(new char[] { ' ' })[0];
						networkComponent.CurrentAddress = currentAddress;
					}

					break;
				}
			}
		}

		/// <summary>
		/// Gets the MD5 file hash.
		/// </summary>
		/// <param name="filePath">Device location of file to check.</param>
		/// <returns>The files MD5 hash value.</returns>
		public string GetFileMD5(string filePath)
		{
			string fileMD5 = string.Empty;
			List<string> response = null;
			// Empty string when md5sum fails; otherwise the first field of its output, which is
			// the hash.
			RunCommand("/usr/bin/md5sum " + filePath + " | cut -f1 -d ' ' ; echo $?", out response);
			if (response[response.Count - 1] == "0")
			{
				fileMD5 = response[0];
			}
			return fileMD5;
		}

		/// <summary>
		/// Flashes the device led status.
		/// </summary>
		/// <param name="ledColor">Color of the led.</param>
		/// <param name="ledBlink">Blink rate.</param>
		public void SetLedFlashState(LedColor ledColor, LedBlink ledBlink, bool finished = false)
		{
			// Primary led operation
			RunCommand("cd /tmp/tools ; ./setled.sh -sc 0 0 ; ./setled.sh -sc 1 0 ; ./setled.sh -i 0 -c " + ((int)ledColor).ToString() + " -b " + ((int)ledBlink).ToString() + (finished ? string.Empty : " ; ./setled.sh -i 1 -c 0 -b 0 ; ./setled.sh -sc 0 2 ; ./setled.sh -sc 1 2"));
		}

		/// <summary>
		/// Gets the device path of the desired partition label.
		/// </summary>
		/// <param name="partitionLabel">The partition label.</param>
		/// <returns>Device of path of partition with label, empty if not found.</returns>
		public string GetPartitionMountPath(string partitionLabel)
		{
			Log.Debug("Entering MatroxSv2Firmware.GetPartitionMountPath with label=" + partitionLabel);
			string mountPath = string.Empty;
			List<string> response = null;
			// mount prints lines as device on path type options, so the third whitespace-separated
			// field is the mount path: /dev/mmcblk0p3 on / gives /. The label may match anywhere
			// in the line, and an empty result means not mounted.
			RunCommand("mount | grep \"" + partitionLabel + "\" ; echo $?", out response);
			if (response[response.Count - 1] == "0")
			{
				mountPath = response[0].Split()[2];
			}
			Log.Debug("Exiting MatroxSv2Firmware.GetPartitionMountPath with mountPath=" + mountPath);
			return mountPath;
		}

		/// <summary>
		/// Writes the parameter file backup into InfoFolder on both root partitions, once: an
		/// existing backup makes it return at once. The tool in /tmp/tools is preferred over the
		/// installed one.
		/// </summary>
		public void ParfileBackup(string file)
		{
			List<string> response;
			RunCommand("ls " + InfoFolder + file + " ; echo $?", out response);
			if (response[response.Count - 1].Equals("0"))
			{
				Log.Info("A backup of the Parfile already exist.");
				return;
			}
			RunCommand("ls /tmp/tools/MtxParFile ; echo $?", out response);

			string mtxParFileCommand;
			if (response[response.Count - 1].Equals("0"))
			{
				mtxParFileCommand = "/tmp/tools/MtxParFile -o ";
			}
			else
			{
				mtxParFileCommand = "/usr/local/bin/MtxParFile -o ";
			}

			string otherRootMountDevice;
			PrepareFileSystemsForInfoFileWrite(out otherRootMountDevice);
			RunCommand(mtxParFileCommand + InfoFolder + file, out response);
			if (!string.IsNullOrWhiteSpace(otherRootMountDevice))
			{
				RunCommand("cp " + InfoFolder + file + " " + otherRootMountDevice + InfoFolder + file);
			}
		}

		/// <summary>
		/// Archives the read-write configuration, test results, web and shared folders, key files
		/// and the info3 copy, together with the PMC settings and the current Version, into
		/// InfoFolder on both root partitions. An existing archive is removed and rebuilt. Paths
		/// are included only if ls finds them.
		/// </summary>
		public bool ReadWriteBackUp()
		{
			ProgressReport(-1, "Creating a backup of the r/w configurations.");

			string[] filesToBeBackup = { "/rw/config/*", "/rw/test_results/*", "/rw/web/*", "/rw/shared/*", "/rw/key-*.xml", "/tmp/info3.gg" };
			string backupFileName = "infoB.gg";
			List<string> response;
			RunCommand("ls " + InfoFolder + backupFileName + " ; echo $?", out response);
			if (response[response.Count - 1].Equals("0"))
			{
				Log.Info("A backup of the configurations already exist.");
				RunCommand("rm -rf " + InfoFolder + backupFileName, out response);
			}

			RunCommand("cp /rw/firmware/info3.gg /tmp/info3.gg");
			string sanitizedFileList = " ";
			foreach (string path in filesToBeBackup)
			{
				RunCommand("ls " + path + " ; echo $?", out response);
				if (response[response.Count - 1].Equals("0"))
				{
					sanitizedFileList = sanitizedFileList + path + " ";
				}
			}

			// The PMC settings dump and the version text are saved as files in /tmp and archived
			// with the rest.
			RunCommand("/tmp/tools/readpmcsetting.sh > /tmp/pmc", out response);
			sanitizedFileList = sanitizedFileList + "/tmp/pmc ";
			RunCommand("echo " + Version + " > /tmp/versionNo");
			sanitizedFileList = sanitizedFileList + "/tmp/versionNo ";

			if (!string.IsNullOrWhiteSpace(sanitizedFileList))
			{
				string otherRootMountDevice;
				PrepareFileSystemsForInfoFileWrite(out otherRootMountDevice);
				RunCommand("tar -czvf " + InfoFolder + backupFileName + " " + sanitizedFileList, out response);
				if (!string.IsNullOrWhiteSpace(otherRootMountDevice))
				{
					RunCommand("cp " + InfoFolder + backupFileName + " " + otherRootMountDevice + InfoFolder + backupFileName);
				}
				ProgressReport(-1, "Backup done ! Version of Backup is " + Version);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Mounts a device partition to allow more file level control.
		/// </summary>
		/// <param name="devicePath">Partition location.</param>
		/// <param name="requireWriteAccess">Boolean indicating if write access is required.</param>
		/// <param name="numberOfAttempts">Number of mount attempts, default 3</param>
		/// <returns>The mount point path, if empty then no mount point was obtained.</returns>
		public virtual string MountPartition(string devicePath, bool requireWriteAccess, int numberOfAttempts = 3, string preferredMountFolder = null)
		{
			// The partition name is the last path segment, so /dev/mmcblk0p3 mounts at
			// /tmp/mmcblk0p3 unless a folder is given.
			string[] partitionPathTemp = devicePath.Split(new char[] { '/' });
			string partitionPath = partitionPathTemp[partitionPathTemp.Length - 1];
			string mountPath = string.Empty;
			bool createUpdaterMount = false;

			if (preferredMountFolder == null)
			{
				preferredMountFolder = "/tmp/" + partitionPath;
			}

			// The mount table is checked under the upgradeable read lock, and a mount is made only
			// when the partition is absent, up to numberOfAttempts times: force unmount the
			// folder, create it, and mount read-only or read-write. The commands run under the
			// write lock.
			mountLocker.EnterUpgradeableReadLock();
			while (string.Empty == (mountPath = GetPartitionMountPath(partitionPath)) && numberOfAttempts > 0)
			{
				createUpdaterMount = true;
				numberOfAttempts--;

				List<string> commands = new List<string>();
				commands.Add("umount -f " + preferredMountFolder + " >& /dev/null");
				commands.Add("mkdir -p " + preferredMountFolder + " >& /dev/null");
				commands.Add("mount -o " + (requireWriteAccess ? "rw" : "ro") + " " + devicePath + " " + preferredMountFolder + " >& /dev/null ; echo $?");
				mountLocker.EnterWriteLock();
				List<string> response;
				RunCommands(commands, out response);
				mountLocker.ExitWriteLock();
			}
			// An existing read-only mount is remounted read-write when write access is needed; for
			// /, the /var/lib mount is also removed.
			if (!createUpdaterMount && requireWriteAccess && !GetPartitionMountWriteAccess(partitionPath))
			{
				RunCommand("mount -o remount,rw " + mountPath);
				createUpdaterMount = true;
				if (mountPath == "/")
				{
					RunCommand("umount /var/lib");
				}
			}
			mountLocker.ExitUpgradeableReadLock();

			// Any mount or remount made here is recorded once in UpdaterMounts, so CanUpdate or
			// PerformUpdate dismounts it at the end. An empty return means no mount was obtained.
			if (createUpdaterMount)
			{
				UpdaterMountsLocker.EnterUpgradeableReadLock();
				if (!UpdaterMounts.Contains(devicePath))
				{
					UpdaterMountsLocker.EnterWriteLock();
					UpdaterMounts.Add(devicePath);
					UpdaterMountsLocker.ExitWriteLock();
				}
				UpdaterMountsLocker.ExitUpgradeableReadLock();
			}

			return mountPath;
		}

		/// <summary>
		/// Gets the root mount path.
		/// </summary>
		/// <returns>Root mount path.</returns>
		protected string GetRootMountDevice()
		{
			string rootMountDevice = string.Empty;
			List<string> response;
			RunCommand("cat /proc/cmdline", out response);
			// Takes the text after the last root= on the kernel command line, up to the next
			// space; a value with a colon keeps what follows the first colon. root=/dev/mmcblk0p3
			// rw gives /dev/mmcblk0p3.
			string[] temp = response[0].Split(new string[] { "root=" }, StringSplitOptions.RemoveEmptyEntries);
			temp = temp[temp.Length - 1].Split(new char[] { ' ' });
			if (temp[0].Contains(":"))
			{
				temp = temp[0].Split(new char[] { ':' });
				rootMountDevice = temp[1];
			}
			else
			{
				rootMountDevice = temp[0];
			}

			return rootMountDevice;
		}

		/// <summary>
		/// Gets if the partition has write access.
		/// </summary>
		/// <param name="partitionLabel">Label of the partition.</param>
		/// <returns>True if the partition has write access, false otherwise.</returns>
		protected bool GetPartitionMountWriteAccess(string partitionLabel)
		{
			Log.Debug("Entering MatroxSv2Firmware.GetPartitionMountWriteAccess with label=" + partitionLabel);
			bool writeAccess = false;
			List<string> response = null;
			// True when a mount line for the label also shows (rw, at the start of its options;
			// the exit status of the grep chain is the answer.
			RunCommand("mount | grep \"" + partitionLabel + "\" | grep \"(rw,\" ; echo $?", out response);
			writeAccess = response[response.Count - 1] == "0";
			Log.Debug("Exiting MatroxSv2Firmware.GetPartitionMountWriteAccess with writeAccess=" + writeAccess);
			return writeAccess;
		}

		/// <summary>
		/// Unmounts a partition.
		/// </summary>
		/// <param name="partitionLabel">Label of the partition to unmount.</param>
		/// <param name="retry">Number of times to retry.</param>
		protected void DismountPartition(string partitionLabel, int retry = 99999999)
		{
			Log.Debug("Entering MatroxSv2Firmware.DismountPartition with partition label=" + partitionLabel);
			string mountPath = string.Empty;

			mountLocker.EnterUpgradeableReadLock();
			// Unmounts repeatedly until the label no longer appears or resolves to /, which is
			// never unmounted; mount folders under /tmp are removed too. retry bounds the number
			// of passes, and the default is practically unbounded.
			while (string.Empty != (mountPath = GetPartitionMountPath(partitionLabel)) && mountPath != "/")
			{
				mountLocker.EnterWriteLock();
				RunCommand("/bin/umount " + mountPath + " >& /dev/null");
				if (mountPath.StartsWith("/tmp/"))
				{
					RunCommand("rmdir " + mountPath);
				}
				mountLocker.ExitWriteLock();

				retry--;
				if (retry < 1)
				{
					break;
				}
			}
			mountLocker.ExitUpgradeableReadLock();
			Log.Debug("Exiting MatroxSv2Firmware.DismountPartition");
		}


		/// <summary>
		/// Updates the component version cache file.
		/// </summary>
		/// <param name="component">Firmware component for which to update the version cache entry for</param>
		/// <param name="version">Version number for component</param>
		protected virtual void UpdateComponentVersionCacheFile(MatroxSv2FirmwareComponents.FirmwareComponent component, string version, bool skipLock = false)
		{
			// Takes the cache write lock unless the caller already runs alone, as CanUpdate does.
			// The entry is stored in persistent info and written to disk by a later
			// CommitChangesToFile.
			if (!skipLock)
			{
				componentVersionCacheFileLocker.EnterWriteLock();
			}

			DevicePersistentInfo.SetComponentVersion(component.Name, version);

			if (!skipLock)
			{
				componentVersionCacheFileLocker.ExitWriteLock();
			}
		}

		/// <summary>
		/// Get versions for components in threads.
		/// </summary>
		/// <param name="getVersionsItemList">Structure containing the list of components for which to retrieve the version for.</param>
		private void GetComponentsVersionThread(ItemLock getVersionsItemList, string devicePath, string rootMountDevice, ref string[] currentVersions)
		{
			// Writes each version into the slot given by the parallel IndexList, so results keep
			// their positions in the shared array even when groups run on separate threads.
			for (int i = 0; i < getVersionsItemList.FirmwareComponentList.Count; i++)
			{
				GetComponentVersion(getVersionsItemList.FirmwareComponentList[i], devicePath, rootMountDevice, out currentVersions[getVersionsItemList.IndexList[i]]);
			}
		}

		private bool ValidateVersionString(ref string version, MatroxSv2FirmwareComponents.FirmwareComponent firmwareComponent)
		{
			bool valid = false;
			if (!string.IsNullOrWhiteSpace(version) && firmwareComponent.VersionList.Count > 0 && version.Length <= (firmwareComponent.VersionList[0].Length + 5) && !new Regex("[^a-zA-Z0-9/+.$ ]$").IsMatch(version))
			{
				valid = true;
			}
			if (!valid)
			{
				version = GetResource("Unknown");
			}

			return valid;
		}

		/// <summary>
		/// Gets a matching the resource from the string table.
		/// </summary>
		/// <param name="resourceName">Resource name.</param>
		/// <returns>The matching the resource from the string table; empty string if not found string is found.</returns>
		private string GetResource(string resourceName)
		{
			string resource = null;
			try
			{
				resource = MatroxCommon.GetResourceString(resourceName);
			}
			catch { }
			// A missing or failing resource gives an empty string, so the Replace calls on
			// messages never see null.
			if (resource == null)
			{
				resource = string.Empty;
			}
			return resource;
		}

		/// <summary>
		/// Updates the user with progress and records the update time of components.
		/// </summary>
		/// <param name="percentToAdd">Percent to add.</param>
		/// <param name="message">Message.</param>
		private void ProgressReport(int percentToAdd, string message, bool setRegisterPercent = true)
		{
			// The whole report runs under logLocker, so parallel update threads deliver messages
			// one at a time, each consistent with the percentage sent beside it.
			logLocker.EnterWriteLock();

			// Progress may not have a value and be sent as -1
			if (percentToAdd > 0)
			{
				// Positive values add to the running total, capped at 100: 95 plus 10 gives 100.
				// Zero and negative values leave the total unchanged.
				percentage += percentToAdd;
				if (percentage > 100)
				{
					percentage = 100;
				}
			}

			// Timing messages feed updatetime.csv. For text shaped like Updating "X" took 42
			// seconds to complete, the seconds are the first word after took, and the component
			// name is the text inside the first pair of quotes.
			if (message.StartsWith("Updating") && message.Contains("seconds to complete"))
			{
				string seconds = message.Split(new string[] { "took" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
				string componentName = message.Split('"')[1];

				List<string> response;
				RunCommand("cat /rw/firmware/updatetime.csv ; echo $?", out response);
				bool componentFound = false;
				// Each CSV line starts with a component name. A line starting with this name gets
				// ,seconds appended by rewriting the whole file into a .new copy and moving it
				// back; otherwise a new name,seconds line is added. The trailing status line is
				// skipped.
				if (response[response.Count - 1] == "0")
				{
					for (int i = 0; i < response.Count - 1; i++)
					{
						if (response[i].StartsWith(componentName))
						{
							componentFound = true;
							break;
						}
					}

					if (componentFound)
					{
						for (int i = 0; i < response.Count - 1; i++)
						{
							if (response[i].StartsWith(componentName))
							{
								RunCommand("echo \"" + response[i] + "," + seconds + "\" >> /rw/firmware/updatetime.csv.new");
							}
							else
							{
								RunCommand("echo \"" + response[i] + "\" >> /rw/firmware/updatetime.csv.new");
							}
						}
						RunCommand("rm /rw/firmware/updatetime.csv ; mv /rw/firmware/updatetime.csv.new /rw/firmware/updatetime.csv ; echo $?");
					}
				}

				if (!componentFound)
				{
					RunCommand("echo \"" + componentName + "," + seconds + "\" >> /rw/firmware/updatetime.csv");
				}
			}

			// Non-negative inputs report the running total; negative ones, such as -1 for text
			// only or -200, are passed through unchanged.
			int providedPercent = percentToAdd >= 0 ? percentage : percentToAdd;

			updateDelegate(providedPercent, message);
			logLocker.ExitWriteLock();
		}

		/// <summary>
		/// Update firmware components in a thread to speed up the upate process.
		/// </summary>
		/// <param name="componentList">Components to update.</param>
		/// <param name="devicePath">Device path data.</param>
		/// <param name="rootMountDevice">Root mount device data.</param>
		private void UpdateComponentsThread(List<MatroxSv2FirmwareComponents.FirmwareComponent> componentList, string devicePath, string rootMountDevice, out bool rebootToContinue)
		{
			rebootToContinue = false;
			// componentList.Count is read on every pass because CheckForComponentChildren may
			// insert children right after the current component, and those then install next on
			// the same thread.
			for (int index = 0; index < componentList.Count; index++)
			{
				MatroxSv2FirmwareComponents.FirmwareComponent component = componentList[index];

				DateTime startTime = System.DateTime.Now;

				string currentVersion = null;
				int componentStatus = 0;
				string partitionMountPath = null;
				List<string> response = null;
				bool checkVersion = false;

				// SV2 group components set updatingSv2Components under registerAccessLocker while
				// they install.
				if (sv2DisplayProgress && component.Group == "SV2")
				{
					registerAccessLocker.EnterWriteLock();
					updatingSv2Components = true;
					registerAccessLocker.ExitWriteLock();
				}

				// Attempt loop: install, then validate, repeating until the version matches. A
				// third mismatch reports failure and then either skips an optional component or
				// flags componentInstallFailed and leaves the thread.
				do
				{
					// HMC, production parameters and components with an unknown detected version
					// (unless all are forced), plus every EXCLUSIVE component, are re-queried
					// first; a match skips the install altogether.
					if ((!updateAllSelectedComponents && (component.Name == "HMC" || component.Name == PRODUCTION_PARAMETERS || component.UnknownVersionDetected)) || component.Group == ExclusiveComponent)
					{
						GetComponentVersion(component, devicePath, rootMountDevice, out currentVersion, !(this is MatroxGarvevikLegacyFirmware));
						component.UnknownVersionDetected = false;
						if (MatroxSv2FirmwareComponents.ComponentVersionMatch(component, currentVersion))
						{
							break;
						}
					}
					// Copy the source file if it is missing or does not match
					if (copyFilesDelegate != null)
					{
						// Only single-file components are checked. An existing file must match the
						// MD5 and the size when either is known; a missing or mismatching file is
						// fetched through copyFilesDelegate.
						if (!string.IsNullOrWhiteSpace(component.UpdateFileName) && !component.UpdateFileName.Contains(" "))
						{
							bool copyFiles = false;

							RunCommand("ls -l " + SourceFolder + component.UpdateFileName, out response);

							if (response[response.Count - 1] == "0")
							{
								copyFiles = true;
								if (!string.IsNullOrWhiteSpace(component.UpdateFileMD5) || component.Size > 0) // There are a number of scenarios where this check is not required such as drivers and maintenance application
								{
									if (!string.IsNullOrWhiteSpace(component.UpdateFileMD5))
									{
										RunCommand("/usr/bin/md5sum " + SourceFolder + component.UpdateFileName + " | cut -f1 -d'" + ' ' + "'", out response);
										if (component.UpdateFileMD5 != response[0])
										{
											copyFiles = false;
										}
									}
									if (component.Size > 0)
									{
										RunCommand("ls -l " + SourceFolder + component.UpdateFileName, out response);
										// Field 4 of ls -l output is the byte size: for -rw-r--r--
										// 1 root root 12345 followed by date and name, it is
										// 12345.
										string[] details = response[0].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
										if (component.Size.ToString() != details[4])
										{
											copyFiles = false;
										}
									}
								}
							}

							if (!copyFiles)
							{
								copyFilesDelegate(component, false, false);
							}
						}
					}
					if (component.Group == ExclusiveComponent)
					{
						// Exclusive components are not validated after their update
						component.SkipValidation = true;
					}
					if (component is MatroxSv2FirmwareComponents.FileSystemImageComponent || component is MatroxSv2FirmwareComponents.FileSystemComponent || component is MatroxSv2FirmwareComponents.ScriptComponent || component is MatroxSv2FirmwareComponents.ServiceComponent)
					{
						ProgressReport(-1, GetResource("UpdatingComponent").Replace("%name%", component.FriendlyName));

						if ((component is MatroxSv2FirmwareComponents.FileSystemComponent) || (component is MatroxSv2FirmwareComponents.FileSystemImageComponent))
						{
							MatroxSv2FirmwareComponents.FileSystemComponent fileSystemComponent = (MatroxSv2FirmwareComponents.FileSystemComponent)component;
							// Backup files to be preserved while file system is still mounted
							if (fileSystemComponent.FilesToPreserveList.Count > 0)
							{
								// Files listed for preservation are copied out of the old file
								// system to /tmp/preservedFile0, 1 and so on, in list order,
								// before the partition is rewritten; the restore after extraction
								// relies on the same order.
								partitionMountPath = MountPartition(devicePath + component.Path, true, 3, fileSystemComponent.MountFolder);
								if (!string.IsNullOrWhiteSpace(partitionMountPath))
								{
									int preserveId = 0;
									foreach (string fileToPreserve in fileSystemComponent.FilesToPreserveList)
									{
										RunCommand("cp -d " + fileToPreserve.Replace("%mount%", partitionMountPath) + " /tmp/preservedFile" + preserveId.ToString());
										preserveId++;
									}
								}
							}
						}

						if (component is MatroxSv2FirmwareComponents.FileSystemImageComponent)
						{
							// An image component is dismounted and reformatted before extraction:
							// the legacy subclass recreates the UBI volume on the matching MTD
							// device, other devices run mkfs.ext4.
							DismountPartition(devicePath + component.Path);
							if (this is MatroxGarvevikLegacyFirmware)
							{
								int mtd = ((MatroxGarvevikLegacyFirmware)this).GetMtdFromPartitionName(component.Path);
								RunCommand("/usr/sbin/ubidetach -m " + mtd.ToString());
								RunCommand("/usr/sbin/ubiformat /dev/mtd" + mtd.ToString());
								RunCommand("/usr/sbin/ubiattach /dev/ubi_ctrl -m " + mtd.ToString(), out response);
								int ubiDevice = 0;
								for (int i = response.Count - 1; i >= 0; i--)
								{
									if (response[i].StartsWith("UBI device number", StringComparison.OrdinalIgnoreCase))
									{
										// The UBI device number is the single character right
										// after the 18-character UBI device number prefix in
										// ubiattach's output, searched from the last line
										// backward; it stays 0 when there is no such line.
										ubiDevice = Convert.ToInt32(response[i].Substring(18, 1), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
										break;
									}
								}
								RunCommand("/usr/sbin/ubimkvol /dev/ubi" + ubiDevice.ToString() + " -N " + component.Path + " -m");
							}
							else
							{
								RunCommand("yes | mkfs.ext4 " + devicePath + component.Path + " ; echo $?", out response);
								// If mkfs fails on a partition other than the booted one, the
								// partition is mounted and emptied instead.
								if (response[response.Count-1]!="0" && rootMountDevice != devicePath + component.Path)
									{
									partitionMountPath = MountPartition(devicePath + component.Path, true, 3, ((MatroxSv2FirmwareComponents.FileSystemComponent)component).MountFolder);
									if (!string.IsNullOrWhiteSpace(partitionMountPath))
									{
										RunCommand("rm -rf " + partitionMountPath + "/");
									}
								}
							}
						}

						if (!string.IsNullOrWhiteSpace(component.Path))
						{
							// The partition is mounted read-write unless the component must update
							// from another boot and Sign is false; a failed mount aborts the
							// thread with componentInstallFailed.
							if (!component.MustUpdateWhileNotCurrentBoot || component.Sign)
							{
								string partitionMountFolder = null;
								if (!(component is MatroxSv2FirmwareComponents.ServiceComponent))
								{
									partitionMountFolder = ((MatroxSv2FirmwareComponents.FileSystemComponent)component).MountFolder;
								}
								partitionMountPath = MountPartition(devicePath + component.Path, true, 3, partitionMountFolder);
								if (string.IsNullOrWhiteSpace(partitionMountPath))
								{
									ProgressReport(-1, GetResource("ErrorMountFailed").Replace("%path%", devicePath + component.Path) + GetResource("ErrorUpdateCannotProceed"));
									componentInstallFailed = true;
									return;
								}
							}
						}

						// Perform Update
						string cmdString = string.Empty;
						// With automatic hardware detection, commands for a target other than /
						// run through chroot into the mounted partition.
						if (partitionMountPath != "/" && DefaultHardwareRevision == -1)
						{
							cmdString = "chroot " + partitionMountPath + " ";
						}
						if (component is MatroxSv2FirmwareComponents.ScriptComponent)
						{
							if (component.Name == "EDID" && this is MatroxGarvevikLegacyFirmware)
							{
								MatroxGarvevikLegacyFirmware legacy = (MatroxGarvevikLegacyFirmware)this;
								legacy.FlashEdid(legacy.LocalSourceFolder + component.UpdateFileName);
							}
							else
							{
								if (!string.IsNullOrWhiteSpace(component.UpdateFileName))
								{
									// The update file is made executable before the script runs.
									RunCommand("/bin/chmod +x " + SourceFolder + component.UpdateFileName);
								}

								// SMART under chroot needs partition 2 at /rw with the sources in
								// firmware/new there, which SetNextBoot copies unless they were
								// already copied. If partition 2 cannot be mounted, the rpm marker
								// is created and the component is flagged RebootRequired, so it is
								// retried after a reboot.
								if (component.Name == "SMART" && !string.IsNullOrWhiteSpace(cmdString))
								{
									string partitionDevice2Path = MountPartition(devicePath + "p2", true, 3, "/rw");
									if (!filesCopiedLocally)
									{
										SetNextBoot(true, true, fileContents);
									}
									if (string.IsNullOrWhiteSpace(partitionDevice2Path))
									{
										RunCommand("touch /rw/boot/rpm ; sync");
										component.RebootRequired = true; // Next component will be aware that it should start working in a second reboot cycle
										return;
									}
									// Finish setting up chroot
									MountForChroot(partitionMountPath);

									string command = ReplaceCommandVariables(((MatroxSv2FirmwareComponents.ScriptComponent)component).Command, partitionMountPath, partitionDevice2Path + "/firmware/new/");
									RunCommand(cmdString + command, out response);
								}
								else
								{
									string command = ReplaceCommandVariables(((MatroxSv2FirmwareComponents.ScriptComponent)component).Command, partitionMountPath, SourceFolder);
									RunCommand(command, out response);
								}
							}
						}
						else if (component is MatroxSv2FirmwareComponents.ServiceComponent)
						{
							MatroxSv2FirmwareComponents.ServiceComponent serviceComponent = (MatroxSv2FirmwareComponents.ServiceComponent)component;
							foreach (string serviceName in serviceComponent.ServiceNameList)
							{
								// Systemd requires that these be unmasked to allow enable and disable to work properly
								if (serviceComponent.VersionList[0].ToLower() == "enable" || serviceComponent.VersionList[0].ToLower() == "disable")
								{
									RunCommand(cmdString + "systemctl unmask " + serviceName);
								}
								RunCommand(cmdString + "systemctl " + serviceComponent.VersionList[0].ToLower() + " " + serviceName);
							}

							// GetComponentVersion reads service state only from the running
							// system, so through chroot validation is skipped.
							if (!string.IsNullOrWhiteSpace(cmdString))
							{
								component.SkipValidation = true;
							}
						}
						else if (component.UpdateFileName.EndsWith(".tar.gz"))
						{
							if (this is MatroxGarvevikLegacyFirmware)
							{
								RunCommand("/bin/gzip -dc " + SourceFolder + component.UpdateFileName + " | tar xf - -C " + partitionMountPath + "/", out response);
							}
							else
							{
								// -m stamps extracted files with the current time and -v lists
								// them; the exit status still ends the response.
								RunCommand("tar -v -m -zxf " + SourceFolder + component.UpdateFileName + " -C " + partitionMountPath + "/", out response);
								if (component is MatroxSv2FirmwareComponents.FileSystemComponent || component is MatroxSv2FirmwareComponents.FileSystemImageComponent)
								{
									MatroxSv2FirmwareComponents.FileSystemComponent fileSystemComponent = (MatroxSv2FirmwareComponents.FileSystemComponent)component;
									// Restore the preserved files
									int preserveId = 0;
									foreach (string fileToPreserve in fileSystemComponent.FilesToPreserveList)
									{
										RunCommand("cp -d -f /tmp/preservedFile" + preserveId.ToString() + " " + fileToPreserve.Replace("%mount%", partitionMountPath));
										RunCommand("rm -f /tmp/preservedFile" + preserveId.ToString());
										preserveId++;
									}
								}
							}

							// A failed extraction sets the version to error, which skips the
							// re-query, so the attempt counts as a mismatch; success leaves it
							// empty to be read back.
							if (response[response.Count - 1] == "0")
							{
								currentVersion = string.Empty;
							}
							else
							{
								currentVersion = "error";
							}

							// After extracting a file-system image on any partition except 2, the
							// device info files are copied into it when the info1 file exists.
							if (component is MatroxSv2FirmwareComponents.FileSystemImageComponent && !(this is MatroxGarvevikLegacyFirmware) && !component.Path.EndsWith("2")) // Not needed on file system 2 but is useful for transitioning to the updater after a fresh image installation
							{
								RunCommand("ls /etc/device/" + Info1File + " >& /dev/null 2> /dev/null ; echo $?", out response);
								if (response[0] == "0")
								{
									RunCommand("mkdir -p " + partitionMountPath + "/etc/device/ ; cp /etc/device/info?.gg " + partitionMountPath + "/etc/device/ ; echo $?", out response);
								}
							}
						}
						else if (component.UpdateFileName.EndsWith(".rpm"))
						{
							string rpmPackageName = null;
							bool forceRpmUpdate = false;
							MatroxSv2FirmwareComponents.FileSystemComponent fileSystemComponent = (MatroxSv2FirmwareComponents.FileSystemComponent)component;
							// The rpm package name comes from RpmPackageName, else from
							// RpmInstalledFile through rpm -qf, else from the update file name.
							if (string.IsNullOrWhiteSpace(fileSystemComponent.RpmPackageName))
							{
								if (string.IsNullOrWhiteSpace(fileSystemComponent.RpmInstalledFile))
								{
									// Extract package name from the file name
									string[] packageParts = component.UpdateFileName.Split(new char[] { '-' });
									// File name parsing drops the first dash part made of three
									// numeric dot fields, together with the part right after it:
									// tool-name-1.2.3-4.rpm gives tool-name. pub.rpm parts are
									// skipped and a leftover .rpm suffix is trimmed, so
									// pkg-extra.rpm gives pkg-extra.
									rpmPackageName = packageParts[0];
									int indexToIgnore = -1;
									for (int index2 = 1; index2 < packageParts.Length; index2++)
									{
										string[] versions = packageParts[index2].Split(new char[] { '.' });
										if (versions.Length == 3)
										{
											bool versionDetected = true;
											foreach (string version in versions)
											{
												int number = 0;
												if (!Int32.TryParse(version, out number))
												{
													versionDetected = false;
													break;
												}
											}
											if (versionDetected)
											{
												indexToIgnore = index2;
												break;
											}
										}
									}
									for (int packageIndex = 1; packageIndex < packageParts.Length; packageIndex++)
									{
										if (packageIndex == indexToIgnore)
										{
											packageIndex++;
											continue;
										}
										if (packageParts[packageIndex] != "pub.rpm")
										{
											rpmPackageName += "-" + packageParts[packageIndex];
											if (rpmPackageName.EndsWith(".rpm"))
											{
												rpmPackageName = rpmPackageName.Substring(0, rpmPackageName.Length - 4);
											}
										}
									}
									// One package name is mapped to a fixed installed name.
									if (rpmPackageName == "SoftwarePack")
									{
										rpmPackageName = "Garvevik2Pack";
									}
								}
								else
								{
									// RunRpmCommand returns false on its 120-second timeout, so
									// the query repeats until it finishes; chroot mounts are
									// prepared first when needed.
									bool executed = false;
									while (!executed)
									{
										if (!string.IsNullOrWhiteSpace(cmdString))
										{
											MountForChroot(partitionMountPath);
										}
										executed = RunRpmCommand(cmdString + "rpm -qf " + fileSystemComponent.RpmInstalledFile + " ; echo $?", out response);
									}
									if (response[response.Count - 1] == "0")
									{
										// rpm -qf prints name-version-release, so dropping the
										// last two dash parts leaves the name: a-b-1.0-3 gives
										// a-b. When rpm -qf fails, the package is installed
										// without these checks.
										string[] packageName = response[0].Split(new char[] { '-' });
										rpmPackageName = packageName[0];
										for (int index2 = 1; index2 < packageName.Length - 2; index2++)
										{
											rpmPackageName += "-" + packageName[index2];
										}
									}
									else
									{
										forceRpmUpdate = true;
									}
								}
							}
							else
							{
								rpmPackageName = fileSystemComponent.RpmPackageName;
							}

							// An installed package is erased without dependency checks and then
							// installed again; an absent package is installed straight away.
							if (!forceRpmUpdate)
							{
								bool executed = false;
								if (!string.IsNullOrWhiteSpace(cmdString))
								{
									MountForChroot(partitionMountPath);
								}
								while (!executed)
								{
									executed = RunRpmCommand(cmdString + "rpm -q --queryformat %{version}-%{release}\\n " + rpmPackageName + " >& /dev/null ; echo $?", out response);
								}
								if (response[response.Count - 1] != "0")
								{
									forceRpmUpdate = true;
								}
							}

							if (!forceRpmUpdate && RunRpmCommand(cmdString + "rpm --nodeps -e " + rpmPackageName + " ; echo $?", out response) && response[response.Count - 1] == "0")
							{
								forceRpmUpdate = true;
							}
							if (forceRpmUpdate)
							{
								// Under chroot the file is installed from firmware/new on
								// partition 2, otherwise from SourceFolder; an install that times
								// out counts as failed.
								string partitionDevice2Path = MountPartition(devicePath + "p2", true, 3, "/rw");

								// Install the RPM
								if (!string.IsNullOrWhiteSpace(cmdString))
								{
									MountForChroot(partitionMountPath);
								}
								if (RunRpmCommand(cmdString + "rpm --nosignature --nodeps " + (string.IsNullOrWhiteSpace(fileSystemComponent.RpmExtraParameters) ? string.Empty : fileSystemComponent.RpmExtraParameters) + " -ivh " + (string.IsNullOrWhiteSpace(cmdString) ? SourceFolder : partitionDevice2Path + "/firmware/new/") + component.UpdateFileName, out response) == false)
								{
									forceRpmUpdate = false;
								}
							}

							// Success clears the rpm marker. A failure while the marker is
							// present, meaning the install also failed before the last reboot,
							// aborts; otherwise the marker is set and RebootRequired makes the
							// batch reboot and try again.
							if (forceRpmUpdate)
							{
								RunCommand("rm /rw/boot/rpm");
							}
							else
							{
								// Determine if the device already rebooted once because the package did not update properly
								RunCommand("ls /rw/boot/rpm>& /dev/null ; echo $?", out response);
								if (response[response.Count - 1] == "0")
								{
									// The same problem occurred during the previous boot cycle, abort here, do not attempt to loop forever
									componentInstallFailed = true;
									return; // Exit this method's job for this thread
								}
								else
								{
									RunCommand("touch /rw/boot/rpm ; sync");
									component.RebootRequired = true; // Next component will be aware that it should start working in a second reboot cycle
									return; // Exit this method's job for this thread
								}
							}

							if (!string.IsNullOrWhiteSpace(cmdString))
							{
								component.SkipValidation = true;
							}
						}
						RunCommand("sync");
					}
					else if (component is MatroxSv2FirmwareComponents.PartitionInformation)
					{
						// A partition component may set rebootToContinue when the new partition
						// table cannot be written.
						CreatePartition(devicePath, rootMountDevice, ref rebootToContinue, (MatroxSv2FirmwareComponents.PartitionInformation)component);
					}
					else if (component is MatroxSv2FirmwareComponents.NetworkAddress)
					{
						// Interface names starting with eth are configured in the interfaces file
						// and all others through connman; names without eth also suppress
						// validation and version caching through immediateAddressChange.
						immediateAddressChange = !component.Name.Contains("eth");
						ProgressReport(-1, GetResource("UpdatingComponent").Replace("%name%", component.FriendlyName));

						MatroxSv2FirmwareComponents.NetworkAddress networkComponent = (MatroxSv2FirmwareComponents.NetworkAddress)component;
						if (string.IsNullOrWhiteSpace(networkComponent.MacAddress))
						{
							GetNetworkAddress(networkComponent);
						}
						if (networkComponent.Name.StartsWith("eth"))
						{
							SetNetworkAddressSysVinit(networkComponent);
						}
						else
						{
							SetNetworkAddressSystemd(networkComponent);
						}
					}

					// Skipped validation takes the expected version as current; otherwise the
					// version is read back, except after a failed extraction.
					if (component.SkipValidation || immediateAddressChange)
					{
						currentVersion = component.VersionList[0];
						checkVersion = true;
					}
					else
					{
						if (currentVersion != "error")
						{
							GetComponentVersion(component, devicePath, rootMountDevice, out currentVersion);
						}

						checkVersion = MatroxSv2FirmwareComponents.ComponentVersionMatch(component, currentVersion);

						if (!checkVersion)
						{
							// componentStatus counts failed validations; on the third one the
							// failure is reported with the component's percentage, so progress
							// still advances.
							componentStatus++;
							if (componentStatus > 2)
							{
								ProgressReport(component.Percentage, GetResource("ComponentUpdateFailed").Replace("%name%", component.FriendlyName));
								if (component.ComponentImportance == MatroxSv2FirmwareComponents.Importance.Optional)
								{
									break;
								}
								else
								{
									componentInstallFailed = true;
									return;
								}
							}
						}
					}
				}
				while (!checkVersion);

				// Persistent entries listed in DeleteEntry are removed once the component is done.
				foreach (string entryToDelete in component.DeleteEntry)
				{
					DevicePersistentInfo.DeleteComponentEntry(entryToDelete, devicePath);
				}

				TimeSpan diff = System.DateTime.Now - startTime;
				// Duration in whole seconds plus two, set back to 2 when over an hour or below 1:
				// 58.7 seconds becomes 60.
				int seconds = (int)diff.TotalSeconds + 2;
				if (seconds > 3600 || seconds < 1)
				{
					seconds = 2;
				}

				// Stops the progress bar display process and waits two seconds before clearing
				// updatingSv2Components.
				if (sv2DisplayProgress && component.Group == "SV2")
				{
					registerAccessLocker.EnterWriteLock();
					// Stop the progress bar display
					RunCommand("killall MtxProgressBarDisplay-NoDrv ; sleep 2");
					updatingSv2Components = false;
					registerAccessLocker.ExitWriteLock();
				}

				if (!immediateAddressChange)
				{
					// Update cache with detected version
					UpdateComponentVersionCacheFile(component, currentVersion);
				}

				// Add child prototypes and included them in the overall progress 
				CheckForComponentChildren(componentList, devicePath, index, rootMountDevice, true);

				// The version is shown only after successful validation, for versions longer than
				// two characters on non-partition components.
				if (checkVersion && currentVersion.Length > 2 && !(component is MatroxSv2FirmwareComponents.PartitionInformation))
				{
					ProgressReport(component.Percentage, GetResource("ComponentUpdateCompleteVersion").Replace("%name%", component.FriendlyName).Replace("%version%", currentVersion).Replace("%seconds%", seconds.ToString()));
				}
				else
				{
					ProgressReport(component.Percentage, GetResource("ComponentUpdateComplete").Replace("%name%", component.FriendlyName).Replace("%seconds%", seconds.ToString()));
				}

				// Update files in a /tmp source folder are deleted once used, except files also
				// needed to read versions and the updater background image.
				if (SourceFolder.StartsWith("/tmp/") && !string.IsNullOrWhiteSpace(component.UpdateFileName) && !component.FileRequiredToGetVersion && component.UpdateFileName != FirmwareUpdaterBackground)
				{
					RunCommand("rm -f " + SourceFolder + component.UpdateFileName);
				}
				component.Completed = true;

				// A reboot request stops this group's list; the remaining components stay in the
				// list for the next boot.
				if (rebootToContinue)
				{
					break;
				}

			}
		}

		/// <summary>
		/// Fills the four placeholders used by version and script commands; ProductInformation must
		/// be set for the serial number.
		/// </summary>
		private string ReplaceCommandVariables(string command, string deviceMountPoint, string sourceFolder)
		{
			return command.Replace("%mount%", deviceMountPoint).Replace("%source%", sourceFolder).Replace("%tools%", ToolsFolder).Replace("%serialnumber%", ProductInformation.SerialNumber);
		}

		/// <summary>
		/// Mounts the required elements for chroot
		/// </summary>
		private void MountForChroot(string deviceMountPoint)
		{
			if (!mountChrootComplete)
			{
				// With automatic hardware detection, partition 2 becomes the target's /rw, and
				// proc, sys, dev, run, /var/volatile and /tmp are bound into the target, so chroot
				// commands see the live system. With a fixed revision nothing is mounted; the flag
				// is set either way.
				if (DefaultHardwareRevision == -1)
				{
					RunCommand("mount /dev/mmcblk0p2 " + deviceMountPoint + "/rw/ ; mount -t proc proc " + deviceMountPoint + "/proc/ ; mount --rbind /sys " + deviceMountPoint + "/sys/ ; mount --rbind /dev " + deviceMountPoint + "/dev/ ; mount --rbind /run " + deviceMountPoint + "/run/ ; mount --rbind /var/volatile " + deviceMountPoint + "/var/volatile ; mount --rbind /tmp " + deviceMountPoint + "/tmp/");
				}
				mountChrootComplete = true;
			}
		}

		/// <summary>
		/// Detects if the device must reboot before it can do a chroot
		/// </summary>
		private bool RebootRequiredForChroot()
		{
			List<string> response = null;
			// True when a bind mount of /dev under /tmp/mmcblk0p3 is still present; grep output is
			// discarded, so the first response line is its exit status.
			RunCommand("mount | grep '/tmp/mmcblk0p3/dev' >& /dev/null ; echo $? ; echo 0", out response);
			return response[0] == "0";
		}

		/// <summary>
		/// Execute RPM command with a timeout since it can get stuck under certain conditions.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="response"></param>
		/// <returns>True if the command completed, false if it timed out.</returns>
		private bool RunRpmCommand(string command, out List<string> response)
		{
			List<string> responseCopy = null;
			bool returnValue = false;
			int delayCounter = 120;
			// The command runs on a helper thread checked once a second for up to 120 seconds. On
			// timeout the thread is aborted, response is null and the method returns false.
			System.Threading.Thread thread = new System.Threading.Thread(() => { RunCommand(command, out responseCopy); });
			thread.Start();
			while (thread.IsAlive && delayCounter > 0)
			{
				delayCounter--;
				System.Threading.Thread.Sleep(1000);
			}
			if (thread.IsAlive)
			{
				thread.Abort();
				response = null;
			}
			else
			{
				response = responseCopy;
				returnValue = true;
			}
			return returnValue;
		}

		/// <summary>
		/// Set the network address using sysvinit.
		/// </summary>
		/// <param name="networkComponent">Network component to update.</param>
		private void SetNetworkAddressSysVinit(MatroxSv2FirmwareComponents.NetworkAddress networkComponent)
		{
			string deviceName = networkComponent.Name.Split(new char[] { ' ' })[0];

			List<string> response = null;
			// Rebuilds the interfaces file line by line into interfaces.new. The iface line for
			// this device becomes a static stanza with the component's address, a /24 netmask and
			// the .1 gateway; the old address, netmask, network and gateway lines below it are
			// skipped, and every other line is copied. The trailing status line is not copied.
			RunCommand("cat /rw/shared/etc/network/interfaces", out response);
			List<string> commands = new List<string>();
			commands.Add("rm /rw/shared/etc/network/interfaces.new");
			for (var lineIndex = 0; lineIndex < response.Count - 1; lineIndex++)
			{
				if (response[lineIndex].Contains("iface " + deviceName + " inet"))
				{
					commands.Add("echo 'iface " + deviceName + " inet static' >> /rw/shared/etc/network/interfaces.new");
					commands.Add("echo '    address " + networkComponent.VersionList[0] + "' >> /rw/shared/etc/network/interfaces.new");
					commands.Add("echo '    netmask 255.255.255.0' >> /rw/shared/etc/network/interfaces.new");
					commands.Add("echo '    gateway " + GetGateway(networkComponent.VersionList[0]) + "' >> /rw/shared/etc/network/interfaces.new");

					while (response[lineIndex + 1].Contains("address ") ||
						   response[lineIndex + 1].Contains("netmask ") ||
						   response[lineIndex + 1].Contains("network ") ||
						   response[lineIndex + 1].Contains("gateway "))
					{
						lineIndex++;
					}
				}
				else
				{
					commands.Add("echo '" + response[lineIndex] + "' >> /rw/shared/etc/network/interfaces.new");
				}
			}
			// The new file replaces the old one within the same command batch.
			commands.Add("rm /rw/shared/etc/network/interfaces");
			commands.Add("mv /rw/shared/etc/network/interfaces.new /rw/shared/etc/network/interfaces");
			commands.Add("echo $?");
			RunCommands(commands, out response);
		}

		/// <summary>
		/// Set the network address using systemd.
		/// </summary>
		/// <param name="networkComponent">Network component to update.</param>
		private void SetNetworkAddressSystemd(MatroxSv2FirmwareComponents.NetworkAddress networkComponent)
		{
			string macFragment = networkComponent.MacAddress.ToLower();

			List<string> response = null;
			List<string> commands = new List<string>();
			// Appends disconnect, config removal, manual IPv4 setup and reconnect commands for the
			// ethernet service named after the lower-case MAC to the connman script, then runs the
			// script, which RunCommands sends once without retrying.
			commands.Add("echo '/usr/bin/connmanctl disconnect ethernet_" + macFragment + "_cable' >> " + ConnmanStaticScript);
			commands.Add("echo 'rm /rw/shared/var/lib/connman/network.config' >> " + ConnmanStaticScript);
			commands.Add("echo '/usr/bin/connmanctl config ethernet_" + macFragment + "_cable --ipv4 manual " + networkComponent.VersionList[0] + " 255.255.255.0 " + GetGateway(networkComponent.VersionList[0]) + "' >> " + ConnmanStaticScript);
			commands.Add("echo '/usr/bin/connmanctl connect ethernet_" + macFragment + "_cable' >> " + ConnmanStaticScript);
			commands.Add("/bin/chmod +x " + ConnmanStaticScript);
			commands.Add("echo $?");
			RunCommands(commands, out response);
			RunCommand(ConnmanStaticScript);
		}

		/// <summary>
		/// Gets the gateway based on the address provided.
		/// </summary>
		/// <param name="networkAddress">Network address to get.</param>
		/// <returns>String of the gateway address.</returns>
		private string GetGateway(string networkAddress)
		{
			// Keeps the first three dotted fields and ends with 1, so a.b.c.d gives a.b.c.1; an
			// address with fewer than three fields throws.
			string[] splitAddress = networkAddress.Split(new char[] { '.' });
			return splitAddress[0] + "." + splitAddress[1] + "." + splitAddress[2] + ".1";
		}

		/// <summary>
		/// Creates a partition if there is enough room after the last known partition.
		/// </summary>
		/// <param name="devicePath">Path to operate from.</param>
		/// <param name="rootMountDevice">Current root device.</param>
		/// <param name="partitionComponent">Partition to create.</param>
		private void CreatePartition(string devicePath, string rootMountDevice, ref bool rebootToContinue, MatroxSv2FirmwareComponents.PartitionInformation partitionComponent)
		{
			int partitionSize = GetPartitionSize(devicePath, partitionComponent.Path);
			bool createSpace = false;

			// +N means at least N sectors. A larger partition adopts its current size as the
			// version and is left alone; a smaller one is recreated to fill the free space.
			if (partitionComponent.VersionList[0].StartsWith("+"))
			{
				int recommendedMinSize = Convert.ToInt32(partitionComponent.VersionList[0].Substring(1));
				if (partitionSize > recommendedMinSize)
				{
					partitionComponent.VersionList[0] = partitionSize.ToString();
				}
				else
				{
					createSpace = true;
				}
			}

			// Nothing happens when the partition exists with exactly the requested size.
			if (partitionSize == 0 || createSpace || partitionSize.ToString() != partitionComponent.VersionList[0])
			{
				List<string> response;
				List<string> commands = new List<string>();
				bool deletePartition = false;

				// Paths 3 and p3 both give partition number 3.
				int partitionNumber = partitionComponent.Path.Length == 1 ? Convert.ToInt32(partitionComponent.Path) : Convert.ToInt32(partitionComponent.Path.Substring(1));

				// Make sure that anything to be overwritten has been unmounted
				mountLocker.EnterUpgradeableReadLock();
				string mountPath = GetPartitionMountPath(devicePath + partitionComponent.Path);
				mountLocker.ExitUpgradeableReadLock();

				// Prefix for sibling partitions: for path p3 it is devicePath plus p, for path 3
				// it is just devicePath.
				string partitionPrefix = devicePath + (partitionComponent.Path.Length > 1 ? partitionComponent.Path.Substring(0, partitionComponent.Path.Length - 1) : string.Empty);

				// Before a mounted partition 2 is replaced, its connman state is archived to
				// connman.tar.gz on partition 1.
				if (partitionNumber == 2 && !string.IsNullOrWhiteSpace(mountPath))
				{
					string devicePartition1Path = MountPartition(partitionPrefix + "1", true);
					if (!string.IsNullOrWhiteSpace(devicePartition1Path))
					{
						// Save connman.tar.gz information before overwriting
						RunCommand("cd " + mountPath + "/shared/var/lib/connman/ ; tar -zcf " + devicePartition1Path + "/connman.tar.gz ./ ; echo $?");
					}
				}

				// An existing partition is deleted, except partition 1 of the disk being run from
				// another partition; in that case the error is reported and an exception thrown.
				if (partitionSize > 0)
				{
					if (rootMountDevice.Contains(devicePath) && !rootMountDevice.EndsWith("1") && partitionComponent.Path.EndsWith("1"))
					{
						string errorText = GetResource("ErrorCannotDeletePartition") + GetResource("ErrorUpdateCannotProceed");
						ProgressReport(-1, errorText);
						throw new System.Exception(errorText);
					}
					else
					{
						deletePartition = true;
					}
				}

				ProgressReport(-1, GetResource("UpdatingComponent").Replace("%name%", partitionComponent.FriendlyName));
				// On the booted disk only the target is dismounted; on any other disk, partitions
				// 4 down to 0 are all dismounted.
				if (rootMountDevice.Contains(devicePath))
				{
					if (!string.IsNullOrWhiteSpace(mountPath))
					{
						DismountPartition(devicePath + partitionComponent.Path, 3);
					}
				}
				else
				{
					for (int indexToUnmount = 4; indexToUnmount >= 0; indexToUnmount--)
					{
						DismountPartition(partitionPrefix + indexToUnmount.ToString(), 3);
					}
				}

				// The write lock blocks all mounting while the partition table changes.
				mountLocker.EnterWriteLock();

				// Delete the partitions from the one being updated to the last one
				if (deletePartition)
				{
					commands.Clear();
					commands.Add("echo '#!/bin/sh' > /tmp/part.sh");
					commands.Add("echo 'cat <<EOF | /sbin/fdisk -u " + devicePath + "' >> /tmp/part.sh");
					// Deletes partitions 4 down to the target through a here-document fed to
					// fdisk, so every later partition goes too: target 3 removes 4 and then 3.
					for (int indexToDelete = 4; indexToDelete >= partitionNumber; indexToDelete--)
					{
						commands.Add("echo 'd' >> /tmp/part.sh");
						commands.Add("echo '" + indexToDelete.ToString() + "' >> /tmp/part.sh");
					}
					commands.Add("echo 'w' >> /tmp/part.sh");
					commands.Add("echo 'EOF' >> /tmp/part.sh");
					commands.Add("/bin/chmod +x /tmp/part.sh");
					commands.Add("/tmp/part.sh ; echo $?");
					RunCommands(commands, out response);
				}
				int lastBlock = GetLastPartitionBlock(devicePath);

				// Create the partition
				commands.Clear();
				commands.Add("echo '#!/bin/sh' > /tmp/part.sh");
				commands.Add("echo 'cat <<EOF | /sbin/fdisk -u " + devicePath + "' >> /tmp/part.sh");
				commands.Add("echo 'n' >> /tmp/part.sh");
				commands.Add("echo 'p' >> /tmp/part.sh");
				commands.Add("echo '" + partitionNumber.ToString() + "' >> /tmp/part.sh");
				// The new primary partition starts one sector past the last remaining one, or at
				// fdisk's default when none remain. Its size is +N sectors, or for createSpace the
				// default, which takes the rest of the free space.
				if (lastBlock == 0)
				{
					commands.Add("echo ' ' >> /tmp/part.sh");
				}
				else
				{
					commands.Add("echo '" + (lastBlock + 1).ToString() + "' >> /tmp/part.sh");
				}
				commands.Add("echo '" + (createSpace ? " " : "+" + partitionComponent.VersionList[0]) + "' >> /tmp/part.sh");
				commands.Add("echo 'w' >> /tmp/part.sh");
				commands.Add("echo 'EOF' >> /tmp/part.sh");
				commands.Add("/bin/chmod +x /tmp/part.sh");
				commands.Add("/tmp/part.sh ; echo $?");
				RunCommands(commands, out response);

				// If the write fails, all partitions of another disk are dismounted and the table
				// is written again; a second failure sets rebootToContinue. The new partition is
				// formatted ext4 only when the first write succeeds.
				if (response[response.Count - 1] != "0")
				{
					if (!rootMountDevice.Contains(devicePath))
					{
						for (int indexToUnmount = 4; indexToUnmount >= 0; indexToUnmount--)
						{
							DismountPartition(partitionPrefix + indexToUnmount.ToString(), 3);
						}
					}

					// Try writing the partition table again
					commands.Clear();
					commands.Add("echo '#!/bin/sh' > /tmp/part.sh");
					commands.Add("echo 'cat <<EOF | /sbin/fdisk -u " + devicePath + "' >> /tmp/part.sh");
					commands.Add("echo 'w' >> /tmp/part.sh");
					commands.Add("echo 'EOF' >> /tmp/part.sh");
					commands.Add("/bin/chmod +x /tmp/part.sh");
					commands.Add("/tmp/part.sh ; echo $?");
					RunCommands(commands, out response);

					if (response[response.Count - 1] != "0")
					{
						rebootToContinue = true;
					}
				}
				else
				{
					RunCommand("yes | mkfs.ext4 " + devicePath + partitionComponent.Path);
				}

				mountLocker.ExitWriteLock();

				System.Threading.Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Registers each group once; blank group names get no lock, so LockItem never serializes
		/// components without a group.
		/// </summary>
		private void AddItemLockToList(string name)
		{
			if (!string.IsNullOrWhiteSpace(name))
			{
				bool lockExits = false;
				foreach (ItemLock lockPiece in itemLockList)
				{
					if (lockPiece.Name == name)
					{
						lockExits = true;
						break;
					}
				}
				if (!lockExits)
				{
					itemLockList.Add(new ItemLock(name));
				}
			}
		}

		/// <summary>
		/// Enters or exits the named group's write lock; unknown or blank names do nothing. Errors,
		/// such as exiting a lock this thread does not hold, are logged rather than thrown.
		/// </summary>
		private void LockItem(string name, bool lockItem)
		{
			if (!string.IsNullOrWhiteSpace(name))
			{
				foreach (ItemLock lockPiece in itemLockList)
				{
					if (lockPiece.Name == name)
					{
						try
						{
							if (lockItem)
							{
								lockPiece.Locker.EnterWriteLock();
							}
							else
							{
								lockPiece.Locker.ExitWriteLock();
							}
						}
						catch (Exception ex)
						{
							Log.Error("LockItem(\"" + name + "\", " + lockItem + ") threw an exception: ", ex);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Pulls in the components a selected one depends on. RequiredAfter components are moved or
		/// appended to the end so they follow it; when absent they are taken from the package list
		/// and marked AddedByParent. RequiredBefore components are inserted at their
		/// RequiredBeforeIndex. Both branches recurse into the added component's RequiredAfter
		/// list, and untargeted components are never added.
		/// </summary>
		private void IncludeRequiredComponents(MatroxSv2FirmwareComponents.FirmwareComponent firmwareComponent, ref List<MatroxSv2FirmwareComponents.FirmwareComponent> componentListBeingAddedInto, List<MatroxSv2FirmwareComponents.FirmwareComponent> componentListProvided, string devicePath, string rootMountDevice)
		{
			foreach (string name in firmwareComponent.RequiredAfterList)
			{
				bool foundComponent = false;
				for (int index2 = 0; index2 < componentListBeingAddedInto.Count; index2++)
				{
					MatroxSv2FirmwareComponents.FirmwareComponent componentBeingChecked = componentListBeingAddedInto[index2];
					if (componentBeingChecked.Name == name)
					{
						// A component already added on behalf of another parent stays where it is;
						// one selected on its own is moved to the end so it comes after this
						// component.
						if (componentBeingChecked.AddedByParent)
						{
							foundComponent = true;
							break;
						}
						else
						{
							componentListBeingAddedInto.RemoveAt(index2);
						}

						if (!MatroxSv2FirmwareComponents.IsComponentTargetedMatch(componentBeingChecked, ProductInformation))
						{
							break;
						}

						// Add the component to the complete list and maintain the dependency order
						componentListBeingAddedInto.Add(componentBeingChecked);

						foundComponent = true;
						break;
					}
				}
				if (!foundComponent)
				{
					for (int index2 = 0; index2 < componentListProvided.Count; index2++)
					{
						if (componentListProvided[index2].Name == name)
						{
							if (!MatroxSv2FirmwareComponents.IsComponentTargetedMatch(componentListProvided[index2], ProductInformation))
							{
								break;
							}
							// The current version is quoted only for components with real version
							// strings when the root device is known; offline comparison passes
							// null and gets the plain message.
							if (componentListProvided[index2].VersionList[0].Length < 3 || string.IsNullOrWhiteSpace(rootMountDevice))
							{
								ProgressReport(-1, GetResource("AddingRequiredComponent").Replace("%name%", componentListProvided[index2].FriendlyName));
							}
							else
							{
								string version = null;
								GetComponentVersion(componentListProvided[index2], devicePath, rootMountDevice, out version);
								ValidateVersionString(ref version, componentListProvided[index2]);
								ProgressReport(-1, GetResource("AddingRequiredComponentVersion").Replace("%name%", componentListProvided[index2].FriendlyName).Replace("%version%", version));
							}
							componentListBeingAddedInto.Add(componentListProvided[index2]);
							componentListProvided[index2].AddedByParent = true;

							// Search required after list for these components
							if (componentListProvided[index2].RequiredAfterList.Count > 0)
							{
								IncludeRequiredComponents(componentListProvided[index2], ref componentListBeingAddedInto, componentListProvided, devicePath, rootMountDevice);
							}
							break;
						}
					}
				}
			}

			foreach (string name in firmwareComponent.RequiredBeforeList)
			{
				bool foundComponent = false;
				for (int index2 = 0; index2 < componentListBeingAddedInto.Count; index2++)
				{
					MatroxSv2FirmwareComponents.FirmwareComponent componentBeingChecked = componentListBeingAddedInto[index2];
					if (componentBeingChecked.Name == name)
					{
						// A targeted RequiredBefore component already in the list stays where it
						// is; an untargeted one is removed.
						if (MatroxSv2FirmwareComponents.IsComponentTargetedMatch(componentBeingChecked, ProductInformation))
						{
							foundComponent = true;
							break;
						}
						else
						{
							componentListBeingAddedInto.RemoveAt(index2);
						}

						break;
					}
				}
				if (!foundComponent)
				{
					for (int index2 = 0; index2 < componentListProvided.Count; index2++)
					{
						if (componentListProvided[index2].Name == name)
						{
							if (!MatroxSv2FirmwareComponents.IsComponentTargetedMatch(componentListProvided[index2], ProductInformation))
							{
								break;
							}
							if (componentListProvided[index2].VersionList[0].Length < 3)
							{
								ProgressReport(-1, GetResource("AddingRequiredComponentBefore").Replace("%name%", componentListProvided[index2].FriendlyName).Replace("%parent%", firmwareComponent.FriendlyName));
							}
							else
							{
								string version = null;
								GetComponentVersion(componentListProvided[index2], devicePath, rootMountDevice, out version);
								ValidateVersionString(ref version, componentListProvided[index2]);
								ProgressReport(-1, GetResource("AddingRequiredComponentBeforeVersion").Replace("%name%", componentListProvided[index2].FriendlyName).Replace("%parent%", firmwareComponent.FriendlyName).Replace("%version%", version));
							}
							// RequiredBeforeIndex was the list length when CanUpdate skipped this
							// component, so it is inserted where it would have been selected,
							// ahead of components added later.
							componentListBeingAddedInto.Insert(componentListProvided[index2].RequiredBeforeIndex, componentListProvided[index2]);

							// Search required after list for these components
							if (componentListProvided[index2].RequiredAfterList.Count > 0)
							{
								IncludeRequiredComponents(componentListProvided[index2], ref componentListBeingAddedInto, componentListProvided, devicePath, rootMountDevice);
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines if the root mount folder has write access.
		/// </summary>
		/// <returns>True if the root part has write access, false otherwise.</returns>
		private bool RootMountHasWriteAccess()
		{
			List<string> response;
			RunCommand("mount", out response);
			// Only the first mount line is inspected, taken as the root entry; (rw in it means
			// writable.
			return response[0].Contains("(rw");
		}

		/// <summary>
		/// Gets the device path of the desired mount point.
		/// </summary>
		/// <param name="mountPath">The mount point.</param>
		/// <returns>Device of path of mount point, empty if not found.</returns>
		private string GetMountPathPartition(string mountPath)
		{
			Log.Debug("Entering MatroxSv2Firmware.GetMountPathPartition with mountPath=" + mountPath);
			string partitionLabel = string.Empty;
			List<string> response = null;

			RunCommand("mount | grep \"" + mountPath + "\" ; echo $?", out response);
			if (response[response.Count - 1] == "0")
			{
				// The first field of the matching mount line is the device; the result is empty
				// when no line matches.
				partitionLabel = response[0].Split()[0];
			}
			Log.Debug("Exiting MatroxSv2Firmware.GetMountPathPartition with partitionLabel=" + partitionLabel);
			return partitionLabel;
		}

		/// <summary>
		/// Gets the largest block size, up to 1024, that divides the file size.
		/// </summary>
		/// <param name="fileSize">The file size.</param>
		/// <returns>Block size.</returns>
		private int GetBlockSize(int fileSize)
		{
			int blockSize = 1024;
			// Halves from 1024 until the value divides fileSize: 1536 gives 512, 3000 gives 8, any
			// odd size gives 1 and 0 gives 1024. The loop always ends because every integer is
			// divisible by 1.
			while ((fileSize % blockSize) != 0)
			{
				blockSize /= 2;
			}
			return blockSize;
		}

		/// <summary>
		/// Verifies if the provided version is equal or newer than the reference version.
		/// </summary>
		/// <param name="currentVersion">Version to check.</param>
		/// <param name="referenceVersion">Reference version to verify against.</param>
		/// <returns>True if the version is newer or equal, false otherwise.</returns>
		private bool VersionEqualOrNewer(string currentVersion, string referenceVersion)
		{
			bool isNewer = true;
			try
			{
				Log.Debug("Entering MatroxSv2Firmware.VersionEqualOrNewer with currentVersion: " + currentVersion + " and referenceVersion: " + referenceVersion);

				// An empty reference counts as satisfied and an empty current version as older.
				// Dashes become dots, fields compare numerically from left to right, and missing
				// fields count as 0: 1.2.10 against 1.2.9 is newer, and 1.2 against 1.2.0 is
				// equal. A non-numeric field throws and gives false.
				if (referenceVersion.Length == 0)
				{
					return true;
				}
				if (currentVersion.Length == 0)
				{
					return false;
				}
				if (referenceVersion.Contains("-"))
				{
					referenceVersion = referenceVersion.Replace('-', '.');
				}
				if (currentVersion.Contains("-"))
				{
					currentVersion = currentVersion.Replace('-', '.');
				}
				string[] currentVersionSplit = currentVersion.Split('.');
				string[] referenceVersionSplit = referenceVersion.Split('.');
				int maxLength = referenceVersionSplit.Length > currentVersionSplit.Length ? referenceVersionSplit.Length : currentVersionSplit.Length;
				for (int i = 0; i < maxLength; i++)
				{
					int currentVal = currentVersionSplit.Length > i ? Convert.ToInt32(currentVersionSplit[i], System.Globalization.CultureInfo.InvariantCulture.NumberFormat) : 0;
					int referenceVal = referenceVersionSplit.Length > i ? Convert.ToInt32(referenceVersionSplit[i], System.Globalization.CultureInfo.InvariantCulture.NumberFormat) : 0;
					if (currentVal > referenceVal)
					{
						break;
					}
					else if (currentVal < referenceVal)
					{
						isNewer = false;
						break;
					}
				}

				Log.Debug("Exiting MatroxSv2Firmware.VersionEqualOrNewer");
			}
			catch (Exception ex)
			{
				Log.Debug("Exception occurred in VersionEqualOrNewer: " + ex);
				isNewer = false;
			}
			return isNewer;
		}

		/// <summary>
		/// Validates the provided version, if not valid it provides a default one.
		/// </summary>
		/// <param name="version">Version to validate.</param>
		private void ValidateVersion(ref string version)
		{
			Log.Debug("Entering MatroxSv2Firmware.ValidateVersion with version: " + version);
			bool isValid = false;
			if (version.Length > 0)
			{
				// Needs exactly four dot-separated integers; 1.2.3 or 1.2.x.4 is replaced with
				// DefaultVersion.
				string[] parts = version.Split('.');
				isValid = parts.Length == 4;
				if (isValid)
				{
					for (int i = 0; i < 4; i++)
					{
						try
						{
							Convert.ToInt32(parts[i]);
						}
						catch (Exception ex)
						{
							Log.Error("Exception occurred in MatroxSv2Firmware.ValidateVersion", ex);
							isValid = false;
							break;
						}
					}
				}
			}
			if (!isValid)
			{
				version = DefaultVersion;
			}
			Log.Debug("Exiting MatroxSv2Firmware.ValidateVersion");
		}

		/// <summary>
		/// Inflates a raw deflate stream, without zlib or gzip headers, into a new array.
		/// </summary>
		private static byte[] Decompress(byte[] data)
		{
			MemoryStream input = new MemoryStream(data);
			MemoryStream output = new MemoryStream();
			using (DeflateStream dstream = new DeflateStream(input, CompressionMode.Decompress))
			{
				dstream.CopyTo(output);
			}
			return output.ToArray();
		}

		/// <summary>
		/// Per-group state: the lock that serializes version queries for the group, the group's
		/// components for the current batch, and IndexList, parallel to that list, giving each
		/// component's slot in a shared version array.
		/// </summary>
		private class ItemLock
		{
			public ItemLock(string name)
			{
				Name = name;
				Locker = new System.Threading.ReaderWriterLockSlim();
				FirmwareComponentList = new List<MatroxSv2FirmwareComponents.FirmwareComponent>();
				IndexList = new List<int>();
			}

			private ItemLock() { }

			public System.Threading.ReaderWriterLockSlim Locker { get; private set; }

			public string Name { get; private set; }

			public List<MatroxSv2FirmwareComponents.FirmwareComponent> FirmwareComponentList { get; private set; }

			public List<int> IndexList { get; private set; }
		}
	}
}
