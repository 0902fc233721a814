/*
 * Generates a random 32-character uppercase hex token. It takes 16 bytes from the cryptographic
 * random number generator, formats each byte as two hex digits and joins them.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace MelvaDex.Net.MatroxRESTAPI
{
    public class SecuredHash
    {
        public static String Generate()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] hashBytes = new byte[16];
                rng.GetBytes(hashBytes);
                return String.Concat(hashBytes.Select(p => String.Format("{0,0:X2}", p)));
            }
        }
    }
}
