using System.Collections.Generic;

namespace Matrox
{
	/// <summary>
	/// Locks a device for one host through a lock file on the device, written and read with shell commands. The file holds
	/// the host address and the device time (seconds since 1970) when the lock was taken; a lock older than the timeout
	/// is no lock.
	/// </summary>
	public class DeviceLock : IDeviceLock
	{
		private readonly RunCommands commandDelegate;
		private readonly string lockFile;
		private readonly int timeoutMinutes;

		public DeviceLock(RunCommands commandDelegate, string lockFile, int timeoutMinutes)
		{
			this.commandDelegate = commandDelegate;
			this.lockFile = lockFile;
			this.timeoutMinutes = timeoutMinutes;
		}

		public bool IsLocked
		{
			get { return LockAddress != string.Empty; }
		}

		/// <summary>
		/// Address of the host holding the lock, empty when the device is not locked.
		/// </summary>
		public string LockAddress
		{
			get
			{
				List<string> response = Run("date +%s ; cat " + lockFile + " 2> /dev/null");
				long now;
				long lockTime;
				if (response.Count > 1 && long.TryParse(response[0].Trim(), out now))
				{
					string[] values = response[1].Trim().Split(' ');
					if (values.Length == 2 && long.TryParse(values[1], out lockTime) && now - lockTime < timeoutMinutes * 60L)
					{
						return values[0];
					}
				}
				return string.Empty;
			}
		}

		public bool IsAvailbleToMe(string address)
		{
			string lockAddress = LockAddress;
			return lockAddress == string.Empty || lockAddress == address;
		}

		public bool Lock(string address, bool allowLockTakeOver = false)
		{
			if (!allowLockTakeOver && !IsAvailbleToMe(address))
			{
				return false;
			}
			Run("echo \"" + address + " $(date +%s)\" > " + lockFile + " ; sync");
			return LockAddress == address;
		}

		public void Unlock()
		{
			Run("rm -f " + lockFile + " ; sync");
		}

		private List<string> Run(string command)
		{
			List<string> response = null;
			if (commandDelegate != null)
			{
				commandDelegate(new string[] { command }, out response);
			}
			return response ?? new List<string>();
		}
	}
}
