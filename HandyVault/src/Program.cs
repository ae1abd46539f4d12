using System;
using System.Windows.Forms;
using RenteTo.Common.UI;

namespace HandyVault
{
	/// <summary>The program's entry point</summary>
	internal static class Program
	{
		/// <summary>Traps unhandled exceptions, then runs the main window</summary>
		[STAThread]
		private static void Main()
		{
			UnhandledExceptionManager.Initialize();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
