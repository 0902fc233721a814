using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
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
        public void FormAdvancedOpensForATwoPortDeviceWhoseOtherPortDoesNotAnswer()
        {
            DeviceStandIn.Device device = Recorder("127.0.7.5", "S7005");
            device.SecondAddress = "127.0.7.6";
            device.SecondPortUnplugged = true;

            using (DeviceStandIn.Start(device))
            using (FormAdvanced form = Open(device, false, out _))
            {
                Find<TabControl>(form, "TabControl").SelectedTab = Find<TabPage>(form, "TabPageLan");
                Assert.True(Find<GroupBox>(form, "groupBoxSecondaryNetworkDevice").Visible);
                Assert.Equal("127.0.7.6", Find<TextBox>(form, "textBoxSecondaryAddress").Text);
            }
        }

        [Fact]
        public void FormAdvancedLetsTheUserRetryANetworkChangeTheDeviceRefusedAndLocksTheDeviceAgain()
        {
            DeviceStandIn.Device device = Recorder("127.0.7.7", "S7007");
            device.SecondAddress = "127.0.7.8";

            using (DeviceStandIn.Start(device))
            using (FormAdvanced form = Open(device, false, out DeviceProgressIndicatorControl control))
            {
                control.Device.Authenticator.DeviceSupportsWebUpdate = true;
                control.IsSelected = true;
                Assert.True(control.IsSelected);
                Find<TabControl>(form, "TabControl").SelectedTab = Find<TabPage>(form, "TabPageLan");
                Find<RadioButton>(form, "radioButtonPrimaryStatic").Checked = true;
                // The address of the other port, which the device refuses.
                Find<TextBox>(form, "textBoxPrimaryAddress").Text = "127.0.7.8";
                Find<TextBox>(form, "textBoxPrimaryGateway").Text = "127.0.7.1";
                Find<TextBox>(form, "textBoxPrimaryDNS").Text = "127.0.7.1";
                using (new DialogResponder())
                {
                    Find<Button>(form, "buttonPrimaryApply").PerformClick();
                }

                Assert.True(Find<GroupBox>(form, "groupBoxPrimaryNetworkDevice").Enabled);
                Assert.True(Find<Button>(form, "buttonPrimaryApply").Enabled);
                Assert.Equal("dhcp", WebUpdaterClient.GetNetworkInterfaces("127.0.7.7")[0].IPV4.Method);
                // Only the host holding the lock may start a transfer.
                Assert.True(control.Device.Authenticator.UpdaterClient.StartTransfer(true));
            }
        }

        [Fact]
        public void FormAdvancedOpensForADeviceWithoutAnAuthenticator()
        {
            MatroxSv2NetworkDevice device = new MatroxSv2NetworkDevice("127.0.7.99", null, string.Empty, "localhost", "S7099", MatroxCommon.ResourceManager, null, null);
            device.Firmware.ProductInformation = new ProductInformation { PcbNumber = "PCB", SubsysID = "SUBSYS", ProductIdentifier = "ENCODER" };
            DeviceProgressIndicatorControl control = new DeviceProgressIndicatorControl("S7099", "S7099", false, null, new DeviceLocater.Device { Address = "127.0.7.99", SerialNumber = "S7099" });
            control.Device = device;
            control.FileContents = new MatroxSv2FirmwareComponents.UpdatePackageContents { FileName = "package.xml" };

            using (FormAdvanced form = new FormAdvanced(MatroxCommon.ResourceManager, "127.0.7.99", control, false))
            {
                form.Show();
                Assert.Equal("PCB", Find<Label>(form, "labelPcbValue").Text);
            }
        }

        [Fact]
        public void FormAdvancedEnablesItsTabsAgainOnItsOwnThreadAfterAReboot()
        {
            DeviceStandIn.Device device = Recorder("127.0.7.9", "S7009");
            device.RebootSeconds = 0.1;

            using (DeviceStandIn.Start(device))
            using (FormAdvanced form = Open(device, false, out _))
            {
                TabControl tabs = Find<TabControl>(form, "TabControl");
                int enabledOn = 0;
                System.Threading.SynchronizationContext testContext = System.Threading.SynchronizationContext.Current;

                // As under Application.Run, what the click awaits comes back to the form's thread;
                // the dialogs' controls must not put Mono's own context in its place.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                System.Threading.SynchronizationContext.SetSynchronizationContext(new ControlContext(form));
                try
                {
                    using (new DialogResponder())
                    {
                        // The click returns at its wait for the device, with the tabs disabled.
                        Find<Button>(form, "buttonReboot").PerformClick();
                        Assert.False(tabs.Enabled);
                        tabs.EnabledChanged += (sender, e) =>
                        {
                            if (tabs.Enabled)
                            {
                                enabledOn = System.Threading.Thread.CurrentThread.ManagedThreadId;
                            }
                        };
                        Stopwatch waited = Stopwatch.StartNew();
                        while (enabledOn == 0 && waited.Elapsed < TimeSpan.FromSeconds(30))
                        {
                            Application.DoEvents();
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                }
                finally
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(testContext);
                    WindowsFormsSynchronizationContext.AutoInstall = true;
                }

                Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, enabledOn);
            }
        }

        [Fact]
        public void FormAdvancedHidesTheScheduledRecordingsOnceNoneIsLeft()
        {
            DeviceStandIn.Device recorder = Recorder("127.0.7.10", "S7010");
            recorder.Recordings = new List<object>
            {
                new { Id = "r1", Name = "Lecture", StartTime = DateTime.Today.AddHours(9), EndTime = DateTime.Today.AddHours(10), IsBroadcast = false },
            };
            FormAdvanced form;

            using (DeviceStandIn.Start(recorder))
            {
                form = Open(recorder, true, out _);
            }

            using (form)
            {
                Find<TabControl>(form, "TabControl").SelectedTab = Find<TabPage>(form, "TabPageStatus");
                Control recordings = Find<TabControl>(form, "TabControlRecording");
                Assert.True(recordings.Visible);

                recorder.Recordings = null;
                using (DeviceStandIn.Start(recorder))
                {
                    Assert.True((bool)Internals.Call(form, "GetDeviceStatus"));
                }

                Assert.False(recordings.Visible);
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
                    ClickOKThenCancel(form, ok => ok.PerformClick(), open => openAfterOK = open);
                }))
                {
                    // Shown as ConfigurationUI shows it.
                    advanced.ShowDialog();
                }
            }

            Assert.True(openAfterOK);
            Assert.Equal(unchanged, configuration);
        }

        [Fact]
        public void AdvancedSettingsUIDoesNotSaveARejectedMulticastBasePort()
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
                    Internals.Call(form, "OpenMenu", Enum.Parse(form.GetType().GetNestedType("MenuType", BindingFlags.NonPublic), "StreamProxyOptions"));
                    Find<CheckBox>(form, "checkBoxPSEnableFreature").Checked = true;
                    Find<ComboBox>(form, "comboBoxPSScheme").SelectedIndex = (int)ProxyStreamOptions.ProxyScheme.Multicast;
                    NumericUpDown basePort = Find<NumericUpDown>(form, "numericUpDownPSBasePort");
                    basePort.Focus();
                    basePort.Value = 100;
                    // Clicked as the mouse clicks.
                    ClickOKThenCancel(form, MouseClick, open => openAfterOK = open);
                }))
                {
                    advanced.ShowDialog();
                }
            }

            Assert.True(openAfterOK);
            Assert.Equal(unchanged, configuration);
        }

        [Fact]
        public void ConfigurationUIStaysOpenWithAnInvalidHostAndKeepsTheConfiguration()
        {
            bool openAfterOK = false;

            using (ConfigurationUI configurationUI = new ConfigurationUI(MatroxCommon.ResourceManager, true, new List<string>(), false))
            {
                TalmevelConfiguration unchanged = configurationUI.CurrentConfiguration.Copy();
                using (new DialogResponder(form =>
                {
                    Find<TextBox>(form, "TextBoxHost").Text = "site example";
                    Find<TextBox>(form, "TextBoxNtpServer").Text = "ntp.example";
                    ClickOKThenCancel(form, ok => ok.PerformClick(), open => openAfterOK = open);
                }))
                {
                    // Shown as the main window shows it.
                    configurationUI.ShowDialog();
                }

                Assert.True(openAfterOK);
                Assert.Equal(unchanged, configurationUI.CurrentConfiguration);
            }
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

        /// <summary>
        /// Clicks OK outside the responder's tick, which must answer the message box; once OK is
        /// done, tells whether the dialog is still shown and cancels it.
        /// </summary>
        private static void ClickOKThenCancel(Form form, Action<Button> click, Action<bool> openAfterOK)
        {
            form.BeginInvoke(new MethodInvoker(() =>
            {
                click(Find<Button>(form, "ButtonOK"));
                form.BeginInvoke(new MethodInvoker(() =>
                {
                    openAfterOK(form.Visible);
                    Find<Button>(form, "ButtonCancel").PerformClick();
                }));
            }));
        }

        /// <summary>
        /// A left click in the middle of the control, handled as the mouse's: the focus moves
        /// first, and a control that refuses to give it up stops the click.
        /// </summary>
        private static void MouseClick(Control control)
        {
            MethodInfo windowProcedure = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            IntPtr point = (IntPtr)((control.Height / 2 << 16) | control.Width / 2);
            windowProcedure.Invoke(control, new object[] { Message.Create(control.Handle, 0x201, (IntPtr)1, point) });
            windowProcedure.Invoke(control, new object[] { Message.Create(control.Handle, 0x202, IntPtr.Zero, point) });
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs what is posted to it on the thread of a control. Mono's WindowsFormsSynchronizationContext
        /// posts to the thread of the first one made, which among the tests need not be the test's.
        /// </summary>
        private sealed class ControlContext : System.Threading.SynchronizationContext
        {
            private readonly Control control;

            public ControlContext(Control control)
            {
                this.control = control;
            }

            public override void Post(System.Threading.SendOrPostCallback callback, object state)
            {
                control.BeginInvoke(callback, state);
            }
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
