/*
 * Parses bytes read from the product information EEPROM into tagged entries. Each record is a
 * little-endian 16-bit tag, one length byte and that many data bytes. Parsing ends at a 0xFFFF
 * tag, when fewer than three bytes remain, or on any exception while indexing, and entries read
 * before then are kept. GetEntry and GetStringEntry find the first entry with a given tag and
 * decode its data as a little-endian integer or as a NUL-terminated string.
 */
using System.Collections.Generic;

namespace Matrox
{
    public class MatroxProductInformationStructure
    {
        public MatroxProductInformationStructure(byte[] dataBytes)
        {
            Entries = new List<Entry>();
            int offset = 0;
            bool done = false;
            // One struct variable is reused, but Data gets a new array on every record and Add
            // copies the struct, so entries never share data.
            Entry entry = default(Entry);
            while(done == false)
            {
                try
                {
                    entry.Tag = dataBytes[offset] | (dataBytes[offset + 1] << 8);
                    if(entry.Tag == 0xFFFF)
                    {
                        done = true;
                    }
					else
					{
						int size = dataBytes[offset + 2];
						entry.Data = new byte[size];

						for (int i = 0; i < size; i++)
						{
							// Data that runs past the buffer is filled with the buffer's last
							// byte, not with zero.
							if (offset + 3 + i >= dataBytes.Length)
							{
								// Channel details are designed for a string and locked at length of 16 characters
								// Garvevik TX channels can be up to 22 characters, so pad
								entry.Data[i] = dataBytes[dataBytes.Length - 1];
							}
							else
							{
								entry.Data[i] = dataBytes[offset + 3 + i];
							}
						}
                        Entries.Add(entry);

                        // The offset skips 3 header bytes plus the data. With {0x02, 0x54, 0x02,
                        // 'A', 'B', 0xFF, 0xFF}, one entry 0x5402="AB" is read and the offset
                        // becomes 5; since 5 + 3 > 7, parsing stops.
                        offset = offset + size + 2 + 1;
                        // Stops when fewer than a tag and size byte remain.
                        if (offset + 1 + 1 + 1 > dataBytes.Length)    // Don't try to read beyond the limit.
                        {
                            done = true;
                        }
                    }

                }
                catch
                {
                    // Any exception, such as reading a tag past the end, simply ends parsing.
                    done = true;
                }

            }
        }

        private MatroxProductInformationStructure()
        {
            // Not valid.  Empty PIN has not been initialized yet.
        }

        public List<Entry> Entries { get; private set; }

        /// <summary>
        /// Combines the data little-endian, so {0x34, 0x12} gives 0x1234. Returns 0 when no entry
        /// has the tag.
        /// </summary>
        public int GetEntry(int tag)
        {
            int value = 0;
            foreach(var entry in Entries)
            {
                if(entry.Tag == tag)
                {
                    for(int i = 0; i < entry.Data.Length; i++)
                    {
                        value = value | (entry.Data[i] << (i * 8));
                    }
                    break;
                }
            }
            return value;
        }

		/// <summary>
		/// Each byte before the first zero becomes one char. Returns an empty string when the tag
		/// is missing.
		/// </summary>
		public string GetStringEntry(int tag)
		{
			string value = string.Empty;
			foreach (var entry in Entries)
			{
                if (entry.Tag == tag)
                {
                    foreach (var item in entry.Data)
                    {
                        if (item == 0)
                        {
                            break;
                        }
                        else
                        {
                            value += ((char)item).ToString();
                        }
                    }
                    break;
                }
			}
			return value;
		}

        public struct Entry
        {
            public int Tag;
            public byte[] Data;

            public override string ToString()
            {
                // Formats as, for example, "0x5402=41 42 ", with a trailing space after each byte.
                string value = "0x" + Tag.ToString("X4") + "=";

                foreach (byte val in Data)
                {
                    value = value + val.ToString("X2") + " ";
                }
                return value;
            }
        }
    }
}
