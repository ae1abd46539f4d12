using System;
using System.Runtime.InteropServices;


namespace RenteTo.Common.UI
{
	/// <summary>
	/// Provides access to setting the visual style of controls.
	/// </summary>
	public static class VisualStyle
	{
		/// <summary>
		/// Sets the explorer theme for a handle.
		/// </summary>
		/// <param name="handle">The handle.</param>
		public static void SetExplorerTheme(IntPtr handle)
		{
			// Passing null for the subclass list applies only the "explorer" application name.
			int hresult = NativeMethods.SetWindowTheme(handle, "explorer", null);
			// Only negative HRESULTs are failures; S_FALSE and other positive results pass.
			if (hresult < 0)
				throw Marshal.GetExceptionForHR(hresult);
		}
	}
}
