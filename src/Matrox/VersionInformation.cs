/*
 * Pair of version integers laid out sequentially in memory, suited to interop marshalling.
 */
using System.Runtime.InteropServices;
namespace Matrox
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VersionInformation
    {
        public int CurrentVersion;
        public int MinimumSupportedVersion;
    }
}
