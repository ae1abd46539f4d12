/*
 * Static helpers that describe files: a letter code for attribute flags, a MIME type from the
 * registry, a plaintext, rich-text or binary guess from leading bytes, hex hashes, shell icons,
 * readable sizes and wildcard name matching. The methods are independent except that GetMD5 and
 * GetSHA1 both go through GetHash, and GetAbbreviation builds its string through AppendAttribute.
 * The only shared state is the read-only Signatures table, which GetFileType scans in declaration
 * order.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace RenteTo.Common
{
   public static class FileProperties
   {
      /// <summary>
      /// GetFileType returns the first entry that fully matches, so the order decides the result
      /// wherever one entry's bytes begin with another's.
      /// </summary>
      private static readonly FileSignature[] Signatures = new[]
      {
         new FileSignature(new byte[] { 0x7B, 0x5C, 0x72, 0x74, 0x66, 0x31 }, FileType.RichText, "Rich Text"),
         new FileSignature(new byte[] { 0xEF, 0xBB, 0xBF }, FileType.Plaintext, "UTF-8"),
         new FileSignature(new byte[] { 0xFE, 0xFF }, FileType.Plaintext, "UTF-16 (BE)"),
         new FileSignature(new byte[] { 0xFF, 0xFE }, FileType.Plaintext, "UTF-16 (LE)"),
         new FileSignature(new byte[] { 0x00, 0x00, 0xFE, 0xFF }, FileType.Plaintext, "UTF-32 (BE)"),
         new FileSignature(new byte[] { 0xFF, 0xFE, 0x00, 0x00 }, FileType.Plaintext, "UTF-32 (LE)"),
         new FileSignature(new byte[] { 0x2B, 0x2F, 0x76, 0x38 }, FileType.Plaintext, "UTF-7 (+/v8)"),
         new FileSignature(new byte[] { 0x2B, 0x2F, 0x76, 0x39 }, FileType.Plaintext, "UTF-7 (+/v9)"),
         new FileSignature(new byte[] { 0x2B, 0x2F, 0x76, 0x2B }, FileType.Plaintext, "UTF-7 (+/v+)"),
         new FileSignature(new byte[] { 0x2B, 0x2F, 0x76, 0x2F }, FileType.Plaintext, "UTF-7 (+/v/)"),
         new FileSignature(new byte[] { 0xF7, 0x64, 0x4C }, FileType.Plaintext, "UTF-1"),
         new FileSignature(new byte[] { 0xDD, 0x73, 0x66, 0x73 }, FileType.Plaintext, "UTF-EBCDIC"),
         new FileSignature(new byte[] { 0x0E, 0xFE, 0xFF }, FileType.Plaintext, "SCSU"),
         new FileSignature(new byte[] { 0xFB, 0xEE, 0x28 }, FileType.Plaintext, "BOCU-1"),
         new FileSignature(new byte[] { 0x84, 0x31, 0x95, 0x33 }, FileType.Plaintext, "GB-18030")
      };

      /// <summary>
      /// Appends one letter per set flag in a fixed order: ReadOnly | Hidden | Archive gives "RHA",
      /// and no flags gives an empty string. 'D' serves both Directory and Device, and 'S' serves
      /// both System and SparseFile.
      /// </summary>
      public static string GetAbbreviation(FileAttributes fileAttributes)
      {
         var result = new StringBuilder();

         AppendAttribute(result, fileAttributes, FileAttributes.ReadOnly, 'R');
         AppendAttribute(result, fileAttributes, FileAttributes.Hidden, 'H');
         AppendAttribute(result, fileAttributes, FileAttributes.System, 'S');
         AppendAttribute(result, fileAttributes, FileAttributes.Directory, 'D');

         AppendAttribute(result, fileAttributes, FileAttributes.Archive, 'A');
         AppendAttribute(result, fileAttributes, FileAttributes.ReparsePoint, 'L');
         AppendAttribute(result, fileAttributes, FileAttributes.NotContentIndexed, 'I');
         AppendAttribute(result, fileAttributes, FileAttributes.Compressed, 'C');
         AppendAttribute(result, fileAttributes, FileAttributes.Device, 'D');
         AppendAttribute(result, fileAttributes, FileAttributes.Encrypted, 'E');
         AppendAttribute(result, fileAttributes, FileAttributes.Normal, 'N');
         AppendAttribute(result, fileAttributes, FileAttributes.Offline, 'O');
         AppendAttribute(result, fileAttributes, FileAttributes.SparseFile, 'S');
         AppendAttribute(result, fileAttributes, FileAttributes.Temporary, 'T');

         return result.ToString();
      }

      /// <summary>
      /// Reads the "Content Type" value of the extension's key under HKEY_CLASSES_ROOT, where keys
      /// carry the leading dot as in ".txt". A missing key or value gives the generic binary type.
      /// </summary>
      public static string GetContentType(string ext)
      {
         // Read content type
         string result = "application/octet-stream";
         using (var rk = Registry.ClassesRoot.OpenSubKey(ext))
         {
            if (rk != null)
            {
               string cType = (string) rk.GetValue("Content Type");
               if (cType != null)
               {
                  result = cType;
               }
            }
         }
         return result;
      }

      /// <summary>
      /// Needs a seekable stream. Reads start at the current position, and every read rewinds the
      /// stream to 0.
      /// </summary>
      public static FileType GetFileType(Stream stream)
      {
         if (stream == null)
         {
            throw new ArgumentNullException("stream");
         }

         var buffer = new byte[0];

         // Look for a matching file signature
         foreach (var signature in Signatures)
         {
            // Re-reads only when a signature is longer than the bytes already held. Signatures
            // longer than the whole stream are skipped.
            if (buffer.Length < signature.Length)
            {
               if (stream.Length < signature.Length)
               {
                  continue;
               }
               
               buffer = new byte[signature.Length];
               stream.Read(buffer, 0, signature.Length);
               stream.Position = 0;
            }

            bool isMatch = true;
            for (int i = 0; i < signature.Length; i++)
            {
               if (buffer[i] != signature[i])
               {
                  isMatch = false;
                  break;
               }
            }
            if (isMatch)
            {
               return signature.FileType;
            }
         }

         // Look for plaintext or binary
         int size = 0x400; // buffer size

         // Read a buffer from the start of the file
         if (buffer.Length < size)
         {
            // size becomes the count actually read, so a 10-byte stream scans 10 bytes, and an
            // empty one scans none and counts as plaintext.
            buffer = new byte[size];
            size = stream.Read(buffer, 0, size);
            stream.Position = 0;
         }

         // UTF-8 text without a byte order mark is reported as binary as soon as it holds any
         // non-ASCII byte.
         for (int i = 0; i < size; ++i)
         {
            // Check for characters with the high bit set (ASCII can only reach 127) or NULLs (control character exception)
            if ((buffer[i] & 0x80) > 0 || buffer[i] == 0x00)
            {
               return FileType.Binary;
            }
         }

         return FileType.Plaintext;
      }
      
      /// <summary>
      /// Returns the digest as uppercase hex without dashes, so bytes 0xAB 0x01 give "AB01".
      /// FileShare.ReadWrite allows hashing a file that another process has open for writing.
      /// </summary>
      public static string GetHash(string path, HashAlgorithm algorithm)
      {
         if (algorithm == null)
         {
            throw new ArgumentNullException("algorithm");
         }

         // Failures do not throw: a missing file, denied access or any other I/O error returns the
         // exception message in place of the hash.
         try
         {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
               byte[] hash = algorithm.ComputeHash(stream);
               return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
         }
         catch (FileNotFoundException ex)
         {
            return ex.Message;
         }
         catch (System.Security.SecurityException ex)
         {
            return ex.Message;
         }
         catch (IOException ex)
         {
            return ex.Message;
         }
      }

      /// <summary>
      /// The shell's native icon handle is cloned into a managed Icon and then destroyed, so the
      /// caller owns only the clone and should dispose it. Null means no icon came back.
      /// </summary>
      public static Icon GetIconFromShell(string path, bool smallIcon, bool useFileAttributes)
      {
         var flags = SHGFI.ICON;
         if (smallIcon)
         {
            flags |= SHGFI.SMALLICON;
         }
         if (useFileAttributes)
         {
            flags |= SHGFI.USEFILEATTRIBUTES;
         }

         var info = new NativeMethods.SHFILEINFO();
         NativeMethods.SHGetFileInfo(path, 0, ref info, (uint) Marshal.SizeOf(info), (uint) flags);

         if (info.IconHandle != IntPtr.Zero)
         {
            var icon = (Icon) Icon.FromHandle(info.IconHandle).Clone();
            NativeMethods.DestroyIcon(info.IconHandle);
            return icon;
         }

         return null;
      }

      /// <summary>
      /// Creates a fresh MD5 instance per call and disposes it afterwards. Errors come back as
      /// text, as in GetHash.
      /// </summary>
      public static string GetMD5(string path)
      {
         using (var hash = MD5.Create())
         {
            return GetHash(path, hash);
         }
      }

      public static string GetSHA1(string path)
      {
         using (var hash = SHA1.Create())
         {
            return GetHash(path, hash);
         }
      }

      /// <summary>
      /// Divides by the largest unit the value reaches: 1536 is below 1024^2, so it is divided by
      /// 1024 and shown as "1.500 KB" with the current culture's decimal mark. Values under 1024
      /// still use KB, so 512 gives "0.500 KB".
      /// </summary>
      public static string GetSizeString(long size)
      {
         var symbols = new[] { 'K', 'M', 'G', 'T', 'P', 'E', 'Z', 'Y' };

         for (int i = 0; i < symbols.Length; i++)
         {
            if (size < Math.Pow(0x0400, i + 2))
            {
               return (size/Math.Pow(0x0400, i + 1)).ToString("0.000", CultureInfo.CurrentCulture) + ' ' + symbols[i] + 'B';
            }
         }

         return size.ToString(CultureInfo.CurrentCulture);
      }

      /// <summary>
      /// Regex.Escape turns * and ? into \* and \?, which then become .* and ., so "*.txt" yields
      /// ^.*\.txt$. That matches "Notes.TXT" but not "Notes.txt.bak". Singleline lets * span
      /// newlines, and the regex is rebuilt on every call.
      /// </summary>
      public static bool IsMatch(string input, string searchPattern)
      {
         // Convert search pattern to regex
         string value = '^' + Regex.Escape(searchPattern).Replace("\\*", ".*").Replace("\\?", ".") + '$';
         var regex = new Regex(value, RegexOptions.IgnoreCase | RegexOptions.Singleline);
         
         return regex.IsMatch(input);
      }
      
      /// <summary>
      /// Requires every bit of attribute to be set in value, not just some of them.
      /// </summary>
      private static void AppendAttribute(StringBuilder result, FileAttributes value, FileAttributes attribute, char c)
      {
         if ((value & attribute) == attribute)
         {
            result.Append(c);
         }
      }
   }
}
