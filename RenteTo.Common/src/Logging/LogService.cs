/*
 * Fans log messages out to registered handlers, each registered with a minimum severity. The
 * handler list is guarded by locking on the list itself. Reads take a copy under the lock, and
 * dispatch runs on that copy, so handlers are called outside the lock and may add or remove
 * handlers while they run.
 */
using System;
using System.Collections.Generic;

namespace RenteTo.Common.Logging
{
   public class LogService
   {
      private readonly List<HandlerEntry> registeredHandlers = new List<HandlerEntry>();

      /// <summary>
      /// Returns a new list, so changing it does not change the registrations.
      /// </summary>
      public IList<ILogHandler> Handlers
      {
         get
         {
            var result = new List<ILogHandler>();

            lock (registeredHandlers)
            {
               foreach (var item in registeredHandlers)
               {
                  result.Add(item.Handler);
               }
            }

            return result;
         }
      }

      /// <summary>
      /// Null is ignored and duplicates are allowed, so a handler added twice receives each message
      /// twice.
      /// </summary>
      public void AddHandler(ILogHandler handler, LogSeverity severity)
      {
         if (handler == null)
         {
            return;
         }

         lock (registeredHandlers)
         {
            registeredHandlers.Add(new HandlerEntry(handler, severity));
         }
      }

      public void RemoveHandler(ILogHandler handler)
      {
         if (handler == null)
         {
            return;
         }

         lock (registeredHandlers)
         {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. Every entry
            // whose handler is the same reference is removed.
            for (int i = registeredHandlers.Count - 1; i >= 0; i--)
            {
               if (registeredHandlers[i].Handler == handler)
               {
                  registeredHandlers.RemoveAt(i);
               }
            }
         }
      }

      public void Write(string message)
      {
         Write(new LogMessage(message, null, LogSeverity.Information));
      }

      public void Write(string message, LogSeverity severity)
      {
         Write(new LogMessage(message, null, severity));
      }

      public void Write(string message, Exception exception, LogSeverity severity)
      {
         Write(new LogMessage(message, exception, severity));
      }

      /// <summary>
      /// Null exceptions are ignored. The exception's own message becomes the text, and the
      /// severity is Error.
      /// </summary>
      public void Write(Exception exception)
      {
         if (exception != null)
         {
            Write(new LogMessage(exception.Message, exception, LogSeverity.Error));
         }
      }

      public void Write(Exception exception, LogSeverity severity)
      {
         if (exception != null)
         {
            Write(new LogMessage(exception.Message, exception, severity));
         }
      }

      public void Write(LogMessage message)
      {
         if (message == null)
         {
            return;
         }

         HandlerEntry[] array;
         lock (registeredHandlers)
         {
            array = new HandlerEntry[registeredHandlers.Count];
            registeredHandlers.CopyTo(array);
         }

         foreach (var item in array)
         {
            // A handler gets the message when its threshold is at or below the message's severity
            // in LogSeverity's ordering. A handler that throws ends the dispatch, and later
            // handlers miss the message.
            if (item.Severity <= message.Severity)
            {
               item.Handler.OnLogEvent(message);
            }
         }
      }

      private class HandlerEntry
      {
         public HandlerEntry(ILogHandler handler, LogSeverity severity)
         {
            Handler = handler;
            Severity = severity;
         }

         public ILogHandler Handler { get; private set; }
         public LogSeverity Severity { get; private set; }
      }
   }
}
