namespace RenteTo.Common.Logging
{
   /// <summary>
   /// Receives the messages that a <see cref="LogService"/> hands on.
   /// </summary>
   public interface ILogHandler
   {
      void OnLogEvent(LogMessage message);
   }
}
