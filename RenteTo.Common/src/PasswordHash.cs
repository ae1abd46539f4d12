using System;
using System.Security.Cryptography;

namespace RenteTo.Common
{
    /// <summary>
    /// Implements static methods for generating and evaluating a 32-byte
    /// base-64 encoded password hashes.
    /// </summary>
    public static class PasswordHash
    {
        /// <summary>
        /// Computes a password hash from a passphase.
        /// </summary>
        /// <param name="password">A password to hash.</param>
        /// <returns>A base-64 encoded 32-byte value holding the hash and its salt.</returns>
        /// <exception cref="ArgumentNullException">The specified password is a null reference (Nothing in Visual Basic).</exception>
        public static string Compute(string password)
        {
            // A fresh 16-byte salt on every call means the same password produces a different
            // result each time.
            var salt = new Byte[16];
            using (var rngprovider = new RNGCryptoServiceProvider())
            {
                rngprovider.GetBytes(salt);
            }

            byte[] pbkdf2;
            // Verify repeats this derivation with the same iteration count and output length.
            // Changing either here makes every stored value fail to verify.
            using (var pbkdf2Provider = new Rfc2898DeriveBytes(password, salt, 1024))
            {
                pbkdf2 = pbkdf2Provider.GetBytes(128);
            }

            byte[] hashValue;
            using (var hasher = MD5.Create())
            {
                hashValue = hasher.ComputeHash(pbkdf2);
            }

            // Layout is bytes 0-15 hash and bytes 16-31 salt. 32 bytes encode to 44 base-64
            // characters.
            var combined = new Byte[32];
            Buffer.BlockCopy(hashValue, 0, combined, 0, 16);
            Buffer.BlockCopy(salt, 0, combined, 16, 16);

            return Convert.ToBase64String(combined);
        }
        /// <summary>
        /// Evaluates a specified password against a password hash.
        /// </summary>
        /// <param name="password">A password to evaluate.</param>
        /// <param name="passwordHash">A base-64 hashed password.</param>
        /// <returns>True if the password matches the password hash, otherwise false.</returns>
        public static bool Verify(string password, string passwordHash)
        {
            // Text that is not valid base-64 throws FormatException here. Decoded data of any
            // length other than 32 is rejected.
            var combined = Convert.FromBase64String(passwordHash);
            if (combined.Length != 32)
            {
                return false;
            }
            var salt = new byte[16];
            Buffer.BlockCopy(combined, 16, salt, 0, 16);

            byte[] pbkdf2;
            using (var pbkdf2Provider = new Rfc2898DeriveBytes(password, salt, 1024))
            {
                pbkdf2 = pbkdf2Provider.GetBytes(128);
            }

            byte[] hashValue;
            using (var hasher = MD5.Create())
            {
                hashValue = hasher.ComputeHash(pbkdf2);
            }

            // Only the first 16 bytes are compared, because the remaining 16 are the salt just
            // used to recompute the hash.
            for (int i = 0; i < 16; i++)
            {
                if (hashValue[i] != combined[i])
                    return false;
            }
            return true;
        }
    }
}
