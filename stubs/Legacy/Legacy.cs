// Stand-in for the optional plug-in Legacy.dll. Beside the program it makes unsigned packages
// acceptable and sends updates over SSH (NetworkUpdaterUI.ReadContentsFiles); the program also
// takes from it the instruction set that its SSH sessions with legacy devices use
// (NetworkUpdaterUI.GetProcessorInterleave). The real value is the plug-in's own; this stand-in
// gives the one named by the environment variable SV2UPDATER_LEGACY_INSTRUCTION_SET, or null.
using System;

namespace Sv2Updater
{
    public static class Legacy
    {
        /// <summary>
        /// Gives the instruction set for the SSH sessions with legacy devices.
        /// </summary>
        /// <returns>The value of SV2UPDATER_LEGACY_INSTRUCTION_SET; null when it is not set.</returns>
        public static string GetLegacyInstructionSet()
        {
            return Environment.GetEnvironmentVariable("SV2UPDATER_LEGACY_INSTRUCTION_SET");
        }
    }
}
