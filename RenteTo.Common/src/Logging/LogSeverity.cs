namespace RenteTo.Common.Logging
{
   /// <summary>
   /// The severity of a log message, from the least to the most severe.
   /// </summary>
   public enum LogSeverity
   {
      Information,
      Warning,
      Error
   }
}
