using System;
using System.Text.RegularExpressions;

namespace RenteTo.Common
{
    /// <summary>
    /// Extension methods for the String type.
    /// </summary>
    public static class StringExtensions
    {

        /// <summary>
        /// Accepts 32 hex digits grouped 8-4-4-4-12, in either case. Each brace is optional on its
        /// own, so "{...}", "...}" and bare forms all match. Null gives false.
        /// </summary>
        public static bool IsGuid(this string value)
        {
            if (value != null)
            {
                var regex = new Regex("^(\\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\\}{0,1})$");
                return regex.IsMatch(value);
            }
            return false;
        }

        /// <summary>
        /// Converts the String representation of a logical value to its Boolean equivalent.
        /// Returns <value>False</value> if the string is null or cannot be pared to Boolean.
        /// </summary>
        /// <param name="value">String containing a logical value to convert.</param>
        /// <returns>A Boolean value indicating the logical value in value.</returns>
        public static bool ToBoolean(this string value)
        {
            // Text that is not recognised gives false.
            return value.ToBoolean(false);
        }
        /// <summary>
        /// Converts the String representation of a logical value to its Boolean equivalent.
        /// </summary>
        /// <param name="value">String containing a logical value to convert.</param>
        /// <param name="defaultValue">A logical value to return if the string cannot be parsed.</param>
        /// <returns>A Boolean value indicating the logical value in value.</returns>
        public static bool ToBoolean(this string value, bool defaultValue)
        {
            bool temp;
            // Boolean.TryParse accepts "true" and "false" in any case, with surrounding
            // whitespace.
            if (Boolean.TryParse(value, out temp))
            {
                return temp;
            }
            decimal number;
            // Any number that parses counts: nonzero is true and zero is false, so "-1" is true
            // and "0.00" is false. Parsing follows the current culture.
            if (decimal.TryParse(value, out number))
            {
                return (number != 0);
            }
            if (value != null)
            {
                // The list is upper-cased invariantly, so "yes" and "Yes" both match. There is no
                // trimming here, so " yes " falls through to defaultValue.
                switch (value.ToUpperInvariant())
                {
                    case "T":
                    case "Y":
                    case "YES":
                    case "ON":
                    case "CHECKED":
                    case "SSPI":
                        return true;

                    case "F":
                    case "N":
                    case "NO":
                    case "UNCHECKED":
                    case "OFF":
                        return false;

                }
            }
            // Null, empty and unrecognised text all end here.
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its 8-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 8-bit unsigned integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static byte ToByte(this string value)
        {
            return value.ToByte(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 8-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A 8-bit unsigned integer equivalent to the number in value if the conversion succeeds,
        /// or defaultValue if the conversion fails. The conversion fails if the s parameter is a null
        /// reference (Nothing in Visual Basic), or is not in a valid format, or represents a number
        /// less than 0 or greater than 255.
        /// </returns>
        public static byte ToByte(this string value, byte defaultValue)
        {
            byte temp;
            // Parsing follows the current culture and the 0-255 range, so "256" and "-1" both give
            // defaultValue.
            if (Byte.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a character to its character equivalent.
        /// </summary>
        /// <param name="value">A string containing a character to convert.</param>
        /// <returns>A character equivalent to the character contained in value.</returns>
        public static char ToChar(this string value)
        {
            return value.ToChar('\0');
        }
        /// <summary>
        /// Converts the specified string representation of a character to its 
        /// character equivalent or defaultValue if the conversion fails.
        /// </summary>
        /// <param name="value">A string containing a character to convert.</param>
        /// <param name="defaultValue">The character to return if value is a null reference or cannot parse to a character.</param>
        /// <returns>
        /// A character equivalent to the character contained in value if conversion succeeds,
        /// or defaultValue if the conversion fails.
        /// </returns>
        public static char ToChar(this string value, char defaultValue)
        {
            char temp;
            // Char.TryParse succeeds only on a string of exactly one character, so "" and "ab"
            // give defaultValue.
            if (Char.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a date and time to its DateTime equivalent.
        /// </summary>
        /// <param name="value">A string containing a date and time to convert.</param>
        /// <returns>A DateTime equivalent to value, or <see cref="DateTime.MinValue"/> if the conversion fails.</returns>
        public static DateTime ToDateTime(this string value)
        {
            return value.ToDateTime(DateTime.MinValue);
        }
        /// <summary>
        /// Converts the specified string representation of a date and time to its DateTime equivalent.
        /// </summary>
        /// <param name="value">A string containing a date and time to convert.</param>
        /// <param name="defaultValue">The value to return if the conversion fails.</param>
        /// <returns>A DateTime equivalent to value, or defaultValue if the conversion fails.</returns>
        public static DateTime ToDateTime(this string value, DateTime defaultValue)
        {
            DateTime temp;
            // Parsing follows the current culture, so the same text can give different values, or
            // fail, under different cultures.
            if (DateTime.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its decimal equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A decimal number equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static decimal ToDecimal(this string value)
        {
            return value.ToDecimal(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its decimal equivalent or 
        /// defaultValue if the conversion fails.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A decimal number equivalent to the number contained in value if the conversion succeeds,
        /// or defaultValue if the conversion fails.
        /// </returns>
        public static decimal ToDecimal(this string value, decimal defaultValue)
        {
            decimal temp;
            if (decimal.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }
        /// <summary>
        /// Converts the specified string representation of a number to its double equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A double number equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static double ToDouble(this string value)
        {
            // The float literal 0.0f widens to a double zero.
            return value.ToDouble(0.0f);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its double equivalent or 
        /// defaultValue if the conversion fails.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A double number equivalent to the number contained in value if the conversion succeeds,
        /// or defaultValue if the conversion fails.
        /// </returns>
        public static double ToDouble(this string value, double defaultValue)
        {
            double temp;
            // Parsing follows the current culture, so the decimal separator expected depends on
            // it.
            if (double.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a guid to its Guid equivalent.
        /// </summary>
        /// <param name="value">A string containing a guid to convert.</param>
        /// <returns>A Guid equivalent to the Guid contained in value.</returns>
        public static Guid ToGuid(this string value)
        {
            return value.ToGuid(Guid.Empty);
        }
        /// <summary>
        /// Converts the specified string representation of a guid to its Guid equivalent.
        /// </summary>
        /// <param name="value">A string containing a guid to convert.</param>
        /// <param name="defaultValue">The Guid to return if value is a null reference or cannot parse to a guid.</param>
        /// <returns>
        /// A Guid equivalent to the guid contained in value if conversion succeeds,
        /// or defaultValue if the conversion fails.
        /// </returns>
        public static Guid ToGuid(this string value, Guid defaultValue)
        {
            // new Guid(null) throws ArgumentNullException, not FormatException, so null is handled
            // before the try.
            if (value == null)
            {
                return defaultValue;
            }
            try
            {
                // The constructor accepts several layouts, such as with or without hyphens or
                // braces. It accepts more than IsGuid does.
                return new Guid(value);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts the specified string representation of a number to its 16-bit signed integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 16-bit signed integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static short ToInt16(this string value)
        {
            return value.ToInt16(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 16-bit signed integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A 16-bit signed integer equivalent to the number in value if the conversion succeeds, 
        /// or defaultValue if the conversion fails. The conversion fails if the s parameter is a null 
        /// reference (Nothing in Visual Basic), or is not in a valid format, or represents a number 
        /// less than <see cref="Int16.MinValue"/> or greater than <see cref="Int16.MaxValue"/>.
        /// </returns>
        public static short ToInt16(this string value, short defaultValue)
        {
            short temp;
            // Text outside -32768 to 32767 fails to parse and gives defaultValue rather than
            // wrapping.
            if (Int16.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its 32-bit signed integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 32-bit signed integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static int ToInt32(this string value)
        {
            return value.ToInt32(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 32-bit signed integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A 32-bit signed integer equivalent to the number in value if the conversion succeeds, 
        /// or defaultValue if the conversion fails. The conversion fails if the s parameter is a null 
        /// reference (Nothing in Visual Basic), or is not in a valid format, or represents a number 
        /// less than <see cref="Int32.MinValue"/> or greater than <see cref="Int32.MaxValue"/>.
        /// </returns>
        public static int ToInt32(this string value, int defaultValue)
        {
            int temp;
            if (Int32.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its 64-bit signed integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 64-bit signed integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static long ToInt64(this string value)
        {
            return value.ToInt64(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 64-bit signed integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A 64-bit signed integer equivalent to the number in value if the conversion succeeds, 
        /// or defaultValue if the conversion fails. The conversion fails if the s parameter is a null 
        /// reference (Nothing in Visual Basic), or is not in a valid format, or represents a number 
        /// less than <see cref="Int64.MinValue"/> or greater than <see cref="Int64.MaxValue"/>.
        /// </returns>
        public static long ToInt64(this string value, long defaultValue)
        {
            long temp;
            if (Int64.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its signed byte equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A signed byte equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        [CLSCompliant(false)]
        public static sbyte ToSByte(this string value)
        {
            // The literal 0 converts to sbyte implicitly because it is a constant within range.
            return value.ToSByte(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its signed byte equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A signed byte equivalent to the number in value if the conversion succeeds,
        /// or defaultValue if the conversion fails. The conversion fails if the s parameter 
        /// is a null reference (Nothing in Visual Basic), or is not in a valid format, or 
        /// represents a number less than <see cref="SByte.MinValue"/> or greater than <see cref="SByte.MaxValue"/>.
        /// </returns>
        [CLSCompliant(false)]
        public static sbyte ToSByte(this string value, sbyte defaultValue)
        {
            sbyte temp;
            if (SByte.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its single-precision floating-point number equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A single-precision floating-point number equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        public static Single ToSingle(this string value)
        {
            return value.ToSingle(0.0f);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its single-precision floating-point number equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>
        /// A single-precision floating-point number equivalent to the number contained in value, 
        /// or defaultValue if the conversion fails.
        /// </returns>
        public static Single ToSingle(this string value, Single defaultValue)
        {
            Single temp;
            if (Single.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the string representation of the specified value, or defaultValue if value is null.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToString(this object value, string defaultValue)
        {
            // An instance method always wins over an extension. On types with their own
            // ToString(string), such as the numeric types, value.ToString("x") calls that method,
            // and this one is reached only when the static type lacks such an overload, e.g.
            // object.
            return (value == null ? defaultValue : value.ToString());
        }

        /// <summary>
        /// Converts the specified string representation to a trimmed version of itself.
        /// </summary>
        /// <param name="value">A string containing whitespace to trim.</param>
        /// <returns>An empty string if null, or a version of value with whitespace trimmed from the start and end of the string.</returns>
        public static string ToTrimmedString(this string value)
        {
            return ToTrimmedString(value, string.Empty);
        }
        /// <summary>
        /// Converts the specified string representation to a trimmed version of itself.
        /// </summary>
        /// <param name="value">A string containing whitespace to trim.</param>
        /// <returns>A default string if value is null or a version of value with whitespace trimmed from the start and end of the string.</returns>
        public static string ToTrimmedString(this string value, string defaultValue)
        {
            // Only null is replaced by defaultValue. An all-whitespace string trims to empty and
            // is returned as empty.
            return (value == null ? defaultValue : value.Trim());
        }

        /// <summary>
        /// Converts the specified string representation of a number to its 16-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 16-bit unsigned integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        [CLSCompliant(false)]
        public static ushort ToUInt16(this string value)
        {
            return value.ToUInt16(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 16-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>A 16-bit unsigned integer equivalent to the number in value, or defaultValue if the conversion fails.</returns>
#pragma warning disable 3001
        [CLSCompliant(false)]
        public static ushort ToUInt16(this string value, ushort defaultValue)
        {
            ushort temp;
            // Unsigned parsing rejects a minus sign, so "-1" gives defaultValue.
            if (UInt16.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }
#pragma warning restore 3001

        /// <summary>
        /// Converts the specified string representation of a number to its 32-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 32-bit unsigned integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        [CLSCompliant(false)]
        public static uint ToUInt32(this string value)
        {
            return value.ToUInt32(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 32-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>A 32-bit unsigned integer equivalent to the number in value, or defaultValue if the conversion fails.</returns>
        [CLSCompliant(false)]
        public static uint ToUInt32(this string value, uint defaultValue)
        {
            uint temp;
            if (UInt32.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the specified string representation of a number to its 64-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 64-bit unsigned integer equivalent to the number contained in value, or 0 if the conversion fails.</returns>
        [CLSCompliant(false)]
        public static ulong ToUInt64(this string value)
        {
            return value.ToUInt64(0);
        }
        /// <summary>
        /// Converts the specified string representation of a number to its 64-bit unsigned integer equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <param name="defaultValue">The number to return if value is a null reference or cannot parse to a number.</param>
        /// <returns>A 64-bit unsigned integer equivalent to the number in value, or defaultValue if the conversion fails.</returns>
        [CLSCompliant(false)]
        public static ulong ToUInt64(this string value, ulong defaultValue)
        {
            ulong temp;
            if (UInt64.TryParse(value, out temp))
            {
                return temp;
            }
            return defaultValue;
        }
    }
}
