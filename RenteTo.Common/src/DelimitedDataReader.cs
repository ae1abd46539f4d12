using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace RenteTo.Common
{
    /// <summary>
    /// Implements a DbDataReader for exposing delimited text as an IDataReader.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="Object extends DbDataReader.")]
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification="Object favors looping construct over enumeration.")]
    public class DelimitedDataReader : DbDataReader
    {
        /// <summary>
        /// Column names, filled from the first line on the first Read and kept for the life of the
        /// reader. FieldCount, GetName and GetOrdinal read this list, and it only grows.
        /// </summary>
        private readonly List<string> header;
        /// <summary>
        /// Fields of the current row only. Read clears it on every call. After a Read that returns
        /// true it holds exactly header.Count entries, so any ordinal below FieldCount is valid.
        /// </summary>
        private readonly List<string> rowdata;
        /// <summary>
        /// A null here is the closed state that IsClosed reports. Only Close sets it to null.
        /// </summary>
        private DelimitedTextReader reader;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelimitedDataReader"/> class.
        /// </summary>
        /// <param name="path">A complete file path describing a delimited file.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object implements IDisposable.")]
        public DelimitedDataReader(string path)
            : this(new StreamReader(path))
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DelimitedDataReader"/> class.
        /// </summary>
        /// <param name="stream">A stream reader wrapping a delimited text file.</param>
        public DelimitedDataReader(StreamReader stream)
        {
            header = new List<string>();
            rowdata = new List<string>();
            // Delimiter and QuotedIdentifier forward to this reader. Set them before the first
            // Read, because that call parses the header line with whatever settings are in place.
            reader = new DelimitedTextReader(stream);
        }

        /// <summary>
        /// Gets or sets a character used to separate fields.
        /// </summary>
        public char Delimiter
        {
            // Valid only before Close, since Close clears the reader this forwards to.
            get { return reader.Delimiter; }
            set { reader.Delimiter = value; }
        }
        /// <summary>
        /// Gets a value indicating the depth of nesting for the current row.
        /// Always zero.
        /// </summary>
        public override int Depth
        {
            get { return 0; }
        }
        /// <summary>
        /// Gets the number of columns in the current row.
        /// </summary>
        public override int FieldCount
        {
            // Zero until the first Read has consumed the header line. The count comes from the
            // header, not the current row; Read pads or widens so the two agree.
            get { return header.Count; }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="DelimitedDataReader"/> has any rows.
        /// </summary>
        public override bool HasRows
        {
            // Reports whether unread text remains in the stream, not whether a data row follows
            // the header.
            get { return !reader.EndOfStream; }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="DelimitedDataReader"/> is closed.
        /// </summary>
        public override bool IsClosed
        {
            // Close is the only thing that nulls the reader, so this is true from then on.
            get { return (reader == null); }
        }
        /// <summary>
        /// Gets or sets a character used to indicate a quoted identifier.
        /// </summary>
        public char QuotedIdentifier
        {
            get { return reader.QuotedIdentifier; }
            set { reader.QuotedIdentifier = value; }
        }
        /// <summary>
        /// Gets the number of rows changed, inserted, or deleted by execution of the SQL statement.
        /// Always zero.
        /// </summary>
        public override int RecordsAffected
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the value of the specified column.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }
        /// <summary>
        /// Gets the value of the specified column.
        /// </summary>
        /// <param name="name">The column to find.</param>
        public override object this[string name]
        {
            // Lookup is case-insensitive. An unknown name gives ordinal -1, which the list indexer
            // rejects with ArgumentOutOfRangeException.
            get { return GetValue(GetOrdinal(name)); }
        }

        /// <summary>
        /// Closes the reader and releases the underlying text reader.
        /// </summary>
        public override void Close()
        {
            // The null check makes repeated Close calls do nothing after the first.
            if (reader != null)
            {
                reader.Dispose();
                // Clearing the field is what IsClosed tests.
                reader = null;
            }
        }

        /// <summary>
        /// Gets the value of the specified column as a Boolean.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override bool GetBoolean(int ordinal)
        {
            // The typed getters parse the stored text on every call. Text that does not parse
            // gives that type's default instead of throwing, e.g. "abc" read with GetInt32 returns
            // 0.
            return rowdata[ordinal].ToBoolean();
        }
        /// <summary>
        /// Gets the value of the specified column as a byte.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override byte GetByte(int ordinal)
        {
            return rowdata[ordinal].ToByte();
        }
        /// <summary>
        /// Reads a stream of bytes from the specified column, starting at location
        /// indicated by dataOffset, into the buffer, starting at the location indicated
        /// by bufferOffset.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <param name="dataOffset">The index within the row from which to begin the read operation.</param>
        /// <param name="buffer">The buffer into which to read the stream of bytes.</param>
        /// <param name="bufferOffset">The index within buffer where the write operation is to start.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <returns>The actual number of bytes read.</returns>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            // Encodes characters dataOffset through dataOffset+length-1 of the field, one byte per
            // character. For the field "hello" with dataOffset 1 and length 3, "ell" is written
            // and 3 is returned.
            return Encoding.ASCII.GetBytes(rowdata[ordinal], (int)dataOffset, length, buffer, bufferOffset);
        }
        /// <summary>
        /// Gets the value of the specified column as a single character.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override char GetChar(int ordinal)
        {
            return rowdata[ordinal].ToChar();
        }
        /// <summary>
        /// Reads a stream of characters from the specified column, starting at location
        /// indicated by dataOffset, into the buffer, starting at the location indicated
        /// by bufferOffset.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <param name="dataOffset">The index within the row from which to begin the read operation.</param>
        /// <param name="buffer">The buffer into which to read the stream of bytes.</param>
        /// <param name="bufferOffset">The index within buffer where the write operation is to start.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <returns>The actual number of bytes read.</returns>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            // Copies exactly length characters and reports that count. A range past the end of the
            // field throws ArgumentOutOfRangeException from CopyTo rather than returning a shorter
            // count.
            rowdata[ordinal].CopyTo((int)dataOffset, buffer, bufferOffset, length);
            return length;
        }
        /// <summary>
        /// Gets the data type of the specified column.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The data type of the specified column.</returns>
        public override string GetDataTypeName(int ordinal)
        {
            // Every field is held as raw text, so every column reports the same type name, in step
            // with GetFieldType.
            return "String";
        }
        /// <summary>
        /// Gets the value of the specified column as a <see cref="DateTime"/> object.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override DateTime GetDateTime(int ordinal)
        {
            return rowdata[ordinal].ToDateTime();
        }
        /// <summary>
        /// Gets the value of the specified column as a <see cref="Decimal"/> object.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override decimal GetDecimal(int ordinal)
        {
            return rowdata[ordinal].ToDecimal();
        }
        /// <summary>
        /// Gets the value of the specified column as a double-precision floating
        /// point number.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override double GetDouble(int ordinal)
        {
            return rowdata[ordinal].ToDouble();
        }
        /// <summary>
        /// Enumeration of rows is not supported by this reader.
        /// </summary>
        /// <returns>Never returns.</returns>
        public override IEnumerator GetEnumerator()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Gets the <see cref="Type"/> that is the data type of the object.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The <see cref="Type"/> that is the data type of the object.</returns>
        public override Type GetFieldType(int ordinal)
        {
            // Kept in step with GetDataTypeName. Typed getters convert on demand instead.
            return typeof(string);
        }
        /// <summary>
        /// Gets the value of the specified column as a single-precision floating
        /// point number.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override float GetFloat(int ordinal)
        {
            return rowdata[ordinal].ToSingle();
        }
        /// <summary>
        /// Gets the value of the specified column as a globally-unique identifier (GUID).
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override Guid GetGuid(int ordinal)
        {
            return rowdata[ordinal].ToGuid();
        }
        /// <summary>
        /// Gets the value of the specified column as a 16-bit signed integer.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specific column.</returns>
        public override short GetInt16(int ordinal)
        {
            return rowdata[ordinal].ToInt16();
        }
        /// <summary>
        /// Gets the value of the specified column as a 32-bit signed integer.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specific column.</returns>
        public override int GetInt32(int ordinal)
        {
            return rowdata[ordinal].ToInt32();
        }
        /// <summary>
        /// Gets the value of the specified column as a 64-bit signed integer.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specific column.</returns>
        public override long GetInt64(int ordinal)
        {
            return rowdata[ordinal].ToInt64();
        }
        /// <summary>
        /// Gets the name of the specified column.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The name of the specified column.</returns>
        public override string GetName(int ordinal)
        {
            return header[ordinal];
        }
        /// <summary>
        /// Gets the column ordinal given the name of the column.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <returns>The zero-based column ordinal.</returns>
        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < header.Count; i++)
            {
                // The comparison is culture-aware and ignores case, but AddColumn removes
                // duplicates with an exact match. Headers "Id" and "ID" can both exist, and this
                // returns the earlier one.
                if (string.Compare(header[i], name, StringComparison.CurrentCultureIgnoreCase)==0)
                {
                    return i;
                }
            }
            // Callers indexing with this result must handle -1 themselves.
            return -1;
        }
        /// <summary>
        /// Column metadata is not supported by this reader.
        /// </summary>
        /// <returns>Never returns.</returns>
        public override DataTable GetSchemaTable()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Gets the value of the specified column as a <see cref="String"/>.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column.</returns>
        public override string GetString(int ordinal)
        {
            return rowdata[ordinal];
        }
        /// <summary>
        /// Gets the value of the specified column in its native format.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>The value of the specified column in its native format.</returns>
        public override object GetValue(int ordinal)
        {
            return rowdata[ordinal];
        }
        /// <summary>
        /// Gets all the attribute columns in the current row.
        /// </summary>
        /// <param name="values">An Array into which to copy the attribute columns.</param>
        /// <returns>The number of instances of <see cref="Object"/> in the array.</returns>
        public override int GetValues(object[] values)
        {
            // Copies as many fields as fit. A shorter array truncates the row, and a longer one
            // keeps its remaining slots untouched.
            string[] strings = rowdata.ToArray();
            int count = Math.Min(strings.Length, values.Length);
            Array.Copy(strings, values, count);
            return count;
        }
        /// <summary>
        /// Gets a value indicating whether the column contains non-existent or missing values.
        /// </summary>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        /// <returns>true if the specified column value is null or empty; otherwise false.</returns>
        public override bool IsDBNull(int ordinal)
        {
            // Empty text counts as null. This covers the padding Read adds for missing trailing
            // fields; a field of spaces is not null.
            return string.IsNullOrEmpty(rowdata[ordinal]);
        }
        /// <summary>
        /// Advances the reader to the next result in a batch of SQL statements. Always returns false.
        /// </summary>
        /// <returns>False.</returns>
        public override bool NextResult()
        {
            return false;
        }
        /// <summary>
        /// Advances the reader to the next record in a result set.
        /// </summary>
        /// <returns><value>False</value> if there are no more rows; otherwise <value>true</value>.</returns>
        public override bool Read()
        {
            // Cleared before the end check so that after a false return no stale row is visible.
            rowdata.Clear();
            if (reader.EndOfStream)
            {
                return false;
            }
            // The first line is always taken as the header, and only on the first Read. Later
            // calls skip this block because header is no longer empty.
            if (header.Count == 0)
            {
                do
                {
                    // Each name is trimmed. Blank names get a generated name, and duplicates get a
                    // numeric suffix.
                    AddColumn(reader.ReadField());
                }
                while (!reader.EndOfLine);
                // A file with only a header line yields no rows. The header is still filled, so
                // FieldCount and GetName work afterwards.
                if (reader.EndOfStream)
                {
                    return false;
                }
            }
            // The do/while always reads at least one field, so an empty line becomes a one-field
            // row.
            do
            {
                rowdata.Add(reader.ReadField());
            }
            while (!reader.EndOfLine);
            // A row wider than the header adds generated columns, so every ordinal maps to a name.
            // The wider header then applies to all later rows too.
            if (rowdata.Count > header.Count)
            {
                for (int i = header.Count; i < rowdata.Count; i++)
                {
                    AddColumn(null);
                }
            }
            // A shorter row is padded with empty strings, which IsDBNull reports as null.
            if (header.Count > rowdata.Count)
            {
                for (int i = rowdata.Count; i < header.Count; i++)
                {
                    rowdata.Add(string.Empty);
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a unique, non-blank column name. Null or blank input becomes "Column" plus the
        /// 1-based position. Repeats are suffixed from 2 up, so "Name","Name","Name" gives Name,
        /// Name_2, Name_3.
        /// </summary>
        private void AddColumn(string name)
        {
            if (name != null)
            {
                name = name.Trim();
                if (name.Length > 0)
                {
                    int index = 1;
                    string newname = name;
                    while (header.Contains(newname))
                    {
                        // The pre-increment makes the first suffix _2. The loop keeps going
                        // because Name_2 may already be a header of its own.
                        newname = name + "_" + (++index);
                    }
                    header.Add(newname);
                    return;
                }
            }
            // The generated name goes back through the duplicate check. If "Column3" is already a
            // header, the third blank column becomes "Column3_2".
            AddColumn("Column" + (header.Count + 1));
        }
    }
}
