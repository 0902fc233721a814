using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.Internal.Shared
{
    /// <summary>
    /// A utility class that assists in checking and validating AD user passwords that originated from an Endpoint Security app, on a non domain joined machine.
    /// </summary>
    internal static class ADPasswordReplacement
    {
        /// <summary>
        /// A marker byte that is used to detect a marked encrypted version
        /// of an Endpoint Security password, suitable to be used when there is no active customer domain to compare a password against.
        /// </summary>
        private const byte Marker1 = 27;
        /// <summary>
        /// A marker byte that is used to detect a marked encrypted version
        /// of an Endpoint Security password, suitable to be used when there is no active customer domain to compare a password against.
        /// </summary>
        private const byte Marker2 = 76;

        /// <summary>
        /// Generates a 192-bit secure, random salt and uses it to hash a plain text
        /// password (provided as an AD password replacement), and encrypts a delimited string of groups.
        /// </summary>
        /// <param name="plainTextToHash">The plain text to hash. This should be an AD password provided as replacement.</param>
        /// <param name="groupsMembership">The groups string to encrypt.</param>
        /// <returns>A Base64 encoded blob containing the password replacement, and encrypted
        /// group memberships.</returns>
        public static string Generate(string plainTextToHash, HashSet<string> groupsMembership)
        {
            // Create a random salt
            var salt = new byte[192/8]; // 192-bit (24-byte) salt size

            // The salt comes from a cryptographic RNG because it both salts the hash and feeds the
            // IV and key.
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(salt);
            }

            // Create a salted hash out of the secure, random salt, and plain text provided
            var saltedHash = CreateSaltedHashBytes(salt, plainTextToHash);

            // placeholder for the encrypted data
            var encryptedData = new byte[0];

            // With no groups the blob carries zero encrypted bytes, and Validate then returns an
            // empty set.
            if (groupsMembership.Any())
            {
                // Get the groups to encrypt as a single string
                var groups = string.Join("|", groupsMembership);

                // Key and IV are derived from the salt and the salted hash, so only a matching
                // password can rebuild them for decryption.
                using (var aesEncryptor = Aes.Create())
                {
                    // Create the IV and AES key to encrypt the groups string with
                    CreateEncryptionIvAndKey(salt, saltedHash, out var iv, out var key);

                    var encryptor = aesEncryptor.CreateEncryptor(key, iv);

                    // The encrypted bytes are read only after the StreamWriter is disposed,
                    // because disposing flushes the final padded block into ms.
                    using (var ms = new System.IO.MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            using (var streamWriter = new System.IO.StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(groups);
                            }

                            // Get the encrypted data
                            encryptedData = ms.ToArray();
                        }
                    }
                }
            }

            // Lengths are written in BitConverter's platform byte order, and Validate reads them
            // back with the same converter.
            var lengthOfSalt = BitConverter.GetBytes(salt.Length);
            var lengthOfSaltedHash = BitConverter.GetBytes(saltedHash.Length);
            var lengthOfEncryptedData = BitConverter.GetBytes(encryptedData.Length);

            // Set the initial encoding scheme version as the top level prefix
            var algo = new byte[14 + salt.Length + saltedHash.Length + encryptedData.Length];

            // Layout: [0]=Marker1, [1..4]=salt length, [5]=Marker2, [6..9]=hash length,
            // [10..13]=data length, then salt, hash and data. With a 24-byte salt, a 48-byte
            // SHA384 hash and no groups, the blob is 14+24+48=86 bytes.
            algo[0] = Marker1;

            Buffer.BlockCopy(lengthOfSalt, 0, algo, 1, 4);
            algo[5] = Marker2;

            Buffer.BlockCopy(lengthOfSaltedHash, 0, algo, 6, 4);
            Buffer.BlockCopy(lengthOfEncryptedData, 0, algo, 10, 4);

            Buffer.BlockCopy(salt, 0, algo, 14, salt.Length);
            Buffer.BlockCopy(saltedHash, 0, algo, 14 + salt.Length, saltedHash.Length);

            if (encryptedData.Any())
            {
                Buffer.BlockCopy(encryptedData, 0, algo, 14 + salt.Length + saltedHash.Length, encryptedData.Length);
            }

            return Convert.ToBase64String(algo);
        }

        /// <summary>
        /// Validates the specified plain text provided in AD against the specified Endpoint Security-generated randomly salted AD password.
        /// </summary>
        /// <param name="plainTextToValidate">The plain text to validate. This should be the new AD password provided.</param>
        /// <param name="hashToMatch">The existing hash to match. This should be the EPS-generated password.</param>
        /// <param name="groupsMembership">The groups string.</param>
        /// <returns><c>true</c> if the specified plain textis valid. That is - it hashes to the same value, as previously salted by an Endpoint Security application; <c>false</c> otherwise.</returns>
        public static ADPasswordReplacementValidationResult Validate(string plainTextToValidate, string hashToMatch, out HashSet<string> groupsMembership)
        {
            // Groups stay null unless the password matches, and an empty set means the match
            // carried no groups.
            groupsMembership = null;

            // Any parse or Base64 failure is reported as UnsupportedData rather than thrown.
            try
            {
                // convert the hash prefixed with salt to a byteArray
                var result = Convert.FromBase64String(hashToMatch);

                // parse the version information
                if (result.Length < 14)
                {
                    return ADPasswordReplacementValidationResult.UnsupportedData;
                }

                // Both marker bytes must sit at offsets 0 and 5, or the blob is treated as a
                // different format.
                if (result[0] != Marker1 || result[5] != Marker2)
                {
                    return ADPasswordReplacementValidationResult.UnsupportedData;
                }

                var lengthOfSalt = BitConverter.ToInt32(result, 1);
                var lengthOfSaltedHash = BitConverter.ToInt32(result, 6);
                var lengthOfEncryptedData = BitConverter.ToInt32(result, 10);

                // The three lengths must exactly fill the bytes after the 14-byte header; negative
                // values are rejected before any copy.
                if (lengthOfSalt < 0
                 || lengthOfSaltedHash < 0
                 || lengthOfEncryptedData < 0
                 || lengthOfSalt + lengthOfSaltedHash + lengthOfEncryptedData != result.Length - 14)
                {
                    return ADPasswordReplacementValidationResult.UnsupportedData;
                }

                // parse the salts
                var salt = new byte[lengthOfSalt];
                Buffer.BlockCopy(result, 14, salt, 0, lengthOfSalt);

                // parse the salted hashes
                var saltedHash = CreateSaltedHashBytes(salt, plainTextToValidate);

                var targetSaltedHash = new byte[lengthOfSaltedHash];
                Buffer.BlockCopy(result, 14 + lengthOfSalt, targetSaltedHash, 0, targetSaltedHash.Length);

                // The stored salt is reused, so the same password reproduces the stored 48-byte
                // hash.
                var passwordsMatch = saltedHash.SequenceEqual(targetSaltedHash);

                if (!passwordsMatch)
                {
                    return ADPasswordReplacementValidationResult.Failure;
                }

                // if the passwords match, read any encrypted data
                groupsMembership = new HashSet<string>();

                // A failed decryption is swallowed, so a matching password still returns Success,
                // with an empty or partial group set.
                if (lengthOfEncryptedData > 0)
                {
                    var encryptedData = new byte[lengthOfEncryptedData];
                    Buffer.BlockCopy(result, 14 + lengthOfSalt + lengthOfSaltedHash, encryptedData, 0, lengthOfEncryptedData);

                    try
                    {
                        using (var aesEncryptor = Aes.Create())
                        {
                            // Create the IV and AES key to decrypt the groups string with
                            CreateEncryptionIvAndKey(salt, saltedHash, out var iv, out var key);

                            var encryptor = aesEncryptor.CreateDecryptor(key, iv);

                            using (var ms = new System.IO.MemoryStream(encryptedData))
                            {
                                using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Read))
                                {
                                    using (var streamReader = new System.IO.StreamReader(cryptoStream))
                                    {
                                        var unencryptedGroupsMembership = streamReader.ReadToEnd();
                                        // Splits on the same '|' used by Generate, so a group name
                                        // containing '|' would come back as two entries.
                                        groupsMembership.UnionWith(unencryptedGroupsMembership.Split('|'));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                return ADPasswordReplacementValidationResult.Success;
            }
            catch (Exception)
            {
                return ADPasswordReplacementValidationResult.UnsupportedData;
            }
        }

        /// <summary>
        /// Creates a salted hash bytes.
        /// </summary>
        /// <param name="salt">The salt.</param>
        /// <param name="plainText">The plain text to salt.</param>
        /// <returns></returns>
        static byte[] CreateSaltedHashBytes(byte[] salt, string plainText)
        {
            // Use SHA384 to create the salted hash
            using (var hasher = SHA384.Create())
            {
                // Convert the plain text to a byte array
                var plainTextBytes = Encoding.Unicode.GetBytes(plainText);

                // Create a new array big enough to hold the salt and the password together
                var saltAndPasswordBytes = new byte[salt.Length + plainTextBytes.Length];

                // Copy the salt into the salt and password array
                Buffer.BlockCopy(salt, 0, saltAndPasswordBytes, 0, salt.Length);

                // Then copy the password into the salt and password array after the salt
                Buffer.BlockCopy(plainTextBytes, 0, saltAndPasswordBytes, salt.Length, plainTextBytes.Length);

                //Clear the plain text bytes from memory since they are unsecured and unencrypted.
                Array.Clear(plainTextBytes, 0, plainTextBytes.Length);

                // Create salted hash by hashing the salt with password bytes
                var saltedHashBytes = hasher.ComputeHash(saltAndPasswordBytes);

                // Now clear the salt and pass bytes
                Array.Clear(saltAndPasswordBytes, 0, saltAndPasswordBytes.Length);

                // return the hashed bytes
                return saltedHashBytes;
            }
        }

        /// <summary>
        /// Generates an IV and AES key being used to encrypt and decrypt data.
        /// </summary>
        /// <param name="salt">The salt.</param>
        /// <param name="saltedHash">The salted hash.</param>
        /// <param name="iv">The iv.</param>
        /// <param name="key">The AES key.</param>
        private static void CreateEncryptionIvAndKey(byte[] salt, byte[] saltedHash, out byte[] iv, out byte[] key)
        {
            // Create IV and AES key to encrypt the groups
            // IV is created from a 128-bit (16-byte) offset of the salt and is part of the salt anyway
            iv = new byte[16];

            // AES key is created from chained salted hash
            // At the end of the method the specific number of bytes is copied to the
            // key array. So there is no need to fill with zeros at this point.
            key = new byte[16]; // 128-bit (16-byte) key size

            // A salt of 20 bytes or more supplies its bytes 4..19 as the IV; a shorter salt fills
            // only as much as it has, leaving the rest zero.
            if (salt.Length >= 20)
            {
                Buffer.BlockCopy(salt, 4, iv, 0, iv.Length);
            }
            else
            {
                Buffer.BlockCopy(salt, 0, iv, 0, Math.Min(iv.Length, salt.Length));
            }

            // First value: copy ending of the salt to first half of the AES key
            if (saltedHash.Length >= 8)
            {
                // This branch tests the hash length, yet copies the last 8 salt bytes, so it needs
                // a salt of at least 8 bytes.
                Buffer.BlockCopy(salt, salt.Length - 8, key, 0, 8);
            }
            else
            {
                Buffer.BlockCopy(salt, 0, key, 0, salt.Length);
            }

            // Second value: copy beginning of the resulting salted hash to second half of the AES key
            if (saltedHash.Length >= 8)
            {
                // Key bytes 8..15 come from the first 8 bytes of the salted hash, giving a 16-byte
                // AES-128 key.
                Buffer.BlockCopy(saltedHash, 0, key, 8, 8);
            }
            else
            {
                Buffer.BlockCopy(saltedHash, 0, key, 8, saltedHash.Length);
            }
        }
    }
}
