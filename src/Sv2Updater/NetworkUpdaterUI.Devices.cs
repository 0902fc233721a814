/*
 * Turns a device reported by discovery into a tracked device that is identified, authenticated and
 * checked against the loaded firmware packages. A device that is already tracked only has its new
 * address recorded. Any other device is probed in order: an optional ping, then the updater
 * service version. That version picks one of three ways to read identity: the legacy deviceinfo
 * endpoint, the authenticated API on port 8443, or a ContactDevice fallback run on its own thread.
 * Product information is then built and matched against fileContentsList, the device is
 * authenticated, CanUpdate runs and the device is selected in progressTracker. The method shares
 * the form's bandwidth counter, addressTransitionList, updateParameters and the static
 * MatroxSv2Firmware.Rebrand flag, and it stops early whenever detection ends for a device that was
 * not contacted by IP.
 */
using Matrox;
using MelvaDex.Configure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Utilities.Device;
using File = System.IO.File;
using Version=Matrox.VersionInformation;

namespace Sv2Updater
{
	public partial class NetworkUpdaterUI : Form
	{
		/// <summary>
		/// Detect a device included in the list and prepare it for update.
		/// </summary>
		public void DeviceLocatedEx(DeviceLocater.Device device, bool requirePing = false, bool forceRefresh = false)
		{
			try
			{
				// The first lookup uses the serial number the locater reported. It is repeated
				// later with the serial number read from the device itself.
				DeviceProgressIndicatorControl item = progressTracker.FindItem(device.SerialNumber);

				bool deviceAlreadyFound = item != null;

				bool redoDetection = false;
				// RedoDetection forces a full probe even for a device that is already tracked.
				redoDetection = device?.RedoDetection ?? false;

				// A tracked device with no refresh or redo only has its address reconciled here,
				// with no network contact. Otherwise it is probed only when no update is running,
				// unless it was reached by IP address or a redo was requested.
				if (deviceAlreadyFound && !forceRefresh && !redoDetection)
				{
					if (item.Address != device.Address) //check if address is different
					{
						//add to the address change list which will be queried later
						addressTransitionList.Add(new Matrox.NameValuePair(item.Address, device.Address));
						// addressTransitionList keeps old/new address pairs, and the tracker
						// entry, keyed by serial number, takes the new address.
						progressTracker.SetAddress(device.SerialNumber, device.Address);
					}
				}
				else if (!UpdateInProgress || device.ContactedByIpAddress || redoDetection)
				{
					// Every probe raises bandwidth usage here and the finally block lowers it
					// again by 1 for web-updatable legacy devices (already lowered by 9 when
					// found) and 10 otherwise, so the calls must stay paired.
					AdjustBandwidthUsage(true, 10);
				
					/* Declare information */
					Version updaterServiceVersion;
					updaterServiceVersion = default(Version);
					// A CurrentVersion of -1 means no updater service answered. It stays -1 when
					// forceSshUpdate skips the query, so the legacy branch is not taken and the
					// Configure button at the end stays hidden.
					updaterServiceVersion.CurrentVersion = -1;

					// Set only on the deviceinfo path. It later turns on a write test, skips
					// Unlock for unsupported devices and switches the device to SSH for packages
					// without password protection.
					bool legacy = false;
					// Stays set when legacy is later cleared for the SSH path.
					bool bandwidthLowered = false;

					// Cancellation exceptions end the probe silently. Other exceptions are
					// reported only when the tracker already has this address. The finally block
					// always restores the bandwidth count.
					try
					{
						/* Declare a temporary variables */
						MatroxSv2NetworkDevice networkDevice;
						bool goodDevice;

						bool deviceContacted = false;

						// The ping runs only when requested and when the folder separator is a
						// backslash. In every other case, contact is assumed.
						if (requirePing && folderCharacter == '\\')
						{
							string address = WebUpdaterClient.GetIPAddressFromUnknownAddress(device.Address);

							// There are three pings, each with a 60 ms timeout and a 2 s pause
							// after each failure. A device that never answers costs about 3 × (60
							// ms + 2 s) ≈ 6.2 s before deviceContacted stays false.
							int attempts = 3;
							Ping p = new Ping();

							while (!deviceContacted && attempts > 0)
							{
								PingReply pr = p.Send(address, 60);
								deviceContacted = (pr.Status == IPStatus.Success);
								if (deviceContacted == false)
								{
									attempts--;
									Thread.Sleep(2000);
								}
							}
						}
						else
						{
							deviceContacted = true;
						}

						// This check recurs at each stage. A device found by discovery, not by IP,
						// is dropped once detection stops, so cancelling detection ends the probe
						// at the next check.
						if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
						{
							deviceContacted = false;
						}

						if (deviceContacted)
						{
							networkDevice = null;
							goodDevice = false;
							List<Matrox.NameValuePair> deviceInfoResult = null;
							if (device.Address.Length > 16)
							{
								//Must be an IPv6 address. Enable UPNP search offline in case device cannot ping.
								launchUpnpDuringUpdate = true;
							}

							// With forceSshUpdate set, both web paths are skipped.
							// deviceInfoResult stays null and goodDevice stays false, so identity
							// comes from the ContactDevice fallback.
							if (!forceSshUpdate)
							{
								/* Contact the device via the webservice/deviceinfo */
								updaterServiceVersion = WebUpdaterClient.GetUpdaterServiceVersion(device.Address);

								// Forcing CurrentVersion to -1 when branding without update on a
								// service below version 7 makes the deviceinfo condition below
								// fail, so the device takes the authenticated API branch. Invoke
								// runs the checkbox change on the form's UI thread.
								if (MatroxSv2Firmware.Rebrand && brandingWithoutUpdate && updaterServiceVersion.CurrentVersion < 7)
								{
									// this should prevent branding without update for branded updates until modified updater services can be deployed.
									updaterServiceVersion.CurrentVersion = -1;
									this.Invoke((MethodInvoker)(() =>
									{
										SetCheckBoxState(CheckBoxDeployLocally, false);
									}));
								}

								// With MinimumSupportedVersion 0 and a reachable service, the
								// deviceinfo endpoint is used. The 9 released here plus the 1
								// released in finally balances the 10 taken above.
								if (updaterServiceVersion.MinimumSupportedVersion == 0 && updaterServiceVersion.CurrentVersion > -1) //72xx and 5404
								{
									/* Contacted the device via deviceinfo, we have one of three different device:
									 *  - 7204
									 *  - 7408
									 *  - 5404
									 */
									AdjustBandwidthUsage(false, 9);
									bandwidthLowered = true;
									legacy = true;

									/* Store the output information from the device */
									deviceInfoResult = WebUpdaterClient.GetDeviceInfo(device.Address, "/api/updater/info", null, null, false, null, "");

									//review the serial number returned for empty and flag as not goodDevice if so
									if (deviceInfoResult != null)
									{
										// A null or empty reply leaves goodDevice false, which
										// sends the device to the fallback below.
										goodDevice = deviceInfoResult.Count > 0;
									}
								}
								else                               // 70xx & garvevik
								{
									// Any failure in this block is swallowed and leaves goodDevice
									// false, so the ContactDevice fallback decides whether the
									// device is usable.
									try
									{
										networkDevice = new Matrox7112Device(device.Address, new UpdateDelegate(ProgressReport), SourceFolder, HostAddress, device.SerialNumber, Resources, "admin", "admin", "null", extraLogging);

										networkDevice.Authenticator = new Authenticator7112(this, Resources, false);

										networkDevice.Authenticated = networkDevice.Authenticator.Authenticate(device.Address, networkDevice.Identifier, false);

										// Without a stored name/value credential pair, the device
										// counts as unauthenticated whatever Authenticate
										// returned.
										if (networkDevice.Authenticator.authenticatedUserNamePassword == null)
										{
											networkDevice.Authenticated = false;
										}
										else
										{
											networkDevice.UserName = networkDevice.Authenticator.authenticatedUserNamePassword.Name;
											networkDevice.Password = networkDevice.Authenticator.authenticatedUserNamePassword.Value;
											// A user name containing '@' switches to token mode.
											// The same test selects token use in the GetDeviceInfo
											// call that follows.
											if ((networkDevice.UserName.Contains("@")) && (networkDevice.Authenticated))
											{
												networkDevice.Token = networkDevice.Authenticator.authenticatedToken; //invokes token parsing
											}
										}

										/* Store the output information from the device */
										deviceInfoResult = WebUpdaterClient.GetDeviceInfo(device.Address, ":8443/api/v1/device/info", networkDevice.UserName, networkDevice.Password, networkDevice.UserName.Contains("@"),
											networkDevice.Token, "8443");

										// Each key is normalized: tabs, newlines, carriage returns
										// and quotes are stripped, lowercase "vendor" becomes
										// "manufacturer", and the result is upper-cased. For
										// example, "\"vendor\"\n" becomes MANUFACTURER. Values
										// lose their quotes and surrounding spaces. This
										// normalization lets the uppercase switch below match.
										foreach(Matrox.NameValuePair nvp in deviceInfoResult)
										{
											string fixedName = System.Text.RegularExpressions.Regex.Replace(nvp.Name, @"\t|\n|\r", "");
											fixedName = fixedName.Replace("\"", string.Empty);
											if(fixedName == "vendor")
											{
												fixedName = "manufacturer";
											}
											nvp.Name = fixedName.ToUpper();
											nvp.Value = nvp.Value.Replace("\"", string.Empty).Trim();
										}
										
										device.UniqueIdentifier = networkDevice.UniqueIdentifier.Trim();
										deviceContacted = true;

										goodDevice = true;

										deviceAlreadyFound = true;
									}
									catch(Exception)
									{
									}
								}
							}

							if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
							{
								deviceContacted = false;
							}

							if (deviceContacted)
							{
								/* Confirm the webservice/deviceinfo contact was successful */
								if (goodDevice)
								{
									/* Update the device with the "deviceinfo" */
									DevicePersistentInfoUpdater devInfo = new DevicePersistentInfoUpdater(deviceInfoResult);

									// Update the serial number
									string serialNumber = devInfo.GetValueFromCombinedPersistentInfo("SerialNumber".ToUpper(), null);
									// The serial number from deviceinfo replaces the one the
									// locater gave. Every later tracker call keyed by serial uses
									// it.
									device.SerialNumber = serialNumber;

									/* Check if device already discovered/found */
									item = progressTracker.FindItem(serialNumber);
									deviceAlreadyFound = item != null;
									// If the device is already tracked under another address, only
									// the transition is recorded. Clearing goodDevice makes the
									// identification steps below skip it, while networkDevice is
									// still set up.
									if (deviceAlreadyFound && !forceRefresh && item.Address != device.Address) //check if address is different
									{
										//add to the address change list which will be queried later
										addressTransitionList.Add(new Matrox.NameValuePair(item.Address, device.Address));
										progressTracker.SetAddress(device.SerialNumber, device.Address);
										goodDevice = false;
									}

									// On the deviceinfo path, no device object exists yet, so one
									// is built around devInfo. On the API path, the existing
									// authenticated object is kept and only its Firmware is
									// rebuilt with devInfo.
									if (networkDevice == null)
									{
										/* Update the device with the updater service with the device info
										 * without instantiated multiple instances of devices
										 */
										networkDevice = new MatroxSv2NetworkDevice(device.Address, new UpdateDelegate(ProgressReport), SourceFolder, HostAddress, device.SerialNumber, Resources, string.Empty, ProcessorInterleave, extraLogging, devInfo);
									}
									else
									{
										//Device already created. Pass updated DevicePersistentInfoUpdater to firmware.
										networkDevice.Firmware = new MatroxSv2Firmware(null, networkDevice.ReportUpdate,
											SourceFolder, Resources, null, devInfo);
									}
								}
								else
								{
									// The fallback runs only when legacy support is enabled.
									// ContactDevice runs on its own thread and writes
									// networkDevice and goodDevice through the captured locals.
									// The loop polls every 1 ms, so the thread can be aborted as
									// soon as detection stops.
									if (legacyGarvevikSupport || legacySv2Support)
									{
										Thread pendingContactThread = new Thread(() => ContactDevice(device, out networkDevice, out goodDevice));
										pendingContactThread.Start();

										while (pendingContactThread.IsAlive)
										{
											Thread.Sleep(1);
											if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
											{
												pendingContactThread.Abort();
												break;
											}
										}
									}
								}

								if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
								{
									goodDevice = false;
								}

								if (goodDevice)
								{
									deviceContacted = true;

									ProductInformation productInformation = null;

									// A null deviceInfoResult means identity came from the
									// fallback or SSH path, so product information must be read
									// over the device connection. That requires a successful Lock
									// first.
									if (deviceInfoResult == null)
									{
										if (networkDevice.Lock())
										{
											if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
											{
												deviceContacted = false;
											}
											else
											{
												// GetProductInformation also sets deviceContacted
												// through its out parameter, so a failed read stops
												// the steps below.
												Thread pendingContactThread = new Thread(() => GetProductInformation(networkDevice, out productInformation, out deviceContacted));
												pendingContactThread.Start();

												while (pendingContactThread.IsAlive)
												{
													Thread.Sleep(1);
													if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
													{
														pendingContactThread.Abort();
														break;
													}
												}
											} // end else
										} // end if
										else
										{
											// When the lock fails the unit is reported as locked;
											// its serial is read from the hostname over the
											// existing connection, and productInformation is
											// always null here, so the friendly name is not looked
											// up, and the unit is not identified further.
											deviceContacted = false;
											List<string> result;
											networkDevice.Firmware.RunCommand("cat /etc/hostname", out result);
											// Only the first line of the hostname output is used.
											// An empty result throws into the general catch below.
											device.SerialNumber = result[0];

											if (productInformation != null)
											{
												device.Name = WebUpdaterClient.GetFriendlyName(device.Address, productInformation.ProductIdentifier);
											}

											if (deviceAlreadyFound)
											{
												progressTracker.SetDevice(device.SerialNumber, networkDevice);
											}
											else
											{
												/* Pass the different informaiton back to our progress tracker for the tracking and addition of a new device */
												if (progressTracker.AddItem(device.SerialNumber, device.Name, networkDevice, device))
												{
													progressTracker.SetAddress(device.SerialNumber, device.Address);
													ProgressReport(-100, device.SerialNumber + ColonSpace + MatroxCommon.GetResourceString("ErrorUnitLocked"));

													progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.Locked);
												}
												// A requested cancellation leaves through the silent
												// OperationCanceledException catch, and the finally
												// block still releases bandwidth.
												device.cancelTokenSource.Token.ThrowIfCancellationRequested();
											}
										}
									}
									else
									{
										// The object starts empty with an empty temperature list.
										// For the 7112 device class it is replaced by the device's
										// own product information, and deviceinfo keys then
										// override single fields.
										productInformation = new ProductInformation();

										productInformation.FpgaTemperatureList = new List<Matrox.NameValuePair>();

										if (networkDevice is Matrox7112Device)
										{
											productInformation = networkDevice.GetProductInformation();
										}

										foreach (Matrox.NameValuePair nvp in deviceInfoResult)
										{
											// HARDWAREVERSION "3" sets revision 3, while "3a"
											// fails to parse and keeps the previous value.
											// MODELDESCRIPTION fills ProductIdentifier only while
											// it is blank, so a PRODUCTNAME that comes later still
											// overwrites it.
											switch(nvp.Name)
											{
											case "PRODUCTNAME":
												productInformation.ProductIdentifier = nvp.Value;
												break;
											case "PCBNUMBER":
												productInformation.PcbNumber = nvp.Value;	
												break;
											case "SERIALNUMBER":
												productInformation.SerialNumber = nvp.Value;
												break;
											case "SUBSYSID": //legacy garvevik (in the event graphql is disabled)
												productInformation.SubsysID = nvp.Value;
												break;
											case "HARDWAREVERSION":
												int hardwareRevision = 0;
												bool successHardwareRev = Int32.TryParse(nvp.Value, out hardwareRevision);
												if(!successHardwareRev)
												{
													break;
												}
												productInformation.HardwareRevision = hardwareRevision;
												break;
											case "MODELDESCRIPTION": //in the event that garvevik cannot provide the product name because graphql is disabled
												if (string.IsNullOrWhiteSpace(productInformation.ProductIdentifier))
												{
													productInformation.ProductIdentifier = nvp.Value;
												}
												break;
											}
										}

										device.cancelTokenSource.Token.ThrowIfCancellationRequested();

										// The stored product information is read later to choose
										// the authenticator and to apply branding.
										networkDevice.Firmware.ProductInformation = productInformation;
									}

									/* Now that we have the serial number, update the device (might revert an order change done by the user) in the queue */
									if (device.ContactedByIpAddress == false && deviceDetectionRunning == false)
									{
										deviceContacted = false;
									}
									if (deviceContacted)
									{
										/* Evaluate the tarred up firmware and make a match based on the UpdatePackageContents.ProductIdentifierList and the PCB/SubsysID */
										foreach (MatroxSv2FirmwareComponents.UpdatePackageContents fileContents in fileContentsList)
										{
											// Rebrand detection works on
											// UnbrandedProductIdentifier in the form pcb:subsys. A
											// device matches by PCB prefix and exact subsys ID.
											// For example, unbranded "1234:AB" matches PCB
											// "1234-02" with subsys "AB". The first
											// ProductIdentifierList entry, say "1234:CD", then
											// sets SubsysID to "CD". The first match wins.
											device.cancelTokenSource.Token.ThrowIfCancellationRequested();
											if (!String.IsNullOrWhiteSpace(fileContents.UnbrandedProductIdentifier))
											{
												string[] unbrandedIDs = fileContents.UnbrandedProductIdentifier.Split(':');

												if (productInformation.PcbNumber.StartsWith(unbrandedIDs[0]) && productInformation.SubsysID == unbrandedIDs[1])
												{
													/* Device is an Sv2, but is branded as a Garvevik or grain.ai (not both since we selected them independently from fileContentsList) */
													unbrandedIDs = fileContents.ProductIdentifierList[0].Split(':');
													productInformation.SubsysID = unbrandedIDs[1]; //update the subsys id to coordinate with the branded product for 7101 legacy support.

													updateParameters = updateParameters | UpdateParameters.ForceParFileUpdate;
													// Rebrand is static, so once set it also changes
													// matching, manufacturer checks and branding for
													// every device probed afterwards.
													MatroxSv2Firmware.Rebrand = true;

													break;
												}
											}
										}

										// From here on, the serial number reported in product
										// information is the tracker key.
										device.SerialNumber = productInformation.SerialNumber; //getting rid of this may be deceptive in the future, but wanted to start phasing out reliance on address (for maevexes)
										device.cancelTokenSource.Token.ThrowIfCancellationRequested();
										if (deviceAlreadyFound)
										{
											progressTracker.SetDevice(device.SerialNumber, networkDevice);
										}
										else
										{
											// The legacy device class keeps its existing name and
											// is not given a friendly name.
											if (!(networkDevice is MatroxGarvevikLegacyDevice))
											{
												device.Name = WebUpdaterClient.GetFriendlyName(device.Address, productInformation.ProductIdentifier);
											}

											/* Pass the different informaiton back to our progress tracker for the tracking and addition of a new device */
											if (progressTracker.AddItem(device.SerialNumber, device.Name, networkDevice, device))
											{
												progressTracker.SetAddress(device.SerialNumber, device.Address);
												ProgressReport(-11, device.SerialNumber + ": EMPTY");
												ProgressReport(1, device.SerialNumber + ColonSpace + MatroxCommon.GetResourceString("DeviceDetected").Replace("%address%", device.Address));
											}
											else
											{
												// Returning here skips all further checks for a
												// device the tracker did not accept. The finally
												// block still restores bandwidth.
												return;
											}
											device.cancelTokenSource.Token.ThrowIfCancellationRequested();
										}
										/* Reconcile the PCB part number, traditionally SV2 firmware packages listed the number without the 000 or -xx at the end that hardware revisions have */
										if (!productInformation.PcbNumber.Contains('-'))
										{
											// Adding "-00" gives every PCB number a revision.
											// "1234" becomes "1234-00", which the split on '-' and
											// the exact excluded-revision compare below rely on.
											productInformation.PcbNumber = productInformation.PcbNumber + "-00";
										}
										device.cancelTokenSource.Token.ThrowIfCancellationRequested();
										/* Attempt to match what we found in the firmware offering for this device */
										MatroxSv2FirmwareComponents.UpdatePackageContents firmwareContents = null;

										string modelName = null;

										foreach (MatroxSv2FirmwareComponents.UpdatePackageContents fileContent in fileContentsList)
										{
											bool foundMatchingHardware = false;

											// For the 7112 class, the PCB part before '-' is
											// compared. With no OEM model number, it must equal
											// the first product identifier. When rebranding, it
											// also matches if it ends with the model number's last
											// character: model "X9" matches part "12349".
											// Otherwise, the full PCB must start with the model
											// number.
											if (networkDevice is Matrox7112Device) // Sv2M
											{
												string partPCB = productInformation.PcbNumber.Split(new char[] { '-' })[0];

												string fileModelNumber = null;
												if (fileContent.OemProductInformation != null)
												{
													fileModelNumber = fileContent.OemProductInformation.ModelNumber;
												}

												if (string.IsNullOrWhiteSpace(fileModelNumber))
												{
													if (partPCB == fileContent.ProductIdentifierList[0])
													{
														foundMatchingHardware = true;
													}
												}
												else if (MatroxSv2Firmware.Rebrand) //product offering begins with Sv2M
												{
													if (partPCB == fileContent.ProductIdentifierList[0] || partPCB.EndsWith(fileModelNumber.Substring(fileModelNumber.Length - 1)))
													{
														foundMatchingHardware = true;
													}
												}
												else if (productInformation.PcbNumber.StartsWith(fileModelNumber))
												{
													foundMatchingHardware = true;
												}
											}
											else
											{
												foreach (string productIdentifier in fileContent.ProductIdentifierList)
												{
													device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													// Entries with a colon need both a PCB prefix match
													// and a case-insensitive subsys match, as in the
													// example given. Plain entries need only the prefix.
													if (productIdentifier.Contains(':')) //07043548-01:2017
													{
														string[] subsysIDSet = productIdentifier.Split(':'); //partnumber:subsysid

														if (productInformation.PcbNumber.StartsWith(subsysIDSet[0]) && productInformation.SubsysID.ToUpper() == subsysIDSet[1].ToUpper())
														{
															foundMatchingHardware = true;
															break;
														}
													}
													else if (productInformation.PcbNumber.StartsWith(productIdentifier))
													{
														foundMatchingHardware = true;
														break;
													}
												}
											}

											if (foundMatchingHardware)
											{
												device.cancelTokenSource.Token.ThrowIfCancellationRequested();
												// The manufacturer filter applies only when not
												// rebranding and both sides name a manufacturer, and
												// the comparison ignores case.
												string manufacturer = networkDevice.Firmware.DevicePersistentInfo.GetValueFromCombinedPersistentInfo("Manufacturer", string.Empty);

												if (!MatroxSv2Firmware.Rebrand && !String.IsNullOrWhiteSpace(manufacturer))
												{
													if (!String.IsNullOrWhiteSpace(fileContent.Manufacturer))
													{
														if (manufacturer.ToUpper() != fileContent.Manufacturer.ToUpper())
														{
															foundMatchingHardware = false;
														}
													}
												}

												if (foundMatchingHardware && fileContent.ExcludedPcbRevisionList.Count > 0)
												{
													// Exclusions compare the full PCB number, including
													// any "-00" added above, so "1234-00" in the list
													// excludes only that revision.
													foreach (string excludedPcbRevision in fileContent.ExcludedPcbRevisionList)
													{
														if (productInformation.PcbNumber == excludedPcbRevision)
														{
															foundMatchingHardware = false;
															break;
														}
													}
												}

												if (foundMatchingHardware)
												{
													firmwareContents = MatroxSv2FirmwareComponents.Copy(fileContent);

													// The model name chosen from ModelList by subsys ID
													// and product identifier becomes the product
													// identifier, the tracker name and the device name.
													// The loop stops at the first package that survives
													// every filter.
													modelName = MatroxSv2FirmwareComponents.GetModelFromList(firmwareContents.ModelList, productInformation.SubsysID, productInformation.ProductIdentifier);
													productInformation.ProductIdentifier = modelName;
													progressTracker.SetName(device.SerialNumber, modelName);
													device.Name = modelName;

													networkDevice.UniqueIdentifier = productInformation.SerialNumber;
													break;
												}
												device.cancelTokenSource.Token.ThrowIfCancellationRequested();
											}
										}

										// With no matching package, the device is reported
										// unsupported and, except on the legacy web path,
										// unlocked. It stays in the tracker.
										if (firmwareContents == null)
										{
											ProgressReport(-100, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorUnsupported")}");
											if (!legacy)
											{
												networkDevice.Unlock();
											}
											device.cancelTokenSource.Token.ThrowIfCancellationRequested();
										}
										else
										{
											device.cancelTokenSource.Token.ThrowIfCancellationRequested();
											// For password-protected packages, authentication is
											// required for the 7112 class and for legacy devices.
											// For other devices it is required only when the
											// standard file system component resolves to the "/"
											// mount. If that component is missing, mountPath stays
											// null and no authentication is needed.
											if (firmwareContents.PasswordProtected != MatroxSv2FirmwareComponents.PasswordSupport.None)
											{
												bool needsWriteTest = false;
												if (networkDevice is Matrox7112Device)
												{
													needsWriteTest = true;
												}
												else if (!forceSshUpdate || MatroxSv2FirmwareComponents.ForceScpFileCopy)
												{
													if (legacy)
													{
														needsWriteTest = true;
													}
													else
													{
														string mountPath = null;
														foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in firmwareContents.FirmwareComponentList)
														{
															if (component.Name.ToUpper() == "STANDARD_FILE_SYSTEM")
															{
																mountPath = networkDevice.Firmware.GetPartitionMountPath(firmwareContents.DevicePath + component.Path);
																break;
															}
														}

														if (mountPath == "/")
														{
															needsWriteTest = true;
														}
													}
												}

												// The authenticator is chosen by device class and by
												// "RECORDER" in the product identifier. The 7112
												// class keeps the authenticator created during its
												// first contact and is not re-authenticated, so an
												// earlier failure lands in the report below.
												if (needsWriteTest && !networkDevice.Authenticated)
												{
													device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													if (networkDevice is MatroxGarvevikLegacyDevice)
													{
														networkDevice.Authenticator = new AuthenticatorGarvevik1(this, Resources, false);
													}
													else if (networkDevice.Firmware.ProductInformation.ProductIdentifier.ToUpperInvariant().Contains("RECORDER"))
													{
														networkDevice.Authenticator = new AuthenticatorTalmevel(this, Resources, true);
													}
													else if (!(networkDevice is Matrox7112Device))
													{
														networkDevice.Authenticator = new AuthenticatorSv2(this, Resources, true);
													}
													networkDevice.Authenticator.DeviceSupportsWebUpdate = legacy;

													// The default password is accepted unless the
													// package demands full protection and the update was
													// started by a user.
													if (firmwareContents.PasswordProtected != MatroxSv2FirmwareComponents.PasswordSupport.Full || automaticallyStartUpdate)
													{
														networkDevice.Authenticator.AlwaysAllowDefaultPassword = true;
													}

													if (networkDevice is MatroxGarvevikLegacyDevice)
													{
														// The legacy class authenticates only while its web
														// service runs; otherwise it is treated as
														// authenticated.
														if (((MatroxGarvevikLegacyFirmware)networkDevice.Firmware).IsWebServiceRunning())
														{
															networkDevice.Authenticated = networkDevice.Authenticator.Authenticate(networkDevice.Identifier, networkDevice.UniqueIdentifier, true);
														}
														else
														{
															networkDevice.Authenticated = true;
														}
													}
													else if (!(networkDevice is Matrox7112Device))
													{
														networkDevice.Authenticated = networkDevice.Authenticator.Authenticate(networkDevice.Identifier, device.SerialNumber, false);
														device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													}

													if (!networkDevice.Authenticated)
													{
														// Each failure state maps to a message and a status.
														// Only the generic failure path unlocks the device
														// here.
														if (networkDevice.Authenticator.State == Authenticator.ReturnState.Locked)
														{
															ProgressReport(-100, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorUnitLocked")}");
															progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.Locked);
														}
														else if (networkDevice.Authenticator.State == Authenticator.ReturnState.Error)
														{
															ProgressReport(-100, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorDuringCommunication").Replace("%error%", ".")}");
															progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.Unauthorized);
														}
														else if (networkDevice.Authenticator.State == Authenticator.ReturnState.BadGateway)
														{
															ProgressReport(-100, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorDomain")}");
															progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.Unauthorized);
														}
														else
														{
															ProgressReport(-100, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorFailedAuthentication")}");
															networkDevice.Unlock();
															progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.Unauthorized);
														}
														device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													}
												}
												else
												{
													networkDevice.Authenticated = true;
												}
											}
											else
											{
												if (legacy)
												{
													device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													// A legacy device switches to SSH. Clearing
													// deviceInfoResult makes CanUpdate query the device
													// directly, and the result of Lock becomes the
													// authentication result.
													legacy = false; //we don't want to authenticate later
													deviceInfoResult = null;
													networkDevice.SshCommunication = new Matrox.Ssh.SshCommunication(device.Address, root, ProcessorInterleave, networkDevice.LogDelegate);
													if(extraLogging)
													{
														networkDevice.SshCommunication.WriteLog = true;
													}

													networkDevice.Authenticated = networkDevice.Lock();

													if (networkDevice.Authenticated)
													{
														networkDevice.CopyTools(false);
													}
												} 
												else
												{
													networkDevice.Authenticated = true;
												}

												// This runs for every package without password
												// protection, legacy or not.
												CheckBoxDeployLocally.Checked = false;
											}
											/* Authentication must occur before passing this point */
											if (deviceContacted)
											{
												device.cancelTokenSource.Token.ThrowIfCancellationRequested();
												// Only authenticated devices are logged, checked,
												// counted and possibly selected. The Configure
												// button check after this block runs either way.
												if (networkDevice.Authenticated)
												{
													device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													/* Log some information to let the user know we have contacted the device */
													progressTracker.SetFile(device.SerialNumber, firmwareContents);
													ProgressReport(-1, device.SerialNumber + ColonSpace + MatroxCommon.GetResourceString("DeviceIdentifiedAs") + device.Name);
													ProgressReport(-1, device.SerialNumber + ColonSpace + MatroxCommon.GetResourceString("SerialNumber") + ColonSpace + productInformation.SerialNumber);

													// Temperatures for the 7112 class get a "System"
													// prefix and a °C unit. Other devices print the raw
													// value.
													if (!string.IsNullOrWhiteSpace(productInformation.Sv2Temperature))
													{
														if (networkDevice is Matrox7112Device)
														{
															ProgressReport(-1, device.SerialNumber + ": System" + MatroxCommon.GetResourceString("Temperature") + ColonSpace + productInformation.Sv2Temperature + "°C");
														}
														else
														{
															ProgressReport(-1, device.SerialNumber + ColonSpace + MatroxCommon.GetResourceString("SV2") + MatroxCommon.GetResourceString("Temperature") + ColonSpace + productInformation.Sv2Temperature);
														}
													}

													foreach (Matrox.NameValuePair nvp in productInformation.FpgaTemperatureList)
														ProgressReport(-1, device.SerialNumber + ColonSpace + nvp.Name + MatroxCommon.GetResourceString("Temperature") + ColonSpace + nvp.Value + "°C");

													if (MatroxSv2Firmware.Rebrand && !legacy) // This should already be set for 7112s, but to be double sure we might as well set it here as well.
													{
														networkDevice.Firmware.DevicePersistentInfo.ComponentListChanged = true;

														// For packages with an unbranded identifier, a blank
														// OEM manufacturer is replaced by the original
														// product information.
														if (!String.IsNullOrWhiteSpace(firmwareContents.UnbrandedProductIdentifier))
														{
															if (string.IsNullOrWhiteSpace(networkDevice.Firmware.ProductInformation.OemProductInformation.Manufacturer))
															{
																networkDevice.Firmware.ProductInformation.OemProductInformation =
																	networkDevice.Firmware.ProductInformation.OriginalProductInformation;
															}
														}
													}

													if (updaterControlsAccounts)
													{
														TalmevelConfiguration talmevelConfiguration;
														networkDevice.Authenticator.UpdaterClient.GetTalmevelConfiguration(out talmevelConfiguration);

														if (talmevelConfiguration != null)
														{
															networkDevice.TalmevelConfiguration = talmevelConfiguration;
															// Only the first configuration read fills the form;
															// later devices just keep their own copy.
															if (!configurationUI.LoadedConfiguration)
															{
																configurationUI.FillFormWithConfiguration(networkDevice.TalmevelConfiguration, true);
															}
														}
													}
													device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													UpdateReturnState status;

													bool selected;
													/* Check if we can update the firmware on the device */
													status = networkDevice.CanUpdate(firmwareContents, updateParameters, deviceInfoResult);
													progressTracker.SetVersion(device.SerialNumber, networkDevice.Firmware.Version);

													selected = false;
													/* If possible, enable the check box to have it update */
													if (status == UpdateReturnState.Success)
													{
														/* Confirm that all firmware files are present in the location specified */
														if (componentReader.ValidateComponents(SourceFolder, firmwareContents, ProgressReport))
														{
															networkDevice.RequiresUpdate = true;
															bool noRecordingInProgress = true;
															if (networkDevice.Authenticator != null && networkDevice.Authenticator.UpdaterClient != null)
															{
																networkDevice.OperationalMode = networkDevice.Authenticator.UpdaterClient.GetOperationalMode().ToUpper();
																if (updaterControlsAccounts && !automaticallyStartUpdate &&
																	networkDevice.Authenticator.UpdaterClient.GetTalmevelState())
																{
																	// The recording warning appears only in interactive
																	// runs. DialogLocker serializes it with
																	// authenticator dialogs from detections running at
																	// the same time.
																	lock (Authenticator.DialogLocker)
																	{
																		noRecordingInProgress = MessageBox.Show(MatroxCommon.GetResourceString("WarningRecording"), device.SerialNumber, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
																	}
																}
															}
															// SelectItem is called only when no recording blocks
															// it. When it returns false, the device is unlocked
															// and marked Unauthorized, with an in-use message
															// for recorder products.
															if (noRecordingInProgress && !(selected = progressTracker.SelectItem(device.SerialNumber, true)))
															{
																if (networkDevice.Firmware.ProductInformation.ProductIdentifier.ToUpperInvariant().Contains("RECORDER"))
																{
																	ProgressReport(-100, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorDeviceInUse")}");
																}

																networkDevice.Unlock();

																progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.Unauthorized);
															} // end else
														}
														else
														{
															componentError = true;
															ProgressReport(-1, $"{device.SerialNumber}{ColonSpace}{MatroxCommon.GetResourceString("ErrorFilesMissing").Replace("%file%", firmwareContents.FileName)}");
															networkDevice.Unlock();
														} // end else
														device.cancelTokenSource.Token.ThrowIfCancellationRequested();
													} // end if
													else
													{
														// A device that needs no update can still be
														// selected for configuration. If it is not selected,
														// Unlock runs on a separate thread that is never
														// joined, so detection does not wait for it.
														if (updaterControlsAccounts || !string.IsNullOrEmpty(dockerFile))
														{
															DeviceProgressIndicatorControl selectedItem = progressTracker.GetItemByAddress(networkDevice.NetworkAddress);
															selected = SelectForConfigure(selectedItem, true);
														}
														if (!selected)
														{
															Thread unlockThread = new Thread(() =>
															{
																networkDevice.Unlock();
															});

															unlockThread.Start();
														}
													}

													if (status == UpdateReturnState.Success)
													{
														// Branding runs only when the branding extension
														// file exists, rebranding is on, the device is not
														// of the legacy class and an authenticator exists
														// that supports web update, or the device is of the
														// 7112 class.
														if (File.Exists(BrandingExtension))
														{
															if (!(networkDevice is MatroxGarvevikLegacyDevice) && MatroxSv2Firmware.Rebrand && networkDevice.Authenticator != null &&
															((networkDevice.Authenticator.DeviceSupportsWebUpdate || networkDevice is Matrox7112Device)))
															{
																SetBranding(firmwareContents, networkDevice, modelName);
															}
														}

														// Success without being selected for the update
														// is reported as up to date.
														if (status == UpdateReturnState.Success && !selected)
														{
															ProgressReport(100, device.SerialNumber + ColonSpace + MatroxCommon.GetResourceString("UpdateNotRequired"));
															progressTracker.SetStatus(device.SerialNumber, DeviceProgressIndicatorControl.UpdateStatus.UpToDate);
														}
													}

													// This counts every authenticated device that was
													// checked, whatever CanUpdate returned.
													detectedDeviceCount++;
												}

												// The -1 sentinel keeps this button hidden when no
												// updater service answered.
												if (updaterServiceVersion.CurrentVersion >= 4 && allowAdvancedForm)
												{
													progressTracker.SetConfigureButtonVisibility(device.SerialNumber, true);
												}

											} // end if
										} // end if
									} // end if
								} // end if
							} // end if ContactedByIpAddress && deviceDetectionRunning
						}
						else 
						{
							// In automatic or search-only runs, a device that cannot be reached is
							// logged as missing, and the process exits with code 19 unless missing
							// devices are allowed.
							if (automaticallyStartUpdate || performSearchOnly)
							{
								ProgressReport(-100, "missing_device.log: " + MatroxCommon.GetResourceString("DeviceNotDetected").Replace("%address%", device.Address));

								if (!allowMissing)
								{
									System.Environment.Exit(19);
								}
							}
						}
					}
					catch (TaskCanceledException)
					{
					}
					catch (OperationCanceledException)
					{	
					}
					catch (Exception e)
					{
						// Errors are shown only for devices already in the tracker. If the
						// communication message resource is blank, the generic cannot-be-contacted
						// text is used. With extraLogging, the full exception replaces %error%.
						if (progressTracker.GetItemByAddress(device.Address) != null)
						{
							string minorError = MatroxCommon.GetResourceString("ErrorDuringCommunication");
							if (String.IsNullOrWhiteSpace(minorError))
							{
								minorError = MatroxCommon.GetResourceString("ErrorDeviceCannotBeContacted").Replace("%s%", string.Empty);
							}
							else if (extraLogging)
							{
								minorError = minorError.Replace("%error%", $"{ColonSpace}{e.ToString()}");
							}
							else
							{
								minorError = minorError.Replace("%error%", ".");
							}

							ProgressReport(-200, $"{device.SerialNumber}{ColonSpace}{minorError}");
							// errorContactingDevice is form-wide and stays set after other devices
							// succeed.
							errorContactingDevice = true;
						}
					}
					finally
					{
						AdjustBandwidthUsage(false, bandwidthLowered ? 1 : 10);
					}
				} 
			} 
			catch (TaskCanceledException)
			{
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception)
			{
				/* Any exception thrown from the UI will propagate to here, so swallow it to prevent a process crash */
			}
		}
	}
}
