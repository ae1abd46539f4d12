/*
 * Encrypts and decrypts bytes or strings with Rijndael, using a key and IV derived once from a
 * password and salt. Between calls the key stays wrapped by ProtectedMemory. Each Encrypt or
 * Decrypt unwraps it, builds a fresh cipher, and wraps it again in its finally block even when the
 * operation throws. The string overloads add UTF-8 and Base64 on top of the byte overloads.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RenteTo.Common
{
   public class PasswordEncryptor
   {
      private readonly byte[] iv;
      private readonly byte[] key;

      public PasswordEncryptor(string password, byte[] salt)
      {
         // Key and IV are successive outputs of one derivation, 32 bytes then 16, so the same
         // password and salt always give the same pair, and swapping the two calls would change
         // both. The 32-byte key also fits ProtectedMemory, which needs a multiple of 16 bytes.
         using (var key = new Rfc2898DeriveBytes(password, salt))
         {
            // Generate keys
            this.key = key.GetBytes(32);
            iv = key.GetBytes(16);
         }

         // Protect the encryption key in memory
         ProtectedMemory.Protect(this.key, MemoryProtectionScope.SameProcess);
      }
      
      public byte[] Decrypt(byte[] value)
      {
         if (value == null)
         {
            throw new ArgumentNullException("value");
         }

         // Allocate new crypto algorithms
         Rijndael algorithm = null;
         MemoryStream memoryStream = null;
         ICryptoTransform decryptor = null;
         CryptoStream cryptoStream = null;
         try
         {
            // Decrypt encryption key
            ProtectedMemory.Unprotect(key, MemoryProtectionScope.SameProcess);
             
            // Create decryptor
            algorithm = Rijndael.Create();
            algorithm.Padding = PaddingMode.PKCS7;
            algorithm.Key = key;
            algorithm.IV = iv;
            decryptor = algorithm.CreateDecryptor();
            
            // Decrypt the value
            memoryStream = new MemoryStream(value);
            cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            // The plaintext is never longer than the ciphertext, so a buffer the size of the input
            // is enough. Reads repeat until the stream returns 0, and the padding-stripped count
            // is copied out: 32 bytes of ciphertext holding 20 bytes of text give a 20-byte
            // result.
            var result = new byte[value.Length];
            int length = 0;
            int read;
            while ((read = cryptoStream.Read(result, length, result.Length - length)) > 0)
            {
               length += read;
            }

            // Trim buffer padding
            if (length == value.Length)
            {
               return result;
            }
            else
            {
               var trimResult = new byte[length];
               Buffer.BlockCopy(result, 0, trimResult, 0, length);
               return trimResult;
            }
         }
         finally
         {
            // Clean up
            if (cryptoStream != null)
            {
               cryptoStream.Dispose();
               // Disposing the CryptoStream also disposes the MemoryStream beneath it, so the
               // reference is cleared to skip a second dispose.
               memoryStream = null;
            }
            if (memoryStream != null)
            {
               memoryStream.Dispose();
            }
            if (decryptor != null)
            {
               decryptor.Dispose();
            }
            if (algorithm != null)
            {
               algorithm.Dispose();
            }

            // Protect the encryption key again
            ProtectedMemory.Protect(key, MemoryProtectionScope.SameProcess);
         }
      }

      public string Decrypt(string value)
      {
         // Expects Base64 as produced by Encrypt(string), and reads the decrypted bytes as UTF-8.
         var buffer = Convert.FromBase64String(value);
         var result = Decrypt(buffer);
         return Encoding.UTF8.GetString(result);
      }

      public byte[] Encrypt(byte[] value)
      {
         if (value == null)
         {
            throw new ArgumentNullException("value");
         }

         // Allocate new crypto algorithms
         Rijndael algorithm = null;
         MemoryStream memoryStream = null;
         ICryptoTransform encryptor = null;
         CryptoStream cryptoStream = null;
         try
         {
            // Decrypt encryption key
            ProtectedMemory.Unprotect(key, MemoryProtectionScope.SameProcess);
            
            // Create encryptor
            algorithm = Rijndael.Create();
            algorithm.Padding = PaddingMode.PKCS7;
            algorithm.Key = key;
            algorithm.IV = iv;
            encryptor = algorithm.CreateEncryptor();

            // Encrypt the value
            memoryStream = new MemoryStream();
            cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(value, 0, value.Length);
            // FlushFinalBlock writes the last padded block, and without it the output would lack
            // its end. PKCS7 always adds 1 to 16 bytes, so 20 bytes become 32, and 16 bytes also
            // become 32.
            cryptoStream.FlushFinalBlock();

            // The array is taken here, before the finally block disposes the streams.
            return memoryStream.ToArray();
         }
         finally
         {
            // Clean up
            if (cryptoStream != null)
            {
               cryptoStream.Dispose();
               memoryStream = null;
            }
            if (memoryStream != null)
            {
               memoryStream.Dispose();
            }
            if (encryptor != null)
            {
               encryptor.Dispose();
            }
            if (algorithm != null)
            {
               algorithm.Dispose();
            }

            // Protect the encryption key again
            ProtectedMemory.Protect(key, MemoryProtectionScope.SameProcess);
         }
      }

      /// <summary>
      /// For example, "abc" is 3 UTF-8 bytes, which become one 16-byte block and 24 Base64
      /// characters.
      /// </summary>
      public string Encrypt(string value)
      {
         var buffer = Encoding.UTF8.GetBytes(value);
         var result = Encrypt(buffer);
         return Convert.ToBase64String(result);
      }
   }
}
