using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// The rules of the update step that run in the main window's own code: the downgrade warning
    /// and the branding of a device (against a stand-in device on 127.0.23.x).
    /// </summary>
    public class UpdateTests
    {
        /// <summary>
        /// The warning is due when a selected device has a newer version than its package (a '-' in
        /// a version counts as '.'); unselected devices and versions that are not numbers do not count.
        /// </summary>
        [Fact]
        public void DowngradeIsFoundOnlyForASelectedDeviceNewerThanItsPackage()
        {
            NetworkUpdaterUI window = Internals.Window();
            FlowLayoutPanel list = new FlowLayoutPanel();
            Internals.SetField(window, "flowLayoutPanelDeviceList", list);
            Func<bool> downgrade = () => (bool)Internals.Call(window, "VerifySelectedDevicesDowngrade");

            list.Controls.Add(Row("SN1", true, "1.00.00.001"));
            list.Controls.Add(Row("SN2", false, "1.00.00.009"));
            list.Controls.Add(Row("SN3", true, "Unknown"));
            Assert.False(downgrade());

            list.Controls.Add(Row("SN4", true, "1.00.00-010"));
            Assert.True(downgrade());
        }

        /// <summary>
        /// A package with a power microcontroller has the power options sent first, then the OEM
        /// settings of its .oem file (with the model) become the device's branding, and the device
        /// counts as branded once it has restarted.
        /// </summary>
        [Fact]
        public void BrandingSendsTheOemSettingsAndThePowerOptionsToTheDevice()
        {
            const string address = "127.0.23.2";
            NetworkUpdaterUI window = Internals.Window();
            typeof(NetworkUpdaterUI).GetProperty("Resources").SetValue(window, MatroxCommon.ResourceManager);
            Internals.SetField(window, "CheckBoxResetConfiguration", new CheckBox());
            Internals.SetField(window, "progressTracker", new ProgressTracker(new ProgressBar(), new FlowLayoutPanel(), null, window));
            Internals.SetField(window, "setPowerWol", true);
            Internals.SetField(window, "setPowerPbde", false);
            Internals.SetField(window, "setPowerOnBehavior", Enum.Parse(typeof(NetworkUpdaterUI).GetField("setPowerOnBehavior", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).FieldType, "LastState"));

            MatroxSv2FirmwareComponents.UpdatePackageContents package = new MatroxSv2FirmwareComponents.UpdatePackageContents
            {
                DevicePath = "/dev/mmcblk0",
                CompleteFirmwareComponentList = { new MatroxSv2FirmwareComponents.FirmwareComponent { Name = "POWER_MICROCONTROLLER" } },
                OemProductInformation = new CustomizableInformation { Manufacturer = "NewBrand", ManufacturerUrl = "https://newbrand.example/", UpnpIdentifier = "NewBrandDevice:1" },
            };
            string password = MatroxCommon.GetSecureString("admin");
            MatroxSv2NetworkDevice device = new MatroxSv2NetworkDevice(address, null, string.Empty, "localhost", "SN232", MatroxCommon.ResourceManager, null, null);
            device.Authenticator = (Authenticator)Activator.CreateInstance(Internals.Type("Sv2Updater.AuthenticatorSv2"), null, MatroxCommon.ResourceManager, true);
            device.Authenticator.authenticatedUserNamePassword = new SecureNameValuePair("admin", password);
            device.Authenticator.UpdaterClient = new WebUpdaterClient(address, "admin", password, string.Empty);

            try
            {
                using (DeviceStandIn.Start(new DeviceStandIn.Device { Address = address, Serial = "SN232", Users = new Dictionary<string, string> { ["admin"] = "admin" } }))
                {
                    Assert.True((bool)Internals.Call(window, "SetBranding", package, device, "Encoder"));

                    Assert.True(device.Branded);
                    Dictionary<string, string> info = WebUpdaterClient.GetDeviceInfo(address, "/api/updater/info").ToDictionary(pair => pair.Name, pair => pair.Value);
                    Assert.Equal(new[] { "NewBrand", "Encoder", "https://newbrand.example/", "NewBrandDevice:1" }, new[] { "MANUFACTURER", "MODELDESCRIPTION", "MANUFACTURERURL", "UPNPIDENTIFIER" }.Select(key => info[key]));
                    Assert.Equal(new[] { "true", "false", "2" }, new[] { "WAKEONLAN", "POWERBUTTONENABLE", "POWERONBEHAVIOR" }.Select(key => info[key]));
                }
            }
            finally
            {
                File.Delete("SN232.log");
            }
        }

        /// <summary>
        /// A device row for the package version 1.00.00.002.
        /// </summary>
        private static DeviceProgressIndicatorControl Row(string serialNumber, bool selected, string version)
        {
            return new DeviceProgressIndicatorControl(serialNumber, serialNumber, selected, null, new DeviceLocater.Device { SerialNumber = serialNumber })
            {
                Version = version,
                FileContents = new MatroxSv2FirmwareComponents.UpdatePackageContents { Version = "1.00.00.002" },
            };
        }
    }
}
