using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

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

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// A main window made without running its constructor, which needs the program's own exe
        /// (Assembly.GetEntryAssembly), and never finalized.
        /// </summary>
        public static NetworkUpdaterUI Window()
        {
            NetworkUpdaterUI window = (NetworkUpdaterUI)FormatterServices.GetUninitializedObject(typeof(NetworkUpdaterUI));
            GC.SuppressFinalize(window);
            return window;
        }
    }
}
