using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// The password list and the "skip the remaining unknown units" answer are shared by the whole
    /// program, so these tests run alone.
    /// </summary>
    [CollectionDefinition(nameof(SignInTests), DisableParallelization = true)]
    public class SignInCollection
    {
    }

    /// <summary>
    /// Sign-in of devices (stand-ins on 127.0.5.x) by the authenticators that the main window makes for
    /// them, with no dialog shown: the password list holds the device's password, or the user has
    /// already chosen to skip the remaining unknown units.
    /// </summary>
    [Collection(nameof(SignInTests))]
    public class SignInTests : IClassFixture<SignInTests.Devices>, IDisposable
    {
        private const string Password = "stand-in 5";

        public sealed class Devices : IDisposable
        {
            /// <summary>
            /// Three devices of the updater service, one of the 7112 family with a domain user, and
            /// two of the 7112 family that keep the family's other default password (admin).
            /// </summary>
            public readonly DeviceStandIn StandIn = DeviceStandIn.Start(Device("127.0.5.2", null), Device("127.0.5.3", null), Device("127.0.5.4", null), Device("127.0.5.5", "7112"), Device("127.0.5.6", "7112", "admin"), Device("127.0.5.7", "7112", "admin"));

            /// <summary>
            /// The parent window hands the authenticators its host address and package folder only.
            /// </summary>
            public readonly NetworkUpdaterUI Window = Internals.Window();

            public Devices()
            {
                Window.SourceFolder = AppDomain.CurrentDomain.BaseDirectory;
            }

            private static DeviceStandIn.Device Device(string address, string family, string password = Password)
            {
                return new DeviceStandIn.Device
                {
                    Address = address,
                    Serial = "SIGN" + address.Substring(8),
                    Family = family,
                    Users = new Dictionary<string, string> { ["admin"] = password },
                    DomainUsers = new Dictionary<string, string> { ["jane"] = Password },
                };
            }

            public void Dispose()
            {
                StandIn.Dispose();
            }
        }

        private readonly NetworkUpdaterUI window;

        public SignInTests(Devices devices)
        {
            window = devices.Window;
            window.HostAddress = "updater-5";
            Authenticator.PasswordList = new List<SecureNameValuePair>();
        }

        public void Dispose()
        {
            Internals.Type("Sv2Updater.AuthenticatorSv2").GetField("SkipRemainingUnknown6100").SetValue(null, false);
            Internals.Type("Sv2Updater.AuthenticatorSv2").GetField("tryDefaultPasswordGarvevik2", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            Internals.Type("Sv2Updater.Authenticator7112").GetField("SkipRemainingUnknown7100").SetValue(null, false);
        }

        /// <summary>
        /// An authenticator as NetworkUpdaterUI.Devices.cs (after the write test) makes it for a device of the
        /// updater service.
        /// </summary>
        private Authenticator UpdaterAuthenticator()
        {
            var authenticator = (Authenticator)Activator.CreateInstance(Internals.Type("Sv2Updater.AuthenticatorSv2"), window, MatroxCommon.ResourceManager, true);
            authenticator.DeviceSupportsWebUpdate = true;
            return authenticator;
        }

        /// <summary>
        /// An authenticator as NetworkUpdaterUI.Devices.cs makes it for a device of the 7112 family.
        /// </summary>
        private Authenticator Authenticator7112()
        {
            return (Authenticator)Activator.CreateInstance(Internals.Type("Sv2Updater.Authenticator7112"), window, MatroxCommon.ResourceManager, false);
        }

        private static SecureNameValuePair Admin(string password)
        {
            return new SecureNameValuePair("admin", MatroxCommon.GetSecureString(password));
        }

        [Fact]
        public void TheSavedPasswordsAreTriedInTurnUntilOneSignsIn()
        {
            Authenticator.PasswordList.Add(Admin("not this one"));
            Authenticator.PasswordList.Add(Admin(Password));
            Authenticator authenticator = UpdaterAuthenticator();

            Assert.True(authenticator.Authenticate("127.0.5.2", "SIGN2"));

            Assert.Equal(Authenticator.ReturnState.Success, authenticator.State);
            Assert.Equal(Admin(Password), authenticator.authenticatedUserNamePassword);
            Assert.Equal("127.0.5.2", authenticator.UpdaterClient.Address);
        }

        /// <summary>
        /// The device's self-signed certificate is accepted for the sign-in's own request only; a
        /// request made afterwards in the process still has its certificate checked.
        /// </summary>
        [Fact]
        public void ASignInAcceptsTheDevicesCertificateForItsOwnRequestOnly()
        {
            Authenticator.PasswordList.Add(Admin(Password));
            Assert.True(UpdaterAuthenticator().Authenticate("127.0.5.2", "SIGN2"));

            HttpWebRequest request = WebRequest.CreateHttp("https://127.0.5.3/api/updater/info");
            request.ConnectionGroupName = Guid.NewGuid().ToString();
            Assert.Throws<WebException>(() => request.GetResponse().Close());
        }

        [Fact]
        public void AWrongSavedPasswordLeavesBadPasswordWhenTheRemainingUnknownUnitsAreSkipped()
        {
            Authenticator.PasswordList.Add(Admin("not this one"));
            Internals.Type("Sv2Updater.AuthenticatorSv2").GetField("SkipRemainingUnknown6100").SetValue(null, true);
            Authenticator authenticator = UpdaterAuthenticator();

            Assert.False(authenticator.Authenticate("127.0.5.3", "SIGN3"));

            Assert.Equal(Authenticator.ReturnState.BadPassword, authenticator.State);
            Assert.Null(authenticator.authenticatedUserNamePassword);
        }

        [Fact]
        public void ADeviceLockedByAnotherHostGivesLocked()
        {
            Authenticator.PasswordList.Add(Admin(Password));
            window.HostAddress = "other-updater";
            Assert.True(UpdaterAuthenticator().Authenticate("127.0.5.4", "SIGN4"));
            window.HostAddress = "updater-5";
            Authenticator authenticator = UpdaterAuthenticator();

            Assert.False(authenticator.Authenticate("127.0.5.4", "SIGN4"));

            Assert.Equal(Authenticator.ReturnState.Locked, authenticator.State);
        }

        [Fact]
        public void ADomainUserOfThe7112FamilySignsInWithAToken()
        {
            Authenticator.PasswordList.Add(new SecureNameValuePair("jane@example.local", MatroxCommon.GetSecureString(Password)));
            // As NetworkUpdaterUI.Devices.cs makes it for a device of the 7112 family.
            var authenticator = (Authenticator)Activator.CreateInstance(Internals.Type("Sv2Updater.Authenticator7112"), window, MatroxCommon.ResourceManager, false);

            Assert.True(authenticator.Authenticate("127.0.5.5", "SIGN5"));

            Assert.Equal(Authenticator.ReturnState.Success, authenticator.State);
            Assert.NotEmpty(authenticator.authenticatedToken);
        }

        /// <summary>
        /// A unit of the 7112 family that signs in with the family's other default password, the
        /// default passwords being allowed for all units, has that pair remembered: the next unit
        /// with it signs in without asking (the remaining unknown units are skipped).
        /// </summary>
        [Fact]
        public void TheDefaultPairThatSignedInIsTheOneRememberedForTheNextUnits()
        {
            Authenticator first = Authenticator7112();
            first.AlwaysAllowDefaultPassword = true;
            Assert.True(first.Authenticate("127.0.5.6", "SIGN6"));
            Internals.Type("Sv2Updater.Authenticator7112").GetField("SkipRemainingUnknown7100").SetValue(null, true);
            Authenticator next = Authenticator7112();

            Assert.True(next.Authenticate("127.0.5.7", "SIGN7"));

            Assert.Equal(Admin("admin"), next.authenticatedUserNamePassword);
        }

        /// <summary>
        /// A typed address where nothing answers gets the 7112-family sign-in (no updater service
        /// answered); it must end in Error without asking for a password, so that the address is
        /// reported as not contacted.
        /// </summary>
        [Fact]
        public void SignInWhereNothingAnswersIsAnErrorAndAsksNothing()
        {
            var authenticator = (Authenticator)Activator.CreateInstance(Internals.Type("Sv2Updater.Authenticator7112"), window, MatroxCommon.ResourceManager, false);

            Assert.False(authenticator.Authenticate("127.0.5.99", "127.0.5.99"));

            Assert.Equal(Authenticator.ReturnState.Error, authenticator.State);
        }
    }
}
