using System;
using System.Xml;
using Newtonsoft.Json;

namespace MelvaDex.Utils
{
    /// <summary>
    /// JsonConverter for TimeSpan that converts the TimeSpan into a xsd:duration formatted string on serialization (and back into TimeSpan on deserialization)
    /// </summary>
    public class IsoTimeSpanJsonConverter : JsonConverter
    {

        public override bool CanRead => true;
        public override bool CanWrite => true;

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        ///   <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader"/> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>
        /// The object value.
        /// </returns>
        /// <exception cref="T:System.ArgumentException"></exception>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (!CanConvert(objectType))
            {
                throw new ArgumentException();
            }

            // Tokens that are not strings, including JSON null, yield null.
            var storedValue = reader.Value as string;
            if (storedValue == null)
            {
                return null;
            }

            // Parses xsd:duration text, e.g. "PT1H30M" becomes 1 hour 30 minutes. Malformed text
            // throws FormatException.
            return XmlConvert.ToTimeSpan(storedValue);
        }

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter"/> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            TimeSpan timespan;
            // A non-null TimeSpan? is boxed as a plain TimeSpan, so both branches unbox a
            // TimeSpan. The value must not be null.
            if (value.GetType() == typeof(TimeSpan?))
            {
                timespan = (TimeSpan)value;
            }
            else
            {
                timespan = (value as TimeSpan?).Value;
            }

            // Writes xsd:duration, e.g. 90 seconds becomes "PT1M30S".
            writer.WriteValue(XmlConvert.ToString(timespan));
        }
    }
}
