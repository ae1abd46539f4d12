/*
 * Carries a log entry's text, severity and optional exception, and turns exceptions into readable
 * text. The constructor stamps the exception's Data dictionary with machine, time, assembly, app
 * domain and identity details before storing it. ExceptionDetails renders the whole chain,
 * including those Data entries, each time it is read.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace RenteTo.Common.Logging
{
   public class LogMessage
   {
      public LogMessage(string text, Exception exception, LogSeverity severity)
      {
         // Runs before the properties are set and changes the caller's exception object itself.
         AddEnvironmentData(exception);

         Severity = severity;
         Exception = exception;
         Text = text;
      }

      public Exception Exception { get; private set; }
      public string ExceptionDetails { get { return GetExceptionDetails(Exception); } }
      public LogSeverity Severity { get; private set; }
      public string Text { get; private set; }

      public static void AddEnvironmentData(Exception exception)
      {
         // The machine-name key acts as a marker: Data.Add throws on a duplicate key, so an
         // exception logged twice is stamped only once. Only the outermost exception is stamped,
         // not its inner ones.
         if (exception != null && exception.Data != null && !exception.Data.Contains("Environment.MachineName"))
         {
            var app = new AssemblyInfo();

            try
            {
               exception.Data.Add("Environment.MachineName", Environment.MachineName);
            }
            catch (InvalidOperationException)
            {
               exception.Data.Add("Environment.MachineName", "The name of this computer cannot be obtained.");
            }

            exception.Data.Add("Environment.TimeStamp", DateTime.Now.ToString(CultureInfo.CurrentCulture));
            exception.Data.Add("Environment.AssemblyName", app.Name);
            exception.Data.Add("Environment.AssemblyLocation", app.Location);

            try
            {
               exception.Data.Add("Environment.AppDomainName", AppDomain.CurrentDomain.FriendlyName);
            }
            catch (AppDomainUnloadedException)
            {
               exception.Data.Add("Environment.AppDomainName", "The operation is attempted on an unloaded application domain.");
            }

            // Records the thread principal's identity, which can differ from the Windows account
            // recorded next.
            exception.Data.Add("Environment.ThreadIdentity", Thread.CurrentPrincipal.Identity.Name);

            try
            {
               using (var identity = WindowsIdentity.GetCurrent())
               {
                  exception.Data.Add("Environment.WindowsIdentity", identity == null ? string.Empty : identity.Name);
               }
            }
            catch (System.Security.SecurityException)
            {
               exception.Data.Add("Environment.WindowsIdentity", "The caller does not have the correct permissions.");
            }
         }
      }

      /// <summary>
      /// Walks from the outer exception inward. For each one it prints the type and message, then
      /// every readable, non-indexed public instance property except the four handled separately,
      /// then the Data entries and the stack trace. It writes an "Inner Exception:" header before
      /// moving on. A null exception gives an empty string.
      /// </summary>
      public static string GetExceptionDetails(Exception exception)
      {
         var builder = new StringBuilder();

         if (exception != null)
         {
            var currentEx = exception;
            builder.AppendLine("Exception Information:");

            while (currentEx != null)
            {
               builder.AppendLine("    Exception type: " + currentEx.GetType().FullName);
               builder.AppendLine("    Exception message: " + currentEx.Message);

               // Write out information for the exception's public properties
               var type = currentEx.GetType();
               var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

               foreach (var property in properties)
               {
                  if (property.CanRead && property.GetIndexParameters().Length == 0 && property.Name != "InnerException" && property.Name != "StackTrace" && property.Name != "Data" && property.Name != "Message")
                  {
                     object value;
                     try
                     {
                        value = property.GetValue(currentEx, null);
                     }
                     catch (TargetInvocationException)
                     {
                        // A getter that throws arrives wrapped in TargetInvocationException, so
                        // one failing property still lets the rest of the report be written.
                        value = "Access failed";
                     }
                     builder.AppendLine("    " + property.Name + ": " + value);
                  }
               }

               // Write out extra exception information
               if (currentEx.Data != null && currentEx.Data.Count > 0)
               {
                  builder.AppendLine();
                  builder.AppendLine("Exception Data:");
                  foreach (DictionaryEntry entry in currentEx.Data)
                  {
                     builder.AppendLine("    " + entry.Key + ": " + entry.Value);
                  }
               }

               if (currentEx.StackTrace != null)
               {
                  builder.AppendLine();
                  builder.AppendLine("Stack Trace:");
                  builder.AppendLine(currentEx.StackTrace);
               }

               if (currentEx.InnerException != null)
               {
                  builder.AppendLine();
                  builder.AppendLine("Inner Exception:");
               }

               currentEx = currentEx.InnerException;
            }
         }

         return builder.ToString();
      }
   }
}
