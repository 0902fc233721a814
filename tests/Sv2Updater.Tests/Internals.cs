using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// Calls members of the program's internal classes (the assembly grants no access to tests),
    /// rethrowing what the member itself throws.
    /// </summary>
    internal static class Internals
    {
        public static Type Type(string fullName) => typeof(PELVELIN.SSDP.Device).Assembly.GetType(fullName, true);

        public static object Call(object target, string method, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            var info = type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            try
            {
                return info.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
