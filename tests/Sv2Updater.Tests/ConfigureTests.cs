using System;
using MelvaDex.Configure;
using MelvaDex.Configure.Extensions;
using Xunit;

namespace Sv2Updater.Tests
{
    public class ConfigureTests
    {
        [Fact]
        public void TalmevelConfigurationSerializesAndDeserializesToAnEqualCopy()
        {
            var configuration = new TalmevelConfiguration
            {
                TalmevelUri = UriExtensions.Create("https", "talmevel.example", null, "key:1"),
                NtpAddress = new NtpAddress("pool.ntp.example"),
                TalmevelManualControlType = TalmevelManualControlType.Rs232,
                SerialPort = new SerialPortSerializable { BaudRate = 19200, Parity = SerialPortSerializable.ParityEnum.Even },
            };

            var copy = TalmevelConfiguration.Deserialize(configuration.Serialize());

            Assert.Equal(configuration, copy);
            Assert.Equal("key:1", copy.TalmevelUri.GetUserInfos().Item2);
            copy.Validate();
        }
    }
}
