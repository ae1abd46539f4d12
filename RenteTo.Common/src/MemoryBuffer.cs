using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace RenteTo.Common
{
    /// <summary>
    ///		Represents the raw memory byte stream buffer object with read and write operations and
    ///		resizing and memory management capabilities.
    /// </summary>
    public class MemoryBuffer
    {
        #region Constructors and Destructors

        /// <summary>
        ///		Constructs a new memory stream buffer object instance with the specified parameters.
        /// </summary>
        /// <remarks>
        ///		The origin of the memory stream buffer is the first element in the array.
        /// </remarks>
        public MemoryBuffer() : this(new byte[MemoryBuffer.DefaultCapacity], 0, MemoryBuffer.DefaultCapacity, Encoding.ASCII)
        { }

        /// <summary>
        ///		Constructs a new memory stream buffer object instance with the specified parameters.
        /// </summary>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written
        ///		from the new memory stream buffer.
        /// </param>
        /// <remarks>
        ///		The origin of the memory stream buffer is the first element in the array.
        /// </remarks>
        public MemoryBuffer(Encoding encoding) : this(new byte[MemoryBuffer.DefaultCapacity], 0, MemoryBuffer.DefaultCapacity, encoding)
        { }

        /// <summary>
        ///		Constructs a new memory stream buffer object instance with with the specified parameters.
        /// </summary>
        /// <param name="capacity">
        ///		The capacity of the memory stream buffer in bytes.
        /// </param>
        /// <remarks>
        ///		The origin of the memory stream buffer is the first element in the array.
        /// </remarks>
        public MemoryBuffer(Int32 capacity) : this(new byte[capacity], 0, capacity, Encoding.ASCII)
        { }

        /// <summary>
        ///		Constructs a new memory stream buffer object instance with the specified parameters.
        /// </summary>
        /// <param name="capacity">
        ///		The capacity of the memory stream buffer in bytes.
        /// </param>
        /// <remarks>
        ///		The origin of the memory stream buffer is the first element in the array.
        /// </remarks>
        public MemoryBuffer(Int32 capacity, Encoding encoding) : this(new byte[capacity], 0, capacity, encoding)
        { }

        /// <summary>
        ///		Construct a new memory stream buffer object instance from the specified buffer,
        ///		region and encoding.
        /// </summary>
        /// <param name="buffer">
        ///		The buffer to associate to a new memory stream buffer object instance.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset within the supplied buffer that specifies where the
        ///		region for the new memory stream buffer instance should begin.
        /// </param>
        /// <param name="count">
        ///		The non-negative number of bytes that specify the size of the region of the
        ///		new memory stream buffer object instance in the supplied buffer.
        /// </param>
        public MemoryBuffer(Byte[] buffer, Int32 index, Int32 count) : this(buffer, index, count, Encoding.ASCII)
        {
        }

        /// <summary>
        ///		Construct a new memory stream buffer object instance from the specified buffer,
        ///		region and encoding.
        /// </summary>
        /// <param name="buffer">
        ///		The buffer to associate to a new memory stream buffer object instance.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset within the supplied buffer that specifies where the
        ///		region for the new memory stream buffer instance should begin.
        /// </param>
        /// <param name="count">
        ///		The non-negative number of bytes that specify the size of the region of the
        ///		new memory stream buffer object instance in the supplied buffer.
        /// </param>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written
        ///		from the the new memory stream buffer.
        /// </param>
        public MemoryBuffer(Byte[] buffer, Int32 index, Int32 count, Encoding encoding)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding", "Encoding cannot be null.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            // Ensure the buffer region is valid.
            if (index > buffer.Length - count)
            {
                throw new ArgumentException("Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");
            }

            // Associate the buffer with the memory buffer.
            this.buffer = buffer;

            // Setup the encoding object.
            this.encoding = encoding;
            // An encoder and a decoder are created alongside the encoding so that character reads
            // and writes can report how many bytes they consumed or produced.
            this.encoder = encoding.GetEncoder();
            this.decoder = encoding.GetDecoder();

            // Setup the endianness flag with a default of big-endian.
            this.isBigEndian = true;

            // Save the region of the buffer that is associated with the memory buffer.
            this.origin = index;
            // The length field stores the absolute end offset in the array, not a byte count.
            // Length, Position and Remainder subtract the origin to present values relative to the
            // region.
            this.length = index + count;

            // Setup the position to the origin of the region in the buffer.
            this.position = index;
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the capacity of the memory buffer.</summary>
        public Int32 Capacity
        {
            // This is the whole array size, which can exceed the region when an origin was given
            // or after growth.
            get { return this.buffer.Length; }
        }

        /// <summary>
        ///		Gets or sets the encoding used to encode and decode strings read and written from the
        ///		memory buffer.
        /// </summary>
        public Encoding Encoding
        {
            get { return this.encoding; }
            set
            {
                // A null assignment falls back to ASCII rather than throwing, unlike the
                // constructor, which rejects a null encoding.
                this.encoding = value ?? Encoding.ASCII;
                // The encoder and decoder are recreated so they always match the current encoding.
                // Decoder state from the previous encoding is dropped.
                this.encoder = this.encoding.GetEncoder();
                this.decoder = this.encoding.GetDecoder();
            }
        }

        /// <summary>
        ///		Gets or sets a value indicating if the access of the memory buffer are to be performed
        ///		in big-endian or little-endian byte order.
        /// </summary>
        public Boolean IsBigEndian
        {
            get { return this.isBigEndian; }
            set { this.isBigEndian = value; }
        }

        /// <summary>Gets the length of the memory buffer in bytes.</summary>
        public Int32 Length
        {
            // This is the region size. With origin 10 and an absolute end of 25, it is 15.
            get { return this.length - this.origin; }
        }

        /// <summary>Gets the origin of the memory buffer.</summary>
        public Int32 Origin
        {
            get { return this.origin; }
        }

        /// <summary>Gets or sets the position within the memory buffer for operations on the memory buffer.</summary>
        public Int32 Position
        {
            // The position is exposed relative to the origin. For example, origin 10 and absolute
            // position 14 read as 4.
            get { return this.position - this.origin; }
            set
            {
                // Check that the specified value is within the proper range.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        "value", "Non-negative number required.");
                }
                // The position may equal the region length, which places it just past the last
                // byte, where the next positional write appends.
                if (value > (this.length - this.origin))
                {
                    throw new ArgumentOutOfRangeException(
                        "value", "Value must less than the number of bytes within the region.");
                }

                // Save the position.
                this.position = this.origin + value;
            }
        }

        /// <summary>Gets the remaining number of bytes in the region of the memory buffer.</summary>
        public Int32 Remainder
        {
            // Both fields are absolute, so their difference is the number of unread bytes in the
            // region.
            get { return (this.length - this.position); }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        ///		Compares two byte arrays and returns an integer value indicating a lexical relationship.
        /// </summary>
        /// <param name="value1">The first byte array to compare.</param>
        /// <param name="value2">The second byte array to compare.</param>
        /// <returns>
        ///		A value that indicates the lexical relationship between the two comparands.
        ///		<list type="table">
        ///			<listheader>
        ///				<term>Value</term>
        ///				<description>Condition</description>
        ///			</listheader>
        ///			<item>
        ///				<term>Less than 0</term>
        ///				<description>value1 is less than value2. </description>
        ///			</item>
        ///			<item>
        ///				<term>0</term>
        ///				<description>value1 equals value2.</description>
        ///			</item>
        ///			<item>
        ///				<term>Greater than zero</term>
        ///				<description>value1 is greater than value2.</description>
        ///			</item>
        ///		</list>
        /// </returns>
        public static Int32 Compare(Byte[] value1, Byte[] value2)
        {
            // Special case null references.
            if (value1 == null)
            {
                // A null array sorts before any non-null array, and two nulls compare as equal.
                if (value2 == null)
                {
                    return 0;
                }
                return -1;
            }
            if (value2 == null)
            {
                return 1;
            }

            Int32 count = value1.Length < value2.Length ? value1.Length : value2.Length;
            for (Int32 i = 0; i < count; i++)
            {
                if (value1[i] != value2[i])
                {
                    // The difference of two bytes is within -255..255, so it cannot overflow. Only
                    // its sign is meaningful to callers.
                    return value1[i] - value2[i];
                }
            }
            // When one array is a prefix of the other, the shorter one sorts first. For example,
            // {1,2} compared with {1,2,3} gives -1.
            return (value1.Length - value2.Length);
        }

        /// <summary>
        ///		Compares two character arrays and returns an integer value indicating a lexical relationship.
        /// </summary>
        /// <param name="value1">The first character array to compare.</param>
        /// <param name="value2">The second character array to compare.</param>
        /// <returns>
        ///		A value that indicates the lexical relationship between the two comparands.
        ///		<list type="table">
        ///			<listheader>
        ///				<term>Value</term>
        ///				<description>Condition</description>
        ///			</listheader>
        ///			<item>
        ///				<term>Less than 0</term>
        ///				<description>value1 is less than value2. </description>
        ///			</item>
        ///			<item>
        ///				<term>0</term>
        ///				<description>value1 equals value2.</description>
        ///			</item>
        ///			<item>
        ///				<term>Greater than zero</term>
        ///				<description>value1 is greater than value2.</description>
        ///			</item>
        ///		</list>
        /// </returns>
        public static Int32 Compare(Char[] value1, Char[] value2)
        {
            // Special case null references.
            if (value1 == null)
            {
                // A null array sorts before any non-null array, and two nulls compare as equal.
                if (value2 == null)
                {
                    return 0;
                }
                return -1;
            }
            if (value2 == null)
            {
                return 1;
            }

            Int32 count = value1.Length < value2.Length ? value1.Length : value2.Length;
            for (Int32 i = 0; i < count; i++)
            {
                if (value1[i] != value2[i])
                {
                    // Characters are widened to Int32 before the subtraction, so the difference
                    // fits without overflow. The comparison is ordinal, by code unit, not
                    // culture-aware.
                    return value1[i] - value2[i];
                }
            }
            // When one array is a prefix of the other, the shorter one sorts first.
            return (value1.Length - value2.Length);
        }

        /// <summary>
        ///		Deserializes an array of bytes read from the memory buffer to an object of the specified type.
        /// </summary>
        /// <param name="buffer">
        ///		The buffer containing the bytes that make up the serialized data to obtain the specified object from.
        /// </param>
        /// <param name="type">
        ///		The type of the object to retreive with unmarshaled data.
        /// </param>
        /// <returns>
        ///		A new object of the specified type that contains the data from the buffer.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        public static Object Deserialize(Byte[] buffer, Type type)
        {
            // Check the arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // Validate buffer size.
            Int32 length = Marshal.SizeOf(type);
            // A buffer shorter than the unmanaged size of the type returns null instead of
            // throwing, so callers must check for null. Extra trailing bytes are ignored.
            if (length > buffer.Length)
            {
                return null;
            }

            // Pin buffer so it will not move.
            GCHandle arrayHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr pointer = arrayHandle.AddrOfPinnedObject();
            try
            {
                return Marshal.PtrToStructure(pointer, type);
            }
            finally
            {
                // Free the buffer from being pinned.
                arrayHandle.Free();
            }
        }

        /// <summary>
        ///		Calculates the length of a the next string in the specified buffer with the specified
        ///		encoding given the maximum string length.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that constains character data.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location where a string read is to be
        ///		attempted.
        /// </param> 
        /// <param name="count">
        ///		The maximum length of the string in the specified buffer in bytes.
        /// </param>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written.
        /// </param>
        /// <returns>
        ///		The byte offset following the terminating null of the string, or the specified count
        ///		when no termination is found.
        /// </returns>
        /// <remarks>
        ///		This static method calculates the length of the next string in the specified buffer
        ///		given the specified maximum string length. If the string has no termination then the
        ///		count is returned.
        /// </remarks>
        public static Int32 GetStringLength(Byte[] buffer, Int32 index, Int32 count,
            Encoding encoding)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number requred.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number requred.");
            }

            // Check that the index is not past the end of the buffer.
            if (index > buffer.Length - count)
            {
                throw new ArgumentException("Index and count were out of bounds for the array or count " +
                    "was greater than the number of bytes from index to the end of the array.");
            }

            // The unicode null must be two consequtive nulls.
            Boolean checkSecondNull = encoding is UnicodeEncoding;
            Boolean foundFirstNull = false;

            for (Int32 i = 0; i < count; i++)
            {
                // Check for a null in the buffer.
                if (buffer[index++] == 0)
                {
                    // Check for the second null or if the encoding does not need a second.
                    if (!checkSecondNull || foundFirstNull)
                    {
                        return index;
                    }

                    // Assume the next found null indicates the end of the string.
                    foundFirstNull = true;
                    continue;
                }

                // Reset the found first null.
                foundFirstNull = false;
            }

            // When no terminator is found within count bytes, the whole count is returned as the
            // string length.
            return count;
        }

        /// <summary>
        ///		Reads a boolean value from the specified byte array at the specified index.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that constains the boolean value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the boolean value in the
        ///		specified buffer.
        /// </param>
        /// <returns>
        ///		A boolean read from the specified buffer and index.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static Boolean ReadBoolean(Byte[] buffer, Int32 index)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there is at least one byte for the boolean value.
            if (index > buffer.Length - 1)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // A boolean is a byte set to a zero or non-zero value.
            return (buffer[index] != 0);
        }

        /// <summary>
        ///		Reads a double value from the specified byte array at the specified index in the
        ///		specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the double value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the double value in the
        ///		specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the double value is to be read in big-endian byte order.
        /// </param>
        /// <returns>
        ///		A double read from the specified buffer and index in the specified order.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static Double ReadDouble(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Read as a long and convert the bits to a double.
            Int64 value = MemoryBuffer.ReadInt64(buffer, index, isBigEndian);
            return BitConverter.Int64BitsToDouble(value);
        }

        /// <summary>
        ///		Reads a 16-bit integer value from the specified byte array at the specified index in
        ///		the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the Int16 value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the 16-bit integer value in
        ///		the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the 16-bit integer value is to be read in big-endian byte order.
        /// </param>
        /// <returns>
        ///		A 16-bit integer read from the specified buffer and index in the specified order.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static Int16 ReadInt16(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least two bytes for the 16-bit integer value.
            if (index > buffer.Length - 2)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Read in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                // The bytes are combined as Int32 and then narrowed. For example, 0xFF 0xFE in
                // big-endian order gives 0xFFFE, which narrows to -2.
                return (Int16)((buffer[index++] << 8) | buffer[index]);
            }
            else
            {
                return (Int16)(buffer[index++] | (buffer[index] << 8));
            }
        }

        /// <summary>
        ///		Reads a 32-bit integer value from the specified byte array at the specified index in
        ///		the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the Int32 value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the 32-bit integer value in
        ///		the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the 32-bit integer value is to be read in big-endian byte order.
        /// </param>
        /// <returns>
        ///		A 32-bit integer read from the specified buffer and index in the specified order.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static Int32 ReadInt32(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least four bytes for the 32-bit integer value.
            if (index > buffer.Length - 4)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Read in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                // For example, 0x00 0x00 0x01 0x2C read in big-endian order gives 300.
                return ((buffer[index++] << 24) | (buffer[index++] << 16) |
                    (buffer[index++] << 8) | buffer[index]);
            }
            else
            {
                return (buffer[index++] | (buffer[index++] << 8) |
                    (buffer[index++] << 16) | (buffer[index] << 24));
            }
        }

        /// <summary>
        ///		Reads a 64-bit integer value from the specified byte array at the specified index in
        ///		the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the Int64 value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the 64-bit integer value in
        ///		the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the 64-bit integer value is to be read in big-endian byte order.
        /// </param>
        /// <returns>
        ///		A 64-bit integer read from the specified buffer and index in the specified order.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static Int64 ReadInt64(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least eight bytes for the 64-bit integer value.
            if (index > buffer.Length - 8)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Read in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                // Each byte is widened to Int64 before shifting. A shift on an Int32 would wrap
                // the high bytes into the low 32 bits.
                return ((Int64)((((Int64)buffer[index++] << 56) |
                    ((Int64)buffer[index++] << 48) | ((Int64)buffer[index++] << 40) |
                    ((Int64)buffer[index++] << 32) | ((Int64)buffer[index++] << 24) |
                    ((Int64)buffer[index++] << 16)) | ((Int64)buffer[index++] << 8)) |
                    buffer[index]);
            }
            else
            {
                // The least significant byte comes first in this branch. Every byte is widened
                // before the shift for the same reason as above.
                return (Int64)((Int64)buffer[index++] | ((Int64)buffer[index++] << 8) |
                    ((Int64)buffer[index++] << 16) | ((Int64)buffer[index++] << 24) |
                    ((Int64)buffer[index++] << 32) | ((Int64)buffer[index++] << 40) |
                    ((Int64)buffer[index++] << 48)) | ((Int64)buffer[index++] << 56);
            }
        }

        /// <summary>
        ///		Reads a single-precision floating-point value from the specified byte array at the
        ///		specified index in the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the single-precision floating-point value value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the single-precision floating-point
        ///		point value in the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the single-precision floating-point value is to be read in
        ///		big-endian byte order.
        /// </param>
        /// <returns>
        ///		A single-precision floating-point value read from the specified buffer and index in
        ///		the specified order.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static Single ReadSingle(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least four bytes for the 32-bit single-precision float value.
            if (index > buffer.Length - 4)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                // The four bytes are reversed into a scratch array because BitConverter reads the
                // host order.
                Byte[] data = new Byte[4];
                data[3] = buffer[index++];
                data[2] = buffer[index++];
                data[1] = buffer[index++];
                data[0] = buffer[index];
                return BitConverter.ToSingle(data, 0);
            }
            else
            {
                // This branch hands the bytes to BitConverter unchanged, so they are read in the
                // host's native order.
                return BitConverter.ToSingle(buffer, index);
            }
        }

        /// <summary>
        ///		Reads a 7-bit encoded length string from the specified buffer in the specified encoding
        ///		and obtains the number of bytes used for the string data.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that constains the 7-bit encoded string length.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the 7-bit encoded string length.
        /// </param>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written.
        /// </param>
        /// <param name="bytesUsed">
        ///		An out parameter that will contain the number of bytes used for the string and its
        ///		length prefix.
        /// </param>
        /// <returns>
        ///		A string read from the buffer located at the specified index in the specified
        ///		encoding.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer or encoding is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative or when the index, count or both exceed
        ///		the bounds of the specified buffer.
        /// </exception>
        /// <exception cref="FormatException">
        ///		Thrown when the string read is an invalid format.
        ///	</exception>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters",
            MessageId = "3#", Justification = "The out parameter is required to provide important information about the operation. The return type cannot be modified.")]
        public static String ReadString(Byte[] buffer, Int32 index, Encoding encoding, out Int32 bytesUsed)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number requred.");
            }

            // Decode the string length - Write() encodes the string length as a 7-bit encoded
            // integer as a prefix to the string.
            Int32 value = 0;
            Int32 shift = 0;
            Int32 origin = index;
            bytesUsed = 0;
            Byte b;
            do
            {
                // Check if the number of bytes used for the string length is too large.
                if (shift == 5 * 7)
                {
                    throw new FormatException("Too many bytes in what should have been a 7 bit encoded Int32.");
                }

                // Maker sure the next index is in range of the buffer.
                if (index > buffer.Length - 1)
                {
                    throw new ArgumentOutOfRangeException("index", "Index was out of bounds for the array or data length was greater " +
                        "than the number of bytes from index to the end of the array.");
                }

                // Read the next byte.
                b = buffer[index++];

                // Decode the length of the string - decoded 7-bits at a time with the 8th bit
                // indicating a continuation byte.
                value |= (b & 0x7f) << shift;

                // Goto the next shift for 7-bit segments of the value.
                shift += 7;
            } while ((b & 0x80) != 0);

            // Check that string read had a valid length.
            if (value == 0)
            {
                // A zero-length prefix returns an empty string without checking the rest of the
                // buffer.
                bytesUsed = index - origin;
                return String.Empty;
            }

            // Check that there is enough room in the buffer for the string given the calculated
            // decoded length.
            if (index > buffer.Length - value)
            {
                throw new ArgumentOutOfRangeException("index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Obtain the number of bytes used for the string and decode the string using the
            // specified encoding.
            bytesUsed = index - origin + value;
            // The region is decoded whole; bytes that the encoding cannot map become its
            // replacement characters rather than an error.
            return encoding.GetString(buffer, index, value);
        }

        /// <summary>
        ///		Reads a string from the specified buffer in the specified encoding.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that constains character data.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of string.
        /// </param>
        /// <param name="count">
        ///		The number of bytes that represent the string data in the specified buffer.
        /// </param>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written.
        /// </param>
        /// <returns>
        ///		A string read from the buffer located at the specified index in the specified
        ///		encoding.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer or encoding is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index or count is negative or when the index, count or
        ///		both exceed the bounds of the specified buffer.
        /// </exception>
        public static String ReadString(Byte[] buffer, Int32 index, Int32 count,
            Encoding encoding)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number requred.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number requred.");
            }

            // Check that there is enough room in the buffer for the fixed value.
            if (index > buffer.Length - count)
            {
                throw new ArgumentException("Index and count were out of bounds for the array or count " +
                    "was greater than the number of bytes from index to the end of the array.");
            }

            // Decode the fixed length string, and then trim trailing null characters.
            return (encoding.GetString(buffer, index, count)).TrimEnd(new Char[] { '\0' });
        }

        /// <summary>
        ///		Reads an unsigned 16-bit integer value from the specified byte array at the specified
        ///		index in the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the unsigned Int16 value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the unsigned 16-bit integer
        ///		value in the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the unsigned 16-bit integer value is to be read in big-endian
        ///		byte order.
        /// </param>
        /// <returns>
        ///		An unsigned 16-bit integer read from the specified buffer and index in the specified
        ///		order.
        ///	</returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public static UInt16 ReadUInt16(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // This cast reinterprets the bits without a range check. For example, -2 becomes
            // 65534.
            return (UInt16)MemoryBuffer.ReadInt16(buffer, index, isBigEndian);
        }

        /// <summary>
        ///		Reads an unsigned 32-bit integer value from the specified byte array at the specified
        ///		index in the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the unsigned Int32 value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the unsigned 32-bit integer
        ///		value in the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the unsigned 32-bit integer value is to be read in big-endian
        ///		byte order.
        /// </param>
        /// <returns>
        ///		An unsigned 32-bit integer read from the specified buffer and index in the specified
        ///		order.
        ///	</returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public static UInt32 ReadUInt32(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // This cast reinterprets the bits without a range check, so a negative Int32 becomes a
            // value above 2147483647.
            return (UInt32)MemoryBuffer.ReadInt32(buffer, index, isBigEndian);
        }

        /// <summary>
        ///		Reads an unsigned 64-bit integer value from the specified byte array at the specified
        ///		index in the specified order.
        /// </summary>
        /// <param name="buffer">
        ///		The array buffer that contains the unsigned Int64 value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the unsigned 64-bit integer
        ///		value in the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the unsigned 64-bit integer value is to be read in big-endian
        ///		byte order.
        /// </param>
        /// <returns>
        ///		An unsigned 64-bit integer read from the specified buffer and index in the specified
        ///		order.
        ///	</returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public static UInt64 ReadUInt64(Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // This cast reinterprets the bits without a range check, so the sign bit becomes the
            // top bit of the unsigned value.
            return (UInt64)MemoryBuffer.ReadInt64(buffer, index, isBigEndian);
        }

        /// <summary>
        ///		Serializes an object of the specified type into an array of bytes read to read into
        ///		the memory buffer.
        /// </summary>
        /// <param name="value">
        ///		The object to serialize.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified value is a <b>null</b> reference.
        /// </exception>
        /// <returns>
        ///		A byte array containing the results of serialization. For example, if you serialized
        ///		a specified public <b>int</b> (<b>Int32</b> in Visual Basic) value of 255, the
        ///		method would return a byte array with a corresponding binary value.
        /// </returns>
        public static Byte[] Serialize(Object value)
        {
            // Initialize a unmanaged byte array with the size of the unmanaged object.
            Int32 length = Marshal.SizeOf(value);
            Byte[] array = new Byte[length];

            // Pin buffer so it will not move.
            GCHandle arrayHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
            IntPtr pointer = arrayHandle.AddrOfPinnedObject();
            try
            {
                // Setup buffer for unmarshaling data.
                Marshal.StructureToPtr(value, pointer, false);
            }
            finally
            {
                arrayHandle.Free();
            }

            return array;
        }

        /// <summary>
        ///		Writes a boolean value into the specified byte array at the specified index.
        /// </summary>
        /// <param name="value">
        ///		The boolean value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the boolean value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the boolean value in the specified buffer.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static void Write(Boolean value, Byte[] buffer, Int32 index)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there is at least one byte for the boolean value.
            if (index > buffer.Length - 1)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Boolean values are represented by a byte with either a zero or non-zero value.
            buffer[index] = (Byte)(value ? 1 : 0);
        }

        /// <summary>
        ///		Writes a double value into the specified byte array at the specified index in the
        ///		specified order.
        /// </summary>
        /// <param name="value">
        ///		The double value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the double value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the double value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the double value is to be written in big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static void Write(Double value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Get the bits of the double value and write as a long.
            Int64 convertedValue = BitConverter.DoubleToInt64Bits(value);
            // The double is stored as its 64-bit pattern in the chosen byte order, which mirrors
            // ReadDouble.
            MemoryBuffer.Write(convertedValue, buffer, index, isBigEndian);
        }

        /// <summary>
        ///		Writes a 16-bit integer value into the specified byte array at the specified index
        ///		in the specified order.
        /// </summary>
        /// <param name="value">
        ///		The 16-bit integer value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the 16-bit integer value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the 16-bit integer value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the 16-bit integer value is to be written in big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static void Write(Int16 value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least two bytes for the 16-bit integer value.
            if (index > buffer.Length - 2)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Write in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                buffer[index++] = (Byte)(value >> 8);
                buffer[index] = (Byte)value;
            }
            else
            {

                buffer[index++] = (Byte)value;
                buffer[index] = (Byte)(value >> 8);
            }
        }

        /// <summary>
        ///		Writes a 32-bit integer value into the specified byte array at the specified index
        ///		in the specified order.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit integer value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the 32-bit integer value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the 32-bit integer value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the 32-bit integer value is to be written in big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static void Write(Int32 value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least four bytes for the 32-bit integer value.
            if (index > buffer.Length - 4)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Write in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                // For example, 300 is written as 00 00 01 2C in this order.
                buffer[index++] = (Byte)(value >> 24);
                buffer[index++] = (Byte)(value >> 16);
                buffer[index++] = (Byte)(value >> 8);
                buffer[index] = (Byte)value;
            }
            else
            {
                buffer[index++] = (Byte)value;
                buffer[index++] = (Byte)(value >> 8);
                buffer[index++] = (Byte)(value >> 16);
                buffer[index] = (Byte)(value >> 24);
            }
        }

        /// <summary>
        ///		Writes a 64-bit integer value into the byte array buffer at the specified index in
        ///		the specified order.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit integer value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the 64-bit integer value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the 64-bit integer value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the 64-bit integer value is to be written in big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static void Write(Int64 value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least eight bytes for the 64-bit integer value.
            if (index > buffer.Length - 8)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Write in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                // The shifts are arithmetic, but each cast to Byte keeps only the low 8 bits, so
                // the sign of the value does not leak into the other bytes.
                buffer[index++] = (Byte)(value >> 56);
                buffer[index++] = (Byte)(value >> 48);
                buffer[index++] = (Byte)(value >> 40);
                buffer[index++] = (Byte)(value >> 32);
                buffer[index++] = (Byte)(value >> 24);
                buffer[index++] = (Byte)(value >> 16);
                buffer[index++] = (Byte)(value >> 8);
                buffer[index] = (Byte)value;
            }
            else
            {
                buffer[index++] = (Byte)value;
                buffer[index++] = (Byte)(value >> 8);
                buffer[index++] = (Byte)(value >> 16);
                buffer[index++] = (Byte)(value >> 24);
                buffer[index++] = (Byte)(value >> 32);
                buffer[index++] = (Byte)(value >> 40);
                buffer[index++] = (Byte)(value >> 48);
                buffer[index] = (Byte)(value >> 56);
            }
        }

        /// <summary>
        ///		Writes a single-precision floating-point value into the specified byte array at the
        ///		specified index in the specified order.
        /// </summary>
        /// <param name="value">
        ///		The single-precision floating-point value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the single-precision floating-point value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the single-precision floating-point value in
        ///		the specified buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the single-precision floating-point value is to be written
        ///		in big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        public static void Write(Single value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number requred.");
            }

            // Ensure there are at least four bytes for the single value.
            if (index > buffer.Length - 4)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            // Get the byte array representation of the float value.
            Byte[] convertedValue = BitConverter.GetBytes(value);

            // Write in the specified order.
            if (isBigEndian == MemoryBuffer.IsLittleEndian)
            {
                buffer[index++] = convertedValue[3];
                buffer[index++] = convertedValue[2];
                buffer[index++] = convertedValue[1];
                buffer[index] = convertedValue[0];
            }
            else
            {
                buffer[index++] = convertedValue[0];
                buffer[index++] = convertedValue[1];
                buffer[index++] = convertedValue[2];
                buffer[index] = convertedValue[3];
            }
        }

        /// <summary>
        ///		Writes a string into the specified byte array at the specified index in the specified
        ///		encoding with a fixed length.
        /// </summary>
        /// <param name="value">
        ///		The string value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the string data.
        /// </param>
        /// <param name="count">
        ///		The non-negative number of bytes reserved for the string in the specified buffer.
        ///		The string value is padded with nulls to ensure the fixed length is represented.
        /// </param>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written.
        ///		<para>
        ///			The encoding value cannot be null in Visual Basic .NET.
        ///		</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer or encoding is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified value or count is negative or when the either the
        ///		count or index exceed the specified buffer or when the string is to large given
        ///		the count.
        /// </exception>
        public static void Write(String value, Byte[] buffer, Int32 index, Int32 count, Encoding encoding)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number requred.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number requred.");
            }

            // Assume an empty string if the object is null.
            if (value == null)
            {
                value = String.Empty;
            }

            // Get the string length and total byte length to export.
            Int32 valueLength = value.Length;
            // The byte count depends on the encoding, not on the character count. For example, two
            // characters in UTF-16 take four bytes, so all space checks use this value.
            Int32 totalByteLength = encoding.GetByteCount(value);

            // Check that the string fits in count bytes.
            if (totalByteLength > count)
            {
                throw new ArgumentOutOfRangeException("value", "The string is too large for the specified count.");
            }

            // Check the count bytes of the string are not out of the bounds of the buffer.
            if (index > buffer.Length - count)
            {
                throw new ArgumentException("Index and count were out of bounds for the array or data length " +
                    "was greater than the number of bytes from index to the end of the array.");
            }

            // Encode the string.
            encoding.GetBytes(value, 0, valueLength, buffer, index);

            // Check that the byte length is less than count. If it is pad the remainder of the byte
            // space with nulls.
            if (totalByteLength < count)
            {
                // Only the tail between the encoded bytes and count is cleared. When the encoded
                // string is exactly count bytes, nothing is cleared.
                Array.Clear(buffer, index + totalByteLength, count - totalByteLength);
            }
        }

        /// <summary>
        ///		Writes a string into the specified buffer in the specified encoding and returns a
        ///		value indicating the total bytes written starting at the specified index.
        /// </summary>
        /// <param name="value">
        ///		The string value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the string data.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the string to write in the specified
        ///		buffer.
        /// </param>
        /// <param name="encoding">
        ///		The encoding used for encoding and decoding character data read and written.
        /// </param>
        /// <returns>
        ///		The total number of bytes written to the specified buffer in the specified encoding.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer or encoding is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified value or count is negative or when the either the
        ///		count or index exceed the specified buffer or when the string is to large given
        ///		the count.
        /// </exception>
        public static Int32 Write(String value, Byte[] buffer, Int32 index, Encoding encoding)
        {
            // Validate arguments.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number requred.");
            }

            // Assume an empty string if the object is null.
            if (value == null)
            {
                value = String.Empty;
            }

            // Get the string length and total byte length to export.
            Int32 valueLength = value.Length;
            Int32 totalByteLength = encoding.GetByteCount(value);

            // Encode the length of the string, it is responsible for determining the actual
            // size of the string from the method GetStringLength().
            Int32 checkLength = totalByteLength;
            Int32 origin = index;
            // The same LEB128 layout as the instance writer is used, so the prefix can be read
            // back by ReadString. For example, a length of 300 is written as 0xAC 0x02 before the
            // string bytes.
            while (checkLength >= 0x80)
            {
                // Verify there is room for to encode the length in the bytes.
                if (index > buffer.Length - 1)
                {
                    throw new ArgumentOutOfRangeException("index", "Index was out of bounds for the array or data length was greater " +
                        "than the number of bytes from index to the end of the array.");
                }

                // The cast to Byte keeps only the low 8 bits, and the OR sets the continuation
                // flag on top of the low 7 value bits.
                buffer[index++] = (Byte)(checkLength | 0x80);
                checkLength = checkLength >> 7;
            }

            // Verify there is room for the last byte of the length and for the string bytes, and
            // encode the remainder of the treated byte length.
            if (index > buffer.Length - totalByteLength - 1)
            {
                throw new ArgumentOutOfRangeException("index", "Index was out of bounds for the array or data length was greater " +
                    "than the number of bytes from index to the end of the array.");
            }

            buffer[index++] = (Byte)checkLength;

            // Encode the string.
            encoding.GetBytes(value, 0, valueLength, buffer, index);

            // return the actual bytes written counting the bytes required to encode the string length
            // plus the treated length of the string.
            return totalByteLength + index - origin;
        }

        /// <summary>
        ///		Writes an unsigned 32-bit integer value into the specified byte array at the specified
        ///		index in the specified order.
        /// </summary>
        /// <param name="value">
        ///		The unsigned 32-bit integer value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the unsigned 32-bit integer value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the unsigned 32-bit integer value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the unsigned 32-bit integer value is to be written in
        ///		big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public static void Write(UInt32 value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // The bits are reinterpreted unchecked, so values above Int32.MaxValue keep their
            // exact byte pattern.
            MemoryBuffer.Write((Int32)value, buffer, index, isBigEndian);
        }

        /// <summary>
        ///		Writes an 64-bit integer value into the specified byte array at the specified index
        ///		in the specified order.
        /// </summary>
        /// <param name="value">
        ///		The unsigned 64-bit integer value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the unsigned 64-bit integer value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the unsigned 64-bit integer value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the unsigned 64-bit integer value is to be written in
        ///		big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public static void Write(UInt64 value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // The bits are reinterpreted unchecked, so the full 64-bit pattern is written.
            MemoryBuffer.Write((Int64)value, buffer, index, isBigEndian);
        }

        /// <summary>
        ///		Writes an 16-bit integer value into the specified byte array at the specified index
        ///		in the specified order.
        /// </summary>
        /// <param name="value">
        ///		The unsigned 16-bit integer value to write into the specified buffer.
        /// </param>
        /// <param name="buffer">
        ///		The array buffer that will receive the unsigned 16-bit integer value.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset location of the unsigned 16-bit integer value in the specified
        ///		buffer.
        /// </param>
        /// <param name="isBigEndian">
        ///		A value indicating if the unsigned 16-bit integer value is to be written in
        ///		big-endian byte order.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the index is negative or when the index past the end of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public static void Write(UInt16 value, Byte[] buffer, Int32 index, Boolean isBigEndian)
        {
            // The bits are reinterpreted unchecked. For example, 65534 is written with the same
            // bytes as -2.
            MemoryBuffer.Write((Int16)value, buffer, index, isBigEndian);
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///		Expands the buffer to the minimum size required.
        /// </summary>
        /// <param name="value">
        ///		The required size of the buffer.
        /// </param>
        public void Expand(Int32 value)
        {
            // Bump the size of the stream buffer to the minimum length.
            if (value > this.length)
            {
                // Check if the buffer is already large enough for the specified minimum size.
                if (value <= this.buffer.Length)
                {
                    // Clear the newly used memory.
                    Array.Clear(this.buffer, this.length, value - this.length);
                }
                else
                {
                    // Calculate the next buffer size.
                    Int32 size = value;

                    // Bump the value to a minimum size.
                    if (size < DefaultIncrementSize)
                    {
                        // The new size is the largest of the requested size, the 256-byte minimum
                        // and twice the current capacity. For example, a full 65536-byte buffer
                        // asked for 65537 bytes grows to 131072, so a run of one-byte writes does
                        // not reallocate each time.
                        size = DefaultIncrementSize;
                    }

                    // Check if twice the growth of the buffer is larger then the specified
                    // increment growth.
                    if (size < this.buffer.Length * 2)
                    {
                        // Bump the size.
                        size = this.buffer.Length * 2;
                    }

                    // Setup the new buffer.
                    Byte[] newBuffer = new Byte[size];
                    if (this.length > 0)
                    {
                        // Only the bytes below the current length are carried over, which already
                        // includes the origin offset. Bytes past the length are left zero in the
                        // new array.
                        Buffer.BlockCopy(this.buffer, 0, newBuffer, 0, this.length);
                    }
                    this.buffer = newBuffer;
                }

                // Adjust the position if it lies beyond the new length.
                if (value < this.position)
                {
                    this.position = value;
                }

                // Keep track of the length of the buffer.
                this.length = value;
            }
        }

        /// <summary>
        ///		Gets the underlying buffer of the memory buffer.
        /// </summary>
        public Byte[] GetBuffer()
        {
            // This returns the live array, not a copy. Writes that go through it bypass the length
            // tracking, and a later Expand can replace the array, leaving an older reference
            // stale.
            return this.buffer;
        }

        /// <summary>
        ///		Read a boolean value from the memory buffer and adjust the position.
        /// </summary>
        /// <remarks>
        ///		The boolean value is read as a single byte.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the position is past the end of the buffer.
        /// </exception>
        public Boolean ReadBoolean()
        {
            // Check the position is valid and read the boolean value.
            if (this.position >= this.length)
            {
                // Reads are bounded by the region length, not the array capacity, so bytes past
                // the length are never returned.
                throw new InvalidOperationException("Position was outside the bounds of the array.");
            }
            return (this.buffer[this.position++] != 0);
        }

        /// <summary>
        ///		Reads a boolean value from the current buffer.
        /// </summary>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the boolean.
        /// </param>
        /// <returns>
        ///		A boolean read from the memory buffer at the specified location.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index is past the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Boolean ReadBoolean(Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Set the buffer index and check if their are enough bytes for the character.
            index = this.origin + index;
            // Index-based reads use the explicit offset, which is relative to the origin, and
            // never move the position.
            if (index >= this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            return (this.buffer[index] != 0);
        }

        /// <summary>
        ///		Read a byte value from the memory buffer and adjust the position.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the position is past the end of the buffer.
        /// </exception>
        public Byte ReadByte()
        {
            // Check the position is valid and read the byte value.
            if (this.position >= this.length)
            {
                throw new InvalidOperationException("Position was outside the bounds of the array.");
            }
            return this.buffer[this.position++];
        }

        /// <summary>
        ///		Reads a byte value from the current buffer.
        /// </summary>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the byte.
        /// </param>
        /// <returns>
        ///		A byte read from the memory buffer at the specified location.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index is past the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Byte ReadByte(Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Set the buffer index and check if their are enough bytes for the character.
            index = this.origin + index;
            if (index >= this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            return this.buffer[index];
        }

        /// <summary>
        ///		Reads a sequence of bytes from the current buffer.
        /// </summary>
        /// <param name="destination">
        ///		The byte array buffer that is desination of the bytes read from the memory stream buffer.
        /// </param>
        /// <param name="offset">
        ///		The zero-based byte offset in the desination buffer where the byte should be read.
        /// </param>
        /// <param name="count">
        ///		The number of bytes to read from the current buffer.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified destination buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified offset or count is negative or the offset and the number of
        ///		bytes exceeds the destination buffer capacity.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and number of bytes requested exceed the end of
        ///		the memory stream buffer.
        /// </exception>
        public void ReadBytes(Byte[] destination, Int32 offset, Int32 count)
        {
            // Validate arguments.
            if (destination == null)
            {
                throw new ArgumentNullException(
                    "destination", "Destination buffer cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            }
            if (offset + count > destination.Length)
            {
                throw new ArgumentOutOfRangeException(
                    "offset", "Offset and count are greater than the buffer capacity.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // Check that there is enough space in the memory buffer.
            if (this.position + count > this.length)
            {
                throw new InvalidOperationException("Position and count were outside the bounds of the array.");
            }

            // Check if the length is smaller than the buffer copy block size
            if (count <= DefaultBlockCopySize)
            {
                // Do a manual copy because it is faster for small buffers.
                Int32 bytesCopied = count;
                // Up to 8 bytes are copied in a loop, running from the last byte to the first.
                // Larger counts go through Buffer.BlockCopy.
                while (--bytesCopied >= 0)
                {
                    destination[offset + bytesCopied] = this.buffer[this.position + bytesCopied];
                }
            }
            else
            {
                // Copy the bytes from the memory buffer.
                Buffer.BlockCopy(
                    this.buffer, this.position,
                    destination, offset, count);
            }

            // Adjust the position to reflect the read.
            this.position = this.position + count;
        }

        /// <summary>
        ///		Reads a sequence of bytes from the current buffer with an explicit index into the
        ///		memory buffer.
        /// </summary>
        /// <param name="destination">
        ///		The byte array buffer that is desination of the bytes read from the memory stream buffer.
        /// </param>
        /// <param name="offset">
        ///		The zero-based byte offset in the desination buffer where the byte should be read.
        /// </param>
        /// <param name="count">
        ///		The number of bytes to read from the current buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the bytes to read.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified destination buffer is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified offset, count or index is negative or the offset and the
        ///		number of bytes exceeds the destination buffer capacity.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and the number of bytes requested exceed the end
        ///		of the memory stream buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void ReadBytes(Byte[] destination, Int32 offset, Int32 count, Int32 index)
        {
            // Validate arguments.
            if (destination == null)
            {
                throw new ArgumentNullException("destination", "Destination buffer cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            }
            if (offset + count > destination.Length)
            {
                throw new ArgumentOutOfRangeException(
                    "offset", "Offset and count are greater than the buffer capacity.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Check that there is enough space in the memory buffer.
            index = this.origin + index;
            // The check uses the absolute index, so the region end is the limit, not the array
            // end.
            if (index + count > this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Check if the length is smaller than the buffer copy block size
            if (count <= DefaultBlockCopySize)
            {
                // Do a manual copy because it is faster for small buffers.
                Int32 bytesCopied = count;
                while (--bytesCopied >= 0)
                {
                    destination[offset + bytesCopied] = this.buffer[index + bytesCopied];
                }
            }
            else
            {
                // Copy the bytes from the memory buffer.
                Buffer.BlockCopy(
                    this.buffer, index,
                    destination, offset, count);
            }
        }

        /// <summary>
        ///		Read a sequence of bytes from the memory buffer.
        /// </summary>
        /// <param name="count">
        ///		The length of the buffer to read from the memory buffer.
        /// </param>
        /// <returns>
        /// 	A byte array containing the next sequence of bytes form the underlying buffer.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and the number of bytes requested exceed the end
        ///		of the memory stream buffer.
        /// </exception>
        public Byte[] ReadBytes(Int32 count)
        {
            // Validate arguments.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // Check that there is a buffer to read from.
            if (this.position + count > this.length)
            {
                throw new InvalidOperationException("Position and count were outside the bounds of the array.");
            }

            // Copy the bytes to the managed byte array.
            Byte[] destination = new Byte[count];

            // Check if the length is smaller than the buffer copy block size
            if (count <= DefaultBlockCopySize)
            {
                // Do a manual copy because it is faster for small buffers.
                Int32 bytesCopied = count;
                while (--bytesCopied >= 0)
                {
                    destination[bytesCopied] = this.buffer[this.position + bytesCopied];
                }
            }
            else
            {
                // Copy the bytes from the memory buffer.
                Buffer.BlockCopy(this.buffer, this.position, destination, 0, count);
            }

            // Adjust the position to reflect the read.
            this.position = this.position + count;

            return destination;
        }

        /// <summary>
        ///		Read a sequence of bytes from the desination buffer using an explicit index within
        ///		the memory buffer.
        /// </summary>
        /// <param name="count">
        ///		The length of the buffer to read from the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the bytes to read.
        /// </param>
        /// <returns>
        /// 	A byte array containing the next sequence of bytes form the underlying buffer.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count or index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and the number of bytes requested exceed the end
        ///		of the memory stream buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Byte[] ReadBytes(Int32 count, Int32 index)
        {
            // Validate arguments.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Check that there is enough space in the memory buffer.
            index = this.origin + index;
            if (index + count > this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Copy the bytes to the managed byte array.
            Byte[] destination = new Byte[count];


            // Check if the length is smaller than the buffer copy block size
            if (count <= DefaultBlockCopySize)
            {
                // Do a manual copy because it is faster for small buffers.
                Int32 bytesCopied = count;
                while (--bytesCopied >= 0)
                {
                    destination[bytesCopied] = this.buffer[index + bytesCopied];
                }
            }
            else
            {
                // Copy the bytes from the memory buffer.
                Buffer.BlockCopy(this.buffer, index, destination, 0, count);
            }

            return destination;
        }

        /// <summary>
        ///		Read a character value from the memory buffer.
        /// </summary>
        /// <returns>
        ///		A single character value previously written to the memory buffer in the specified
        ///		encoding.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached or an invalid character is encountered.
        /// </exception>
        public Char ReadChar()
        {
            // Decode a single character with the current decoder.
            Char[] chr = new Char[1];
            Int32 bytesUsed;
            Int32 charsUsed;
            Boolean completed;
            // Flush is true, so the decoder keeps no state between calls. A multi-byte character
            // split at the region end is not carried over to the next read.
            this.decoder.Convert(this.buffer, this.position, this.length - this.position,
                chr, 0, 1, true, out bytesUsed, out charsUsed, out completed);

            // Check if the character could not be read.
            if (charsUsed != 1)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture,
                    "The number of characters read ({0}) is not equal to the number of characters requested ({1}).",
                    charsUsed, 1));
            }

            // Bump the position by the number of bytes read.
            this.position += bytesUsed;

            // Returm the decoded character.
            return chr[0];
        }

        /// <summary>
        ///		Reads a character value from the specified index into the current buffer.
        /// </summary>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the character to read.
        /// </param>
        /// <returns>
        ///		A single character value previously written to the memory buffer in the
        ///		specified encoding.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached or an invalid character is encountered.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Char ReadChar(Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Decode a single character with the current decoder.
            Char[] chr = new Char[1];
            index = this.origin + index;
            Int32 bytesUsed;
            Int32 charsUsed;
            Boolean completed;
            // The decode is limited to the bytes between the index and the region end.
            this.decoder.Convert(this.buffer, index, this.length - index,
                chr, 0, 1, true, out bytesUsed, out charsUsed, out completed);

            // Check if the character could not be read.
            if (charsUsed != 1)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture,
                    "The number of characters read ({0}) is not equal to the number of characters requested ({1}).",
                    charsUsed, 1));
            }

            // Returm the decoded character.
            return chr[0];
        }

        /// <summary>
        ///		Reads a sequence of characters value from the memory bufferr.
        /// </summary>
        /// <param name="count">
        ///		The number of characters to read from the memory buffer.
        /// </param>
        /// <returns>
        ///		A character array containing the number of characters requested decoded from the
        ///		current memory buffer using the current encoding.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached or an invalid character is encountered.
        /// </exception>
        public Char[] ReadChars(Int32 count)
        {
            // Check that the count is valid.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // Decode the characters with the current decoder.
            Char[] chr = new Char[count];
            Int32 bytesUsed;
            Int32 charsUsed;
            Boolean completed;
            this.decoder.Convert(this.buffer, this.position, this.length - this.position,
                chr, 0, count, true, out bytesUsed, out charsUsed, out completed);

            // Check if the character could not be read.
            if (charsUsed != count)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture,
                    "The number of characters read ({0}) is not equal to the number of characters requested ({1}).",
                    charsUsed, count));
            }

            // Adjust the position to reflect read.
            this.position += bytesUsed;

            // Return the decoded characters.
            return chr;
        }

        /// <summary>
        ///		Reads a sequence of characters value from the specified index into the memory bufferr.
        /// </summary>
        /// <param name="count">
        ///		The number of characters to read from the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the bytes to read.
        /// </param>
        /// <returns>
        ///		A character array containing the number of characters requested decoded from the
        ///		current memory buffer using the current encoding.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count or index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached or an invalid character is encountered.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Char[] ReadChars(Int32 count, Int32 index)
        {
            // Check that the count and index is valid.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Decode the characters with the current decoder.
            Char[] chr = new Char[count];
            index = this.origin + index;
            Int32 bytesUsed;
            Int32 charsUsed;
            Boolean completed;
            this.decoder.Convert(this.buffer, index, this.length - index,
                chr, 0, count, true, out bytesUsed, out charsUsed, out completed);

            // Check if the character could not be read.
            if (charsUsed != count)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture,
                    "The number of characters read ({0}) is not equal to the number of characters requested ({1}).",
                    charsUsed, count));
            }

            // Return the decoded characters.
            return chr;
        }

        /// <summary>
        ///		Reads a 64-bit floating-point value from the current buffer and advances the current
        ///		position of the memory buffer by eight bytes.
        /// </summary>
        /// <returns>
        ///		A 64-bit floating-point value previously written to the memory buffer in the
        ///		specific byte order.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        public Double ReadDouble()
        {
            // Get the bytes of the double.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Double)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a double.
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        ///		Reads a 64-bit floating-point value from the memory buffer using an explicit index
        ///		into the buffer.
        /// </summary>
        /// <returns>
        ///		A 64-bit floating-point value previously written to the memory buffer in the
        ///		specific byte order.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and value exceeds the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Double ReadDouble(Int32 index)
        {
            // Get the bytes of the double.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Double)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a double.
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        ///		Reads a fixed length string from the memory buffer at the current position and
        ///		adavances the buffer position by specified number of characters.
        /// </summary>
        /// <param name="count">
        ///		The non-negative number of bytes representing the fixed string length in the
        ///		buffer at the specifed location.
        /// </param>
        /// <returns>
        ///		A string value read from the memory buffer using the fixed length encoding rules.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		<para>
        ///			The current position is advanced by the number of bytes represented by the specified
        ///			length in bytes. All trailing nulls are trimmed from the value read from the buffer.
        ///		</para>
        ///	</remarks>
        public String ReadFixedString(Int32 count)
        {
            // Validate the count.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // Check the position and count are valid.
            if (this.length - this.position < count)
            {
                throw new InvalidOperationException("Position was outside the bounds of the array.");
            }

            // Read the fixed string and clear any trailing nulls.
            String value = this.encoding.GetString(
                this.buffer, this.position, count).TrimEnd(new Char[] { '\0' });

            // Update the position with the number of bytes read.
            this.position += count;

            // Return the value.
            return value;
        }

        /// <summary>
        ///		Reads a fixed length string from the specifed index in the memory buffer and leaves
        ///		the current buffer position at its current location.
        /// </summary>
        /// <param name="count">
        ///		The non-negative number of bytes representing the fixed string length in the
        ///		buffer at the specifed location.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the fixed string.
        /// </param>
        /// <returns>
        ///		A string value read from the memory buffer using the fixed length encoding rules.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count or index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method. All trailing nulls are
        ///		trimmed from the value read from the buffer.
        ///	</remarks>
        public String ReadFixedString(Int32 count, Int32 index)
        {
            // Validate the arguments.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Calculate the actual index and check the position and count are valid.
            index = this.origin + index;
            // Subtracting from the region end keeps the comparison free of overflow.
            if (this.length - index < count)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Read the fixed string and clear any trailing nulls.
            String value = this.encoding.GetString(
                this.buffer, index, count).TrimEnd(new Char[] { '\0' });

            // Return the value and leave the position unchanged.
            return value;
        }

        /// <summary>
        ///		Reads a 16-bit integer value from the buffer and advances the memory buffer position
        ///		by 2-bytes in the specified order.
        /// </summary>
        /// <returns>
        ///		A 16-bit integer value previously written to the memory buffer in the specific
        ///		byte order.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        public Int16 ReadInt16()
        {
            // Get the bytes of the 16-bit integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Int16)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a 16-bit integer.
            return BitConverter.ToInt16(bytes, 0);
        }

        /// <summary>
        ///		Reads a 16-bit integer value from the buffer in the specified order using an explicit
        ///		index into the memory buffer.
        /// </summary>
        /// <returns>
        ///		A 16-bit integer value previously written to the memory buffer in the specific
        ///		byte order.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and value exceeds the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Int16 ReadInt16(Int32 index)
        {
            // Get the bytes of the 16-bit integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Int16)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a 16-bit integer.
            return BitConverter.ToInt16(bytes, 0);
        }

        /// <summary>
        ///		Reads a 32-bit integer value from the buffer and advances the memory buffer position
        ///		by 4-bytes in the specified order.
        /// </summary>
        /// <returns>
        ///		A 32-bit integer value previously written to the memory buffer in the specific
        ///		byte order.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        public Int32 ReadInt32()
        {
            // Get the bytes of the 32-bit integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Int32)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a 32-bit integer.
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        ///		Reads a 32-bit integer value from the buffer at the specified index using an explicit
        ///		index and leaves the position of the memory buffer unchanged by the operation.
        /// </summary>
        /// <returns>
        ///		A 32-bit integer value previously written to the memory buffer in the specific
        ///		byte order.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and value exceeds the end of the buffer.
        /// </exception>
        public Int32 ReadInt32(Int32 index)
        {
            // Get the bytes of the 32-bit integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Int32)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a 32-bit integer.
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        ///		Reads a 64-bit integer value from the buffer and advances the memory buffer position
        ///		by 8-bytes in the specified order.
        /// </summary>
        /// <returns>
        ///		A 64-bit integer value previously written to the memory buffer in the specific
        ///		byte order.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        public Int64 ReadInt64()
        {
            // Get the bytes of the 64-bit integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Int64)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a 64-bit integer.
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>
        ///		Reads a 64-bit integer value from the buffer in the specified order using an explicit
        ///		index into the memory buffer.
        /// </summary>
        /// <returns>
        ///		A 64-bit integer value previously written to the memory buffer in the specific
        ///		byte order.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and value exceeds the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Int64 ReadInt64(Int32 index)
        {
            // Get the bytes of the 64-bit integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Int64)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a 64-bit integer.
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>
        ///		Reads a 32-bit single-precision floating-point value from the buffer and advances the
        ///		memory bufer position by 4-bytes in the specified order.
        /// </summary>
        /// <returns>
        ///		A 32-bit single-precision floating-point value previously written to the memory
        ///		buffer in the specific byte order.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        public Single ReadSingle()
        {
            // Get the bytes of the single.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Single)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a single.
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        ///		Reads a 32-bit single-precision floating-point value from the buffer in the specified
        ///		order using an explicit index into the memory buffer and leaves the memory buffer
        ///		position unchanged.
        /// </summary>
        /// <returns>
        ///		A 32-bit single-precision floating-point value previously written to the memory
        ///		buffer in the specific byte order.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and value exceeds the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public Single ReadSingle(Int32 index)
        {
            // Get the bytes of the single.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(Single)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Convert the bytes to a single.
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        ///		Reads a string from the buffer at the current buffer position.
        /// </summary>
        /// <returns>
        ///		A string read from the memory buffer at the current memory buffer position.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        public String ReadString()
        {
            // Decode the string length - Write() encodes the string length as a 7-bit encoded
            // integer as a prefix to the string.
            Int32 stringLength = this.Read7BitEncodedInt32();

            // Check if the string is invalid.
            if (stringLength == 0)
            {
                // A zero-length prefix yields an empty string, and the position has already moved
                // past the prefix byte.
                return String.Empty;
            }

            // Check that there is a buffer to read from.
            if (this.length - this.position < stringLength)
            {
                throw new InvalidOperationException("Position was outside the bounds of the array.");
            }

            // Decode the bytes into a string.
            String result = this.encoding.GetString(this.buffer, this.position, stringLength);

            // Adjust the position to reflect the read.
            this.position += stringLength;

            return result;
        }

        /// <summary>
        ///		Reads a string from the buffer using an explicit index into the memory buffer.
        /// </summary>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the string.
        /// </param>
        /// <returns>
        ///		A string read from the buffer located at the specified index in the memory
        ///		buffer.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified index and value exceeds the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public String ReadString(Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Decode the string length - Write() encodes the string length as a 7-bit encoded
            // integer as a prefix to the string.
            index = this.origin + index;
            // bytesUsed records the size of the prefix so that the body can be read from just
            // after it.
            Int32 bytesUsed = 0;
            Int32 stringLength = this.Read7BitEncodedInt32(index, out bytesUsed);

            // Check if the string is invalid.
            if (stringLength == 0)
            {
                return String.Empty;
            }

            // Check that there is a buffer to read from.
            if (this.length - index - bytesUsed < stringLength)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Decode the bytes into a string.
            String result = this.encoding.GetString(this.buffer, index + bytesUsed, stringLength);

            return result;
        }

        /// <summary>
        ///		Read an unsigned 16-bit integer from the current position in the buffer.
        /// </summary>
        [CLSCompliant(false)]
        public UInt16 ReadUInt16()
        {
            // Get the bytes of the unsigned short.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(UInt16)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt16(bytes, 0);
        }

        /// <summary>
        ///		Read an unsigned 16-bit integer from the specified position in the buffer.
        /// </summary>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        [CLSCompliant(false)]
        public UInt16 ReadUInt16(Int32 index)
        {
            // Get the bytes of the unsigned short.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(UInt16)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt16(bytes, 0);
        }

        /// <summary>
        ///		Read an unsigned 32-bit integer from the current position in the buffer.
        /// </summary>
        [CLSCompliant(false)]
        public UInt32 ReadUInt32()
        {
            // Get the bytes of the unsigned integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(UInt32)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        ///		Read an unsigned 32-bit integer from the specified position in the buffer.
        /// </summary>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        [CLSCompliant(false)]
        public UInt32 ReadUInt32(Int32 index)
        {
            // Get the bytes of the unsigned integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(UInt32)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        ///		Read an unsigned 64-bit integer from the current position in the buffer.
        /// </summary>
        [CLSCompliant(false)]
        public UInt64 ReadUInt64()
        {
            // Get the bytes of the unsigned integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(UInt64)));

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        ///		Read an unsigned 64-bit integer from the specified position in the buffer.
        /// </summary>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        [CLSCompliant(false)]
        public UInt64 ReadUInt64(Int32 index)
        {
            // Get the bytes of the unsigned integer.
            Byte[] bytes = this.ReadBytes(Marshal.SizeOf(typeof(UInt64)), index);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        ///		Recycles the memory stream buffer, optionally discarding all data in the buffer.
        /// </summary>
        /// <param name="discard">
        ///		Value <b>true</b> if all existing data should be discarded; otherwise <b>false</b>.
        /// </param>
        /// <remarks>
        ///		The recyle method can be used to limit the need to read in large blocks of data
        ///		when managing continual events from a stream for asynchronous methods. The memory
        ///		buffer recycling destroys data from the begining of the buffer region up to the
        ///		current position of the stream, then it moves the memory buffer data to the beginning
        ///		of the buffer region and resets the position to the origin of the buffer region.
        /// </remarks>
        public void Recycle(Boolean discard)
        {
            // Check if all the data in the memory stream buffer should be destroyed.
            if (discard)
            {
                // Discarding sets the end back to the origin. The old bytes stay in the array
                // until later writes overwrite them or Expand zeroes them.
                this.length = this.origin;
            }
            else
            {
                // Calculate the length of the remaining region in the memory stream buffer.
                Int32 remainder = this.length - this.position;

                // Move the remainder of the data in the memory stream buffer to the beginning
                // of the buffer and adjust the length.
                if (remainder > 0)
                {
                    // BlockCopy handles source and destination ranges that overlap in the same
                    // array, which is the case whenever the data moves down.
                    Buffer.BlockCopy(this.buffer, this.position, this.buffer, this.origin, remainder);
                }
                this.length = this.origin + remainder;
            }

            // Reset the position to the origin of the buffer.
            this.position = this.origin;
        }

        /// <summary>
        ///		Writes the memory buffer contents to an array.
        /// </summary>
        /// <returns>
        ///		A byte array containing the contents of the memory buffer.
        /// </returns>
        public Byte[] ToArray()
        {
            // The copy covers exactly the region from the origin to the end, not the unused
            // capacity.
            Byte[] array = new Byte[this.length - this.origin];
            Buffer.BlockCopy(this.buffer, this.origin, array, 0, this.length - this.origin);
            return array;
        }

        /// <summary>
        ///		Writes a boolean value to the memory buffer at the current memory buffer position in
        ///		the specified byte order and adjusts the buffer position.
        /// </summary>
        /// <param name="value">
        ///		The boolean value to write to the memory buffer.
        /// </param>
        /// <remarks>
        ///		The boolean value is written to memory buffer as a single byte.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Boolean value)
        {
            // Expand the memory buffer.
            this.Expand(this.position + 1);

            // Write the bytes with the correct endianess.
            this.buffer[this.position++] = value ? (Byte)1 : (Byte)0;
        }

        /// <summary>
        ///		Writes a boolean value to the memory buffer at the specified buffer position in
        ///		the specified byte order and leaves the buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The boolean value to write to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the boolean.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The boolean value is written to memory buffer as a single byte. The memory
        ///		buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Boolean value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Calculate the index and check if their are enough bytes for the boolean.
            index = this.origin + index;
            // Index-based writes never grow the region. An offset at or past the length throws
            // instead.
            if (index >= this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Write the bytes with the correct endianess.
            this.buffer[index] = value ? (Byte)1 : (Byte)0;
        }

        /// <summary>
        ///		Writes a byte value to the memory buffer at the current memory buffer position in
        ///		the specified byte order and adjusts the buffer position.
        /// </summary>
        /// <param name="value">
        ///		The byte value to write to the memory buffer.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Byte value)
        {
            // Expand the memory buffer.
            this.Expand(this.position + 1);

            // Write the bytes with the correct endianess.
            this.buffer[this.position++] = value;
        }

        /// <summary>
        ///		Writes a byte value to the memory buffer at the specified buffer position in
        ///		the specified byte order and leaves the buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The byte value to write to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the byte.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Byte value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Calculate the index and check if their are enough bytes for the byte.
            index = this.origin + index;
            if (index >= this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Write the bytes with the correct endianess.
            this.buffer[index] = value;
        }

        /// <summary>
        ///		Writes a sequence of bytes to the memory buffer at the current memory buffer position
        ///		and adjusts the position.
        /// </summary>
        /// <param name="value">
        ///		The byte array value to write to the memory buffer.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the supplied byte array is a <b>null</b> reference.
        /// </exception>
        public void Write(Byte[] value)
        {
            // Check if the specified array is valid.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }

            // Write using an offset and the entire byte array length.
            this.Write(value, 0, value.Length);
        }

        /// <summary>
        ///		Writes a sequence of bytes from a byte array at a specified index in the memory
        ///		buffer and leaves the position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The byte value to write to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the bytes to write.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///		Thrown when the specified byte array is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Byte[] value, Int32 index)
        {
            // Check if the specified array is valid.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }

            // Write using an offset and the entire byte array length.
            this.Write(value, 0, value.Length, index);
        }

        /// <summary>
        ///		Writes a sequence of bytes from a byte array at the current memory buffer position
        ///		and adjusts the position.
        /// </summary>
        /// <param name="value">
        ///		The byte value to write to the memory buffer.
        /// </param>
        /// <param name="offset">
        ///		The zero-based byte offset in value at which to begin copying bytes to the memory
        ///		buffer.
        ///	</param>
        ///	<param name="count">
        ///		The number of bytes to be written to the memory buffer.
        /// </param>
        ///	<exception cref="ArgumentNullException">
        ///		Thrown when the supplied byte array value is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when either the specified offset or count is negative or when the either the
        ///		count or index exceed the specified value.
        /// </exception>
        public void Write(Byte[] value, Int32 offset, Int32 count)
        {
            // Validate arguments.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (offset + count > value.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");
            }

            // Expand the memory buffer.
            Int32 newposition = this.position + count;
            this.Expand(newposition);

            // Check if the length is smaller than the buffer copy block size
            if (count <= DefaultBlockCopySize)
            {
                // Do a manual copy because it is faster for small buffers.
                Int32 bytesCopied = count;
                // Up to 8 bytes are copied in a loop from the last byte to the first; larger
                // counts go through BlockCopy.
                while (--bytesCopied >= 0)
                {
                    this.buffer[this.position + bytesCopied] = value[offset + bytesCopied];
                }
            }
            else
            {
                // Write the specified byte buffer to the current position in memory buffer.
                Buffer.BlockCopy(value, offset, this.buffer, this.position, count);
            }

            // Adjust the position to reflect the write.
            this.position = newposition;
        }

        /// <summary>
        ///		Writes a sequence of bytes from a byte array to the memory buffer at a specified
        ///		index in the buffer and leaves the position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The byte value to write to the memory buffer.
        /// </param>
        /// <param name="offset">
        ///		The zero-based byte offset in value at which to begin copying bytes to the memory
        ///		buffer.
        ///	</param>
        ///	<param name="count">
        ///		The number of bytes to be written to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset to begin writing the bytes.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the supplied byte array value is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when either the specified offset, count or index is negative or when the
        ///		either the count or index exceed the specified value.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Byte[] value, Int32 offset, Int32 count, Int32 index)
        {
            // Validate arguments.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (offset + count > value.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");
            }

            // Calculate and check if their are enough bytes for the character.
            index = this.origin + index;
            // The whole range must already lie within the region, because this overload never
            // calls Expand.
            if (index + count > this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Check if the length is smaller than the buffer copy block size
            if (count <= DefaultBlockCopySize)
            {
                // Do a manual copy because it is faster for small buffers.
                Int32 bytesCopied = count;
                while (--bytesCopied >= 0)
                {
                    this.buffer[index + bytesCopied] = value[offset + bytesCopied];
                }
            }
            else
            {
                // Write the specified byte buffer to the current position in memory buffer.
                Buffer.BlockCopy(value, offset, this.buffer, index, count);
            }
        }

        /// <summary>
        ///		Writes a character value to the memory buffer at the current memory buffer position
        ///		and adjusts the position to reflect the write operation.
        /// </summary>
        /// <param name="value">
        ///		The character value to write to the memory buffer.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position is beyond the end of the buffer.
        /// </exception>
        public void Write(Char value)
        {
            // Encode a single character with the current encoding.
            Char[] chr = new Char[1] { value };
            Int32 bytesUsed;
            Int32 charsUsed;
            Boolean completed;
            // The byte count is measured first so that Expand can reserve the exact room before
            // the encoder writes.
            Int32 length = this.encoder.GetByteCount(chr, 0, 1, true);
            Int32 newPosition = this.position + length;

            // Expand the memory buffer if required.
            this.Expand(newPosition);

            // Encode the character with the current encoder.
            this.encoder.Convert(chr, 0, 1,
                this.buffer, this.position, this.length - this.position, true,
                out charsUsed, out bytesUsed, out completed);
            // The position moves by the bytes the encoder actually produced.
            this.position += bytesUsed;
        }

        /// <summary>
        ///		Writes a character value to the memory buffer at a specific index and leaves the
        ///		position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The character value to write to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset to begin writing the character.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Char value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Encode a single character with the current encoding.
            Char[] chr = new Char[1] { value };
            Int32 bytesUsed;
            Int32 charsUsed;
            Boolean completed;
            Int32 length = this.encoder.GetByteCount(chr, 0, 1, true);
            index = this.origin + index;

            // Check if their are enough bytes for the character.
            if (index + length > this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Encode the character with the current encoder.
            this.encoder.Convert(chr, 0, 1,
                this.buffer, index, this.length - index, true,
                out charsUsed, out bytesUsed, out completed);
        }

        /// <summary>
        ///		Write a sequence of character to the memory buffer at the current memory buffer position
        ///		and adjusts the buffer position.
        /// </summary>
        /// <param name="value">
        ///		The character array value to write to the memory buffer.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the supplied character array is a <b>null</b> reference.
        /// </exception>
        public void Write(Char[] value)
        {
            // Check if the specified array is valid.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }

            // Write using an offset and the entire character array length.
            this.Write(value, 0, value.Length);
        }

        /// <summary>
        ///		Writes a sequence of characters from a character array to the memory buffer at a specified
        ///		index in the buffer and leaves the position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The character value to write to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset to begin writing the characters value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the specified character array is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Char[] value, Int32 index)
        {
            // Check if the specified array is valid.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Write using an offset and the entire character array length.
            this.Write(value, 0, value.Length, index);
        }

        /// <summary>
        ///		Writes a sequence of characters from a character array at the current memory buffer position
        ///		and adjusts the position.
        /// </summary>
        /// <param name="value">
        ///		The character value to write to the memory buffer.
        /// </param>
        /// <param name="offset">
        ///		The zero-based character offset in value at which to begin copying bytes to the memory
        ///		buffer.
        ///	</param>
        ///	<param name="count">
        ///		The number of characters to be written to the memory buffer.
        /// </param>
        ///	<exception cref="ArgumentNullException">
        ///		Thrown when the supplied character array value is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when either the specified offset or count is negative.
        /// </exception>
        public void Write(Char[] value, Int32 offset, Int32 count)
        {
            // Validate arguments.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Non-negative number required.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // Determine the number of bytes required to encode the characters and allocate space.
            Int32 usedCount;
            Boolean completed;
            // The byte count for the whole slice is measured first, so a single Expand covers the
            // full write.
            Int32 length = this.encoder.GetByteCount(value, offset, count, true);
            Int32 newPosition = this.position + length;
            this.Expand(newPosition);

            // Write the specified byte buffer to the current position in memory buffer.
            this.encoder.Convert(value, offset, count,
                this.buffer, this.position, this.length - this.position, true,
                out usedCount, out length, out completed);

            // Adjust the position to reflect the write.
            this.position += length;
        }

        /// <summary>
        ///		Writes a sequence of characters from a character array to the memory buffer at a specified
        ///		index in the buffer and leaves the position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The character value to write to the memory buffer.
        /// </param>
        /// <param name="offset">
        ///		The zero-based character offset in value at which to begin copying bytes to the memory
        ///		buffer.
        ///	</param>
        ///	<param name="count">
        ///		The number of characters to be written to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset to begin writing the bytes.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///		Thrown when the supplied character array value is a <b>null</b> reference.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when either the specified offset, count or index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Char[] value, Int32 offset, Int32 count, Int32 index)
        {
            // Validate arguments.
            if (value == null)
            {
                throw new ArgumentNullException("value", "Value cannot be null.");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "offset", "Non-negative number required.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "count", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number required.");
            }

            // Determine the number of bytes required to encode the characters.
            Int32 usedCount;
            Boolean completed;
            Int32 length = this.encoder.GetByteCount(value, offset, count, true);
            index = this.origin + index;

            // Check if their are enough bytes for the characters.
            if (index + length > this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Write the specified byte buffer to the current position in memory buffer.
            this.encoder.Convert(value, offset, count,
                this.buffer, index, this.length - index, true,
                out usedCount, out length, out completed);
        }

        /// <summary>
        ///		Writes a 64-bit floating-point value to the memory buffer at the current memory
        ///		buffer position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit floating-point value to write to the memory stream buffer at the
        ///		current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Double value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 64-bit floating-point value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit floating-point value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		64-bit floating-point value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Double value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse orider if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a 32-bit integer value to the memory buffer at the current memory buffer
        ///		position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Int32 value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 32-bit integer value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit integer value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		32-bit integer value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Int32 value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a 64-bit integer value to the memory buffer at the current memory buffer
        ///		position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Int64 value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 64-bit integer value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit integer value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		64-bit integer value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Int64 value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a 32-bit single-precission floating-point value to the memory buffer at the
        ///		current memory buffer position in the specified byte order and adjusts the memory
        ///		buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit single-precission floating-point value to write to the memory stream buffer
        ///		at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Single value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 32-bit single-precission floating-point value to the memory buffer at a
        ///		specific index and leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit single-precission floating-point value to write to the memory buffer at the
        ///		specified buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		32-bit single-precission floating-point value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Single value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a 16-bit integer value to the memory buffer at the current memory buffer
        ///		position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 16-bit integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        public void Write(Int16 value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 16-bit integer value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 16-bit integer value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		16-bit integer value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(Int16 value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a string to the memory buffer at the current buffer position.
        /// </summary>
        /// <param name="value">
        ///		The string to write to the memory buffer.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the position is past the end of the buffer.
        /// </exception>
        public void Write(String value)
        {
            // Allow a null reference to be a empty string.
            if (value == null)
            {
                value = String.Empty;
            }

            // Encode the string.
            Byte[] bytes = this.encoding.GetBytes(value);

            // Encode the string length - Write() encodes the string length as a 7-bit encoded
            // integer as a prefix to the string.
            this.Write7BitEncodedInt32(bytes.Length);

            // Ensure their is room for the string data.
            this.Expand(this.position + bytes.Length);

            // Write the string to the buffer
            Buffer.BlockCopy(bytes, 0, this.buffer, this.position, bytes.Length);

            // Increase the position by the number of string bytes written.
            this.position += bytes.Length;
        }

        /// <summary>
        ///		Writes a string to the specified index in the buffer.
        /// </summary>
        /// <param name="value">
        ///		The string value to write to the memory buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the location to write the string.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index is beyond the end of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        public void Write(String value, Int32 index)
        {
            // Allow a null reference to be a empty string.
            if (value == null)
            {
                value = String.Empty;
            }

            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number required.");
            }

            // Calculate the index and check if their are enough bytes for the string.
            index = this.origin + index;

            // Encode the string.
            Byte[] bytes = this.encoding.GetBytes(value);

            // Encode the string length - Write() encodes the string length as a 7-bit encoded
            // integer as a prefix to the string.
            Int32 lengthBytes;
            this.Write7BitEncodedInt32(bytes.Length, index, out lengthBytes);
            // The body starts immediately after the prefix, however many bytes the prefix took.
            index += lengthBytes;

            // Check that the there are enough bytes for the string.
            if (index + bytes.Length > this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Write the string
            Buffer.BlockCopy(bytes, 0, this.buffer, index, bytes.Length);
        }

        /// <summary>
        ///		Writes a 16-bit unsigned integer value to the memory buffer at the current memory buffer
        ///		position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 16-bit unsigned integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public void Write(UInt16 value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 16-bit unsigned integer value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 16-bit unsigned integer value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		16-bit unsigned integer value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        [CLSCompliant(false)]
        public void Write(UInt16 value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a 32-bit unsigned integer value to the memory buffer at the current memory buffer
        ///		position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit unsigned integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public void Write(UInt32 value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 32-bit unsigned integer value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit unsigned integer value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		32-bit unsigned integer value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        [CLSCompliant(false)]
        public void Write(UInt32 value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a 64-bit unsigned integer value to the memory buffer at the current memory buffer
        ///		position in the specified byte order and adjusts the memory buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit unsigned integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        [CLSCompliant(false)]
        public void Write(UInt64 value)
        {
            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes);
        }

        /// <summary>
        ///		Writes a 64-bit unsigned integer value to the memory buffer at a specific index and
        ///		leaves the memory buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 64-bit unsigned integer value to write to the memory buffer at the specified
        ///		buffer position.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the specified buffer to write the
        ///		64-bit unsigned integer value.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified index is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the specified position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>
        ///		The memory buffer position remains unchanged by this method.
        /// </remarks>
        [CLSCompliant(false)]
        public void Write(UInt64 value, Int32 index)
        {
            // Check that the index is valid.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "Non-negative number required.");
            }

            // Get and possibly reverse the bytes to write to the buffer.
            Byte[] bytes = BitConverter.GetBytes(value);

            // If requested in a byte-reverse i rder if they are different than the
            // current system.
            if (this.isBigEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Write the value.
            Write(bytes, index);
        }

        /// <summary>
        ///		Writes a fixed length string to the memory buffer at the current buffer position and
        ///		adavances the buffer position by the fixed count length.
        /// </summary>
        /// <param name="value">
        ///		The string value to set at the specified index to the memory buffer.
        /// </param>
        /// <param name="count">
        ///		The count of bytes to reserve for the fixed length string.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count is negative.
        /// </exception>
        /// <remarks>
        ///		<para>
        ///			The current position is advanced by the the value of the specified length in bytes.
        ///			The string is right-padded with nulls if the number of bytes is less than the specified
        ///			count.
        ///		</para>
        ///	</remarks>
        public void WriteFixedString(String value, Int32 count)
        {
            // Allow a null reference to be a empty string.
            if (value == null)
            {
                value = String.Empty;
            }

            // Validate the count.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // Check that the string fits in the reserved count.
            Int32 length = this.encoding.GetByteCount(value);
            if (length > count)
            {
                throw new ArgumentOutOfRangeException("count",
                    "Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");
            }

            // Encode the value and add any padded nulls.
            Byte[] bytes = new Byte[count];
            this.encoding.GetBytes(value, 0, value.Length, bytes, 0);

            // Write the fixed length string to the buffer.
            this.Write(bytes);
        }

        /// <summary>
        ///		Writes a fixed length string to the memory buffer at the specifed location in the
        ///		buffer and leaves the current buffer position at its current location.
        /// </summary>
        /// <param name="value">
        ///		The string value to set at the specified index to the memory buffer.
        /// </param>
        /// <param name="count">
        ///		The count of bytes to reserve for the fixed length string.
        /// </param>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location to write the fixed length
        ///		string.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///		Thrown when the specified count or index is negative.
        /// </exception>
        /// <remarks>
        ///		<para>
        ///			The memory buffer position remains unchanged by this method.
        ///			The string is right-padded with nulls if the number of bytes is less than the specified
        ///			count.
        ///		</para>
        ///	</remarks>
        public void WriteFixedString(String value, Int32 count, Int32 index)
        {
            // Allow a null reference to be a empty string.
            if (value == null)
            {
                value = String.Empty;
            }

            // Validate the count.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Non-negative number required.");
            }

            // Check that the string fits in the reserved count.
            Int32 length = this.encoding.GetByteCount(value);
            // Text that is longer than count throws before anything is written.
            if (length > count)
            {
                throw new ArgumentOutOfRangeException("count",
                    "Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection.");
            }

            // Encode the value and add any padded nulls.
            Byte[] bytes = new Byte[count];
            this.encoding.GetBytes(value, 0, value.Length, bytes, 0);

            // Write the fixed length string to the buffer.
            this.Write(bytes, index);
        }

        #endregion

        #region Utility Functions

        /// <summary>
        ///		Reads a 7-bit encoded unsigned integer from the current memory buffer position.
        /// </summary>
        /// <returns>
        ///		A value read from the memory buffer at the current position.
        /// </returns>
        /// <exception cref="FormatException">
        ///		Thrown when the data being read is in a invalid 7-bit integer encoding.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        private Int32 Read7BitEncodedInt32()
        {
            Byte b;
            Int32 value = 0;
            Int32 shift = 0;
            do
            {
                // Check if the number of bytes used for the string length is too large.
                if (shift == 5 * 7)
                {
                    throw new FormatException("Too many bytes in what should have been a 7 bit encoded Int32.");
                }

                // Check if their are enough bytes for the character.
                if (this.position >= this.length)
                {
                    throw new InvalidOperationException("Position was outside the bounds of the array.");
                }

                // Read the next byte.
                b = this.buffer[this.position++];

                // Decode the length of the string - decoded 7-bits at a time with the 8th bit
                // indicating a continuation byte.
                value |= (b & 0x7f) << shift;

                // Goto the next shift for 7-bit segments of the value.
                shift += 7;
            } while ((b & 0x80) != 0);

            return value;
        }

        /// <summary>
        ///		Reads a 7-bit encoded unsigned integer from the specified index in the memory buffer
        ///		and does not change the current position.
        /// </summary>
        /// <param name="index">
        ///		The zero-based byte offset of the starting location of the 7-bit encoded unsigned integer.
        /// </param>
        /// <param name="bytesUsed">
        ///		The number of bytes used to encode the value.
        /// </param>
        /// <exception cref="FormatException">
        ///		Thrown when the data being read is in a invalid 7-bit integer encoding.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the end of the buffer is reached.
        /// </exception>
        private Int32 Read7BitEncodedInt32(Int32 index, out Int32 bytesUsed)
        {
            Byte b;
            Int32 value = 0;
            Int32 shift = 0;
            bytesUsed = 0;
            do
            {
                // Check if the number of bytes used for the string length is too large.
                if (shift == 5 * 7)
                {
                    throw new FormatException("Too many bytes in what should have been a 7 bit encoded Int32.");
                }

                // Check if their are enough bytes for the character.
                if (index >= this.length)
                {
                    throw new InvalidOperationException("Index was outside the bounds of the array.");
                }

                // Read the next byte.
                b = this.buffer[index++];
                bytesUsed++;

                // Decode the length of the string - decoded 7-bits at a time with the 8th bit
                // indicating a continuation byte.
                value |= (b & 0x7f) << shift;

                // Goto the next shift for 7-bit segments of the value.
                shift += 7;
            } while ((b & 0x80) != 0);

            return value;
        }

        /// <summary>
        ///		Writes a 7-bit encoded unsigned int value to the memory buffer at the current memory
        ///		buffer position and advances the buffer position.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit unsigned integer value to write to the memory stream buffer at the current position.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the current position and count exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>7-bit encoding, also known as Little-Endian Base 128 (LEB128)</remarks>
        private void Write7BitEncodedInt32(Int32 value)
        {
            // Convert to a 32-bit unsigned integer in order to perform the shift operation.
            UInt32 remainder = (UInt32)value;

            // Encode the value.
            while (remainder >= 0x80)
            {
                // Expand the memory buffer to the next position if required.
                this.Expand(this.position + 1);

                // Encode the byte by shifting by 7 bits and setting the
                // bit denoting that the length is longer than a single byte.
                this.buffer[this.position++] = (Byte)(remainder | 0x80);

                // Move the next seven bits, will decode the next 7 bits of the
                // the value.
                remainder = remainder >> 7;
            }

            // Encode the value.
            this.Expand(this.position + 1);
            this.buffer[this.position++] = (Byte)remainder;
        }

        /// <summary>
        ///		Writes a 7-bit encoded unsigned int value to the memory buffer at the specified index
        ///		and leaves the buffer position unchanged.
        /// </summary>
        /// <param name="value">
        ///		The 32-bit unsigned integer value to write to the memory stream buffer.
        /// </param>
        /// <param name="index">
        ///		The zero-based index of the byte location in the buffer to write the encoded value.
        /// </param>
        /// <param name="bytesUsed">
        ///		The number of bytes used to encode the value.
        /// </param>
        /// <exception cref="InvalidOperationException">
        ///		Thrown when the index and encoded length exceed the bounds of the buffer.
        /// </exception>
        /// <remarks>7-bit encoding, also known as Little-Endian Base 128 (LEB128)</remarks>
        private void Write7BitEncodedInt32(Int32 value, Int32 index, out Int32 bytesUsed)
        {
            // Convert to a 32-bit unsigned integer in order to perform the shift operation.
            UInt32 remainder = (UInt32)value;
            bytesUsed = 0;

            // Encode the value.
            while (remainder >= 0x80)
            {
                // Check if their are enough bytes for the character.
                if (index >= this.length)
                {
                    throw new InvalidOperationException("Index was outside the bounds of the array.");
                }

                // Encode the byte by shifting by 7 bits and setting the
                // bit denoting that the length is longer than a single byte.
                this.buffer[index++] = (Byte)(remainder | 0x80);
                bytesUsed++;

                // Move the next seven bits, will decode the next 7 bits of the
                // the value.
                remainder = remainder >> 7;
            }

            // Check if their are enough bytes for the character.
            if (index >= this.length)
            {
                throw new InvalidOperationException("Index was outside the bounds of the array.");
            }

            // Encode the value.
            this.buffer[index] = (Byte)remainder;
            bytesUsed++;
        }

        #endregion

        #region Private Constants

        /// <summary>The default capacity of a new memory buffer in bytes.</summary>
        private const Int32 DefaultCapacity = 65536;

        /// <summary>The minimum size of the underlying buffer when it has to grow.</summary>
        private const Int32 DefaultIncrementSize = 256;

        /// <summary>The largest number of bytes that are copied manually instead of by block copy.</summary>
        private const Int32 DefaultBlockCopySize = 8;

        #endregion

        #region Private Fields

        /// <summary>Contains the origin of the memory buffer within the buffer.</summary>
        private readonly Int32 origin;

        /// <summary>The underlying buffer stream buffer.</summary>
        private Byte[] buffer;

        /// <summary>The decoder object used for decoding characters.</summary>
        private Decoder decoder;

        /// <summary>The encoder object used for encoding characters.</summary>
        private Encoder encoder;

        /// <summary>Contains the encoding used for encoding/decoding characters.</summary>
        private Encoding encoding;

        /// <summary>Represents the byte-order that the stream buffer is using.</summary>
        private Boolean isBigEndian;

        /// <summary>Contains the length of the valid stream buffer in the underlying stream buffer.</summary>
        private Int32 length;

        /// <summary>Contains the current position within the underlying memory stream buffer.</summary>
        private Int32 position;

        #endregion

        #region Public Constants

        /// <summary>
        ///		Contains a value indicating if the current execution machine is a processor to
        ///		represents data in little-endian byte order.
        /// </summary>
        public static readonly Boolean IsLittleEndian = BitConverter.IsLittleEndian;

        #endregion
    }
}
