using System;
using System.Runtime.InteropServices;

namespace HandyVault
{
	/// <summary>Windows functions that the host window calls</summary>
	internal static class NativeMethods
	{
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
