// Stand-in for the optional plug-in DevMode.dll (developer mode). Beside the program it makes
// detection look for devices that need the developer-mode configuration, and the update send it
// to them (NetworkUpdaterUI.EnterDeveloperMode): Extract gives the folder of that package. The
// real plug-in carries the package; this stand-in unpacks DevMode.zip, found beside DevMode.dll.
using System;
using System.IO;
using System.IO.Compression;

namespace SolvitraDevMode
{
    public static class DevMode
    {
        /// <summary>
        /// Unpacks the developer-mode package into a new temporary folder.
        /// </summary>
        /// <returns>The folder, with a trailing separator; null when there is no DevMode.zip.</returns>
        public static string Extract()
        {
            string package = Path.Combine(Path.GetDirectoryName(typeof(DevMode).Assembly.Location), "DevMode.zip");
            if (!File.Exists(package))
            {
                return null;
            }

            string folder = Path.Combine(Path.GetTempPath(), "DevMode-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            ZipFile.ExtractToDirectory(package, folder);
            return folder;
        }
    }
}
