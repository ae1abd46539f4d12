using System;
using System.Runtime.InteropServices;

namespace RenteTo.Common.UI
{
	/// <summary>
	/// Windows functions that the controls of this library call.
	/// </summary>
	internal static class NativeMethods
	{
		public const int WM_CHANGEUISTATE = 0x0127;
		public const int UIS_SET = 1;
		public const int UISF_HIDEFOCUS = 0x1;
		public const int LVM_GETHEADER = 0x101F;
		public const int HDM_GETITEM = 0x120B;
		public const int HDM_SETITEM = 0x120C;
		public const int HDI_FORMAT = 0x0004;
		public const int HDF_SORTDOWN = 0x0200;
		public const int HDF_SORTUP = 0x0400;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct HDITEM
		{
			public int mask;
			public int cxy;
			public IntPtr pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public IntPtr lParam;
			public int iImage;
			public int iOrder;
			public uint type;
			public IntPtr pvFilter;
			public uint state;
		}

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref HDITEM lParam);
	}

	/// <summary>
	/// Windows messages whose handling a control takes over.
	/// </summary>
	internal static class UnsafeNativeMethods
	{
		public const int WM_PASTE = 0x0302;
	}
}
