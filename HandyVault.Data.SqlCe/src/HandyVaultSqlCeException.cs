using System;
using System.Data.SqlServerCe;
using System.Globalization;

namespace HandyVault.Data.SqlCe
{
   /// <summary>
   /// Wraps an error of the database engine.
   /// </summary>
   public class HandyVaultSqlCeException : HandyVaultDataException
   {
      public HandyVaultSqlCeException(SqlCeException innerException)
         : base(innerException.Message, innerException)
      {
      }
   }

   /// <summary>
   /// The file was written by another version of the engine or of the schema.
   /// </summary>
   public class IncorrectVersionException : HandyVaultDataException
   {
      public IncorrectVersionException(Version sqlCeVersion, Version currentVersion, Version schemaVersion)
         : this(sqlCeVersion, currentVersion, schemaVersion, null)
      {
      }

      public IncorrectVersionException(Version sqlCeVersion, Version currentVersion, Version schemaVersion, Exception innerException)
         : base(string.Format(CultureInfo.CurrentCulture,
                  "The file has schema version {0} (database engine version {1}); this program reads schema version {2}.",
                  schemaVersion, sqlCeVersion, currentVersion), innerException)
      {
      }
   }
}
