using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace RenteTo.Common {
  /// <summary>
  /// Provides a common set of utility methods by simplifying code.
  /// </summary>
  public static class SqlCeUtility {
    /// <summary>
    /// Built once when the type is first touched. Dictionary.Add throws on a repeated key, so a
    /// duplicate entry in CreateDataTypes makes every member of this class fail with a
    /// TypeInitializationException.
    /// </summary>
    private static readonly Dictionary<string, DbType> DataTypes =
      CreateDataTypes();

    /// <summary>
    /// Executes a batched SQL script on the specified connection object.
    /// </summary>
    /// <param name="connection">
    /// The connection object to execute the batch script.
    /// </param>
    /// <param name="batch">
    /// The batch SQL script to execute.
    /// </param>
    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification=
      "Method is intended to provide inline SQL commands. Caller is responsible for protecting against SQL injection.")]
    public static void ExecuteBatch(
      SqlCeConnection connection,
      string batch) {
      if (connection == null) {
        throw new ArgumentNullException("connection");
      }

      // Splits wherever a line begins with the letters GO. Multiline makes ^ match after each line
      // break and not only at the start of the script. The match is case-sensitive, so "go" in
      // lower case does not split. Whatever follows GO on that line stays at the front of the next
      // piece.
      Regex expression = new Regex("^GO", RegexOptions.Multiline);
      // A null batch throws ArgumentNullException here, after the connection check. For "A\nGO\nB"
      // the pieces are "A\n" and "\nB". A script with no GO becomes one piece.
      string[] commands = expression.Split(batch);

      // One command object is reused for every piece and disposed at the end, including when a
      // piece throws. The connection has to be open already, because nothing here opens it.
      using (SqlCeCommand command = connection.CreateCommand()) {
        // Pieces run in script order. If one fails, the loop stops: earlier pieces have already
        // run and later ones never run. This method opens no transaction, so nothing is rolled
        // back here.
        foreach (string commandText in commands) {
          // Trimming removes the line breaks left around each GO. Pieces that are only whitespace,
          // such as the text before a leading GO or between two GO lines in a row, become empty.
          string commandString = commandText.Trim();

          // Empty pieces are skipped so that blank text is never sent to the engine.
          if (commandString.Length > 0) {
            command.CommandText = commandString;
            command.ExecuteNonQuery();
          }
        }
      }
    }

    /// <summary>
    /// Executes a single SQL command on the specified connection object.
    /// </summary>
    /// <param name="connection">
    /// The connection object to execute the command.
    /// </param>
    /// <param name="commandText">
    /// The commend to execute on the connection object.
    /// </param>
    /// <returns>
    /// The number of affected rows in a table.
    /// </returns>
    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification=
      "Method is intended to provide inline SQL commands. Caller is responsible for protecting against SQL injection.")]
    public static int ExecuteNonQuery(
      SqlCeConnection connection,
      string commandText) {
      // The check covers only the connection. A null or empty commandText reaches the provider,
      // which raises its own error.
      if (connection == null) {
        throw new ArgumentNullException("connection");
      }

      // The command is disposed on return, including when execution throws.
      using (SqlCeCommand command = connection.CreateCommand()) {
        command.CommandText = commandText;

        // Returns the count of rows affected. For statements that change no rows, such as DDL,
        // ADO.NET providers usually report -1.
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Executes a SQL command on the specified connection object and returns a scalar value.
    /// </summary>
    /// <param name="connection">
    /// The connection object to execute the command.
    /// </param>
    /// <param name="commandText">
    /// The commend to execute on the connection object.
    /// </param>
    /// <returns>
    /// An object value of the column in the first result.
    /// </returns>
    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification=
      "Method is intended to provide inline SQL commands. Caller is responsible for protecting against SQL injection.")]
    public static object ExecuteScalar(
      SqlCeConnection connection,
      string commandText) {
      // The check covers only the connection. The command text is passed through as given.
      if (connection == null) {
        throw new ArgumentNullException("connection");
      }

      using (SqlCeCommand command = connection.CreateCommand()) {
        command.CommandText = commandText;

        // Returns the first column of the first row. Per ADO.NET, this is null when there are no
        // rows and DBNull.Value when that cell is NULL, so callers must handle both.
        return command.ExecuteScalar();
      }
    }

    /// <summary>
    /// Creates a mapping table to convert a string representation to a <b>DbType</b>.
    /// </summary>
    /// <returns>
    /// A dictionary of string to <b>DbType</b>.
    /// </returns>
    private static Dictionary<string, DbType> CreateDataTypes() {
      // Case-insensitive ordinal lookup, so "varchar", "VarChar" and "VARCHAR" all match. Keys are
      // not trimmed, so " INT" does not match.
      Dictionary<string, DbType> types = new Dictionary<string, DbType>(
        StringComparer.OrdinalIgnoreCase);

      // Several SQL names map to one DbType, so this table is not the inverse of GetDataType. For
      // example, "REAL" maps to Double here, but GetDataType(Single) produces "real" and
      // GetDataType(Double) produces "float". Every key must stay unique (see the field above).
      types.Add("ANSISTRING", DbType.AnsiString);
      types.Add("VARCHAR", DbType.AnsiString);
      types.Add("ANSISTRINGFIXEDLENGTH", DbType.AnsiStringFixedLength);
      types.Add("CHAR", DbType.AnsiStringFixedLength);
      types.Add("BINARY", DbType.Binary);
      types.Add("VARBINARY", DbType.Binary);
      types.Add("IMAGE", DbType.Binary);
      types.Add("BOOLEAN", DbType.Boolean);
      types.Add("BIT", DbType.Boolean);
      types.Add("BYTE", DbType.Byte);
      types.Add("TINYINT", DbType.Byte);
      types.Add("CURRENCY", DbType.Currency);
      types.Add("MONEY", DbType.Currency);
      types.Add("SMALLMONEY", DbType.Currency);
      types.Add("DATE", DbType.Date);
      types.Add("DATETIME", DbType.DateTime);
      types.Add("SMALLDATETIME", DbType.DateTime);
      types.Add("DATETIME2", DbType.DateTime2);
      types.Add("DATETIMEOFFSET", DbType.DateTimeOffset);
      types.Add("DECIMAL", DbType.Decimal);
      types.Add("NUMERIC", DbType.Decimal);
      types.Add("DOUBLE", DbType.Double);
      // FLOAT and REAL both map to Double. A round trip of "REAL" through GetDbType and then
      // GetDataType comes back as "float".
      types.Add("FLOAT", DbType.Double);
      types.Add("REAL", DbType.Double);
      types.Add("GUID", DbType.Guid);
      types.Add("UNIQUEIDENTIFIER", DbType.Guid);
      types.Add("INT16", DbType.Int16);
      types.Add("SMALLINT", DbType.Int16);
      types.Add("INT32", DbType.Int32);
      types.Add("INT", DbType.Int32);
      types.Add("INTEGER", DbType.Int32);
      types.Add("INT64", DbType.Int64);
      types.Add("BIGINT", DbType.Int64);
      types.Add("OBJECT", DbType.Object);
      types.Add("SBYTE", DbType.SByte);
      types.Add("SINGLE", DbType.Single);
      types.Add("STRING", DbType.String);
      // TEXT and NTEXT both map to the Unicode String type, not AnsiString.
      types.Add("TEXT", DbType.String);
      types.Add("NVARCHAR", DbType.String);
      types.Add("NTEXT", DbType.String);
      types.Add("STRINGFIXEDLENGTH", DbType.StringFixedLength);
      types.Add("NCHAR", DbType.StringFixedLength);
      types.Add("TIME", DbType.Time);
      types.Add("UINT16", DbType.UInt16);
      types.Add("UINT32", DbType.UInt32);
      types.Add("UINT64", DbType.UInt64);
      types.Add("VARNUMERIC", DbType.VarNumeric);
      types.Add("XML", DbType.Xml);

      return types;
    }

    /// <summary>
    /// Returns an instance of the string data type based upon the specified database type and length.
    /// </summary>
    /// <param name="type">
    /// The database type of the SQL server data type.
    /// </param>
    /// <param name="length">
    /// The length of the SQL server data type (-1 will generate an ntext data type and throw an error on indexes).
    /// </param>
    /// <returns>
    /// A string object that represents the SQL server data type.
    /// </returns>
    public static string GetDataType(DbType type, int length) {
      // Any length of zero or less selects the unbounded type (ntext or image). No upper bound is
      // applied, so (String, 50) gives "nvarchar(50)" and (String, 0) gives "ntext".
      switch (type) {
        case DbType.AnsiString:
          // A non-positive length yields ntext, a Unicode type, even for ANSI input. For example,
          // (AnsiString, 20) gives "varchar(20)" and (AnsiString, -1) gives "ntext".
          return (length <= 0) ? "ntext":"varchar(" + length + ")";
        case DbType.AnsiStringFixedLength:
          return (length <= 0) ? "ntext":"char(" + length + ")";
        case DbType.Binary:
        // Object shares the binary mapping. With a positive length the column is fixed-length
        // binary, not varbinary.
        case DbType.Object:
          return (length <= 0) ? "image":"binary(" + length + ")";
        case DbType.Boolean:
          return "bit";
        case DbType.Byte:
          return "tinyint";
        case DbType.Currency:
          return "money";
        // All date and time kinds collapse to datetime. Offsets and precision beyond datetime are
        // not carried by the resulting column type.
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset:
        case DbType.Time:
          return "datetime";
        case DbType.Decimal:
          // Precision 28, scale 12 leaves 16 digits before the point and 12 after. For example,
          // 1234567890123456.123456789012 fits.
          return "numeric(28,12)";
        case DbType.Double:
          return "float";
        case DbType.Guid:
          return "uniqueidentifier";
        case DbType.Int16:
        // Unsigned types map to the signed column of the same width.
        case DbType.UInt16:
          return "smallint";
        case DbType.Int32:
        case DbType.UInt32:
          return "integer";
        case DbType.Int64:
        case DbType.UInt64:
          return "bigint";
        case DbType.SByte:
        // SByte and Single both map to real.
        case DbType.Single:
          return "real";
        case DbType.String:
        // VarNumeric and Xml are stored as Unicode text, bounded by length when the length is
        // positive.
        case DbType.VarNumeric:
        case DbType.Xml:
          return (length <= 0) ? "ntext":"nvarchar(" + length + ")";
        case DbType.StringFixedLength:
          return (length <= 0) ? "ntext":"nchar(" + length + ")";
        default:
          // Any DbType without a case above falls back to ntext.
          return "ntext";
      }
    }

    /// <summary>
    /// Returns an instance of the String column type for programmatic interaction system based upon the
    /// specified value.
    /// </summary>
    /// <param name="value">
    /// The value of the data type being used.
    /// </param>
    /// <returns>
    /// A DbType value that represents the specified value.
    /// </returns>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Db", Justification = "Identifier name is defined by the .NET Framework.")]
    public static DbType GetDbType(string value) {
      // Unknown names fall back to DbType.String. A null value throws ArgumentNullException from
      // the dictionary lookup.
      return GetDbType(value, DbType.String);
    }

    /// <summary>
    /// Returns a System.Data.DbType version of the specified string value.
    /// </summary>
    /// <param name="value">
    /// The string value to convert to a DbType version.
    /// </param>
    /// <param name="defaultValue">
    /// The default System.Data.DbType value to return in case the conversion failed.
    /// </param>
    /// <returns>
    /// A System.Data.DbType version of the specified ASCII string.
    /// </returns>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Db", Justification = "Identifier name is defined by the .NET Framework.")]
    public static DbType GetDbType(string value, DbType defaultValue) {
      DbType resultValue;

      // No trimming or normalising is done beyond the case-insensitive comparer. For example,
      // "nvarchar(50)" is not a key and returns defaultValue, while "NVARCHAR" returns String.
      return ((DataTypes.TryGetValue(value, out resultValue))) ? resultValue:defaultValue;
    }
  }
}
