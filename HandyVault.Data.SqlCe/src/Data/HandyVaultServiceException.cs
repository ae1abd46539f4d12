using System;

namespace HandyVault.Data
{
   /// <summary>
   /// A vault could not be created, opened or used.
   /// </summary>
   public class HandyVaultServiceException : Exception
   {
      public HandyVaultServiceException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
   }

   /// <summary>
   /// The data of a vault could not be read or written.
   /// </summary>
   public class HandyVaultDataException : HandyVaultServiceException
   {
      public HandyVaultDataException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
   }
}
