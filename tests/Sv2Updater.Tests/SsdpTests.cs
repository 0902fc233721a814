using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PELVELIN.SSDP;
using Xunit;

namespace Sv2Updater.Tests
{
    public class SsdpTests
    {
        const string Urn = "urn:schemas-example-com:device:Recorder:1";
        const string Location = "http://127.0.0.2:49152/description.xml";

        /// <summary>
        /// Hands a datagram from 127.0.0.2 to the caster where its receive callback does, then runs
        /// one tracking pass, and returns the devices it reports as updated. The sockets are not
        /// used: receiving would need its multicast search on this machine's network.
        /// </summary>
        static List<Device> Receive(string datagram)
        {
            var casterType = Internals.Type("PELVELIN.SSDP.SSDPCasterLite");
            var updated = new List<Device>();
            using (var caster = (IDisposable)Activator.CreateInstance(casterType, new[] { Urn }, new[] { AddressFamily.InterNetwork }, 1900, (short)2, true, "FirmwareUpdater"))
            {
                var updatedEvent = casterType.GetEvent("OnDeviceUpdatedEvent");
                updatedEvent.AddEventHandler(caster, Delegate.CreateDelegate(updatedEvent.EventHandlerType, updated, typeof(List<Device>).GetMethod("Add")));
                // As in the caster, a datagram whose parsing throws is only dropped.
                Task.WhenAny((Task)Internals.Call(caster, "CompleteReceiveAsync", new IPEndPoint(IPAddress.Parse("127.0.0.2"), 1900), Encoding.UTF8.GetBytes(datagram))).Wait();
                Internals.Call(caster, "RunDeviceTracking");
            }
            return updated;
        }

        [Theory]
        [InlineData("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nLOCATION: " + Location + "\r\nST: " + Urn + "\r\nUSN: uuid:abc-1::" + Urn + "\r\n\r\n", "abc-1")]
        [InlineData("HTTP/1.1 200 OK\r\nlocation: " + Location + "\r\nusn: abc-2::" + Urn + "\r\n\r\n", "abc-2")]
        public void SearchReplyBecomesADevice(string reply, string uuid)
        {
            var device = Assert.Single(Receive(reply));

            Assert.Equal(uuid, device.Uuid);
            Assert.Equal(Urn, device.Urn);
            Assert.Equal(new Uri(Location), device.Uri);
            Assert.Equal(IPAddress.Parse("127.0.0.2"), Assert.Single(device.ListOfAddressAndAge).Item1);
        }

        [Theory]
        [InlineData("NOTIFY * HTTP/1.1\r\nLOCATION: " + Location + "\r\nNT: " + Urn + "\r\nUSN: uuid:abc-1::" + Urn + "\r\n\r\n")]
        [InlineData("HTTP/1.1 200 OK\r\nST: " + Urn + "\r\nUSN: uuid:abc-1::" + Urn + "\r\n\r\n")]
        [InlineData("HTTP/1.1 200 OK\r\nLOCATION: " + Location + "\r\nUSN: uuid:abc-1::urn:schemas-upnp-org:device:MediaServer:1\r\n\r\n")]
        [InlineData("HTTP/1.1 200 OK\r\nLOCATION: " + Location + "\r\nUSN: uuid:::" + Urn + "\r\n\r\n")]
        [InlineData("HTTP/1.1 200 OK\r\nLOCATION: description.xml\r\nUSN: uuid:abc-1::" + Urn + "\r\n\r\n")]
        public void OtherDatagramsGiveNoDevice(string datagram)
        {
            Assert.Empty(Receive(datagram));
        }
    }
}
