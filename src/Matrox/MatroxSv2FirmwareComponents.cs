using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Matrox
{
	/// <summary>
	/// Reads the firmware packages beside the updater and holds the rules that match their components to a device.
	/// A package is described by a contents file (XML, named *.contents.xml) that lists its components; a
	/// pre- or post-requisite package is a contents file of its own, named *.prq so that it is not read as a
	/// package of its own (the device receives it without that extension). The OEM information of a package
	/// is kept beside it in a file of the same name with the .oem extension.
	/// </summary>
	public class MatroxSv2FirmwareComponents
	{
		private const string ContentsFileExtension = ".contents.xml";
		private const string OemFileExtension = ".oem";

		private static readonly XmlSerializer PackageSerializer = new XmlSerializer(typeof(UpdatePackageContents));
		private static readonly XmlSerializer ComponentSerializer = new XmlSerializer(typeof(FirmwareComponent));
		private static readonly XmlSerializer OemSerializer = new XmlSerializer(typeof(CustomizableInformation));

		// Folder of the packages read last, checked by CheckOEMFile
		private static string contentsFolder;

		/// <summary>
		/// Send files with SCP instead of FTP.
		/// </summary>
		public static bool ForceScpFileCopy { get; set; }

		/// <summary>
		/// How a version compares to a reference version.
		/// </summary>
		public enum UpdateToCondition
		{
			Equal,
			DoesNotEqual,
			GreaterThan,
			GreaterThanOrEqual,
			LessThan,
			LessThanOrEqual
		}

		/// <summary>
		/// Role of a component in a package: a required one, the one whose version is the package version, or one whose failure does not fail the update.
		/// </summary>
		public enum Importance
		{
			Required,
			Primary,
			Optional
		}

		/// <summary>
		/// How a package uses device passwords: not at all, the updater controls the accounts, or every device must be signed in to.
		/// </summary>
		public enum PasswordSupport
		{
			None,
			Control,
			Full
		}

		/// <summary>
		/// A part of the firmware that is detected and updated on its own.
		/// </summary>
		[XmlInclude(typeof(FileSystemComponent)), XmlInclude(typeof(FileSystemImageComponent)), XmlInclude(typeof(ScriptComponent)), XmlInclude(typeof(ServiceComponent)), XmlInclude(typeof(PartitionInformation)), XmlInclude(typeof(NetworkAddress))]
		public class FirmwareComponent
		{
			public string Name { get; set; } = string.Empty;
			public string FriendlyName { get; set; } = string.Empty;
			/// <summary>
			/// Components of one group are updated one after the other; groups are updated side by side.
			/// </summary>
			public string Group { get; set; } = string.Empty;
			/// <summary>
			/// Partition of the component, appended to the package's DevicePath.
			/// </summary>
			public string Path { get; set; } = string.Empty;
			/// <summary>
			/// File(s) of the component in the package folder, separated by spaces; %index% stands for the index of a child.
			/// </summary>
			public string UpdateFileName { get; set; } = string.Empty;
			public string UpdateFileMD5 { get; set; } = string.Empty;
			public long Size { get; set; }
			/// <summary>
			/// Versions that the component may have; the first one is the version it is updated to.
			/// </summary>
			public List<string> VersionList { get; set; } = new List<string>();
			/// <summary>
			/// How the detected version must compare to the listed versions for the component to be up to date.
			/// </summary>
			public UpdateToCondition RequiresUpdateCondition { get; set; }
			public Importance ComponentImportance { get; set; }
			/// <summary>
			/// Products the component applies to, each a PCB number prefix, optionally followed by ":" and a subsystem ID; empty for all.
			/// </summary>
			public List<string> ProductIdentifierList { get; set; } = new List<string>();
			/// <summary>
			/// Components to update after this one.
			/// </summary>
			public List<string> RequiredAfterList { get; set; } = new List<string>();
			/// <summary>
			/// Components to update before this one.
			/// </summary>
			public List<string> RequiredBeforeList { get; set; } = new List<string>();
			public int RequiredBeforeIndex { get; set; }
			/// <summary>
			/// Persistent information entries deleted once the component is updated.
			/// </summary>
			public List<string> DeleteEntry { get; set; } = new List<string>();
			/// <summary>
			/// Relative weight of the component in the update progress.
			/// </summary>
			public int Weight { get; set; } = 1;
			public int Percentage { get; set; }
			public bool RebootRequired { get; set; }
			public bool RebootAfterUpdate { get; set; }
			public bool Sign { get; set; }
			public bool SkipValidation { get; set; }
			public bool CanBePerformedLater { get; set; }
			public bool CanDetectChildrenWhenOutdated { get; set; }
			public bool FileRequiredToGetVersion { get; set; }
			public bool MustUpdateWhileCurrentBoot { get; set; }
			public bool MustUpdateWhileNotCurrentBoot { get; set; }
			/// <summary>
			/// A file named after the component is sent with the package when it is present.
			/// </summary>
			public bool RequiresComponentNameFileToExist { get; set; }
			/// <summary>
			/// Prototypes of the children, one child being made for each index that PrototypeIndexListCommand lists.
			/// </summary>
			[XmlArrayItem("Component", typeof(FirmwareComponent)), XmlArrayItem("FileSystem", typeof(FileSystemComponent)), XmlArrayItem("FileSystemImage", typeof(FileSystemImageComponent)), XmlArrayItem("Script", typeof(ScriptComponent)), XmlArrayItem("Service", typeof(ServiceComponent)), XmlArrayItem("Partition", typeof(PartitionInformation)), XmlArrayItem("NetworkAddress", typeof(NetworkAddress))]
			public List<FirmwareComponent> ChildPrototypeList { get; set; } = new List<FirmwareComponent>();
			public string PrototypeIndexListCommand { get; set; } = string.Empty;
			public bool AppendIndex { get; set; }
			public bool AppendParentName { get; set; }
			public string ChildIndex { get; set; } = string.Empty;

			// State of the detection and update
			public bool UnknownVersionDetected { get; set; }
			public bool AddedByParent { get; set; }
			public bool ChildrenFound { get; set; }
			public bool Completed { get; set; }

			/// <summary>
			/// Copies a component with its lists and children, keeping its kind.
			/// </summary>
			public static FirmwareComponent Copy(FirmwareComponent component)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					ComponentSerializer.Serialize(stream, component);
					stream.Position = 0;
					return (FirmwareComponent)ComponentSerializer.Deserialize(stream);
				}
			}
		}

		/// <summary>
		/// A component held on a file system, its version given by a command.
		/// </summary>
		public class FileSystemComponent : FirmwareComponent
		{
			public string VersionCommand { get; set; } = string.Empty;
			public string LegacyVersionCommand { get; set; } = string.Empty;
			public string MountFolder { get; set; }
			public List<string> FilesToPreserveList { get; set; } = new List<string>();
			public string RpmPackageName { get; set; }
			public string RpmInstalledFile { get; set; }
			public string RpmExtraParameters { get; set; }
		}

		/// <summary>
		/// A whole file system, rewritten from an archive.
		/// </summary>
		public class FileSystemImageComponent : FileSystemComponent
		{
			/// <summary>
			/// Size in MB of the extracted file system.
			/// </summary>
			public long ExtractedSize { get; set; }
		}

		/// <summary>
		/// A component updated by running a command.
		/// </summary>
		public class ScriptComponent : FileSystemComponent
		{
			public string Command { get; set; } = string.Empty;
		}

		/// <summary>
		/// System services whose version is their state (enable, disable, mask).
		/// </summary>
		public class ServiceComponent : FirmwareComponent
		{
			public List<string> ServiceNameList { get; set; } = new List<string>();
		}

		/// <summary>
		/// A partition whose version is its size in blocks ("+size" for a minimum size).
		/// </summary>
		public class PartitionInformation : FirmwareComponent
		{
		}

		/// <summary>
		/// A network interface whose version is its address.
		/// </summary>
		public class NetworkAddress : FirmwareComponent
		{
			public string MacAddress { get; set; }
			public string CurrentAddress { get; set; }
		}

		/// <summary>
		/// A firmware package: the products it is for and the components it updates.
		/// </summary>
		public class UpdatePackageContents
		{
			public string Version { get; set; }
			/// <summary>
			/// Storage device holding the firmware partitions; empty for the legacy devices.
			/// </summary>
			public string DevicePath { get; set; }
			public string Manufacturer { get; set; }
			/// <summary>
			/// Products the package is for, each a PCB number prefix optionally followed by ":" and a subsystem ID.
			/// </summary>
			public List<string> ProductIdentifierList { get; set; } = new List<string>();
			/// <summary>
			/// PCB numbers, revision included, that the package is not for.
			/// </summary>
			public List<string> ExcludedPcbRevisionList { get; set; } = new List<string>();
			/// <summary>
			/// Model names, each optionally preceded by a subsystem ID and "::".
			/// </summary>
			public List<string> ModelList { get; set; } = new List<string>();
			/// <summary>
			/// "PCB number prefix:subsystem ID" of the unbranded product that the package rebrands.
			/// </summary>
			public string UnbrandedProductIdentifier { get; set; }
			public string UpnpIdentifier { get; set; }
			public int MinimumHardwareVersion { get; set; }
			public int MaximumHardwareVersion { get; set; } = int.MaxValue;
			public PasswordSupport PasswordProtected { get; set; }
			public bool RequiresEula { get; set; }
			public bool SuppressFinalReboot { get; set; }
			public List<string> ServicesToStopBeforeUpdate { get; set; } = new List<string>();
			public List<string> ServicesToStartBeforeUpdate { get; set; } = new List<string>();
			public List<string> CommandsToRunBeforeUpdate { get; set; } = new List<string>();
			public CustomizableInformation OriginalProductInformation { get; set; } = new CustomizableInformation();
			/// <summary>
			/// Version that a device must have, by PreRequisiteUpdateToCondition, before this package is applied.
			/// </summary>
			public string PreRequisiteUpdateVersion { get; set; }
			public UpdateToCondition PreRequisiteUpdateToCondition { get; set; }
			/// <summary>
			/// Contents file of the package applied first when the device version does not meet PreRequisiteUpdateVersion.
			/// </summary>
			public string PreRequisiteUpdateFile { get; set; }
			/// <summary>
			/// Contents file of the package applied after this one.
			/// </summary>
			public string PostRequisiteUpdateFile { get; set; }
			/// <summary>
			/// Every component of the package.
			/// </summary>
			[XmlArray("Components")]
			[XmlArrayItem("Component", typeof(FirmwareComponent)), XmlArrayItem("FileSystem", typeof(FileSystemComponent)), XmlArrayItem("FileSystemImage", typeof(FileSystemImageComponent)), XmlArrayItem("Script", typeof(ScriptComponent)), XmlArrayItem("Service", typeof(ServiceComponent)), XmlArrayItem("Partition", typeof(PartitionInformation)), XmlArrayItem("NetworkAddress", typeof(NetworkAddress))]
			public List<FirmwareComponent> CompleteFirmwareComponentList { get; set; } = new List<FirmwareComponent>();

			/// <summary>
			/// Components to update: all of them once read, those that a device needs after its detection.
			/// </summary>
			[XmlIgnore]
			public List<FirmwareComponent> FirmwareComponentList { get; set; } = new List<FirmwareComponent>();
			/// <summary>
			/// Full name of the contents file, or of the file that could not be read.
			/// </summary>
			[XmlIgnore]
			public string FileName { get; set; }
			/// <summary>
			/// Keeps the contents file open, so that it does not change while the package is in use.
			/// </summary>
			[XmlIgnore]
			public FileStream FileLock { get; set; }
			[XmlIgnore]
			public CustomizableInformation OemProductInformation { get; set; } = new CustomizableInformation();
			[XmlIgnore]
			public UpdatePackageContents PreRequisiteUpdatePackage { get; set; }
			[XmlIgnore]
			public UpdatePackageContents PostRequisiteUpdatePackage { get; set; }
		}

		/// <summary>
		/// Reads the packages of a folder, one per contents file. A file that cannot be read gives a package with no
		/// component named after the file that failed (the contents file, its pre- or post-requisite or its OEM file),
		/// which the signature check then refuses.
		/// </summary>
		public List<UpdatePackageContents> ReadContentsFile(string folder)
		{
			contentsFolder = folder;
			List<UpdatePackageContents> packages = new List<UpdatePackageContents>();
			foreach (string fileName in Directory.GetFiles(folder, "*" + ContentsFileExtension).OrderBy(name => name, StringComparer.Ordinal))
			{
				string fileBeingRead = fileName;
				UpdatePackageContents contents;
				FileStream fileLock = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					contents = ReadPackage(fileLock, fileName, ref fileBeingRead);
					string oemFile = fileName.Substring(0, fileName.Length - ContentsFileExtension.Length) + OemFileExtension;
					if (File.Exists(oemFile))
					{
						fileBeingRead = oemFile;
						using (FileStream stream = File.OpenRead(oemFile))
						{
							contents.OemProductInformation = (CustomizableInformation)OemSerializer.Deserialize(stream);
						}
					}
				}
				catch (Exception e) when (e is InvalidOperationException || e is IOException)
				{
					contents = new UpdatePackageContents { FileName = fileBeingRead };
				}
				contents.FileLock = fileLock;
				packages.Add(contents);
			}
			return packages;
		}

		private static UpdatePackageContents ReadPackage(FileStream stream, string fileName, ref string fileBeingRead)
		{
			fileBeingRead = fileName;
			UpdatePackageContents contents = (UpdatePackageContents)PackageSerializer.Deserialize(stream);
			contents.FileName = fileName;
			contents.FirmwareComponentList = new List<FirmwareComponent>(contents.CompleteFirmwareComponentList);
			contents.PreRequisiteUpdatePackage = ReadRequisitePackage(contents.PreRequisiteUpdateFile, fileName, ref fileBeingRead);
			contents.PostRequisiteUpdatePackage = ReadRequisitePackage(contents.PostRequisiteUpdateFile, fileName, ref fileBeingRead);
			return contents;
		}

		private static UpdatePackageContents ReadRequisitePackage(string requisiteFile, string fileName, ref string fileBeingRead)
		{
			if (string.IsNullOrWhiteSpace(requisiteFile))
			{
				return null;
			}
			requisiteFile = Path.Combine(Path.GetDirectoryName(fileName), requisiteFile);
			fileBeingRead = requisiteFile;
			FileStream requisiteLock = new FileStream(requisiteFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			UpdatePackageContents requisite = ReadPackage(requisiteLock, requisiteFile, ref fileBeingRead);
			requisite.FileLock = requisiteLock;
			return requisite;
		}

		/// <summary>
		/// Names of the packages read last whose OEM file is missing.
		/// </summary>
		public static List<string> CheckOEMFile()
		{
			List<string> missingOemFiles = new List<string>();
			if (contentsFolder != null)
			{
				foreach (string fileName in Directory.GetFiles(contentsFolder, "*" + ContentsFileExtension))
				{
					string name = Path.GetFileName(fileName);
					name = name.Substring(0, name.Length - ContentsFileExtension.Length);
					if (!File.Exists(Path.Combine(contentsFolder, name + OemFileExtension)))
					{
						missingOemFiles.Add(name);
					}
				}
			}
			return missingOemFiles;
		}

		/// <summary>
		/// Copies a package for one device, so that its detection and update change no other device's copy.
		/// </summary>
		public static UpdatePackageContents Copy(UpdatePackageContents contents)
		{
			UpdatePackageContents copy;
			using (MemoryStream stream = new MemoryStream())
			{
				PackageSerializer.Serialize(stream, contents);
				stream.Position = 0;
				copy = (UpdatePackageContents)PackageSerializer.Deserialize(stream);
			}
			copy.FirmwareComponentList = contents.FirmwareComponentList.Select(component =>
			{
				int index = contents.CompleteFirmwareComponentList.IndexOf(component);
				return index < 0 ? FirmwareComponent.Copy(component) : copy.CompleteFirmwareComponentList[index];
			}).ToList();
			copy.FileName = contents.FileName;
			copy.FileLock = contents.FileLock;
			copy.OemProductInformation = contents.OemProductInformation;
			copy.PreRequisiteUpdatePackage = contents.PreRequisiteUpdatePackage == null ? null : Copy(contents.PreRequisiteUpdatePackage);
			copy.PostRequisiteUpdatePackage = contents.PostRequisiteUpdatePackage == null ? null : Copy(contents.PostRequisiteUpdatePackage);
			return copy;
		}

		/// <summary>
		/// Checks that the files of the components to update are in the source folder, reporting each missing one.
		/// </summary>
		public bool ValidateComponents(string sourceFolder, UpdatePackageContents fileContents, UpdateDelegate progress)
		{
			bool valid = true;
			long totalFileSize;
			foreach (string files in GetRequiredFilesList(fileContents, sourceFolder, false, out totalFileSize))
			{
				foreach (string file in files.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!File.Exists(sourceFolder + file) && !fileContents.CompleteFirmwareComponentList.Any(component => component.Name == file && component.RequiresComponentNameFileToExist))
					{
						progress(-1, Path.GetFileName(fileContents.FileName) + ": " + MatroxCommon.GetResourceString("FileNotFound").Replace("%name%", file));
						valid = false;
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// Gets the size of a file and, when asked, its MD5 sum (lower case hexadecimal).
		/// </summary>
		/// <param name="calculateMd5">True to calculate the MD5 sum; otherwise it is empty.</param>
		/// <param name="forceMd5Calculation">True to calculate the MD5 sum whatever calculateMd5 is.</param>
		/// <returns>False if the file does not exist.</returns>
		public static bool GetFileInfo(string file, bool calculateMd5, out long size, out string md5, bool forceMd5Calculation = false)
		{
			size = 0;
			md5 = string.Empty;
			if (!File.Exists(file))
			{
				return false;
			}
			size = new FileInfo(file).Length;
			if (calculateMd5 || forceMd5Calculation)
			{
				using (MD5 hash = MD5.Create())
				using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					md5 = BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
				}
			}
			return true;
		}

		/// <summary>
		/// Lists the files to send to a device for a package, relative to the source folder: the contents file, then
		/// the files of the components (an entry may name several files separated by spaces).
		/// </summary>
		/// <param name="includeAllComponentFiles">True for the files of every component, false for those of the components to update.</param>
		/// <param name="totalFileSize">Total size of the listed files that exist.</param>
		/// <remarks>The files are looked for beside the contents file when it was read from a folder: for a network
		/// device the source folder is the device's own folder, which this computer does not have.</remarks>
		public static List<string> GetRequiredFilesList(UpdatePackageContents fileContents, string sourceFolder, bool includeAllComponentFiles, out long totalFileSize)
		{
			string packageFolder = Path.GetDirectoryName(fileContents.FileName ?? string.Empty);
			if (!string.IsNullOrEmpty(packageFolder))
			{
				sourceFolder = packageFolder + Path.DirectorySeparatorChar;
			}

			List<string> files = new List<string>();
			files.Add(Path.GetFileName(fileContents.FileName));
			foreach (FirmwareComponent component in includeAllComponentFiles ? fileContents.CompleteFirmwareComponentList : fileContents.FirmwareComponentList)
			{
				AddComponentFiles(component, sourceFolder, files);
			}

			totalFileSize = 0;
			foreach (string file in files.SelectMany(entry => entry.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
			{
				long size;
				string md5;
				GetFileInfo(sourceFolder + file, false, out size, out md5);
				totalFileSize += size;
			}
			return files;
		}

		private static void AddComponentFiles(FirmwareComponent component, string sourceFolder, List<string> files)
		{
			List<string> componentFiles = new List<string>();
			if (component.UpdateFileName.Contains("%index%"))
			{
				componentFiles.AddRange(Directory.GetFiles(sourceFolder, component.UpdateFileName.Replace("%index%", "*")).Select(file => Path.GetFileName(file)).OrderBy(file => file, StringComparer.Ordinal));
			}
			else if (!string.IsNullOrWhiteSpace(component.UpdateFileName))
			{
				componentFiles.Add(component.UpdateFileName);
			}
			if (component.RequiresComponentNameFileToExist)
			{
				componentFiles.Add(component.Name);
			}
			files.AddRange(componentFiles.Where(file => !files.Contains(file)));

			foreach (FirmwareComponent child in component.ChildPrototypeList)
			{
				AddComponentFiles(child, sourceFolder, files);
			}
		}

		/// <summary>
		/// Whether a component applies to a product (its PCB number and subsystem ID).
		/// </summary>
		public static bool IsComponentTargetedMatch(FirmwareComponent component, ProductInformation productInformation)
		{
			return component.ProductIdentifierList.Count == 0 || component.ProductIdentifierList.Any(identifier => ProductMatches(identifier, productInformation));
		}

		internal static bool ProductMatches(string productIdentifier, ProductInformation productInformation)
		{
			string[] parts = productIdentifier.Split(':');
			return productInformation != null && (productInformation.PcbNumber ?? string.Empty).StartsWith(parts[0]) &&
				(parts.Length == 1 || string.Equals(productInformation.SubsysID, parts[1], StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Whether a detected version leaves a component up to date: it compares, by the component's condition, to one of the
		/// listed versions (to all of them for DoesNotEqual). An unknown (empty) version is not up to date.
		/// </summary>
		public static bool ComponentVersionMatch(FirmwareComponent component, string version)
		{
			if (string.IsNullOrWhiteSpace(version))
			{
				return false;
			}
			if (component.RequiresUpdateCondition == UpdateToCondition.DoesNotEqual)
			{
				return component.VersionList.All(listedVersion => VersionMatchesCondition(listedVersion, version, UpdateToCondition.DoesNotEqual));
			}
			return component.VersionList.Any(listedVersion => VersionMatchesCondition(listedVersion, version, component.RequiresUpdateCondition));
		}

		/// <summary>
		/// Whether a component has, among its children and theirs, one of the given name (a child named after its prototype and index included).
		/// </summary>
		public static bool ComponentContainsChildRecursive(FirmwareComponent component, string name)
		{
			return component.ChildPrototypeList.Any(child => child.Name == name || name.StartsWith(child.Name + "-") || ComponentContainsChildRecursive(child, name));
		}

		/// <summary>
		/// Whether the current version compares to the required one as the condition says ("current [condition] required").
		/// Versions compare part by part (parts separated by '.' or '-'), numerically where both parts are numbers.
		/// </summary>
		public static bool VersionMatchesCondition(string requiredVersion, string currentVersion, UpdateToCondition condition)
		{
			int comparison = CompareVersions(currentVersion ?? string.Empty, requiredVersion ?? string.Empty);
			switch (condition)
			{
				case UpdateToCondition.DoesNotEqual:
					return comparison != 0;
				case UpdateToCondition.GreaterThan:
					return comparison > 0;
				case UpdateToCondition.GreaterThanOrEqual:
					return comparison >= 0;
				case UpdateToCondition.LessThan:
					return comparison < 0;
				case UpdateToCondition.LessThanOrEqual:
					return comparison <= 0;
				default:
					return comparison == 0;
			}
		}

		private static int CompareVersions(string version1, string version2)
		{
			string[] parts1 = version1.Trim().Split('.', '-');
			string[] parts2 = version2.Trim().Split('.', '-');
			for (int index = 0; index < Math.Max(parts1.Length, parts2.Length); index++)
			{
				string part1 = index < parts1.Length ? parts1[index] : "0";
				string part2 = index < parts2.Length ? parts2[index] : "0";
				long number1;
				long number2;
				int comparison = long.TryParse(part1, out number1) && long.TryParse(part2, out number2) ? number1.CompareTo(number2) : string.Compare(part1, part2, StringComparison.OrdinalIgnoreCase);
				if (comparison != 0)
				{
					return comparison;
				}
			}
			return 0;
		}

		/// <summary>
		/// Gets the model name of a product from a package's model list: the entry keyed by its subsystem ID
		/// ("subsystem ID::name"), else the first entry without a key, else the product identifier.
		/// </summary>
		public static string GetModelFromList(List<string> modelList, string subsysId, string productIdentifier)
		{
			string model = null;
			foreach (string entry in modelList)
			{
				string[] items = entry.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
				if (items.Length == 1)
				{
					model = model ?? items[0];
				}
				else if (string.Equals(items[0], subsysId, StringComparison.OrdinalIgnoreCase))
				{
					return items[1];
				}
			}
			return model ?? productIdentifier;
		}
	}
}
