using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenteTo.Common
{
    /// <summary>
    /// Represents a dictionary containing writable values stored in lists that are accessed by keys.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of the values stored in the dictionary.</typeparam>
    [Serializable]
    public class ValueListDictionary<TKey, TValue> : Dictionary<TKey, IList<TValue>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueListDictionary{TKey, TValue}"/> class.
        /// </summary>
        public ValueListDictionary()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueListDictionary{TKey, TValue}"/> class.
        /// </summary>
        /// <param name="comparer">The <see cref="IEqualityComparer{TKey}"/> implementation to use 
        /// when comparing keys, or null to use the default <see cref="EqualityComparer{TKey}"/> for the type of the key.</param>
        public ValueListDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueListDictionary{TKey, TValue}"/> class that is empty, has the specified initial capacity,
        /// and uses the default equality comparer for the key type.
        /// </summary>
        /// <param name="capacity">The initial number of elements that the <see cref="ValueListDictionary{TKey, TValue}"/> can contain.</param>
        public ValueListDictionary(int capacity)
            : base(capacity)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueListDictionary{TKey, TValue}"/> class that is empty,
        /// has the specified initial capacity, and uses the specified <see cref="IEqualityComparer{TKey}"/>.
        /// </summary>
        /// <param name="capacity">The initial number of elements that the <see cref="ValueListDictionary{TKey, TValue}"/> can contain.</param>
        /// <param name="comparer">The <see cref="IEqualityComparer{TKey}"/> implementation to use when comparing keys, or null to
        /// use the default <see cref="EqualityComparer{TKey}"/> for the type of the key.</param>
        public ValueListDictionary(int capacity, IEqualityComparer<TKey> comparer)
            : base(capacity, comparer)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueListDictionary{TKey, TValue}"/> class.
        /// </summary>
        /// <param name="info">A <see cref="SerializationInfo"/> object containing the information required to serialize the <see cref="ValueListDictionary{TKey, TValue}"/>.</param>
        /// <param name="context">A <see cref="StreamingContext"/> structure containing the source and destination of the serialized stream associated with the <see cref="ValueListDictionary{TKey, TValue}"/>.</param>
        protected ValueListDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Adds the specified value to the list stored under the specified key,
        /// creating the list if the key is not yet present.
        /// </summary>
        /// <param name="key">The key of the value to add.</param>
        /// <param name="value">The value of the key to add. The value can be null for reference types.</param>
        /// <exception cref="ArgumentNullException">key is null.</exception>
        public void Add(TKey key, TValue value)
        {
            IList<TValue> list;
            // Dictionary lookup throws ArgumentNullException for a null key, as the method
            // documents.
            if (!TryGetValue(key, out list))
            {
                // Capacity 1 fits the common case of one value per key. The list grows as more
                // values arrive.
                list = new List<TValue>(1);
                // The argument is an IList<TValue>, so this binds to the inherited Dictionary.Add
                // and does not recurse into this method.
                Add(key, list);
            }
            // Values are appended in call order, and duplicates are kept. A list placed through
            // the indexer is used as stored, so a fixed-size one such as an array throws
            // NotSupportedException here.
            list.Add(value);
        }
    }
}
