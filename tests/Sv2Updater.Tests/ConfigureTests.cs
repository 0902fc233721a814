using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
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

        /// <summary>
        /// The running hash keeps little of what comes before a step where it is negative, so one
        /// configuration and its copy may hash alike by chance; a hundred of them do not.
        /// </summary>
        [Fact]
        public void CopiesWithGainsInDictionariesOfTheirOwnAreFoundInAHashSetHoldingTheOriginals()
        {
            var configurations = Enumerable.Range(0, 100).Select(gain => new TalmevelConfiguration
            {
                TalmevelUri = UriExtensions.Create("https", "talmevel.example", null, "key"),
                HDMIAudioGains = new Dictionary<int, double> { { 0, -gain }, { 1, 3 } },
                AudioLineInGains = new Dictionary<int, double> { { 0, gain / 10.0 } },
            }).ToList();
            var set = new HashSet<TalmevelConfiguration>(configurations);

            Assert.All(configurations, configuration => Assert.Contains(configuration.Copy(), set));
        }

        [Theory]
        [InlineData("192.0.2.10", "ipAddress")]
        [InlineData("2001:db8::1", "ipAddress")]
        [InlineData("pool.ntp.example", "dnsName")]
        [InlineData("time_server-1", "dnsName")]
        public void NtpAddressKeepsAnAddressOrANameThroughSerialization(string address, string field)
        {
            var configuration = new TalmevelConfiguration { TalmevelUri = UriExtensions.Create("https", "talmevel.example", null, "key"), NtpAddress = new NtpAddress(address) };

            var json = configuration.Serialize();

            Assert.Contains("\"NtpAddress\":{\"" + field + "\":\"" + address + "\"}", json);
            Assert.Equal(address, TalmevelConfiguration.Deserialize(json).NtpAddress.ToString());
        }

        [Theory]
        [InlineData("ntp server")]
        [InlineData("ntp/server")]
        [InlineData("pool.ntp.example.")]
        public void NtpAddressRefusesBadNames(string name)
        {
            Assert.ThrowsAny<Exception>(() => new NtpAddress(name).Validate());
        }

        [Fact]
        public void NtpAddressNamesAreLimitedTo255Characters()
        {
            new NtpAddress(new string('a', 255)).Validate();
            Assert.ThrowsAny<Exception>(() => new NtpAddress(new string('a', 256)).Validate());
            Assert.ThrowsAny<Exception>(() => new NtpAddress((IPAddress)null).Validate());
        }

        [Theory]
        [InlineData("{\"dnsName\":\"ntp server\"}")]
        [InlineData("{\"ipAddress\":\"192.0.2.10\",\"dnsName\":\"pool.ntp.example\"}")]
        [InlineData("{\"port\":\"123\"}")]
        [InlineData("{}")]
        public void NtpAddressRefusesBadStoredValues(string stored)
        {
            var json = new TalmevelConfiguration { TalmevelUri = UriExtensions.Create("https", "talmevel.example", null, "key") }.Serialize();
            var bad = json.Replace("{\"dnsName\":\"time.vendor.example\"}", stored);
            Assert.NotEqual(json, bad);

            Assert.ThrowsAny<Exception>(() => TalmevelConfiguration.Deserialize(bad));
        }

        [Theory]
        [InlineData(ProxyStreamOptions.ProxyScheme.Unicast, 0, 554, true)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Multicast, 0, 554, true)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Multicast, 1026, 554, true)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Multicast, 65526, 8554, true)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Multicast, 1025, 554, false)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Multicast, 65527, 554, false)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Unicast, 5000, 554, false)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Interleaved, 5000, 554, false)]
        [InlineData(ProxyStreamOptions.ProxyScheme.Unicast, 0, 0, false)]
        [InlineData((ProxyStreamOptions.ProxyScheme)3, 0, 554, false)]
        public void ProxyStreamOptionsValidation(ProxyStreamOptions.ProxyScheme scheme, int basePort, int rtspPort, bool valid)
        {
            var options = new ProxyStreamOptions { Scheme = scheme, BasePort = (ushort)basePort, RTSPPort = (ushort)rtspPort };

            var error = Record.Exception(() => options.Validate());

            Assert.Equal(valid, error == null);
        }

        [Theory]
        [InlineData(100, 0, 0, true)]
        [InlineData(0, 0, 1, true)]
        [InlineData(101, 0, 0, false)]
        [InlineData(0, 101, 0, false)]
        [InlineData(0, 0, 101, false)]
        [InlineData(0, 0, 0, false)]
        public void LightColorValidation(int red, int green, int blue, bool valid)
        {
            var light = new LightColor { Red = (byte)red, Green = (byte)green, Blue = (byte)blue };

            var error = Record.Exception(() => light.Validate());

            Assert.Equal(valid, error == null);
        }
    }
}
