using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Matrox
{
    /// <summary>
    /// Services shared by the whole program: its texts and images, the protected form of the
    /// passwords held in memory, and the start-up preparation of the program folder.
    /// </summary>
    public static class MatroxCommon
    {
        /// <summary>
        /// Name of the program's string table (Properties/Resources.resx, embedded under this
        /// name by the project file).
        /// </summary>
        private const string ResourceTableName = "Sv2Updater.Properties.Resources";

        /// <summary>
        /// Images and the icon are embedded files named this prefix + key + extension.
        /// </summary>
        private const string ImagePrefix = "Sv2Updater.Properties.Images.";

        private static readonly Assembly ResourceAssembly = typeof(MatroxCommon).Assembly;

        /// <summary>
        /// Key and initialisation vector of the password protection, drawn at random for each
        /// process: a protected form can only be read back by the process that made it.
        /// </summary>
        private static readonly byte[] ProtectionKey = RandomBytes(32);
        private static readonly byte[] ProtectionIV = RandomBytes(16);

        /// <summary>
        /// The program's string table, also handed to the forms and devices that take a
        /// ResourceManager.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(ResourceTableName, ResourceAssembly);

        /// <summary>
        /// Gets the text or setting stored under key, in the current UI culture.
        /// </summary>
        /// <returns>The string; null when the table has no such key.</returns>
        public static string GetResourceString(string key)
        {
            return ResourceManager.GetString(key);
        }

        /// <summary>
        /// Gets the resource stored under key: an entry of the string table, else the embedded
        /// image (key.png, returned as an Image) or icon (key.ico, returned as an Icon).
        /// </summary>
        /// <returns>The resource; null when there is none under that key.</returns>
        public static object GetResourceObject(string key, CultureInfo culture = null)
        {
            object resource = ResourceManager.GetObject(key, culture);
            if (resource == null)
            {
                using (Stream stream = ResourceAssembly.GetManifestResourceStream(ImagePrefix + key + ".ico"))
                {
                    if (stream != null)
                    {
                        return new Icon(stream);
                    }
                }
                using (Stream stream = ResourceAssembly.GetManifestResourceStream(ImagePrefix + key + ".png"))
                {
                    if (stream != null)
                    {
                        // A copy, so that the image does not depend on the stream staying open.
                        using (Image image = Image.FromStream(stream))
                        {
                            resource = new Bitmap(image);
                        }
                    }
                }
            }
            return resource;
        }

        /// <summary>
        /// Gives the protected form of a password, the form in which passwords are kept in
        /// memory. The same password gives the same protected form within a process.
        /// </summary>
        public static string GetSecureString(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(ProtectionKey, ProtectionIV))
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Gives back the plain text of a password protected by GetSecureString.
        /// </summary>
        public static string GetString(string protectedText)
        {
            if (protectedText == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(ProtectionKey, ProtectionIV))
            {
                byte[] data = Convert.FromBase64String(protectedText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Makes the program's folder the working folder, so that the files beside the
        /// executable are found by their relative names.
        /// </summary>
        public static void FixCurrentDirectory()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Removes the downloaded-file mark (the Zone.Identifier stream that Windows adds to files
        /// that come from the Internet) from the files beside the executable, so that they load
        /// without warnings. Other systems have no such mark.
        /// </summary>
        public static void UnblockFiles()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                DeleteFile(file + ":Zone.Identifier");
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteFile(string fileName);

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }
            return bytes;
        }
    }
}
