using System;

namespace RenteTo.Common
{
   /// <summary>
   /// Converts values to command parameter values.
   /// </summary>
   public static class DbValueExtensions
   {
      /// <summary>
      /// Returns the value, or DBNull.Value where it is null.
      /// </summary>
      public static object ToDbValue<T>(this T value)
      {
         return value == null ? DBNull.Value : (object)value;
      }
   }
}
