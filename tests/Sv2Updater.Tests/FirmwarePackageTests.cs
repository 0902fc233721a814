using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrox;
using Xunit;
using static Matrox.MatroxSv2FirmwareComponents;

namespace Sv2Updater.Tests
{
    public class FirmwarePackageTests : IDisposable
    {
        private const string MainPackage = @"<?xml version=""1.0"" encoding=""utf-8""?>
<UpdatePackageContents>
  <Version>3.6.1</Version>
  <DevicePath>/dev/mmcblk0</DevicePath>
  <PasswordProtected>Full</PasswordProtected>
  <MaximumHardwareVersion>3</MaximumHardwareVersion>
  <ProductIdentifierList><string>07043548:2017</string></ProductIdentifierList>
  <ModelList><string>2017::Encoder</string><string>2018::Decoder</string></ModelList>
  <PreRequisiteUpdateVersion>3.0</PreRequisiteUpdateVersion>
  <PreRequisiteUpdateToCondition>GreaterThanOrEqual</PreRequisiteUpdateToCondition>
  <PreRequisiteUpdateFile>base.contents.xml.prq</PreRequisiteUpdateFile>
  <Components>
    <FileSystemImage>
      <Name>STANDARD_FILE_SYSTEM</Name>
      <UpdateFileName>rootfs.tar.gz</UpdateFileName>
      <VersionList><string>3.6.1</string></VersionList>
      <ComponentImportance>Primary</ComponentImportance>
      <ExtractedSize>300</ExtractedSize>
    </FileSystemImage>
    <Script>
      <Name>EDID</Name>
      <UpdateFileName>edid%index%.bin</UpdateFileName>
      <RequiresComponentNameFileToExist>true</RequiresComponentNameFileToExist>
      <ChildPrototypeList>
        <Script><Name>EDID_PORT</Name><UpdateFileName>port.bin</UpdateFileName><Command>flash %index%</Command></Script>
      </ChildPrototypeList>
    </Script>
    <Service>
      <Name>SSH</Name>
      <VersionList><string>disable</string></VersionList>
      <RequiresUpdateCondition>DoesNotEqual</RequiresUpdateCondition>
      <ComponentImportance>Optional</ComponentImportance>
      <ServiceNameList><string>sshd</string></ServiceNameList>
    </Service>
  </Components>
</UpdatePackageContents>";

        private const string BasePackage = @"<UpdatePackageContents><Version>3.0</Version><Components><Component><Name>BOOT</Name><UpdateFileName>boot.bin</UpdateFileName></Component></Components></UpdatePackageContents>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "FirmwarePackageTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly List<UpdatePackageContents> packagesRead = new List<UpdatePackageContents>();

