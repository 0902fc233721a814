using System.Drawing;
using System.Globalization;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// Program start: the texts, settings and images the main window reads through MatroxCommon.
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
    }
}
