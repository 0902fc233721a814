using System;
using System.Collections.Generic;
using Utilities.Internal.Shared;
using Xunit;

namespace Sv2Updater.Tests
{
    public class ActiveDirectoryTests
    {
        static readonly Type ADUtils = Internals.Type("Utilities.Internal.Shared.ADUtils");
        static readonly Type Replacement = Internals.Type("Utilities.Internal.Shared.ADPasswordReplacement");

        static string Name(string method, string name) => (string)Internals.Call(ADUtils, method, name);

        static ADPasswordReplacementValidationResult Validate(string password, string blob, out HashSet<string> groups)
        {
            var args = new object[] { password, blob, null };
            var result = (ADPasswordReplacementValidationResult)Internals.Call(Replacement, "Validate", args);
            groups = (HashSet<string>)args[2];
            return result;
        }

        [Theory]
        [InlineData("jdoe@corp.example.com", "jdoe", "corp.example.com")]
        [InlineData(@"CORP\jdoe", "jdoe", "CORP")]
        public void DomainUserNamesSplitIntoUserAndDomain(string name, string user, string domain)
        {
            Assert.True((bool)Internals.Call(ADUtils, "IsDomainUser", name));
            Assert.Equal(user, Name("UserNameFragment", name));
            Assert.Equal(domain, Name("DomainNameFragment", name));
        }

        [Theory]
        [InlineData("jdoe")]
        [InlineData("a@b@c")]
        [InlineData("@corp")]
        [InlineData(@"a\b\c")]
        [InlineData(null)]
        public void OtherNamesAreNotDomainUsers(string name)
        {
            Assert.False((bool)Internals.Call(ADUtils, "IsDomainUser", name));
        }

        [Fact]
        public void DomainNamesConvertToAndFromDistinguishedNames()
        {
            Assert.Equal("dc=corp,dc=example,dc=com", Name("ToDistinguishedName", "Corp.Example.com"));
            Assert.Equal("corp.example.com", Name("ToFQDNName", "CN=Jane Doe,OU=Users,DC=Corp,DC=Example,DC=com"));
            Assert.Equal("", Name("ToFQDNName", "CN=Jane Doe"));
        }

        [Fact]
        public void ADownLevelNameOfASingleLabelDomainKeepsItsUserInTheDownLevelLogonName()
        {
            Assert.Equal(@"CORP\jdoe", Name("ToDownLevelLogonName", @"CORP\jdoe"));
        }

        [Fact]
        public void LdapFilterSpecialCharactersAreEscaped()
        {
            Assert.Equal(@"j\2a\28d\29\5cx\2fy\00", Name("EscapeLdapSearchFilter", "j*(d)\\x/y\0"));
        }

        [Fact]
        public void GeneratedReplacementValidatesOnlyWithItsPasswordAndGivesBackTheGroups()
        {
            var groups = new HashSet<string> { "Admins", "Video Operators" };
            var blob = (string)Internals.Call(Replacement, "Generate", "Pa55word", groups);

            Assert.Equal(ADPasswordReplacementValidationResult.Success, Validate("Pa55word", blob, out var restored));
            Assert.True(groups.SetEquals(restored));
            Assert.Equal(ADPasswordReplacementValidationResult.Failure, Validate("pa55word", blob, out restored));
            Assert.Null(restored);
            Assert.NotEqual(blob, Internals.Call(Replacement, "Generate", "Pa55word", groups));

            var noGroups = (string)Internals.Call(Replacement, "Generate", "Pa55word", new HashSet<string>());
            Assert.Equal(ADPasswordReplacementValidationResult.Success, Validate("Pa55word", noGroups, out restored));
            Assert.Empty(restored);
        }

        [Fact]
        public void ValidateReportsDataOfAnotherFormatAsUnsupported()
        {
            var bytes = Convert.FromBase64String((string)Internals.Call(Replacement, "Generate", "Pa55word", new HashSet<string> { "Admins" }));
            var badMarker = (byte[])bytes.Clone();
            badMarker[5]++;
            var extraByte = new byte[bytes.Length + 1];
            bytes.CopyTo(extraByte, 0);

            foreach (var blob in new[] { "not base64!", Convert.ToBase64String(new byte[13]), Convert.ToBase64String(badMarker), Convert.ToBase64String(extraByte) })
            {
                Assert.Equal(ADPasswordReplacementValidationResult.UnsupportedData, Validate("Pa55word", blob, out var groups));
                Assert.Null(groups);
            }
            Assert.Equal(ADPasswordReplacementValidationResult.Success, Validate("Pa55word", Convert.ToBase64String(bytes), out _));
        }
    }
}
