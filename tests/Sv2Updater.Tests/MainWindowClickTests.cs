using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    [CollectionDefinition(nameof(MainWindowClickTests), DisableParallelization = true)]
    public class MainWindowClickTestsRunAlone
    {
    }

    /// <summary>
    /// Buttons of the main window, clicked in the program itself (its constructor needs the entry
    /// assembly of its own process, so it is not built in the tests' one) on the tests' X display
    /// with xdotool. Run alone, after the other tests, so that no other window covers the program's.
    /// </summary>
    [Collection(nameof(MainWindowClickTests))]
    public class MainWindowClickTests : IClassFixture<MainWindowClickTests.Copy>
    {
        /// <summary>
        /// The program with its signed packages and two stand-in devices on 127.0.8.x.
        /// </summary>
        public sealed class Copy : MainWindowTests.ProgramCopy
        {
            public Copy()
                : base(Device("127.0.8.2", "07043548-01", "2017", "Vendor"), Device("127.0.8.3", "07043548-01", "2017", "Vendor"))
            {
            }
        }

        private readonly Copy program;

        public MainWindowClickTests(Copy program)
        {
            this.program = program;
        }

        /// <summary>
        /// With a package that controls the device accounts, the configuration step waits for the
        /// password of their account (mvxrrAdmin): cancelled, Configure still opens nothing; given,
        /// it opens the account options.
        /// </summary>
        [Fact]
        public void SetDevicePasswordEnablesTheConfigurationStep()
        {
            program.AddPackage("account.contents.xml", MainWindowTests.EncoderPackage.Replace(">Full<", ">Control<"));
            string passwordDialog = "^" + Text("NetworkUpdaterTitle") + "$";
            string configuration = "^" + Text("ConfigurationTitle") + "$";
            string setPassword = "^" + Text("ButtonSetDevicePassword") + "$";
            string configure = "^" + Text("btnConfigureDevices") + "$";
            string proxy = "^" + Text("AdvancedSettingsCheckBoxSetProxy") + "$";
            string invalid = "^" + Text("AdvancedSettingsErrorCaption") + "$";

            try
            {
                Click(program.Start(string.Empty), screen =>
                {
                    screen.Click(setPassword);
                    screen.WaitFor(() => screen.Shown(passwordDialog), "the password dialog");
                    screen.Key("Escape");
                    screen.WaitFor(() => !screen.Shown(passwordDialog), "the password dialog to close");

                    // Configure comes first: had it opened its dialog, that modal dialog would
                    // keep the password dialog from opening.
                    screen.Click(configure);
                    screen.Click(setPassword);
                    screen.WaitFor(() => screen.Shown(passwordDialog) || screen.Shown(configuration), "a dialog");
                    Assert.False(screen.Shown(configuration));

                    screen.Type("secret");
                    screen.Key("Return");
                    screen.WaitFor(() => !screen.Shown(passwordDialog), "the password dialog to close");
                    screen.Click(configure);
                    screen.WaitFor(() => screen.Shown(configuration), "the account options");

                    // A failed check of the advanced settings (a proxy with no server) leaves them open.
                    screen.Click(@"^Advanced settings\.\.\.$");
                    screen.WaitFor(() => screen.Shown(proxy), "the advanced settings");
                    screen.Click(proxy);
                    screen.Click("^" + Text("ButtonOK") + "$");
                    screen.WaitFor(() => screen.Shown(invalid), "the proxy error");
                    screen.Key("Return");
                    screen.WaitFor(() => !screen.Shown(invalid), "the proxy error to close");
                    Thread.Sleep(1000);
                    Assert.True(screen.Shown(proxy));
                });
            }
            finally
            {
                File.Delete(program.Folder + "account.contents.xml");
            }
        }

        /// <summary>
        /// The "..." button shows the addresses of the box one per line; those of the dialog closed
        /// with OK are the box's and so the ones searched.
        /// </summary>
        [Fact]
        public void TheAddressesDialogEditsTheAddressesOfTheBox()
        {
            string addresses = "^" + Text("IPAddressesTitle") + "$";

            Click(program.Start("-ap=admin:admin"), screen =>
            {
                // Choosing "By address" puts the cursor in the box.
                screen.Click("^" + Text("radioManual") + "$");
                screen.Type("127.0.8.2");
                screen.Click(@"^\.\.\.$");
                screen.WaitFor(() => screen.Shown(addresses), "the addresses dialog");
                screen.Key("ctrl+End Return");
                screen.Type("127.0.8.3");
                screen.Click("^" + Text("ButtonOK") + "$");
                screen.WaitFor(() => !screen.Shown(addresses), "the addresses dialog to close");
                screen.Click("^" + Text("StartUpnpDetection") + "$");

                screen.WaitFor(() => program.Log("SN82").Contains(Text("DeviceDetected").Replace("%address%", "127.0.8.2")) && program.Log("SN83").Contains(Text("DeviceDetected").Replace("%address%", "127.0.8.3")), "both devices detected");
            });
        }

        /// <summary>
        /// With a package that rebrands, the automatic search first asks whether to go on;
        /// cancelled, the search button is Start search again and can be clicked again (no search
        /// runs: it would multicast on this machine's network).
        /// </summary>
        [Fact]
        public void CancellingTheRebrandingWarningGivesTheSearchButtonBack()
        {
            program.AddPackage("rebrand.contents.xml", MainWindowTests.EncoderPackage.Replace("</PasswordProtected>", "</PasswordProtected><UnbrandedProductIdentifier>07043548:2099</UnbrandedProductIdentifier>"));
            string start = "^" + Text("StartUpnpDetection") + "$";

            try
            {
                Click(program.Start(string.Empty), screen =>
                {
                    CancelWarning(screen, () => screen.Click(start), "the rebranding warning");
                    Thread.Sleep(1000);

                    screen.WaitFor(() => screen.Shown(start), "the search button to be Start search again");
                    CancelWarning(screen, () => screen.Click(start), "the rebranding warning again");
                });
            }
            finally
            {
                File.Delete(program.Folder + "rebrand.contents.xml");
            }
        }

        /// <summary>
        /// The arrow right of the status line shows the log below the window (the window grows by
        /// ExpandedHeight - CollapsedHeight) and hides it again.
        /// </summary>
        [Fact]
        public void ShowHideLogMakesTheWindowTallerAndBack()
        {
            int heightChange = Constant("ExpandedHeight") - Constant("CollapsedHeight");

            Click(program.Start(string.Empty), screen =>
            {
                string window = screen.Find("^" + Text("NetworkUpdaterTitle") + " ");
                string status = screen.Find("^" + Text("LabelSelected"));
                int height = screen.Size(window)[1];
                int[] statusSize = screen.Size(status);

                screen.Click(status, statusSize[0] + 20, statusSize[1] / 2);
                screen.WaitFor(() => screen.Size(window)[1] == height + heightChange, "the log to show");
                screen.Click(status, statusSize[0] + 20, statusSize[1] / 2);
                screen.WaitFor(() => screen.Size(window)[1] == height, "the log to hide");
            });
        }

        /// <summary>
        /// Does what shows a warning, waits for it and presses its Cancel button. Its text is
        /// drawn, not a window of its own, so its Cancel button (a window not shown before) tells
        /// that it shows.
        /// </summary>
        private static void CancelWarning(Screen screen, Action show, string what)
        {
            string[] shown = screen.All("^Cancel$");
            show();
            string cancel = null;
            screen.WaitFor(() => (cancel = screen.All("^Cancel$").Except(shown).FirstOrDefault()) != null, what);
            screen.Click(cancel, 5, 5);
            screen.WaitFor(() => !screen.All("^Cancel$").Contains(cancel), what + " to close");
        }

        private static string Text(string key)
        {
            return MatroxCommon.GetResourceString(key);
        }

        private static int Constant(string name)
        {
            return (int)typeof(NetworkUpdaterUI).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        }

        /// <summary>
        /// Waits for the main window to be ready (its status line shows the count of selected
        /// devices), acts on the screen, then ends the program.
        /// </summary>
        private static void Click(Process process, Action<Screen> actions)
        {
            try
            {
                Screen screen = new Screen(process);
                // The count is shown by the worker that then sets which steps are enabled.
                screen.WaitFor(() => screen.Shown("^" + Text("LabelSelected") + ": 0$"), "the main window");
                actions(screen);
            }
            finally
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
                process.WaitForExit();
                process.Dispose();
            }
        }

        /// <summary>
        /// The program's windows on the X display, through xdotool: Windows Forms under Mono names
        /// the X window of each control after its text.
        /// </summary>
        private sealed class Screen
        {
            private readonly Process program;

            public Screen(Process program)
            {
                this.program = program;
            }

            /// <summary>
            /// Polls the condition for up to 60 s; fails if it does not come true or the program ends.
            /// </summary>
            public void WaitFor(Func<bool> condition, string what)
            {
                DateTime limit = DateTime.Now.AddSeconds(60);
                while (!condition())
                {
                    Assert.False(program.HasExited, "The program ended while waiting for " + what);
                    Assert.True(DateTime.Now < limit, "Waited in vain for " + what);
                    Thread.Sleep(200);
                }
            }

            /// <summary>
            /// Whether a shown window has a text matching the pattern (a regular expression).
            /// </summary>
            public bool Shown(string pattern)
            {
                return Xdotool("search --onlyvisible --name \"" + pattern + "\"").Length > 0;
            }

            /// <summary>
            /// The shown windows whose text matches the pattern.
            /// </summary>
            public string[] All(string pattern)
            {
                return Xdotool("search --onlyvisible --name \"" + pattern + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }

            /// <summary>
            /// The newest shown window whose text matches the pattern.
            /// </summary>
            public string Find(string pattern)
            {
                string windows = Xdotool("search --onlyvisible --name \"" + pattern + "\"");
                Assert.True(windows.Length > 0, "No window matches " + pattern);
                return windows.Split('\n').Last();
            }

            /// <summary>
            /// Clicks in the newest shown window whose text matches the pattern.
            /// </summary>
            public void Click(string pattern)
            {
                Click(Find(pattern), 5, 5);
            }

            /// <summary>
            /// Clicks at x, y from the top left corner of the window.
            /// </summary>
            public void Click(string window, int x, int y)
            {
                Xdotool("mousemove --window " + window + " " + x + " " + y + " click 1");
            }

            public void Type(string text)
            {
                Xdotool("type --delay 30 \"" + text + "\"");
            }

            /// <summary>
            /// Presses the keys given (xdotool names, such as Return or ctrl+End), one after another.
            /// </summary>
            public void Key(string keys)
            {
                Xdotool("key " + keys);
            }

            /// <summary>
            /// Width and height of the window.
            /// </summary>
            public int[] Size(string window)
            {
                int[] size = new int[2];
                foreach (string line in Xdotool("getwindowgeometry --shell " + window).Split('\n'))
                {
                    if (line.StartsWith("WIDTH="))
                    {
                        size[0] = int.Parse(line.Substring(6));
                    }
                    else if (line.StartsWith("HEIGHT="))
                    {
                        size[1] = int.Parse(line.Substring(7));
                    }
                }
                return size;
            }

            private static string Xdotool(string arguments)
            {
                using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    xdotool.StandardError.ReadToEndAsync();
                    string output = xdotool.StandardOutput.ReadToEnd();
                    xdotool.WaitForExit();
                    return output.Trim();
                }
            }
        }
    }
}
