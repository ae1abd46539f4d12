// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), which runs on Windows only.
// It holds only the members that RenteTo.Common and HandyVault.Data.SqlCe call, and hands their SQL
// to SQLite through Mono.Data.Sqlite. A database is a SQLite file with one table of its own that
// keeps a salted hash of the password, so that a wrong password is refused as the engine does; the
// data itself is not encrypted.
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
   public class SqlCeException : DbException
   {
      public SqlCeException(string message) : base(message) { }

      public SqlCeException(string message, Exception innerException) : base(message, innerException) { }
   }

   public class SqlCeInvalidDatabaseFormatException : SqlCeException
   {
      public SqlCeInvalidDatabaseFormatException(string message, Exception innerException) : base(message, innerException) { }
   }

   internal static class StandIn
   {
      private const string PasswordTable = "__SqlCeStandInPassword";

      public static string GetValue(string connectionString, string key)
      {
         DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
         object value;
         return builder.TryGetValue(key, out value) ? Convert.ToString(value) : string.Empty;
      }

      public static SqliteConnection OpenFile(string connectionString)
      {
         string fileName = GetValue(connectionString, "Data Source");
         if (!File.Exists(fileName))
         {
            throw new SqlCeException("The database file cannot be found. [ Data Source = " + fileName + " ]");
         }

         SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName }.ConnectionString);
         string stored;
         try
         {
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("SELECT Hash FROM " + PasswordTable + ";", connection))
            {
               stored = (string)command.ExecuteScalar();
            }
         }
         catch (SqliteException e)
         {
            connection.Dispose();
            throw new SqlCeInvalidDatabaseFormatException("The database file is not a valid database. [ Data Source = " + fileName + " ]", e);
         }

         byte[] storedBytes = Convert.FromBase64String(stored);
         byte[] salt = new byte[16];
         Array.Copy(storedBytes, salt, salt.Length);
         if (HashPassword(GetValue(connectionString, "Password"), salt) != stored)
         {
            connection.Dispose();
            throw new SqlCeException("The specified password does not match the database password. [ Data Source = " + fileName + " ]");
         }

         return connection;
      }

      public static void SetPassword(SqliteConnection connection, string password)
      {
         byte[] salt = new byte[16];
         using (RandomNumberGenerator random = RandomNumberGenerator.Create())
         {
            random.GetBytes(salt);
         }

         using (SqliteCommand command = new SqliteCommand(
            "CREATE TABLE IF NOT EXISTS " + PasswordTable + " (Hash TEXT); DELETE FROM " + PasswordTable + "; " +
            "INSERT INTO " + PasswordTable + " (Hash) VALUES (@Hash);", connection))
         {
            command.Parameters.AddWithValue("@Hash", HashPassword(password, salt));
            command.ExecuteNonQuery();
         }
      }

      private static string HashPassword(string password, byte[] salt)
      {
         using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, salt, 10000))
         {
            byte[] hash = new byte[salt.Length + 32];
            salt.CopyTo(hash, 0);
            derive.GetBytes(32).CopyTo(hash, salt.Length);
            return Convert.ToBase64String(hash);
         }
      }
   }

   public sealed class SqlCeEngine : IDisposable
   {
      private readonly string connectionString;

      public SqlCeEngine(string connectionString)
      {
         this.connectionString = connectionString;
      }

      public void CreateDatabase()
      {
         string fileName = StandIn.GetValue(connectionString, "Data Source");
         if (File.Exists(fileName))
         {
            throw new SqlCeException("The database file already exists. [ Data Source = " + fileName + " ]");
         }

         using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName }.ConnectionString))
         {
            connection.Open();
            StandIn.SetPassword(connection, StandIn.GetValue(connectionString, "Password"));
         }
      }

      /// <summary>Sets the password of the new connection string on the file.</summary>
      public void Compact(string destinationConnectionString)
      {
         using (SqliteConnection connection = StandIn.OpenFile(connectionString))
         {
            StandIn.SetPassword(connection, StandIn.GetValue(destinationConnectionString, "Password"));
         }
      }

      /// <summary>The stand-in has no older format to convert.</summary>
      public void Upgrade()
      {
      }

      public void Dispose()
      {
      }
   }

   public sealed class SqlCeConnection : IDisposable
   {
      private readonly string connectionString;

      public SqlCeConnection(string connectionString)
      {
         this.connectionString = connectionString;
      }

      internal SqliteConnection Inner { get; private set; }

      public void Open()
      {
         Inner = StandIn.OpenFile(connectionString);
      }

      public void Close()
      {
         if (Inner != null)
         {
            Inner.Dispose();
            Inner = null;
         }
      }

      public void Dispose()
      {
         Close();
      }

      public SqlCeCommand CreateCommand()
      {
         return new SqlCeCommand(this);
      }

      public SqlCeTransaction BeginTransaction()
      {
         return new SqlCeTransaction(Inner.BeginTransaction());
      }
   }

   public sealed class SqlCeTransaction : IDisposable
   {
      internal SqlCeTransaction(SqliteTransaction inner)
      {
         Inner = inner;
      }

      internal SqliteTransaction Inner { get; private set; }

      public void Commit()
      {
         Inner.Commit();
      }

      public void Dispose()
      {
         Inner.Dispose();
      }
   }

   public sealed class SqlCeParameter
   {
      internal SqlCeParameter(SqliteParameter inner)
      {
         Inner = inner;
      }

      internal SqliteParameter Inner { get; private set; }

      public object Value
      {
         get { return Inner.Value; }
         set { Inner.Value = value; }
      }
   }

   public sealed class SqlCeParameterCollection
   {
      private readonly SqliteCommand command;

      internal SqlCeParameterCollection(SqliteCommand command)
      {
         this.command = command;
      }

      public SqlCeParameter Add(string parameterName, SqlDbType type)
      {
         return Add(parameterName, type, 0);
      }

      public SqlCeParameter Add(string parameterName, SqlDbType type, int size)
      {
         SqliteParameter parameter = command.CreateParameter();
         parameter.ParameterName = parameterName;
         // Any type other than UniqueIdentifier, Bit and Int is sent as a string here, while SQL
         // Server Compact keeps each SqlDbType distinct.
         parameter.DbType = type == SqlDbType.UniqueIdentifier ? DbType.Guid
            : type == SqlDbType.Bit ? DbType.Boolean
            : type == SqlDbType.Int ? DbType.Int32 : DbType.String;
         parameter.Size = size;
         command.Parameters.Add(parameter);
         return new SqlCeParameter(parameter);
      }
   }

   public sealed class SqlCeCommand : IDisposable
   {
      private readonly SqliteCommand inner;
      private readonly SqlCeConnection connection;

      internal SqlCeCommand(SqlCeConnection connection)
      {
         this.connection = connection;
         inner = new SqliteCommand();
         Parameters = new SqlCeParameterCollection(inner);
      }

      public string CommandText { get; set; }

      public SqlCeParameterCollection Parameters { get; private set; }

      public SqlCeTransaction Transaction { get; set; }

      public int ExecuteNonQuery()
      {
         return Execute(() => inner.ExecuteNonQuery());
      }

      public object ExecuteScalar()
      {
         return Execute(() => inner.ExecuteScalar());
      }

      public SqlCeDataReader ExecuteReader()
      {
         return Execute(() => new SqlCeDataReader(inner.ExecuteReader()));
      }

      public void Dispose()
      {
         inner.Dispose();
      }

      private T Execute<T>(Func<T> execute)
      {
         if (connection.Inner == null)
         {
            throw new InvalidOperationException("The connection is not open.");
         }

         inner.Connection = connection.Inner;
         inner.Transaction = Transaction == null ? null : Transaction.Inner;
         inner.CommandText = CommandText;
         try
         {
            return execute();
         }
         catch (SqliteException e)
         {
            throw new SqlCeException(e.Message, e);
         }
      }
   }

   /// <summary>Reads the rows of a query; SQLite's errors become SqlCeExceptions.</summary>
   public sealed class SqlCeDataReader : DbDataReader
   {
      private readonly DbDataReader inner;

      internal SqlCeDataReader(DbDataReader inner)
      {
         this.inner = inner;
      }

      public override int Depth { get { return inner.Depth; } }
      public override int FieldCount { get { return inner.FieldCount; } }
      public override bool HasRows { get { return inner.HasRows; } }
      public override bool IsClosed { get { return inner.IsClosed; } }
      public override int RecordsAffected { get { return inner.RecordsAffected; } }
      public override object this[int ordinal] { get { return GetValue(ordinal); } }
      public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

      public override bool Read()
      {
         try
         {
            return inner.Read();
         }
         catch (SqliteException e)
         {
            throw new SqlCeException(e.Message, e);
         }
      }

      public override void Close() { inner.Close(); }
      public override bool NextResult() { return inner.NextResult(); }
      public override bool GetBoolean(int ordinal) { return inner.GetBoolean(ordinal); }
      public override byte GetByte(int ordinal) { return inner.GetByte(ordinal); }
      public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
      public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
      public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
      public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
      public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
      public override decimal GetDecimal(int ordinal) { return inner.GetDecimal(ordinal); }
      public override double GetDouble(int ordinal) { return inner.GetDouble(ordinal); }
      public override IEnumerator GetEnumerator() { return inner.GetEnumerator(); }
      public override Type GetFieldType(int ordinal) { return inner.GetFieldType(ordinal); }
      public override float GetFloat(int ordinal) { return inner.GetFloat(ordinal); }
      public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
      public override short GetInt16(int ordinal) { return inner.GetInt16(ordinal); }
      public override int GetInt32(int ordinal) { return inner.GetInt32(ordinal); }
      public override long GetInt64(int ordinal) { return inner.GetInt64(ordinal); }
      public override string GetName(int ordinal) { return inner.GetName(ordinal); }
      public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
      public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
      public override string GetString(int ordinal) { return inner.GetString(ordinal); }
      public override object GetValue(int ordinal) { return inner.GetValue(ordinal); }
      public override int GetValues(object[] values) { return inner.GetValues(values); }
      public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            inner.Dispose();
         }

         base.Dispose(disposing);
      }
   }
}
