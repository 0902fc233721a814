using System.Drawing;
using System.Globalization;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// Program start: the texts, settings and images the main window reads through MatroxCommon,
    /// and the protected passwords that the sign-in keeps.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MainWindowLookupsReturnTheShippedResources()
        {
            Assert.Equal("SV2 Network Updater", MatroxCommon.GetResourceString("NetworkUpdaterTitle"));
            Assert.Equal("Serial number:", MatroxCommon.GetResourceString("LabelSerialNumber"));
            // A leading space is part of the text that follows a sensor name.
            Assert.Equal(" temperature", MatroxCommon.GetResourceString("Temperature"));
            Assert.Equal("on", MatroxCommon.GetResourceString("AllowAdvancedForm").ToLower());
            Assert.Equal("ON", MatroxCommon.GetResourceString("CheckBoxSyncTimeSetting"));

            Assert.IsType<Icon>(MatroxCommon.GetResourceObject("MainIcon", CultureInfo.CurrentUICulture));
            Image step = Assert.IsAssignableFrom<Image>(MatroxCommon.GetResourceObject("PictureStep2Disabled", null));
            Assert.Equal(new Size(64, 64), step.Size);
        }

        [Fact]
        public void UnknownKeyGivesNullSoCallersUseTheirFallback()
        {
            Assert.Null(MatroxCommon.GetResourceString("NoSuchKey"));
            Assert.Null(MatroxCommon.GetResourceObject("NoSuchKey"));
        }

        [Fact]
        public void ProtectedPasswordReadsBackAndPairsCompareByNameAndPassword()
        {
            string protectedPassword = MatroxCommon.GetSecureString("p@ss w0rd");

            Assert.NotEqual("p@ss w0rd", protectedPassword);
            Assert.Equal("p@ss w0rd", MatroxCommon.GetString(protectedPassword));

            var saved = new SecureNameValuePair("admin", protectedPassword);
            Assert.True(saved == new SecureNameValuePair("admin", MatroxCommon.GetSecureString("p@ss w0rd")));
            Assert.True(saved.Equals(new SecureNameValuePair("admin", MatroxCommon.GetSecureString("p@ss w0rd"))));
            Assert.False(saved == new SecureNameValuePair("admin", MatroxCommon.GetSecureString("other")));
            Assert.False(saved == new SecureNameValuePair("user", protectedPassword));
            Assert.False(saved.Equals(null));
        }
    }
}
