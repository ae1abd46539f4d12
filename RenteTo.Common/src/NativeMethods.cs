/*
 * Declares the Windows shell and user32 entry points and the structure used to fetch a file's
 * icon, display name and type name through P/Invoke. An icon handle that SHGetFileInfo places in
 * IconHandle is owned by the caller and must be released with DestroyIcon.
 */
using System;
using System.Runtime.InteropServices;

namespace RenteTo.Common
{
   [Flags]
   internal enum SHGFI : uint
   {
      SMALLICON = 0x000000001,
      /// <summary>
      /// With this flag the shell goes by dwFileAttributes and the path's extension instead of
      /// opening the file, so the path need not exist.
      /// </summary>
      USEFILEATTRIBUTES = 0x000000010,
      ICON = 0x000000100
   }

   internal static class NativeMethods
   {
      [DllImport("shell32.dll", CharSet = CharSet.Auto)]
      public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

      [DllImport("user32.dll", SetLastError = true)]
      [return: MarshalAs(UnmanagedType.Bool)]
      public static extern bool DestroyIcon(IntPtr hIcon);

      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
      public struct SHFILEINFO
      {
         public IntPtr IconHandle;
         public int IconIndex;
         public uint Attributes;
         /// <summary>
         /// The fixed sizes must match the native structure for marshalling to lay the fields out
         /// correctly.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string DisplayName;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
         public string TypeName;
      }
   }
}
