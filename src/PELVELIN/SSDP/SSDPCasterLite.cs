using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PELVELIN.SSDP{
	/// <summary> 
	/// Port 1900 must be open both in and out bound at router and firewall as SSDP uses this port. 
	/// </summary>
	internal class SSDPCasterLite : IDisposable{
		public delegate void OnDeviceUpdatedEventHandler(Device device);

		public delegate void OnDeviceLostEventHandler(string uuid);

		/// <summary>
		/// Counted in tracking passes, not seconds.
		/// </summary>
		private const ushort MaxAddressLife = 300;
		private const int MXContentionPreventionDelay = 5;
		public static readonly TimeSpan DeviceTrackingPeriod = TimeSpan.FromSeconds(1);
		private static readonly TimeSpan MSearchPeriod = TimeSpan.FromSeconds(10);
		private static readonly TimeSpan ReconnectsPeriod = TimeSpan.FromSeconds(10);

		/// <summary>
		/// This limit covers pending response tasks plus devices queued for the next tracking pass.
		/// </summary>
		private const int MaxPendingResponsePackets = 128;

		private readonly object syncObject = new object();
		private readonly List<Task> pendingRespPackets = new List<Task>();
		private readonly Dictionary<string, Device> knownDevices = new Dictionary<string, Device>();
		private readonly List<Client> clients = new List<Client>();
		private readonly IEnumerable<string> urns;
		private readonly int port;
		private readonly bool siteLocal;
		private readonly string controlPointFriendlyName;
		private bool disposedValue = false;
		private DateTime lastMSearchDate;
		private DateTime lastDeviceTrackingDate;
		private DateTime lastReconnects;
		private IEnumerable<NetworkInterface> trackedNics;
		private IEnumerable<AddressFamily> families;
		private short timeToLive;

		private List<Device> newdevices = new List<Device>();

		public SSDPCasterLite(IEnumerable<string> urns, IEnumerable<AddressFamily> families, int port = 1900, short timeToLive = 2, bool siteLocal = true, string controlPointFriendlyName = "FirmwareUpdater"){
			this.urns = urns.ToList();
			this.port = port;
			this.siteLocal = siteLocal;
			this.controlPointFriendlyName = controlPointFriendlyName;
			// The NIC set is read once here; only the filtering is repeated on each
			// PopulateClients.
			var nics = NetworkInterface.GetAllNetworkInterfaces();
			trackedNics = nics.Where(p => p.NetworkInterfaceType != NetworkInterfaceType.Loopback);
			this.families = families;
			this.timeToLive = timeToLive;
			PopulateClients();
		}

		~SSDPCasterLite(){
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: false);
		}

		public event OnDeviceUpdatedEventHandler OnDeviceUpdatedEvent;
		public event OnDeviceLostEventHandler OnDeviceLostEvent;

		public IEnumerable<Device> KnownDevices{
			get{
				lock (knownDevices){
					return knownDevices.Select(kvp => kvp.Value).ToList();
				}
			}
		}
		
		public void Dispose(){
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		

		/// <summary>
		/// Meant to be called repeatedly; each step runs only once its own period has passed, and
		/// since the timestamps start at DateTime.MinValue the first call runs all of them.
		/// </summary>
		public void Run(){
			PopulateClients();
			ReconnectDisconnectedClients();
			RunMSearch();
			RunDeviceTracking();
		}

		protected virtual void Dispose(bool disposing){
			if (!disposedValue){
				if (disposing){
					foreach (var client in clients){ //closes receive/send client
						Disconnect(client);
					}
					clients.Clear();
					// Blocks until every pending response task has completed.
					while (pendingRespPackets.Any()){ // finish up pending tasks - if error thrown kill them and move on
						RemoveCompletedResponseTasks().ConfigureAwait(false).GetAwaiter().GetResult(); //don't execute in parallel - because we are not following Task.Run - this needs to blocking or we will move on before they are completed.
					}
				} 
				disposedValue = true;
			}
		}

		private void PopulateClients(){
			// One client per family for each up, non-loopback NIC that has an address of that
			// family, using the first such address.
			var clist = families.Select(fam => trackedNics.Where(p => p.OperationalStatus == OperationalStatus.Up).Where(p => p.GetIPProperties().UnicastAddresses.Any(g => g.Address.AddressFamily == fam)).Select(selectedNic => {
					var selectedIP = selectedNic?.GetIPProperties()?.UnicastAddresses?.Select(p => p.Address)?.Where(p => p.AddressFamily == fam)?.FirstOrDefault();
					var multicastAddress = GetMulticastAddress(fam);
					var ipaddr = IPAddress.Parse(multicastAddress);
					IPEndPoint endpoint;
					if (fam == AddressFamily.InterNetwork)
						endpoint = new IPEndPoint(IPAddress.Any, port);
					else
						endpoint = new IPEndPoint(IPAddress.IPv6Any, port);

					return new Client{
						AddressFamily = fam,
						Nic = selectedNic,
						NicLocalAddress = selectedIP,
						Address = multicastAddress,
						IPAddress = ipaddr,
						SendClient = null,
						ReceiveClient = null,
						LocalEP = null,
						BaseRemoteEP = endpoint, //bind to DEFAULT so we listen on all interface IP's - for outgoing we specify exactly which to use
						TimeToLive = timeToLive
					};
				}))
				.SelectMany(p => p)
				.ToList();

			if (clist.Any()) { //no need to clear out - if we can't get a new list maybe it will eventually repopulate
				foreach (var client in clist){
					// Clients are matched on NIC and local address; this method never removes one.
					if (!clients.Any(c => c.Nic == client.Nic && c.NicLocalAddress == client.NicLocalAddress)){ //add new clients
						clients.Add(client);
					}
				}
			}
		}

		private void ReconnectDisconnectedClients(){
			// Reconnect attempts run at most once per ReconnectsPeriod.
			if (DateTime.UtcNow - lastReconnects > ReconnectsPeriod){ //old model connects then polls for all available time - are we not leaving it running? - only thing to worry about is the actual IP changing - else no reconnect required
				foreach (var client in clients){
					if (!client.Connected)
						Connect(client);
				}
				lastReconnects = DateTime.UtcNow;
			}
		}

		private void Connect(Client client){
			try{
				Disconnect(client); //clenup any existing connections and clear
				AddressFamily fam = client.AddressFamily;
				var selectedNic = client.Nic;
				var selectedIP = client.NicLocalAddress;
				var multicastAddress = GetMulticastAddress(fam);

				var send = new UdpClient(fam);
				client.SendClient = send; //held by the client from here, so a failed connect's Disconnect disposes it
				send.MulticastLoopback = false; //don't want to receive our own requests / not needed for Publisher

				var ipaddr = IPAddress.Parse(multicastAddress);
				UdpClient recv;
				IPEndPoint localEP;
				// IPv4 joins the group on the NIC's own address and pins outgoing multicast to
				// that NIC by index, which this socket option takes in network byte order.
				if (fam == AddressFamily.InterNetwork && selectedIP != null){ //this join spec causes valid issues in IPv6 (i.e. hangs on receive)
					send.JoinMulticastGroup(ipaddr, selectedIP);
					var index = selectedNic.GetIPProperties().GetIPv4Properties().Index;
					send.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(index));
				} else if (fam == AddressFamily.InterNetworkV6 && selectedNic != null){
					// IPv6 joins by interface index instead, so searches go out on this NIC only.
					var intfindex = selectedNic.GetIPProperties().GetIPv6Properties().Index;
					send.JoinMulticastGroup(intfindex, ipaddr);
				} else{
					send.JoinMulticastGroup(ipaddr);
				}

				//set MaxTTL 1-> subnet, 2-> network, 3-> network campus, 4-> Internet | min is 2 for debugging
				send.Client.SetSocketOption(fam == AddressFamily.InterNetwork ? SocketOptionLevel.IP : SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, client.TimeToLive);
				send.Ttl = client.TimeToLive;
				send.ExclusiveAddressUse = false;
				try{
					send.AllowNatTraversal(true); //this USUALLY fails giving PlatformNotSupported messages - sometimes works if supported
				} catch (PlatformNotSupportedException){ } catch (SocketException){ } //Mono: protocol option not supported

				send.EnableBroadcast = true;

				// The connect binds the send socket to an ephemeral port, and the receive socket
				// below is bound to that same endpoint with address reuse, so responses sent back to
				// the search's source port arrive on recv.
				send.Connect(multicastAddress, port);
				localEP = (IPEndPoint)send.Client.LocalEndPoint;

				recv = new UdpClient(localEP.AddressFamily);
				client.ReceiveClient = recv;
				recv.ExclusiveAddressUse = false;
				recv.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true); //the send socket holds this endpoint already
				recv.Client.Bind(localEP);
				if (fam == AddressFamily.InterNetwork){
					send.DontFragment = true;
				}
				recv.JoinMulticastGroup(ipaddr, (int)client.TimeToLive); //override - else uses default setting on send UdpClient
				if (fam == AddressFamily.InterNetwork){
					localEP = new IPEndPoint(IPAddress.Any, port);
				} else{
					localEP = new IPEndPoint(IPAddress.IPv6Any, port);
				}


				recv.BeginReceive(ReceiveAsyncCb, client);
			} catch (Exception){ //may need differet UdpClient based on involved IP, not just family (can have v6 on enet without linklocal, which requires v4)
				Disconnect(client);
				return;
			}
		}

		private void Disconnect(Client client){
			lock (client.SyncObject){
				client.ReceiveClient?.Dispose();
				client.ReceiveClient = null;

				client.SendClient?.Dispose();
				client.SendClient = null;
			}
		}

		private string MakeMSearchBody(Client client, int port, string searchType){
			var upnpBody = new[]{ //cur incude no spaces surrounding colon, and end with 2cr/2lf - remember newline character is both cr/lf
						$"M-SEARCH * HTTP/1.1", //uppercase required
						$"HOST: {client.Address}:{port}", // the port is appended after the IP - when sending back external IP you do not include this
						$"MAN: \"ssdp:discover\"", //all durrounding quotes are required
						$"MX: {MXContentionPreventionDelay}", //estimate how long it takes for the slowest network to respond to you - device uses this to wait a random number of seconds between 0 - 'MX' - then it responds to your multicast MSearch directly with notify - without a multicast response
						$"ST: {searchType}", //don't include quotes if there are no spaces, if there are spaces must use quotes at randomly appropriate locations - in search attempt to plan this by search for every type possible - i.e. surround each of the component sections by quotes
						$"CPFN.UPNP.ORG: {controlPointFriendlyName}",
						string.Empty,
						string.Empty
					};
			// The two empty entries make the message end in CRLF CRLF, which closes the header
			// block.
			return string.Join("\r\n",upnpBody);
		}

		private void RunMSearch(){
			if (DateTime.UtcNow - lastMSearchDate > MSearchPeriod){
				foreach (var client in clients){
					SendMSearch(client);
				}
				lastMSearchDate = DateTime.UtcNow;
			}
		}

		private void RunDeviceTracking(){
			if (DateTime.UtcNow - lastDeviceTrackingDate > DeviceTrackingPeriod){
				List<Device> localdevices;
				lock (syncObject){
					// The queue is swapped under the lock so receive callbacks keep adding to a
					// fresh list while this pass runs without it.
					localdevices = newdevices;
					newdevices = new List<Device>();
				}

				lock (knownDevices){
					var updatedDevices = new Dictionary<string, Device>();

					//process incoming ...
					foreach (var device in localdevices){
						if (knownDevices.TryGetValue(device.Uuid, out var knownDevice)){ //compare and update as necessary
							CheckForUpdated(knownDevice, device, false, updatedDevices);
						} else{ //new known copy
							// The stored entry is a clone, so later age changes never touch the
							// object that came from the receive path.
							knownDevice = device.DeepClone();
							CheckForUpdated(knownDevice, device, true, updatedDevices); //needs to be unconditionally updated (age needs to be stamped to 0) - otherwise it will be removed (even tho it's new)
							knownDevices[knownDevice.Uuid] = knownDevice;
						}
					}

					//process stale devices (no response from device)
					var lostDevices = new HashSet<Device>();
					foreach (var kvp in knownDevices.ToList()){
						bool deviceUpdated = false;

						//for each address > increment age > remove if stale
						var currentAddresses = kvp.Value.ListOfAddressAndAge.Select(p => p.Item1);
						var current = kvp.Value.ListOfAddressAndAge.ToDictionary(p => p.Item1, p => p.Item2);
						foreach (var address in currentAddresses){
							bool remove = false;
							if (current.TryGetValue(address, out var age)){
								// Ages count tracking passes, at least DeviceTrackingPeriod apart,
								// so an address not seen again is dropped after 301 passes, at
								// least about 301 s; answers to the 10 s searches reset it to 0.
								age++;
								if (age > MaxAddressLife) remove = true;
								else current[address] = age;

							} else{ //shouldn't this be damaged connection removed, else move on?
								remove = true;
							}
							if (remove){
								deviceUpdated = true;
								current.Remove(address);
							}
						}

						//back to ordered list
						kvp.Value.ListOfAddressAndAge = current.OrderBy(p => p.Value).Select(p => Tuple.Create(p.Key, p.Value)).ToList(); //remove or normalize and reassign - else we end up with a set wider than even the desired Max address age and have more than 1 device

						//no remaining network addresses mean device is lost
						if (!kvp.Value.ListOfAddressAndAge.Any()){
							// A device that has lost its last address is reported only as lost,
							// even if it was updated earlier in this pass.
							updatedDevices.Remove(kvp.Key);
							lostDevices.Add(kvp.Value);
						} else if (deviceUpdated){
							updatedDevices[kvp.Key] = kvp.Value;
						}
					}

					//callback on updated devices 
					foreach (var device in updatedDevices.Values){
						OnDeviceUpdatedEvent?.Invoke(device);
					}

					foreach (var device in lostDevices){
						OnDeviceLostEvent?.Invoke(device.Uuid);
						knownDevices.Remove(device.Uuid);
					}
				}
				lastDeviceTrackingDate = DateTime.UtcNow;
			}
		}

		private static void CheckForUpdated(Device knownDevice, Device device, bool forceUpdated, Dictionary<string, Device> updatedDevices){
			var addresses = knownDevice.ListOfAddressAndAge.ToDictionary(p => p.Item1, p => p.Item2);
			foreach (var entry in device.ListOfAddressAndAge){ //address seen again - age restarts at 0
				addresses[entry.Item1] = 0;
			}
			var ordered = addresses.OrderBy(p => p.Value).Select(p => Tuple.Create(p.Key, p.Value)).ToList();
			// An update counts only when the order of addresses changes: known [A:3, B:7] plus a
			// response from B gives [B:0, A:3], which differs.
			if (forceUpdated || !knownDevice.ListOfAddressAndAge.Select(p => p.Item1).SequenceEqual(ordered.Select(p => p.Item1))){
				updatedDevices[knownDevice.Uuid] = knownDevice;
			}
			knownDevice.ListOfAddressAndAge = ordered;
		}

		private void SendMSearch(Client client){
			foreach (var urn in urns){
				var upnpBody = MakeMSearchBody(client, port, urn); //this is our multicast IP

				var messageBytes = Encoding.UTF8.GetBytes(upnpBody);

				// A disconnected client has no send socket and is skipped.
				client.SendClient?.Send(messageBytes, messageBytes.Length);
			}
		}

		private async void ReceiveAsyncCb(IAsyncResult ar){
			try{
				var client = ar.AsyncState as Client;
				IPEndPoint remoteEndPoint = null;
				byte[] receiveBytes = null;
				// EndReceive and the re-arm run under the client lock, so Disconnect cannot
				// dispose the socket between them, and no new receive starts once ReceiveClient is
				// null.
				lock (client.SyncObject){ //don't want to accidentally have an empty endpoint pass
					if (client?.ReceiveClient?.Client != null){
						remoteEndPoint = new IPEndPoint(client.BaseRemoteEP.Address, 0);
						receiveBytes = (byte[])client.ReceiveClient.EndReceive(ar, ref remoteEndPoint).Clone();
						if (client?.ReceiveClient?.Client != null){
							client.ReceiveClient.BeginReceive(ReceiveAsyncCb, client);
						}
					}
				}

				if (remoteEndPoint != null && receiveBytes != null) {
					//don't leave serially leave unfinished tasks behind - remove complete/queue new one
					var bufferFull = await RemoveCompletedResponseTasks().ConfigureAwait(false);
					// RemoveCompletedResponseTasks returns true when full, so a packet is parsed
					// only while pending tasks plus queued devices stay under
					// MaxPendingResponsePackets; other packets are dropped.
					if (!bufferFull){ //don't process any more broadcast packets once we fill the buffer of outstanding response packets - we will receive next one eventually, but avoid process explosion
						//not to self - problem was that this proc kept performing new receiveasync calls in spots where client is disposing / was disposed - by locking it gives clear ordering expectations for the connection state
						var task = CompleteReceiveAsync(new IPEndPoint(remoteEndPoint.Address, remoteEndPoint.Port), receiveBytes); //remote end point has port of our send client, not port that it's coming from, just copy IP address
						lock (syncObject){
							pendingRespPackets.Add(task); //add it to the client so we can limit out of control accumulation of response tasks (which are NOT getting completed - just rapidly accumulating as fast as data is received)
						}
					}
				}

			} catch (ObjectDisposedException){ } //again the nameof(client) is getting obliterated no matter where exceptions are handled
												 //also it's corrosive to the rest of the socket objects
												 //seems to err for IPv6 only
		}

		private async Task<bool> RemoveCompletedResponseTasks(){ // finish up pending tasks right away then count for full load - if bogged down initially, subsequent would just backup anyways
			// The 1 ms delay gives WhenAll at least one task, so the call still yields when
			// nothing is pending.
			var killtask = new List<Task>{
				Task.Delay(System.TimeSpan.FromMilliseconds(1))
			};
			lock (syncObject){
				killtask.AddRange(pendingRespPackets.Select(p => p));
			}
			try{
				await Task.WhenAll(killtask.ToArray()).ConfigureAwait(false);
			} catch (Exception){ }
			lock (syncObject) {
				pendingRespPackets.RemoveAll(p => p.IsCompleted);
				// True means full: for example, 100 pending tasks plus 28 queued devices reaches
				// 128.
				return (pendingRespPackets.Count() + newdevices.Count() >= MaxPendingResponsePackets);
			}
		}

		private async Task CompleteReceiveAsync(IPEndPoint remoteEndPoint, byte[] buffer){
			var remoteString = Encoding.UTF8.GetString(buffer);
			var device = ProcessDeviceMessage(new IPEndPoint(remoteEndPoint.Address, remoteEndPoint.Port), remoteString, urns);
			if (device != null){
				lock (syncObject){
					newdevices.Add(device);
				}
			}
			await Task.FromResult(0);
		}

		private Device ProcessDeviceMessage(IPEndPoint remoteEP, string body, IEnumerable<string> urns){
			var lines = body.Split(new[]{
					"\r",
					"\n"
				},
				StringSplitOptions.RemoveEmptyEntries);

			// An empty datagram makes First throw, and duplicate header names (compared after
			// ToUpper) make ToDictionary throw; either faults only this packet's task.
			var isResponse = lines.First().Contains("200 OK");
			var headers = lines.Skip(1)
				.Select(p => {
					var i = p.IndexOf(':');
					return i >= 0 ? new[]{ p.Substring(0, i).Trim(), p.Substring(i + 1).Trim() } : null;
				})
				.Where(p => p != null)
				.ToDictionary(p => p[0].ToUpper(), p => p[1]);

			var ip = remoteEP.Address;
			Device device = null;
			if (isResponse){
				if (headers.TryGetValue("LOCATION", out var loc) && !string.IsNullOrEmpty(loc) && headers.TryGetValue("USN", out var usn) && !string.IsNullOrEmpty(usn)){
					var prefix = "uuid:";
					if (!usn.StartsWith(prefix)){
						usn = prefix + usn;
					}

					if (usn.StartsWith(prefix)){
						// The first search type found anywhere in the USN becomes the device's
						// Urn.
						var urn = urns.FirstOrDefault(p => usn.Contains(p));
						if (urn != null && !string.IsNullOrEmpty(urn)){
							// The uuid is the USN text between "uuid:" and the next colon, e.g.
							// "uuid:abc-1::urn:x" gives "abc-1".
							var uuid = usn.Substring(prefix.Length);

							var suffixIndex = uuid.IndexOf(":");
							if (suffixIndex < 0)
								suffixIndex = uuid.Length;
							uuid = uuid.Substring(0, suffixIndex);

							if (!string.IsNullOrEmpty(uuid)){
								// A LOCATION that is not an absolute URI throws here and the
								// packet is dropped.
								var uri = new Uri(loc);
								device = new Device{ //we only want the device properties not the client associated - does not need to be complete copy at this stage
									ListOfAddressAndAge = new Tuple<IPAddress, int>[]{
										Tuple.Create(ip,0)
									},
									Uri = uri,
									Urn = urn,
									Uuid = uuid
								};
							}
						}
					}
				}
			}

			return device;
		}

		private Device ProcessDeviceMessage(IPEndPoint remoteEP, string body, params string[] urns){
			return ProcessDeviceMessage(remoteEP, body, urns.AsEnumerable());
		}
		

		private string GetMulticastAddress(AddressFamily family){
			return family == AddressFamily.InterNetworkV6 ? siteLocal ? "[ff05::c]" : "[ff02::c]" : "239.255.255.250";
		}

		private class Client{
			public NetworkInterface Nic { get; set; }
			public IPAddress NicLocalAddress { get; set; } //IPv4/IPv6 address assocated with the Nic
			public AddressFamily AddressFamily { get; set; }
			public UdpClient SendClient { get; set; }
			public UdpClient ReceiveClient { get; set; }
			public string Address { get; set; }
			/// <summary>
			/// Both sockets must be live; a half-set-up client counts as disconnected and will be
			/// reconnected.
			/// </summary>
			public bool Connected => SendClient?.Client?.Connected == true && ReceiveClient?.Client?.IsBound == true;
			public IPEndPoint BaseRemoteEP { get; set; }
			public IPEndPoint LocalEP { get; set; }
			public IPAddress IPAddress { get; set; }
			public short TimeToLive {
				get; internal set;
			}
			public object SyncObject { get; } = new Object();
		}
	}
}
