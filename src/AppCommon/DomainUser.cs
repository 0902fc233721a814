namespace AppCommon
{
    /// <summary>
    /// A value type, so copies are independent; LogonName has the form user@fqdn.
    /// </summary>
    public struct DomainUser
    {
        /// <summary>
        /// DisplayName of the user.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// LogonName of the user.
        /// </summary>
        public string LogonName { get; set; }
    }
}
