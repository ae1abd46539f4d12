using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RenteTo.Common.Logging;
using RenteTo.Common.UI.Properties;


namespace RenteTo.Common.UI
{
	/// <summary>
	/// Provides access to a setup that can trap unhandled exceptions.
	/// </summary>
	public static class UnhandledExceptionManager
	{
		/// <summary>
		/// The default log handler that writes to a file.
		/// </summary>
		private static FileLogHandler fileLogHandler;

		/// <summary>
		/// Provides a way to handle unhandled exceptions.
		/// </summary>
		private static LogService logService;

		/// <summary>
		/// Keep track whether we have handled one or not.
		/// </summary>
		private static int trapped;

		/// <summary>
		/// Sync object for <see cref="Initialize"/>.
		/// </summary>
		private static readonly object InitializeSynch = new object();

		/// <summary>
		/// Sets up the exception management for unhandled exceptions globally.
		/// </summary>
		public static void Initialize()
		{
			lock (InitializeSynch)
			{
				// A second call returns here, so the handlers are never subscribed twice and only
				// one log file is used.
				if (logService != null)
					return;

				fileLogHandler = new FileLogHandler();

				logService = new LogService();
				// The errors go both to a file, which ShowLogFile opens later, and to the event
				// log.
				logService.AddHandler(fileLogHandler, LogSeverity.Error);
				logService.AddHandler(new EventLogHandler(), LogSeverity.Error);

				Application.ThreadException += ApplicationThreadException;
				AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledException;
			}
		}


		/// <summary>
		/// Handles any unhandled exception from any app domain in our application.
		/// </summary>
		/// <param name="sender">The sending object.</param>
		/// <param name="e">The <see cref="System.UnhandledExceptionEventArgs"/> instance containing the event data.</param>
		private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject can be a non-Exception object or null, so each case is logged in its
			// own way.
			var exception = e.ExceptionObject as Exception;
			if (exception != null)
			{
				logService.Write(Resources.UnhandledExceptionManager_UnhandledException, exception, LogSeverity.Error);
			}
			else if (e.ExceptionObject != null)
			{
				logService.Write(
					string.Format(
						CultureInfo.CurrentCulture,
						Resources.UnhandledExceptionManager_UnhandledException_Type_Message,
						e.ExceptionObject.GetType().FullName,
						e.ExceptionObject),
					null,
					LogSeverity.Error);
			}
			else
			{
				logService.Write(Resources.UnhandledExceptionManager_UnhandledException, null, LogSeverity.Error);
			}

			// Only allow one exception to avoid causing more errors.
			if (Interlocked.Increment(ref trapped) == 1)
			{
				if (RtlMessageBox.Show(
					Resources.UnhandledExceptionManager_UnhandledExceptionPrompt,
					Application.ProductName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Error) == DialogResult.Yes)
				{
					ShowLogFile();
				}

				// Forcefully quit the application.
				Environment.Exit(1);
			}
		}


		/// <summary>
		/// Handles any unhandled exception from any thread in our application.
		/// </summary>
		/// <param name="sender">The sending object.</param>
		/// <param name="e">The <see cref="System.Threading.ThreadExceptionEventArgs"/> instance containing the event data.</param>
		private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// This handles exceptions raised on the UI thread, which never reach the AppDomain
			// event while it is subscribed.
			logService.Write(Resources.UnhandledExceptionManager_UnhandledThreadException, e.Exception, LogSeverity.Error);

			// Only allow one exception to avoid causing more errors.
			if (Interlocked.Increment(ref trapped) == 1)
			{
				if (RtlMessageBox.Show(
					Resources.UnhandledExceptionManager_UnhandledThreadExceptionPrompt,
					Application.ProductName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Error) == DialogResult.Yes)
				{
					ShowLogFile();
				}

				// Forcefully quit the application.
				Environment.Exit(1);
			}
		}


		/// <summary>
		/// Shows the log file using the default file viewer.
		/// </summary>
		private static void ShowLogFile()
		{
			try
			{
				// This opens the log with its associated program; a missing file or a missing
				// association shows a message instead of throwing again.
				Process.Start(fileLogHandler.FileName);
			}
			catch (FileNotFoundException fnfe)
			{
				RtlMessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, Resources.UnhandledExceptionManager_ShowLogFileError_Message, fnfe.Message),
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			catch (Win32Exception win32E)
			{
				RtlMessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, Resources.UnhandledExceptionManager_ShowLogFileError_Message, win32E.Message),
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}
	}
}
