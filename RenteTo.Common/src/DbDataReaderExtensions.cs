using System;
using System.Data.Common;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace RenteTo.Common {
  /// <summary>
  /// Provides several extension methods to simplify code reading values from the
  /// DbDataReader class.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Db", Justification = "Identifier name is defined by the .NET Framework.")]
  public static class DbDataReaderExtensions {
    /// <summary>
    /// Returns the value of the specified column as a System.Boolean property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Boolean object.
    /// </returns>
    public static bool ToBoolean(this DbDataReader reader, int index) {
      // Defaults to false for a null reader or a NULL column.
      return ToBoolean(reader, index, false);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Boolean property, or the default
    /// value if the column value isn't a valid System.Boolean.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Boolean object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static bool ToBoolean(this DbDataReader reader, int index, bool defaultValue) {
      // A null reader gives the default instead of throwing. All readers in this class follow the
      // same rule.
      if (reader == null) {
        return defaultValue;
      }

      // An index outside the column range throws from the reader. The default covers only null
      // readers and NULL or unparseable string values.
      object value = reader.GetValue(index);

      // The type test must come before the cast, because unboxing needs the exact type.
      if (value is bool) {
        return (bool)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // Text is parsed by the string extension, which returns defaultValue when it cannot parse.
        return stringValue.ToBoolean(defaultValue);
      }

      // Other types go through Convert, which does not use defaultValue. Numbers follow Convert's
      // rule that non-zero means true, so 2 gives true and 0 gives false. Types without a
      // conversion, such as DateTime, throw InvalidCastException.
      return Convert.ToBoolean(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Boolean property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Boolean object.
    /// </returns>
    public static bool ToBoolean(this DbDataReader reader, string name) {
      // Defaults to false, as the index overload does.
      return ToBoolean(reader, name, false);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Boolean property, or the default
    /// value if the column value isn't a valid System.Boolean.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Boolean object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static bool ToBoolean(this DbDataReader reader, string name, bool defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // GetOrdinal on DbDataReader throws IndexOutOfRangeException for a name it does not know, so
      // a misspelled name surfaces as an exception, not as the default.
      int index = reader.GetOrdinal(name);

      // The lookup result is handed to the index overload, so the rules for null, string and
      // conversion are the same for both overloads.
      if (index >= 0) {
        return ToBoolean(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Byte property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Byte object.
    /// </returns>
    public static byte ToByte(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToByte(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Byte property, or the default
    /// value if the column value isn't a valid System.Byte.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Byte, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static byte ToByte(this DbDataReader reader, int index, byte defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // The reader must be positioned on a row before this call.
      object value = reader.GetValue(index);

      // Only a boxed byte is returned directly. For example, a tinyint column returns here, while
      // an int column goes to Convert below.
      if (value is byte) {
        return (byte)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse as a byte gives defaultValue.
        return stringValue.ToByte(defaultValue);
      }

      // Out-of-range numbers throw OverflowException instead of returning the default. For
      // example, an int of 300 or -1 throws.
      return Convert.ToByte(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Byte property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Byte object.
    /// </returns>
    public static byte ToByte(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToByte(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Byte property, or the default
    /// value if the column value isn't a valid System.Byte.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Byte, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static byte ToByte(this DbDataReader reader, string name, byte defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToByte(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Char property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Char object.
    /// </returns>
    public static char ToChar(this DbDataReader reader, int index) {
      // Defaults to the zero character.
      return ToChar(reader, index, (char)0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Char property, or the default
    /// value if the column value isn't a valid System.Char.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Char, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static char ToChar(this DbDataReader reader, int index, char defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed char returns directly. A one-character nchar column usually arrives as a
      // string and is handled below.
      if (value is char) {
        return (char)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // The string extension decides how text becomes a single char, and returns defaultValue
        // when it cannot.
        return stringValue.ToChar(defaultValue);
      }
      // Convert treats integers as character codes, so 65 gives 'A'. Floating-point, decimal, bool
      // and DateTime values throw InvalidCastException.
      return Convert.ToChar(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Char property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Char object.
    /// </returns>
    public static char ToChar(this DbDataReader reader, string name) {
      // Defaults to the zero character.
      return ToChar(reader, name, (char)0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Char property, or the default
    /// value if the column value isn't a valid System.Char.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Char, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static char ToChar(this DbDataReader reader, string name, char defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToChar(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.DateTime property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.DateTime object.
    /// </returns>
    public static DateTime ToDateTime(this DbDataReader reader, int index) {
      // Defaults to DateTime.MinValue. Callers often compare against that value to detect a
      // missing date.
      return ToDateTime(reader, index, DateTime.MinValue);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.DateTime property, or the default
    /// value if the column value isn't a valid System.DateTime.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.DateTime object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static DateTime ToDateTime(this DbDataReader reader, int index, DateTime defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // A datetime column arrives boxed as DateTime and is returned unchanged, with its Kind as
      // the provider set it.
      if (value is DateTime) {
        return (DateTime)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // Text is parsed by the string extension, which returns defaultValue when it cannot parse.
        return stringValue.ToDateTime(defaultValue);
      }
      // Numbers, bool and other non-date types throw InvalidCastException from Convert. The
      // default is not used here.
      return Convert.ToDateTime(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.DateTime property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.DateTime object.
    /// </returns>
    public static DateTime ToDateTime(this DbDataReader reader, string name) {
      // Defaults to DateTime.MinValue.
      return ToDateTime(reader, name, DateTime.MinValue);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.DateTime property, or the default
    /// value if the column value isn't a valid System.DateTime.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.DateTime object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static DateTime ToDateTime(this DbDataReader reader, string name, DateTime defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToDateTime(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Decimal property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Decimal object.
    /// </returns>
    public static decimal ToDecimal(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToDecimal(reader, index, 0M);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Decimal property, or the default
    /// value if the column value isn't a valid System.Decimal.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Decimal object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static decimal ToDecimal(this DbDataReader reader, int index, decimal defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Both numeric and money columns arrive as decimal and return unchanged.
      if (value is decimal) {
        return (decimal)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToDecimal(defaultValue);
      }
      // Convert widens integer types exactly. A double is rounded to about 15 significant digits,
      // and values outside decimal's range, or NaN, throw OverflowException.
      return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Decimal property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Decimal object.
    /// </returns>
    public static decimal ToDecimal(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToDecimal(reader, name, 0M);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Decimal property, or the default
    /// value if the column value isn't a valid System.Decimal.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Decimal object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static decimal ToDecimal(this DbDataReader reader, string name, decimal defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToDecimal(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Double property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Double object.
    /// </returns>
    public static double ToDouble(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToDouble(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Double property, or the default
    /// value if the column value isn't a valid System.Double.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Double object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static double ToDouble(this DbDataReader reader, int index, double defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // A float column arrives as double and returns unchanged. A real column arrives as Single
      // and goes through Convert.
      if (value is double) {
        return (double)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToDouble(defaultValue);
      }
      // Widening a Single can expose binary digits, so 0.1f gives about 0.100000001490116. A
      // decimal converts to the nearest double.
      return Convert.ToDouble(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Double property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Double object.
    /// </returns>
    public static double ToDouble(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToDouble(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Double property, or the default
    /// value if the column value isn't a valid System.Double.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Double object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static double ToDouble(this DbDataReader reader, string name, double defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToDouble(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Guid property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Guid object.
    /// </returns>
    public static Guid ToGuid(this DbDataReader reader, int index) {
      // Defaults to Guid.Empty.
      return ToGuid(reader, index, Guid.Empty);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Guid property, or the default
    /// value if the column value isn't a valid System.Guid.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Guid object, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static Guid ToGuid(this DbDataReader reader, int index, Guid defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // A uniqueidentifier column arrives boxed as Guid and returns directly.
      object value = reader.GetValue(index);

      if (value is Guid) {
        return (Guid)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;
    if (value != null) { 
      return stringValue.ToGuid(defaultValue);
            }
      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Guid.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Guid.
    /// </returns>
    public static Guid ToGuid(this DbDataReader reader, string name) {
      // Defaults to Guid.Empty.
      return ToGuid(reader, name, Guid.Empty);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Guid, or the default
    /// value if the column value isn't a valid System.Guid.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Guid, or the specified
    /// default if the value is invalid.
    /// </returns>
    public static Guid ToGuid(this DbDataReader reader, string name, Guid defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToGuid(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int16 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int16.
    /// </returns>
    public static short ToInt16(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToInt16(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int16 property, or the default
    /// value if the column value isn't a valid System.Int16.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int16.
    /// </returns>
    public static short ToInt16(this DbDataReader reader, int index, short defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed Int16 returns directly. For example, a tinyint or int column goes through
      // Convert below.
      if (value is Int16) {
        return (short)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToInt16(defaultValue);
      }
      // Values outside -32768 to 32767 throw OverflowException. For example, an int of 40000
      // throws.
      return Convert.ToInt16(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int16 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int16.
    /// </returns>
    public static short ToInt16(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToInt16(reader, name, 0);            
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int16 property, or the default
    /// value if the column value isn't a valid System.Int16.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int16.
    /// </returns>
    public static short ToInt16(this DbDataReader reader, string name, short defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToInt16(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int32 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int32.
    /// </returns>
    public static int ToInt32(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToInt32(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int32 property, or the default
    /// value if the column value isn't a valid System.Int32.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int32.
    /// </returns>
    public static int ToInt32(this DbDataReader reader, int index, int defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed int returns directly. A smallint or bigint column goes through Convert, and
      // the unbox would fail without this test.
      if (value is int) {
        return (int)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToInt32(defaultValue);
      }
      // A bigint above 2147483647 throws OverflowException. Doubles and decimals are rounded to
      // the nearest integer, with ties going to even, so 2.5 gives 2 and 3.5 gives 4.
      return Convert.ToInt32(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int32 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int32.
    /// </returns>
    public static int ToInt32(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToInt32(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int32 property, or the default
    /// value if the column value isn't a valid System.Int32.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int32.
    /// </returns>
    public static int ToInt32(this DbDataReader reader, string name, int defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToInt32(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int64 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int64.
    /// </returns>
    public static long ToInt64(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToInt64(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int64 property, or the default
    /// value if the column value isn't a valid System.Int64.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int64.
    /// </returns>
    public static long ToInt64(this DbDataReader reader, int index, long defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // A bigint column returns directly. Narrower integers widen through Convert without loss.
      if (value is Int64) {
        return (long)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToInt64(defaultValue);
      }
      // Doubles and decimals are rounded to the nearest integer, with ties going to even. Values
      // beyond the Int64 range throw OverflowException.
      return Convert.ToInt64(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int64 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int64.
    /// </returns>
    public static long ToInt64(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToInt64(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Int64 property, or the default
    /// value if the column value isn't a valid System.Int64.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Int64.
    /// </returns>
    public static long ToInt64(this DbDataReader reader, string name, long defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToInt64(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.SByte property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.SByte.
    /// </returns>
    [CLSCompliant(false)]
    public static sbyte ToSByte(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToSByte(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.SByte property, or the default
    /// value if the column value isn't a valid System.SByte.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.SByte.
    /// </returns>
    [CLSCompliant(false)]
    public static sbyte ToSByte(this DbDataReader reader, int index, sbyte defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed SByte returns directly. A tinyint column arrives as byte and goes through
      // Convert.
      if (value is SByte) {
        return (sbyte)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToSByte(defaultValue);
      }
      // Values outside -128 to 127 throw OverflowException. For example, a byte of 200 throws.
      return Convert.ToSByte(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.SByte property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.SByte.
    /// </returns>
    [CLSCompliant(false)]
    public static sbyte ToSByte(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToSByte(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.SByte property, or the default
    /// value if the column value isn't a valid System.SByte.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.SByte.
    /// </returns>
    [CLSCompliant(false)]
    public static sbyte ToSByte(this DbDataReader reader, string name, sbyte defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToSByte(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Single property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Single.
    /// </returns>
    public static float ToSingle(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToSingle(reader, index, 0F);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Single property, or the default
    /// value if the column value isn't a valid System.Single.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Single.
    /// </returns>
    public static float ToSingle(this DbDataReader reader, int index, float defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // A real column arrives as Single and returns directly. A float column arrives as double and
      // is narrowed below.
      if (value is float) {
        return (float)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToSingle(defaultValue);
      }
      // Narrowing a double keeps about 7 significant digits, so 123456789.0 becomes 123456792.
      // Values too large for Single become infinity rather than throwing.
      return Convert.ToSingle(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Single property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Single.
    /// </returns>
    public static float ToSingle(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToSingle(reader, name, 0F);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.Single property, or the default
    /// value if the column value isn't a valid System.Single.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.Single.
    /// </returns>
    public static float ToSingle(this DbDataReader reader, string name, float defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToSingle(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String.
    /// </returns>
    public static string ToString(this DbDataReader reader, int index) {
      // Defaults to the empty string, so a NULL column and an empty column read the same.
      return ToString(reader, index, string.Empty);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String, or the default
    /// value if the column value isn't a valid System.String.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String.
    /// </returns>
    public static string ToString(this DbDataReader reader, int index, string defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);
      // The string test comes first, so text columns return the exact stored string with no
      // conversion.
      string stringValue = value as string;

      if (stringValue != null) {
        return stringValue;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      // Non-text values are formatted with the current culture. For example, decimal 1.5 gives
      // "1,5" under a culture that uses a comma as the decimal separator, so output can differ
      // between machines.
      return Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String.
    /// </returns>
    public static string ToString(this DbDataReader reader, string name) {
      // Defaults to the empty string.
      return ToString(reader, name, string.Empty);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String, or the default
    /// value if the column value isn't a valid System.String.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String.
    /// </returns>
    public static string ToString(this DbDataReader reader, string name, string defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToString(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String. Leading and trailing
    /// whitespace will be removed from the return value.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String with no leading or trailing
    /// whitespace.
    /// </returns>
    public static string ToTrimmedString(this DbDataReader reader, int index) {
      // Defaults to the empty string.
      return ToTrimmedString(reader, index, string.Empty);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String, or the specified
    /// default value if the value isn't valid. Leading and trailing whitespace will be removed
    /// from the return value.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String with no leading or trailing
    /// whitespace.
    /// </returns>
    public static string ToTrimmedString(this DbDataReader reader, int index, string defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);
      string stringValue = value as string;

      if (stringValue != null) {
        // Trim removes leading and trailing whitespace, so a fixed-length nchar value loses its
        // padding. A value that is all spaces becomes the empty string, not defaultValue.
        return stringValue.Trim();
      } else if(value == DBNull.Value) {
        // defaultValue is returned as given and is not trimmed.
        return defaultValue;
      }

      // The value is formatted with the current culture first and then trimmed, so the digit and
      // separator rules are the same as in ToString.
      return Convert.ToString(value, CultureInfo.CurrentCulture).Trim();
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String. Leading and trailing
    /// whitespace will be removed from the return value.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String with no leading or trailing
    /// whitespace.
    /// </returns>
    public static string ToTrimmedString(this DbDataReader reader, string name) {
      // Defaults to the empty string.
      return ToTrimmedString(reader, name, string.Empty);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.String, or the specified
    /// default value if the value isn't valid. Leading and trailing whitespace will be removed
    /// from the return value.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.String with no leading or trailing
    /// whitespace.
    /// </returns>
    public static string ToTrimmedString(this DbDataReader reader, string name, string defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToTrimmedString(reader, index, defaultValue);
      }

      return defaultValue;
   }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt16 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt16.
    /// </returns>
    [CLSCompliant(false)]
    public static ushort ToUInt16(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToUInt16(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt16 property, or the default
    /// value if the column value isn't a valid System.UInt16.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt16.
    /// </returns>
    [CLSCompliant(false)]
    public static ushort ToUInt16(this DbDataReader reader, int index, ushort defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed UInt16 returns directly. Signed columns such as smallint go through Convert.
      if (value is UInt16) {
        return (ushort)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToUInt16(defaultValue);
      }
      // Negative values and values above 65535 throw OverflowException. For example, a smallint of
      // -1 throws.
      return Convert.ToUInt16(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt16 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt16.
    /// </returns>
    [CLSCompliant(false)]
    public static ushort ToUInt16(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToUInt16(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt16 property, or the default
    /// value if the column value isn't a valid System.UInt16.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt16.
    /// </returns>
    [CLSCompliant(false)]
    public static ushort ToUInt16(this DbDataReader reader, string name, ushort defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToUInt16(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt32 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt32.
    /// </returns>
    [CLSCompliant(false)]
    public static uint ToUInt32(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToUInt32(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt32 property, or the default
    /// value if the column value isn't a valid System.UInt32.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt32.
    /// </returns>
    [CLSCompliant(false)]
    public static uint ToUInt32(this DbDataReader reader, int index, uint defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed UInt32 returns directly. An int column goes through Convert.
      if (value is UInt32) {
        return (uint)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToUInt32(defaultValue);
      }
      // Negative values throw OverflowException. For example, an int of -5 throws, while an int of
      // 5 gives 5.
      return Convert.ToUInt32(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt32 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt32.
    /// </returns>
    [CLSCompliant(false)]
    public static uint ToUInt32(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToUInt32(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt32 property, or the default
    /// value if the column value isn't a valid System.UInt32.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt32.
    /// </returns>
    [CLSCompliant(false)]
    public static uint ToUInt32(this DbDataReader reader, string name, uint defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToUInt32(reader, index, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt64 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt64.
    /// </returns>
    [CLSCompliant(false)]
    public static ulong ToUInt64(this DbDataReader reader, int index) {
      // Defaults to 0.
      return ToUInt64(reader, index, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt64 property, or the default
    /// value if the column value isn't a valid System.UInt64.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="index">
    /// The index of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt64.
    /// </returns>
    [CLSCompliant(false)]
    public static ulong ToUInt64(this DbDataReader reader, int index, ulong defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      object value = reader.GetValue(index);

      // Only a boxed UInt64 returns directly. A bigint column goes through Convert.
      if (value is UInt64) {
        return (ulong)value;
      } else if(value == DBNull.Value) {
        return defaultValue;
      }

      string stringValue = value as string;

      if (stringValue != null) {
        // A string that does not parse gives defaultValue.
        return stringValue.ToUInt64(defaultValue);
      }
      // Negative values throw OverflowException, so a bigint of -1 cannot be read. Doubles above
      // 18446744073709551615 also throw.
      return Convert.ToUInt64(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt64 property.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt64.
    /// </returns>
    [CLSCompliant(false)]
    public static ulong ToUInt64(this DbDataReader reader, string name) {
      // Defaults to 0.
      return ToUInt64(reader, name, 0);
    }

    /// <summary>
    /// Returns the value of the specified column as a System.UInt64 property, or the default
    /// value if the column value isn't a valid System.UInt64.
    /// </summary>
    /// <param name="reader">
    /// The DbDataReader being extended.
    /// </param>
    /// <param name="name">
    /// The name of the data column to read.
    /// </param>
    /// <param name="defaultValue">
    /// The value to return if the column value isn't valid.
    /// </param>
    /// <returns>
    /// The value of the specified column as a System.UInt64.
    /// </returns>
    [CLSCompliant(false)]
    public static ulong ToUInt64(this DbDataReader reader, string name, ulong defaultValue) {
      if (reader == null) {
        return defaultValue;
      }

      // An unknown name throws from GetOrdinal.
      int index = reader.GetOrdinal(name);

      if (index >= 0) {
        return ToUInt64(reader, index, defaultValue);
      }

      return defaultValue;
    }
  }
}
