using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Matrox;
using MelvaDex.Configure;
using MelvaDex.Configure.Extensions;
using MelvaDex.Net.MatroxRESTAPI.Types;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// These tests change the password list shared by the whole program and answer the dialogs
    /// they open, so they run alone.
    /// </summary>
    [CollectionDefinition(nameof(ConfigureDialogTests), DisableParallelization = true)]
    public class ConfigureDialogCollection
    {
    }

    /// <summary>
    /// A device's Configure dialog (FormAdvanced) against the device stand-in (addresses 127.0.7.x),
    /// and the account-mode options: ConfigurationUI and its AdvancedSettingsUI.
    /// </summary>
    [Collection(nameof(ConfigureDialogTests))]
    public class ConfigureDialogTests
    {
        private const string RecorderPassword = "recorder-password";

        [Fact]
        public void FormAdvancedShowsTheRecorderStatusAndSessionsOfTheDevice()
        {
            DeviceStandIn.Device recorder = Recorder("127.0.7.2", "S7002");
            recorder.Sessions = new List<object>
            {
                new { Id = "s1", Title = "Lecture", MediaFiles = new[] { new { FileName = "a.mp4", Size = 1000 }, new { FileName = "a.txt", Size = 5 } } },
                new { Id = "s2", Title = "Seminar" },
            };
            recorder.Temperature = 38;

            using (DeviceStandIn.Start(recorder))
            using (FormAdvanced form = Open(recorder, true, out _))
            {
                Assert.Contains(Find<TabPage>(form, "TabPageStatus"), Find<TabControl>(form, "TabControl").TabPages.Cast<TabPage>());
                Assert.Equal(MatroxCommon.GetResourceString("WebConnectionNotConfigured"), Find<Label>(form, "labelWebConnectionValue").Text);
                Assert.Equal(MatroxCommon.GetResourceString("CurrentRecordingStatePreviewing"), Find<Label>(form, "labelRecordingStateValue").Text);
                Assert.Equal("38 °C", Find<Label>(form, "labelTemperatureValue").Text);
                Assert.Equal("S7002", Find<Label>(form, "LabelSerialNumValue").Text);

                List<SessionPanel> sessions = Find<Control>(form, "PanelListSessions").Controls.OfType<SessionPanel>().ToList();
                Assert.Equal(new[] { "s1", "s2" }, sessions.Select(p => p.SessionId));
                Assert.Equal(new[] { "Lecture", "Seminar" }, sessions.Select(p => p.SessionTitle));
                Assert.Equal("1005  bytes", sessions[0].SessionSize);
                Assert.Equal(new[] { "a.mp4" }, Find<DataGridView>(sessions[0], "FilesGrid").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
            }
        }

        [Fact]
        public void ASessionPanelFollowsTheMediaFilesOfItsSessionFromPollToPoll()
        {
            using (SessionPanel panel = new SessionPanel(MatroxCommon.ResourceManager))
            {
                foreach (string[] files in new[] { new[] { "a.mp4", "b.mp4", "c.mp4" }, new[] { "a.mp4", "c.mp4" }, new[] { "c.mp4", "d.mp4", "d.txt" } })
                {
                    Internals.Call(panel, "UpdateSessionData", new SessionResponse.SessionData
                    {
                        Id = "s1",
                        Title = "Lecture",
                        MediaFiles = files.Select(name => new SessionResponse.MediaData { FileName = name, Size = 10 }).ToArray(),
                    });
                }

                Assert.Equal(new[] { "c.mp4", "d.mp4" }, Find<DataGridView>(panel, "FilesGrid").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
            }
        }

        [Fact]
        public void FormAdvancedRefusesAnInvalidStaticAddressAndFindsTheDeviceAtAValidOne()
        {
            DeviceStandIn.Device device = Recorder("127.0.7.3", "S7003");

            using (DeviceStandIn.Start(device))
            using (FormAdvanced form = Open(device, false, out DeviceProgressIndicatorControl control))
            {
                Find<TabControl>(form, "TabControl").SelectedTab = Find<TabPage>(form, "TabPageLan");
                Find<RadioButton>(form, "radioButtonPrimaryStatic").Checked = true;
                Find<TextBox>(form, "textBoxPrimaryGateway").Text = "127.0.7.1";
                Find<TextBox>(form, "textBoxPrimaryDNS").Text = "127.0.7.1";
                Button apply = Find<Button>(form, "buttonPrimaryApply");

                Find<TextBox>(form, "textBoxPrimaryAddress").Text = "127.0.7.300";
                Assert.True(Find<PictureBox>(form, "pictureBoxPrimaryAddressError").Visible);
                Assert.False(apply.Enabled);

                Find<TextBox>(form, "textBoxPrimaryAddress").Text = "127.0.7.4";
                Assert.True(apply.Enabled);
                using (new DialogResponder())
                {
                    apply.PerformClick();
                }

                Assert.Equal("127.0.7.4", control.Address);
                Assert.Equal("127.0.7.4", control.Device.NetworkAddress);
                Assert.Equal("127.0.7.4", control.Device.Authenticator.UpdaterClient.Address);
                Assert.Equal("manual", WebUpdaterClient.GetNetworkInterfaces("127.0.7.4")[0].IPV4.Method);
            }
        }

        [Fact]
        public void ConfigurationUIAndItsAdvancedSettingsTurnTheirFieldsIntoTheConfiguration()
        {
            using (ConfigurationUI configurationUI = new ConfigurationUI(MatroxCommon.ResourceManager, true, new List<string>(), false))
            {
                configurationUI.Show();
                Find<TextBox>(configurationUI, "TextBoxHost").Text = "https://site.example/login";
                Find<TextBox>(configurationUI, "TextBoxRegistrationKey").Text = " key-1 ";
                Find<TextBox>(configurationUI, "TextBoxNtpServer").Text = "ntp.example";
                using (new DialogResponder(advanced =>
                {
                    Find<CheckBox>(advanced, "checkBoxProxy").Checked = true;
                    Find<TextBox>(advanced, "TextBoxProxyServer").Text = "proxy.example";
                    Find<TextBox>(advanced, "TextBoxProxyPort").Text = "3128";
                    Find<ComboBox>(advanced, "ComboBoxRecordColor").SelectedIndex = 3;
                    Find<ComboBox>(advanced, "ComboBoxBrightness").SelectedIndex = 2;
                    Find<CheckBox>(advanced, "checkBoxNoManual").Checked = true;
                    Find<NumericUpDown>(advanced, "numericUpDownHDMI2Volume").Value = 6;
                    Find<Button>(advanced, "ButtonOK").PerformClick();
                }))
                {
                    Find<Button>(configurationUI, "ButtonAdvanced").PerformClick();
                }
                Find<Button>(configurationUI, "ButtonOK").PerformClick();

                TalmevelConfiguration configuration = configurationUI.CurrentConfiguration;
                Assert.Equal("site.example", configuration.TalmevelUri.Host);
                Assert.Equal("key-1", configuration.TalmevelUri.GetUserInfos().Item2);
                Assert.Equal("ntp.example", configuration.NtpAddress.ToString());
                Assert.Equal(new Uri("http://proxy.example:3128/"), configuration.ProxyUri);
                Assert.Equal(new LightColor { Blue = 100 }, configuration.RecordLight);
                Assert.Equal(0.1f, configuration.Brightness);
                Assert.Equal(TalmevelManualControlType.LockDeviceButtons, configuration.TalmevelManualControlType);
                Assert.Equal(new Dictionary<int, double> { { 1, 6 } }, configuration.HDMIAudioGains);
                configuration.Validate();
            }
        }

        [Fact]
        public void AdvancedSettingsUIStaysOpenWithABadProxyAndKeepsTheConfiguration()
        {
            TalmevelConfiguration configuration = new TalmevelConfiguration();
            TalmevelConfiguration.Initialization(ref configuration);
            TalmevelConfiguration unchanged = configuration.Copy();
            bool openAfterOK = false;

            using (AdvancedSettingsUI advanced = new AdvancedSettingsUI(MatroxCommon.ResourceManager))
            {
                advanced.FillFormWithConfiguration(configuration);
                using (new DialogResponder(form =>
                {
                    Find<CheckBox>(form, "checkBoxProxy").Checked = true;
                    Find<TextBox>(form, "TextBoxProxyServer").Text = "proxy.example";
                    Find<TextBox>(form, "TextBoxProxyPort").Text = "port";
                    Find<CheckBox>(form, "checkBoxEnableCopyToUSB").Checked = true;
                    // OK is clicked outside the responder's tick, which must answer the message
                    // box; once OK is done, the dialog is seen and cancelled.
                    form.BeginInvoke(new MethodInvoker(() =>
                    {
                        Find<Button>(form, "ButtonOK").PerformClick();
                        form.BeginInvoke(new MethodInvoker(() =>
                        {
                            openAfterOK = form.Visible;
                            Find<Button>(form, "ButtonCancel").PerformClick();
                        }));
                    }));
                }))
                {
                    // Shown as ConfigurationUI shows it.
                    advanced.ShowDialog();
                }
            }

            Assert.True(openAfterOK);
            Assert.Equal(unchanged, configuration);
        }

        private static DeviceStandIn.Device Recorder(string address, string serial)
        {
            return new DeviceStandIn.Device
            {
                Address = address,
                Serial = serial,
                ProductName = "RECORDER",
                Recorder = true,
                Users = new Dictionary<string, string> { { NetworkUpdaterUI.TalmevelUser, RecorderPassword } },
            };
        }

        /// <summary>
        /// FormAdvanced shown for the stand-in device, joined as detection joins it: a device row
        /// holding the device, whose recorder authenticator has signed in as TalmevelUser.
        /// </summary>
        private static FormAdvanced Open(DeviceStandIn.Device standIn, bool allowTalmevelOptions, out DeviceProgressIndicatorControl control)
        {
            string password = MatroxCommon.GetSecureString(RecorderPassword);
            Authenticator.PasswordList.RemoveAll(p => p.Name == NetworkUpdaterUI.TalmevelUser);
            Authenticator.PasswordList.Add(new SecureNameValuePair(NetworkUpdaterUI.TalmevelUser, password));

            MatroxSv2NetworkDevice device = new MatroxSv2NetworkDevice(standIn.Address, null, string.Empty, "localhost", standIn.Serial, MatroxCommon.ResourceManager, null, null);
            device.Firmware.ProductInformation = new ProductInformation { PcbNumber = "PCB", SubsysID = "SUBSYS", ProductIdentifier = standIn.ProductName };
            device.Authenticator = (Authenticator)Activator.CreateInstance(Internals.Type("Sv2Updater.AuthenticatorTalmevel"), null, MatroxCommon.ResourceManager, true);
            device.Authenticator.Address = standIn.Address;
            device.Authenticator.UpdaterClient = new WebUpdaterClient(standIn.Address, NetworkUpdaterUI.TalmevelUser, password, string.Empty);

            control = new DeviceProgressIndicatorControl(standIn.Serial, standIn.Serial, false, null, new DeviceLocater.Device { Address = standIn.Address, SerialNumber = standIn.Serial });
            control.Device = device;
            control.Address = standIn.Address;
            control.FileContents = new MatroxSv2FirmwareComponents.UpdatePackageContents { FileName = "package.xml" };

            FormAdvanced form = new FormAdvanced(MatroxCommon.ResourceManager, standIn.Address, control, allowTalmevelOptions);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// While it lives, answers the dialogs that the test thread opens: a message box gets its
        /// first button (OK or Yes), any other modal form is handed once to handle.
        /// </summary>
        private sealed class DialogResponder : IDisposable
        {
            private readonly Timer timer = new Timer { Interval = 100 };
            private readonly HashSet<Form> handled = new HashSet<Form>();

            public DialogResponder(Action<Form> handle = null)
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        if (form.GetType().DeclaringType == typeof(MessageBox))
                        {
                            form.Controls.OfType<Button>().First().PerformClick();
                        }
                        else if (handle != null && handled.Add(form))
                        {
                            handle(form);
                        }
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}
