/*
 * Contract for directory sign-in and group lookups, plus a delegate that creates disposable
 * implementations of that contract.
 */
using System;
using System.Collections.Generic;

namespace AppCommon
{
    public delegate IADHelper ADFactory();

    public interface IADHelper: IDisposable
    {
        bool Authenticate(string userName, string password);
        string IsGroup(string groupName, out int count);
        IEnumerable<DomainUser> GetGroupMembers(string dn);
    }
}
