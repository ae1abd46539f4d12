using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace RenteTo.Common
{
    /// <summary>
    /// Implements a collection of strings as a collection of delimited strings.
    /// </summary>
    /// <remarks>
    /// Extends StringCollection to provide strongly typed enumerator and
    /// methods for parsing and constructing delimited strings.
    /// </remarks>
    public class DelimitedStringCollection : StringCollection, IList<string>
    {
        /// <summary>
        /// Initializes a new instance of the DelimitedStringCollection class.
        /// </summary>
        public DelimitedStringCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DelimitedStringCollection class.
        /// </summary>
        /// <param name="value">Comma-separated value.</param>
        public DelimitedStringCollection(string value)
        {
            // Parse clears first, and null input leaves the collection empty.
            Parse(value);
        }

        /// <summary>
        /// Adds a string to the end of the collection.
        /// </summary>
        /// <param name="item">The string to add to the collection.</param>
        public new void Add(string item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Determines whether an element is in the StringCollection instance.
        /// </summary>
        /// <param name="item">The item to locate in the StringCollection instance. The value can be null.</param>
        /// <returns><value>true</value> if an element is found in the StringCollection instance; otherwise, <value>false</value>.</returns>
        public bool Contains(string item)
        {
            // Trims both sides and ignores case under the current culture, so " abc " matches
            // "ABC". A null item never matches. This differs from IndexOf and Remove, which use
            // the base exact match.
            if (item != null)
            {
                item = item.Trim();
                foreach (string s in this)
                {
                    if (string.Compare(s.Trim(), item, StringComparison.CurrentCultureIgnoreCase) == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the <see cref="DelimitedStringCollection"/>.
        /// </summary>
        /// <returns>A <see cref="DelimitedStringCollection.Enumerator"/> for the <see cref="DelimitedStringCollection"/>.</returns>
        public new IEnumerator<string> GetEnumerator()
        {
            // Wrapping the base StringEnumerator lets foreach yield string directly.
            return new Enumerator(base.GetEnumerator());
        }

        /// <summary>
        /// Create elements in this collection from a delimited string.
        /// </summary>
        /// <param name="value">
        /// A delimited string containing the values to add to the collection.
        /// </param>
        public void Parse(string value)
        {
            // Parse replaces the contents rather than appending.
            Clear();
            if (value != null)
            {
                using (DelimitedTextReader reader = new DelimitedTextReader(value))
                {
                    // Every field the reader returns is added, empty ones included, so "a,,b"
                    // gives three items.
                    while (!reader.EndOfStream)
                    {
                        Add(reader.ReadField());
                    }
                }
            }
        }

        /// <summary>
        /// Remove a member from the StringCollection.
        /// </summary>
        /// <param name="item">The value to remove from the StringCollection. The value can be <value>null</value>.</param>
        /// <returns><value>True</value> if the item was removed, otherwise <value>false</value>.</returns>
        public bool Remove(string item)
        {
            // Uses the base exact-match IndexOf. An item for which Contains is true can still fail
            // to be removed when it differs in case or surrounding spaces.
            int index = IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent comma-delimited string representation.
        /// </summary>
        /// <returns>A comma-delimited string.</returns>
        public override string ToString()
        {
            // Comma and double quote match the format the string constructor documents.
            return ToString(',','\"');
        }
        /// <summary>
        /// Converts the value of this instance to its equivalent delimited string representation.
        /// </summary>
        /// <returns>A delimited string.</returns>
        public string ToString(char delimiter, char quotedIdentifier)
        {
            StringBuilder builder = new StringBuilder();
            string quote = quotedIdentifier.ToString(CultureInfo.InvariantCulture);
            string quote2 = quote + quote;
            foreach(string item in this)
            {
                // A delimiter is added only once the builder already holds text.
                if (builder.Length > 0)
                {
                    builder.Append(delimiter);
                }
                // Items are quoted only when they contain the delimiter or the quote character,
                // with inner quotes doubled. a"b,c is written as "a""b,c".
                if (item.IndexOf(delimiter) >= 0 || item.IndexOf(quotedIdentifier) >= 0)
                {
                    builder.Append(quotedIdentifier);
                    builder.Append(item.Replace(quote, quote2));
                    builder.Append(quotedIdentifier);
                    continue;
                }
                builder.Append(item);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The IList&lt;string&gt; and ICollection&lt;string&gt; members below forward to the
        /// StringCollection members of the same name.
        /// </summary>
        int IList<string>.IndexOf(string item)
        {
            return IndexOf(item);
        }
        void IList<string>.Insert(int index, string item)
        {
            Insert(index, item);
        }
        string IList<string>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = value; }
        }

        void System.Collections.Generic.ICollection<string>.CopyTo(string[] array, int index)
        {
            CopyTo(array, index);
        }
        bool System.Collections.Generic.ICollection<string>.IsReadOnly
        {
            // The collection is always writable through the generic interface.
            get { return false; }
        }

        /// <summary>
        /// Implements a strongly typed enumerator for <see cref="DelimitedStringCollection"/>.
        /// </summary>
        public sealed class Enumerator : IEnumerator<string>
        {
            /// <summary>
            /// The underlying string enumerator.
            /// </summary>
            private readonly StringEnumerator enumerator;

            /// <summary>
            /// Initializes a new instance of the <see cref="DelimitedStringCollection.Enumerator"/> class.
            /// </summary>
            /// <param name="enumerator">The string enumerator to wrap.</param>
            public Enumerator(StringEnumerator enumerator)
            {
                this.enumerator = enumerator;
            }

            /// <summary>
            /// Gets the current element of the delimited string collection.
            /// </summary>
            /// <value>Element at the current position of the enumerator.</value>
            public string Current
            {
                get { return enumerator.Current; }
            }
            object System.Collections.IEnumerator.Current
            {
                get { return enumerator.Current; }
            }

            /// <summary>
            /// Nothing to release, because the wrapped StringEnumerator holds no disposable
            /// resource.
            /// </summary>
            public void Dispose()
            {
            }
            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>True if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                enumerator.Reset();
            }
        }
    }

    public static class StringCollectionExtensions
    {
        /// <summary>
        /// A null collection gives an empty array instead of throwing.
        /// </summary>
        public static string[] ToArray(this StringCollection collection)
        {
            if (collection == null)
            {
                return new string[] { };
            }
            var array = new string[collection.Count];
            for (int i = 0; i < collection.Count; i++)
            {
                array[i] = collection[i];
            }
            return array;
        }
    }
}
