using System;
using System.IO;
using System.Text;

namespace RenteTo.Common
{
    /// <summary>
    /// Reads delimited text one field at a time.
    /// </summary>
    public sealed class DelimitedTextReader : IDisposable
    {
        private TextReader reader;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelimitedTextReader"/> class.
        /// </summary>
        /// <param name="value">A delimited string.</param>
        public DelimitedTextReader(string value)
            : this(new StringReader(value))
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DelimitedTextReader"/> class.
        /// </summary>
        /// <param name="stream">A stream reader wrapping delimited text.</param>
        public DelimitedTextReader(StreamReader stream)
            : this((TextReader)stream)
        {
        }
        private DelimitedTextReader(TextReader reader)
        {
            this.reader = reader;
            Delimiter = ',';
            QuotedIdentifier = '"';
        }

        /// <summary>
        /// Gets or sets a character used to separate fields.
        /// </summary>
        public char Delimiter { get; set; }
        /// <summary>
        /// Gets a value indicating whether the field just read ended its line.
        /// </summary>
        public bool EndOfLine { get; private set; }
        /// <summary>
        /// Gets a value indicating whether all the text has been read.
        /// </summary>
        public bool EndOfStream
        {
            get { return reader.Peek() < 0; }
        }
        /// <summary>
        /// Gets or sets a character used to indicate a quoted identifier. Inside quotes a doubled
        /// quote is one quote, and delimiters and line breaks are text.
        /// </summary>
        public char QuotedIdentifier { get; set; }

        /// <summary>
        /// Releases the underlying text reader.
        /// </summary>
        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }

        /// <summary>
        /// Reads the next field.
        /// </summary>
        /// <returns>The text of the field, without its quotes.</returns>
        public string ReadField()
        {
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            int c;
            EndOfLine = false;
            while ((c = reader.Read()) >= 0)
            {
                if (quoted)
                {
                    if (c != QuotedIdentifier)
                    {
                        field.Append((char)c);
                    }
                    else if (reader.Peek() == QuotedIdentifier)
                    {
                        field.Append((char)reader.Read());
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == QuotedIdentifier)
                {
                    quoted = true;
                }
                else if (c == Delimiter)
                {
                    return field.ToString();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }
                    break;
                }
                else
                {
                    field.Append((char)c);
                }
            }
            EndOfLine = true;
            return field.ToString();
        }
    }
}
