namespace Matrox
{
    /// <summary>
    /// A name and its value, such as an entry of a device's information or an address and the
    /// address it resolved to.
    /// </summary>
    public class NameValuePair
    {
        public NameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