        public FirmwarePackageTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "main.contents.xml", MainPackage);
            File.WriteAllText(folder + "base.contents.xml.prq", BasePackage);
            File.WriteAllText(folder + "main.oem", "<CustomizableInformation><Manufacturer>Acme</Manufacturer></CustomizableInformation>");
            File.WriteAllText(folder + "other.contents.xml", "<UpdatePackageContents><Version>1.0</Version></UpdatePackageContents>");
            File.WriteAllText(folder + "notes.xml", "<notes/>");
            File.WriteAllBytes(folder + "rootfs.tar.gz", new byte[10]);
            File.WriteAllBytes(folder + "edid1.bin", new byte[3]);
            File.WriteAllBytes(folder + "edid2.bin", new byte[3]);
            File.WriteAllBytes(folder + "port.bin", new byte[4]);
        }

        public void Dispose()
        {
            foreach (UpdatePackageContents package in packagesRead)
            {
                package.FileLock.Close();
                package.PreRequisiteUpdatePackage?.FileLock.Close();
            }
            Directory.Delete(folder, true);
        }

        private List<UpdatePackageContents> Read()
        {
            List<UpdatePackageContents> packages = new MatroxSv2FirmwareComponents().ReadContentsFile(folder);
            packagesRead.AddRange(packages);
            return packages;
        }

        [Fact]
        public void ReadContentsFileReadsEachPackageOfTheFolderWithItsComponentsAndRequisite()
        {
            List<UpdatePackageContents> packages = Read();

            Assert.Equal(new[] { folder + "main.contents.xml", folder + "other.contents.xml" }, packages.Select(package => package.FileName));
            UpdatePackageContents main = packages[0];
            Assert.Equal("3.6.1", main.Version);
            Assert.Equal(PasswordSupport.Full, main.PasswordProtected);
            Assert.Equal(3, main.MaximumHardwareVersion);
            Assert.Equal(new[] { "07043548:2017" }, main.ProductIdentifierList);
            Assert.Equal(new[] { "2017::Encoder", "2018::Decoder" }, main.ModelList);
            Assert.Equal(UpdateToCondition.GreaterThanOrEqual, main.PreRequisiteUpdateToCondition);
            Assert.Equal("Acme", main.OemProductInformation.Manufacturer);
            Assert.Null(packages[1].OemProductInformation.Manufacturer);

            Assert.Equal(main.CompleteFirmwareComponentList, main.FirmwareComponentList);
            FileSystemImageComponent fileSystem = Assert.IsType<FileSystemImageComponent>(main.FirmwareComponentList[0]);
            Assert.Equal(Importance.Primary, fileSystem.ComponentImportance);
            Assert.Equal(300, fileSystem.ExtractedSize);
            ScriptComponent child = Assert.IsType<ScriptComponent>(Assert.IsType<ScriptComponent>(main.FirmwareComponentList[1]).ChildPrototypeList.Single());
            Assert.Equal("flash %index%", child.Command);
            ServiceComponent service = Assert.IsType<ServiceComponent>(main.FirmwareComponentList[2]);
            Assert.Equal(new[] { "sshd" }, service.ServiceNameList);
            Assert.Equal(UpdateToCondition.DoesNotEqual, service.RequiresUpdateCondition);

            Assert.Equal(folder + "base.contents.xml.prq", main.PreRequisiteUpdatePackage.FileName);
            Assert.Equal("BOOT", main.PreRequisiteUpdatePackage.FirmwareComponentList.Single().Name);
            Assert.Null(main.PostRequisiteUpdatePackage);
        }

        [Fact]
        public void CopyKeepsTheSelectedComponentsAndLeavesTheOriginalUnchanged()
        {
            UpdatePackageContents original = Read()[0];
            original.FirmwareComponentList = new List<FirmwareComponent> { original.CompleteFirmwareComponentList[2] };

            UpdatePackageContents copy = Copy(original);
            copy.FirmwareComponentList[0].VersionList[0] = "enable";
            copy.PreRequisiteUpdatePackage.FirmwareComponentList.Clear();

            Assert.Same(copy.CompleteFirmwareComponentList[2], copy.FirmwareComponentList.Single());
            Assert.Equal("disable", original.CompleteFirmwareComponentList[2].VersionList[0]);
            Assert.Single(original.PreRequisiteUpdatePackage.FirmwareComponentList);
            Assert.Equal("3.6.1", copy.Version);
        }

        [Theory]
        [InlineData("3.6.1", "3.06.01", UpdateToCondition.Equal, true)]
        [InlineData("3.6", "3.6.0", UpdateToCondition.Equal, true)]
        [InlineData("3.6.1", "3.6.2", UpdateToCondition.Equal, false)]
        [InlineData("enable", "ENABLE", UpdateToCondition.Equal, true)]
        [InlineData("3.6.1", "3.6.2", UpdateToCondition.DoesNotEqual, true)]
        [InlineData("3.9", "3.10", UpdateToCondition.GreaterThanOrEqual, true)]
        [InlineData("3.10", "3.9", UpdateToCondition.GreaterThanOrEqual, false)]
        [InlineData("3.0-2", "3.0-10", UpdateToCondition.GreaterThan, true)]
        [InlineData("3.0", "3.0", UpdateToCondition.GreaterThan, false)]
        [InlineData("2", "1", UpdateToCondition.LessThan, true)]
        [InlineData("2", "2", UpdateToCondition.LessThanOrEqual, true)]
        public void VersionMatchesConditionComparesTheCurrentVersionToTheRequiredOne(string required, string current, UpdateToCondition condition, bool expected)
        {
            Assert.Equal(expected, VersionMatchesCondition(required, current, condition));
        }

        [Theory]
        [InlineData("", UpdateToCondition.DoesNotEqual, false)]
        [InlineData("1.3", UpdateToCondition.Equal, true)]
        [InlineData("1.4", UpdateToCondition.DoesNotEqual, true)]
        [InlineData("1.3", UpdateToCondition.DoesNotEqual, false)]
        public void ComponentVersionMatchChecksTheDetectedVersionAgainstTheListedOnes(string version, UpdateToCondition condition, bool expected)
        {
            FirmwareComponent component = new FirmwareComponent { VersionList = new List<string> { "1.2", "1.3" }, RequiresUpdateCondition = condition };

            Assert.Equal(expected, ComponentVersionMatch(component, version));
        }

        [Theory]
        [InlineData("", "07043548-01", "2017", true)]
        [InlineData("07043548:2017", "07043548-01", "2017", true)]
        [InlineData("07043548:2017", "07043548-01", "2018", false)]
        [InlineData("07043548", "07043548-00", null, true)]
        [InlineData("07043549 07043548", "07043548-00", null, true)]
        [InlineData("07043549", "07043548-00", null, false)]
        public void IsComponentTargetedMatchMatchesThePcbNumberAndSubsystem(string identifiers, string pcbNumber, string subsysId, bool expected)
        {
            FirmwareComponent component = new FirmwareComponent { ProductIdentifierList = identifiers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList() };

            Assert.Equal(expected, IsComponentTargetedMatch(component, new ProductInformation { PcbNumber = pcbNumber, SubsysID = subsysId }));
        }

        [Fact]
        public void GetModelFromListPicksTheModelOfTheSubsystem()
        {
            List<string> models = new List<string> { "2017::Encoder", "Generic", "2018::Decoder" };

            Assert.Equal("Decoder", GetModelFromList(models, "2018", "Product"));
            Assert.Equal("Generic", GetModelFromList(models, "2019", "Product"));
            Assert.Equal("Product", GetModelFromList(new List<string> { "2017::Encoder" }, "2019", "Product"));
        }

        [Fact]
        public void GetRequiredFilesListListsTheContentsFileAndTheComponentFiles()
        {
            UpdatePackageContents main = Read()[0];
            long totalFileSize;

            List<string> files = GetRequiredFilesList(main, folder, true, out totalFileSize);

            Assert.Equal(new[] { "main.contents.xml", "rootfs.tar.gz", "edid1.bin", "edid2.bin", "EDID", "port.bin" }, files);
            Assert.Equal(MainPackage.Length + 10 + 3 + 3 + 4, totalFileSize);

            main.FirmwareComponentList = new List<FirmwareComponent> { main.CompleteFirmwareComponentList[0] };
            Assert.Equal(new[] { "main.contents.xml", "rootfs.tar.gz" }, GetRequiredFilesList(main, folder, false, out totalFileSize));
        }

        [Fact]
        public void ValidateComponentsReportsTheMissingFilesOfTheComponentsToUpdate()
        {
            UpdatePackageContents main = Read()[0];
            List<string> messages = new List<string>();

            Assert.True(new MatroxSv2FirmwareComponents().ValidateComponents(folder, main, (percent, message) => messages.Add(message)));
            File.Delete(folder + "port.bin");
            Assert.False(new MatroxSv2FirmwareComponents().ValidateComponents(folder, main, (percent, message) => messages.Add(message)));

            Assert.Equal(new[] { "main.contents.xml: " + MatroxCommon.GetResourceString("FileNotFound").Replace("%name%", "port.bin") }, messages);
        }

        [Fact]
        public void CheckOEMFileNamesThePackagesWithoutAnOemFile()
        {
            Read();

            Assert.Equal(new[] { "other" }, CheckOEMFile());
        }

        [Fact]
        public void VerifySignatureAcceptsASignedPackageAndRefusesAnUnsignedOrAlteredOne()
        {
            // The validator trusts the certificate beside the program: here, the tests' folder.
            string certificate = Packages.WriteCertificate(AppDomain.CurrentDomain.BaseDirectory);
            try
            {
                SignatureValidator validator = new SignatureValidator();
                Packages.WriteSigned(folder + "main.contents.xml", MainPackage);
                File.WriteAllText(folder + "altered.contents.xml", File.ReadAllText(folder + "main.contents.xml").Replace("<Version>3.6.1</Version>", "<Version>3.6.2</Version>"));

                Assert.True(validator.VerifySignature(folder + "main.contents.xml"));
                Assert.False(validator.VerifySignature(folder + "other.contents.xml"));
                Assert.False(validator.VerifySignature(folder + "altered.contents.xml"));
            }
            finally
            {
                File.Delete(certificate);
            }
        }

        [Fact]
        public void AnUnreadablePackageIsReadEmptyAndRefusedBySignature()
        {
            File.WriteAllText(folder + "broken.contents.xml", "<UpdatePackageContents><Version>");
            File.WriteAllText(folder + "other.contents.xml", "<UpdatePackageContents><PreRequisiteUpdateFile>missing.prq</PreRequisiteUpdateFile></UpdatePackageContents>");

            List<UpdatePackageContents> packages = Read();

            Assert.Equal(new[] { folder + "broken.contents.xml", folder + "missing.prq" }, new[] { packages[0].FileName, packages[2].FileName });
            Assert.Empty(packages[0].CompleteFirmwareComponentList);
            Assert.False(new SignatureValidator().VerifySignature(packages[0].FileName));
            Assert.False(new SignatureValidator().VerifySignature(packages[2].FileName));
        }
    }
}
