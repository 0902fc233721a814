namespace Matrox
{
    /// <summary>
    /// A user name and password. Value holds the password in its protected form
    /// (MatroxCommon.GetSecureString); MatroxCommon.GetString gives the plain text back.
    /// Two pairs are equal when they hold the same name and the same password.
    /// </summary>
    public class SecureNameValuePair
    {
        public SecureNameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        /// <summary>
        /// True when the password is the one generated for an Active Directory user
        /// (ADPasswordReplacement) rather than one the user typed.
        /// </summary>
        public bool OptimizedAD { get; set; }

        public override bool Equals(object obj)
        {
            return obj is SecureNameValuePair other && Name == other.Name && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return (Name?.GetHashCode() ?? 0) * 31 + (Value?.GetHashCode() ?? 0);
        }

        public static bool operator ==(SecureNameValuePair left, SecureNameValuePair right)
        {
            return ReferenceEquals(left, right) || (left is object && left.Equals(right));
        }

        public static bool operator !=(SecureNameValuePair left, SecureNameValuePair right)
        {
            return !(left == right);
        }
    }
}
