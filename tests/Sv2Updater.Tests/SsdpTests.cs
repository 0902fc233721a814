using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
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

        [DllImport("libc", SetLastError = true)]
        static extern int setns(int fd, int nstype);

        /// <summary>
        /// Runs the action on a thread of its own that has joined a network namespace made for the
        /// run (its loopback only, with the multicast route of the README), so that the sockets it
        /// makes, and their multicast, stay in there.
        /// </summary>
        static void InNetworkNamespace(Action action)
        {
            string space = "sv2ssdp-" + Process.GetCurrentProcess().Id;
            Exception failure = null;
            MainWindowTests.Ip("netns add " + space);
            try
            {
                MainWindowTests.Ip("netns exec " + space + " ip link set lo up");
                MainWindowTests.Ip("netns exec " + space + " ip link set lo multicast on");
                MainWindowTests.Ip("netns exec " + space + " ip route add 239.0.0.0/8 dev lo");
                var thread = new Thread(() =>
                {
                    try
                    {
                        using (var handle = File.OpenRead("/var/run/netns/" + space))
                        {
                            // 0x40000000 is CLONE_NEWNET.
                            if (setns(handle.SafeFileHandle.DangerousGetHandle().ToInt32(), 0x40000000) != 0)
                                throw new Win32Exception();
                        }
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                });
                thread.Start();
                thread.Join();
            }
            finally
            {
                MainWindowTests.Ip("netns delete " + space);
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// The caster leaves loopback interfaces out, and the namespace has nothing else, so the
        /// client of its loopback is put in its list here, as PopulateClients makes one for a NIC.
        /// </summary>
        [Fact]
        public void TheCastersSearchGoesOutThroughItsSocketsAndTheReplyComesBackAsADevice()
        {
            InNetworkNamespace(() =>
            {
                var casterType = Internals.Type("PELVELIN.SSDP.SSDPCasterLite");
                var clientType = Internals.Type("PELVELIN.SSDP.SSDPCasterLite+Client");
                var updated = new List<Device>();
                using (var device = new UdpClient(new IPEndPoint(IPAddress.Any, 1900)))
                using (var caster = (IDisposable)Activator.CreateInstance(casterType, new[] { Urn }, new[] { AddressFamily.InterNetwork }, 1900, (short)2, true, "FirmwareUpdater"))
                {
                    device.JoinMulticastGroup(IPAddress.Parse("239.255.255.250"), IPAddress.Loopback);
                    var client = Activator.CreateInstance(clientType, true);
                    clientType.GetProperty("AddressFamily").SetValue(client, AddressFamily.InterNetwork);
                    clientType.GetProperty("Nic").SetValue(client, NetworkInterface.GetAllNetworkInterfaces().Single(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback));
                    clientType.GetProperty("NicLocalAddress").SetValue(client, IPAddress.Loopback);
                    clientType.GetProperty("Address").SetValue(client, "239.255.255.250");
                    clientType.GetProperty("IPAddress").SetValue(client, IPAddress.Parse("239.255.255.250"));
                    clientType.GetProperty("BaseRemoteEP").SetValue(client, new IPEndPoint(IPAddress.Any, 1900));
                    clientType.GetProperty("TimeToLive").SetValue(client, (short)2);
                    ((IList)casterType.GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caster)).Add(client);
                    var updatedEvent = casterType.GetEvent("OnDeviceUpdatedEvent");
                    updatedEvent.AddEventHandler(caster, Delegate.CreateDelegate(updatedEvent.EventHandlerType, updated, typeof(List<Device>).GetMethod("Add")));

                    Internals.Call(caster, "Run");
                    device.Client.ReceiveTimeout = 5000;
                    IPEndPoint searcher = null;
                    Assert.StartsWith("M-SEARCH * HTTP/1.1", Encoding.UTF8.GetString(device.Receive(ref searcher)));
                    var reply = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nLOCATION: " + Location + "\r\nUSN: uuid:abc-1::" + Urn + "\r\n\r\n");
                    device.Send(reply, reply.Length, searcher);
                    for (int pass = 0; pass < 50 && !updated.Any(); pass++)
                    {
                        Thread.Sleep(100);
                        Internals.Call(caster, "Run");
                    }

                    Assert.Equal("abc-1", Assert.Single(updated).Uuid);
                }
            });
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
