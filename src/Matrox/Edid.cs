using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Matrox
{
	/// <summary>
	/// EDID data, made of 128-byte blocks whose last byte makes the sum of the block zero.
	/// </summary>
	public class Edid
	{
		private const int BlockSize = 128;
		// Offsets of the four display descriptors of the base block
		private static readonly int[] DescriptorOffsets = { 54, 72, 90, 108 };
		private const byte SerialNumberDescriptorTag = 0xFF;

		private readonly byte[] data;
		private readonly bool updateChecksums;

		public Edid(string file, int blockCount, bool updateChecksums, bool padToBlockCount)
			: this(File.ReadAllBytes(file), blockCount, updateChecksums, padToBlockCount)
		{
		}

		/// <param name="blockCount">Number of blocks kept; data beyond them is dropped.</param>
		/// <param name="updateChecksums">True to recompute the checksum of each block whenever the data changes.</param>
		/// <param name="padToBlockCount">True to complete shorter data with zeros up to blockCount blocks.</param>
		public Edid(byte[] data, int blockCount, bool updateChecksums, bool padToBlockCount)
		{
			int length = padToBlockCount ? blockCount * BlockSize : Math.Min(data.Length, blockCount * BlockSize);
			this.data = new byte[length];
			Array.Copy(data, this.data, Math.Min(data.Length, length));
			this.updateChecksums = updateChecksums;
			UpdateChecksums();
		}

		/// <summary>
		/// Writes the serial number in the display serial number descriptor of the base block, if it has one
		/// (13 characters at most, ended by a line feed and padded with spaces).
		/// </summary>
		public void UpdateEdidSerialNumber(string serialNumber)
		{
			foreach (int offset in DescriptorOffsets)
			{
				if (offset + 18 <= data.Length && data[offset] == 0 && data[offset + 1] == 0 && data[offset + 3] == SerialNumberDescriptorTag)
				{
					byte[] text = Encoding.ASCII.GetBytes((serialNumber.Length > 13 ? serialNumber.Substring(0, 13) : serialNumber + "\n").PadRight(13));
					Array.Copy(text, 0, data, offset + 5, 13);
					break;
				}
			}
			UpdateChecksums();
		}

		public bool Equals(Edid edid)
		{
			return edid != null && data.SequenceEqual(edid.data);
		}

		/// <summary>
		/// Shell commands that write the data to a file.
		/// </summary>
		public IEnumerable<string> CreateLinuxConsoleCommands(string targetPath)
		{
			List<string> commands = new List<string>();
			commands.Add("rm -f " + targetPath);
			for (int offset = 0; offset < data.Length; offset += 16)
			{
				StringBuilder command = new StringBuilder("printf \"");
				foreach (byte value in data.Skip(offset).Take(16))
				{
					command.Append("\\x" + value.ToString("X2"));
				}
				commands.Add(command.Append("\" >> " + targetPath).ToString());
			}
			return commands;
		}

		private void UpdateChecksums()
		{
			if (updateChecksums)
			{
				for (int block = 0; block + BlockSize <= data.Length; block += BlockSize)
				{
					int sum = 0;
					for (int index = block; index < block + BlockSize - 1; index++)
					{
						sum += data[index];
					}
					data[block + BlockSize - 1] = (byte)((256 - sum % 256) % 256);
				}
			}
		}
	}
}
