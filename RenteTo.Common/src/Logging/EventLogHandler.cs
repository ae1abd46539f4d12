/*
 * Writes log messages to the Windows event log under a named log and source, defaulting to the
 * Application log and the running assembly's name. CreateEventSource has to register the source
 * first. Until then, OnLogEvent finds no registry key and silently drops every message.
 */
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;

namespace RenteTo.Common.Logging
{
   public class EventLogHandler : ILogHandler
   {
      public EventLogHandler()
         : this(new AssemblyInfo().Name)
      {
      }

      public EventLogHandler(string eventLogSource)
         : this("Application", eventLogSource)
      {
      }

      public EventLogHandler(string eventLogName, string eventLogSource)
      {
         EventLogName = eventLogName;
         EventLogSource = eventLogSource;
      }

      public string EventLogName { get; set; }
      public string EventLogSource { get; set; }

      /// <summary>
      /// Checks for the source's registry key read-only under HKEY_LOCAL_MACHINE rather than
      /// calling EventLog.SourceExists. A missing key means false.
      /// </summary>
      public bool SourceExists
      {
         get
         {
            string registryPath = @"SYSTEM\CurrentControlSet\Services\EventLog\" + EventLogName + '\\' + EventLogSource;
            using (var registryKey = Registry.LocalMachine.OpenSubKey(registryPath, false))
            {
               return registryKey != null;
            }
         }
      }

      public void CreateEventSource()
      {
         if (!EventLog.SourceExists(EventLogSource))
         {
            EventLog.CreateEventSource(EventLogSource, EventLogName);
         }
      }

      public void OnLogEvent(LogMessage message)
      {
         if (message == null || !SourceExists)
         {
            return;
         }

         using (var eventLog = new EventLog(EventLogName, ".", EventLogSource))
         {
            // Severities outside the three listed cases keep the Error entry type.
            var entryType = EventLogEntryType.Error;
            switch (message.Severity)
            {
               case LogSeverity.Information:
                  entryType = EventLogEntryType.Information;
                  break;
               case LogSeverity.Warning:
                  entryType = EventLogEntryType.Warning;
                  break;
               case LogSeverity.Error:
                  entryType = EventLogEntryType.Error;
                  break;
            }

            // The entry is the message text, followed by a blank line and the full exception chain
            // when an exception is attached.
            var builder = new StringBuilder();
            builder.AppendLine(message.Text);
            if (message.Exception != null)
            {
               builder.AppendLine();
               builder.AppendLine(message.ExceptionDetails);
            }

            eventLog.WriteEntry(builder.ToString(), entryType);
         }
      }
   }
}
