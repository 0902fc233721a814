using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MelvaDex.Configure
{
    /// <summary>
    /// The recorder's serial port settings. The enum values run 0, 1, 2... in order: the settings
    /// form uses them as combo box indexes.
    /// </summary>
    [DataContract]
    public class SerialPortSerializable
    {
        public enum ParityEnum
        {
            None,
            Odd,
            Even,
            Mark,
            Space
        }

        public enum StopBitsEnum
        {
            One,
            OnePointFive,
            Two
        }

        public enum HandShakeEnum
        {
            None,
            XOnXOff,
            RequestToSend,
            RequestToSendXOnXOff
        }

        [DataMember]
        public int BaudRate { get; set; } = 9600;

        [DataMember]
        public int DataBits { get; set; } = 8;

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public ParityEnum Parity { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public StopBitsEnum StopBits { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public HandShakeEnum Handshake { get; set; }

        public SerialPortSerializable Copy()
        {
            return (SerialPortSerializable)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return obj is SerialPortSerializable other &&
                BaudRate == other.BaudRate &&
                DataBits == other.DataBits &&
                Parity == other.Parity &&
                StopBits == other.StopBits &&
                Handshake == other.Handshake;
        }

        public override int GetHashCode()
        {
            return (((BaudRate * 31 + DataBits) * 31 + (int)Parity) * 31 + (int)StopBits) * 31 + (int)Handshake;
        }
    }
}
