using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace RenteTo.Common.Media.Id3
{
    /// <summary>
    /// Represents an ID3v2 encoding method.
    /// </summary>
    public enum Id3v2EncodingMethod
    {
        /// <summary>
        /// The ASCII encoding.
        /// </summary>
        Ascii,

        /// <summary>
        /// The Unicode encoding.
        /// </summary>
        Unicode,

        /// <summary>
        /// The big-endian Unicode encoding.
        /// </summary>
        BigEndianUnicode,

        /// <summary>
        /// The UTF-8 encoding.
        /// </summary>
        Utf8,
    }

    /// <summary>
    /// Reads data from an ID3v2 tag.
    /// </summary>
    public class Id3v2Reader
    {
        /// <summary>
        /// Buffers are always sized in multiples of this many bytes.
        /// </summary>
        private const int BlockSize = 16;

        private Stream stream;
        private byte[] buffer;
        /// <summary>
        /// buffer[position..length) holds bytes already taken from the stream but not yet returned.
        /// The rule 0 ≤ position ≤ length ≤ buffer.Length holds between calls.
        /// </summary>
        private int position;
        private int length;
        /// <summary>
        /// The stream offset where the tag ends. It covers the whole stream until SetTagLength
        /// narrows it.
        /// </summary>
        private long endOfTag;
        
        /// <summary>
        /// Creates an instance of the <see cref="Id3v2Reader" /> class.
        /// </summary>
        /// <param name="stream">
        /// A stream from which to read the data.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="stream" /> is a null reference.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ArgumentNullException is already declared.")]
        public Id3v2Reader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            this.stream = stream;
            this.buffer = new byte[BlockSize];
            // Stream.Length, and the later use of Position, require a seekable stream.
            this.endOfTag = this.stream.Length;
        }

        /// <summary>
        /// Gets the number of remaining bytes available for reading.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA1806:DoNotIgnoreMethodResults",
            Justification = "Stream.Position property code contracts.")]
        public long RemainingBytes
        {
            get
            {
                // Counts the bytes left in the stream before endOfTag plus the bytes buffered but
                // unread. With endOfTag 1034, Position 32, length 32 and position 10, the result
                // is 1002 + 22 = 1024.
                return this.endOfTag - stream.Position + length - position;
            }
        }

        /// <summary>
        /// Gets the length of the string by searching for a single null character, or
        /// double null for Unicode encodings getting the information if available.
        /// </summary>
        /// <param name="maxCount">
        /// The maximum length of the string to search.
        /// </param>
        /// <param name="encodingMethod">
        /// The encoding of the string.
        /// </param>
        /// <returns>
        /// The length of the string in bytes.
        /// </returns>
        public int GetStringLength(int maxCount, Id3v2EncodingMethod encodingMethod)
        {
            // Single-byte encodings end at one zero byte. UTF-16 ends at two zero bytes that form
            // one code unit, which means a zero at an odd offset directly after another zero.
            bool single = encodingMethod != Id3v2EncodingMethod.Unicode
                && encodingMethod != Id3v2EncodingMethod.BigEndianUnicode;

            bool isNull = false;

            for (int i = 0; i < maxCount; i++)
            {
                // This only peeks: bytes are buffered, but position does not move. Reading past
                // the end of the stream throws EndOfStreamException.
                FillBuffer(i + 1);

                if (buffer[position + i] == 0)
                {
                    // For example, the UTF-16 bytes 41 00 00 00 return 4. The zeros at offsets 1
                    // and 2 straddle two code units and do not end the string.
                    if (single || (isNull && i % 2 == 1))
                    {
                        return i + 1;
                    }
                    else
                    {
                        isNull = true;
                    }
                }
                else
                {
                    isNull = false;
                }
            }

            // If no terminator is found within maxCount, the whole span counts as the string.
            return maxCount;
        }

        /// <summary>
        /// Reads the compressed data from the remainder of the current tag, advancing the
        /// position of the reader.
        /// </summary>
        /// <param name="compressedLength">
        /// The length of the compressed data.
        /// </param>
        /// <returns>
        /// The length of the decompressed data in the buffer.
        /// </returns>
        public int Inflate(int compressedLength)
        {
            // The first four bytes are the big-endian decompressed size, so a shorter block cannot
            // be valid.
            if (compressedLength < 4)
            {
                throw new ArgumentOutOfRangeException("compressedLength", "Compressed length must be geator or equal to four.");
            }

            int decompressedLength = this.ReadBigEndianInt32();
            // A size with its top bit set reads as negative.
            if (decompressedLength < 0)
            {
                throw new Id3v2Exception("The decompressed length of the frame is invalid.");
            }

            compressedLength -= 4;

            // The whole compressed block must sit contiguously in the buffer for the MemoryStream
            // to wrap it.
            this.FillBuffer(compressedLength);
            // These are bytes already pulled from the stream past the compressed block. The stream
            // cannot supply them again, so they are appended after the decompressed data below.
            int remainingLength = (length - position - compressedLength);

            byte[] decompressed;
            MemoryStream compressed = null;
            ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream zipStream = null;
            try
            {
                compressed = new MemoryStream(buffer, position, compressedLength);
                zipStream = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(compressed);
                decompressed = ReadInflated(zipStream, decompressedLength, remainingLength);
            }
            finally
            {
                // compressed is cleared once the inflater exists, so it is disposed here only when
                // creating the inflater failed.
                if (zipStream != null)
                {
                    zipStream.Dispose();
                    compressed = null;
                }

                if (compressed != null)
                {
                    compressed.Dispose();
                }
            }

            if (remainingLength > 0)
            {
                // The leftover bytes follow the decompressed data directly, so reading continues
                // without a gap.
                Buffer.BlockCopy(buffer, position + compressedLength, decompressed, decompressedLength, remainingLength);
            }

            // From here on, reads come from the decompressed data. The stream position is not
            // changed.
            buffer = decompressed;
            position = 0;
            length = decompressedLength + remainingLength;
            
            return decompressedLength;
        }

        private static byte[] ReadInflated(Stream source, int count, int extra)
        {
            using (var output = new MemoryStream())
            {
                var chunk = new byte[4096];
                int total = 0;

                while (total < count)
                {
                    // Never asks for more than count bytes, so compressed data beyond the declared
                    // size is not read.
                    int read = source.Read(chunk, 0, Math.Min(chunk.Length, count - total));
                    if (read <= 0)
                    {
                        break;
                    }

                    output.Write(chunk, 0, read);
                    total += read;
                }

                if (total < count)
                {
                    throw new Id3v2Exception("The compressed frame data is shorter than its declared length.");
                }

                // The array has room for count + extra, rounded up to the next multiple of 16, so
                // Inflate can append the leftover bytes. For example, count 100 and extra 7 give
                // 112.
                var result = new byte[(((count + extra) / BlockSize) + 1) * BlockSize];
                // GetBuffer returns the whole backing array, which can be longer than what was
                // written, so only total bytes are copied.
                Buffer.BlockCopy(output.GetBuffer(), 0, result, 0, total);
                return result;
            }
        }

        /// <summary>
        /// Returns the next available byte from the data stream, but does not advance
        /// the position of the reader.
        /// </summary>
        /// <returns>
        /// The next available byte from the tag.
        /// </returns>
        public byte PeekByte()
        {
            FillBuffer(1);
            return buffer[position];
        }

        /// <summary>
        /// Reads the next two bytes from the current data stream and advances the
        /// position of the data stream by two bytes.
        /// </summary>
        /// <returns>
        /// A value representing two bytes read in a big-endian format and advances
        /// the position of the reader.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1025:ReplaceRepetitiveArgumentsWithParamsArray",
            Justification = "Method invocations would become excessive.")]
        public int ReadBigEndianInt16()
        {
            FillBuffer(2);
            // C# evaluates operands left to right, so the first byte becomes the high byte: 12 34
            // gives 0x1234.
            return (buffer[position++] << 8)
                | (buffer[position++]);
        }

        /// <summary>
        /// Reads the next four bytes from the current data stream and advances the
        /// position of the reader by four bytes.
        /// </summary>
        /// <returns>
        /// A value representing four bytes read in a big-endian format and advances the
        /// position of the reader.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1025:ReplaceRepetitiveArgumentsWithParamsArray",
            Justification = "Method invocations would become excessive.")]
        public int ReadBigEndianInt32()
        {
            FillBuffer(4);
            // A first byte of 0x80 or more makes the result negative.
            return (buffer[position++] << 24)
                | (buffer[position++] << 16)
                | (buffer[position++] << 8)
                | (buffer[position++]);
        }

        /// <summary>
        /// Reads the next one to four bytes from the current data stream and advances the
        /// position of the reader by the number of bytes read.
        /// </summary>
        /// <param name="count">
        /// The exact number of bytes to read.
        /// </param>
        /// <returns>
        /// A value representing one to four bytes read in a big-endian format and advances
        /// the position of the reader.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when <paramref name="count" /> is not a value between one and four.
        /// </exception>
        public int ReadBigEndianInt32(int count)
        {
            if (count < 1 || count > 4)
            {
                throw new ArgumentOutOfRangeException(
                    "count", "Count must contain a value between 1 and 4.");
            }

            int value = 0;

            FillBuffer(count);
            // Shifts start at (count - 1) × 8. For example, count 3 with bytes 01 02 03 gives
            // 0x010203 = 66051.
            for (int i = (count - 1) * 8; i >= 0; i -= 8)
            {
                value = value | (buffer[position++] << i);
            }

            return value;
        }

        /// <summary>
        /// Reads the next byte from the current data stream and advances the position of
        /// the reader by one byte.
        /// </summary>
        /// <returns>
        /// The next byte from the current data stream.
        /// </returns>
        public byte ReadByte()
        {
            FillBuffer(1);
            return buffer[position++];
        }

        /// <summary>
        /// Reads bytes from the current data stream and advances the position the reader
        /// by the number of bytes necessary to fill the specified array.
        /// </summary>
        /// <param name="count">
        /// The exact number of bytes to read.
        /// </param>
        /// <returns>
        /// An array exactly filled with the specified number of bytes from the stream.
        /// </returns>
        public byte[] ReadBytes(int count)
        {
            // A negative count throws in FillBuffer before anything is allocated. A count of zero
            // returns an empty array.
            FillBuffer(count);

            var bytes = new byte[count];
            Buffer.BlockCopy(buffer, position, bytes, 0, count);
            position += count;

            return bytes;
        }

        /// <summary>
        /// Reads an ID3v2 string from the current stream and advances the current position
        /// of the stream by the number of bytes specified using the specified encoding method.
        /// </summary>
        /// <param name="count">
        /// The exact number of bytes to read.
        /// </param>
        /// <param name="encodingMethod">
        /// The encoding method of the string.
        /// </param>
        /// <returns>
        /// The string being read from the current data stream.
        /// </returns>
        /// <exception cref="Id3v2Exception">
        /// Thrown when the specified <paramref name="encodingMethod" /> is not supported.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1026:DefaultParametersShouldNotBeUsed",
            Justification = "False positive.")]
        public string ReadString(int count, Id3v2EncodingMethod encodingMethod)
        {
            string result = null;
            FillBuffer(count);

            switch (encodingMethod)
            {
                case Id3v2EncodingMethod.Ascii:
                    // Encoding.ASCII turns bytes above 127 into '?'.
                    result = Encoding.ASCII.GetString(buffer, position, count);
                    break;
                case Id3v2EncodingMethod.Unicode:
                    result = Encoding.Unicode.GetString(buffer, position, count);
                    break;
                case Id3v2EncodingMethod.BigEndianUnicode:
                    result = Encoding.BigEndianUnicode.GetString(buffer, position, count);
                    break;
                case Id3v2EncodingMethod.Utf8:
                    result = Encoding.UTF8.GetString(buffer, position, count);
                    break;
            }

            // Only reached for a value outside the enum.
            if (result == null)
            {
                throw new Id3v2Exception("The encoding method is not supported.");
            }

            // The position advances by the full count, even though trailing NULs are trimmed from
            // the result.
            position += count;

            // Trailing NULs are removed first, then white space on both ends. A NUL inside the
            // string is kept.
            return result.TrimEnd('\0').Trim();
        }

        /// <summary>
        /// Reads the next one to four bytes from the current data stream and advances the
        /// position of the reader by the number of bytes read.
        /// </summary>
        /// <param name="count">
        /// The exact number of bytes to read.
        /// </param>
        /// <returns>
        /// A value representing one to four bytes read in a synchronisation-safe big-endian
        /// format and advances the position of the reader.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when <paramref name="count" /> is not a value between one and four.
        /// </exception>
        /// <exception cref="Id3v2Exception">
        /// Thrown when an invalid byte is read.
        /// </exception>
        public int ReadSynchSafeInt32(int count)
        {
            if (count < 1 || count > 4)
            {
                throw new ArgumentOutOfRangeException(
                    "count", "Count must contain a value between 1 and 4.");
            }

            int value = 0;

            FillBuffer(count);
            // Each byte carries seven bits, so count 4 reaches at most 268,435,455. The check runs
            // before position advances, so on failure the bad byte is still unread.
            for (int i = (count - 1) * 7; i >= 0; i -= 7)
            {
                if (buffer[position] > 127)
                {
                    throw new Id3v2Exception("The synch safe integer is invalid.");
                }

                value = value | (buffer[position++] << i);
            }

            return value;
        }

        /// <summary>
        /// Reads the next one to eight bytes from the current data stream and advances the
        /// position of the reader by the number of bytes read.
        /// </summary>
        /// <param name="count">
        /// The exact number of bytes to read.
        /// </param>
        /// <returns>
        /// A value representing one to eight bytes read in a synchronisation-safe big-endian
        /// format and advances the position of the reader.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when <paramref name="count" /> is not a value between one and eight.
        /// </exception>
        /// <exception cref="Id3v2Exception">
        /// Thrown when an invalid byte is read.
        /// </exception>
        public long ReadSynchSafeInt64(int count)
        {
            if (count < 1 || count > 8)
            {
                throw new ArgumentOutOfRangeException(
                    "count", "Count must contain a value between 1 and 8.");
            }

            long value = 0;

            FillBuffer(count);
            for (int i = (count - 1) * 7; i >= 0; i -= 7)
            {
                if (buffer[position] > 127)
                {
                    throw new Id3v2Exception("The synch safe integer is invalid.");
                }

                // The byte is cast to long before shifting. With int, the shift count would be
                // taken modulo 32, and shifts here reach 49 for count 8.
                value = value | ((long)buffer[position++] << i);
            }

            return value;
        }

        /// <summary>
        /// Sets the end of the tag based on its size, so that <see cref="RemainingBytes" />
        /// can be calculated properly.
        /// </summary>
        /// <param name="size">
        /// The length of the tag excluding its header.
        /// </param>
        public void SetTagLength(int size)
        {
            // Stream.Position - length + position is the number of bytes the reader has consumed.
            // For example, Position 16, length 16, position 10 and size 1014 set endOfTag to 1024.
            this.endOfTag = this.stream.Position - this.length + this.position + size;
        }

        /// <summary>
        /// Reads the unsynchronised tag data, removing each null byte that directly
        /// follows a $FF byte.
        /// </summary>
        /// <param name="count">
        /// The number of bytes to read, which may be larger than the unsafe data length.
        /// </param>
        /// <returns>
        /// The length of the unsafe data.
        /// </returns>
        public int Unsafe(int count)
        {
            // sync starts true, so the first byte is always kept. For example, FF 00 00 becomes FF
            // 00: the zero after FF is dropped, and because the dropped byte is not FF, the next
            // zero is kept.
            bool sync = true;

            this.FillBuffer(count);

            int source = position;
            int destination = position;

            // destination never passes source, so compacting in place never overwrites input that
            // has not yet been read.
            while (source < position + count)
            {
                byte value = buffer[source++];

                if (sync || value != 0)
                {
                    buffer[destination++] = value;
                }

                sync = value != 0xFF;
            }

            // If there are remaining unused bytes, remove them and clear
            int discarded = source - destination;
            if (discarded > 0)
            {
                // Move the rest of the buffer after the padding.
                if (length > source)
                {
                    // Bytes buffered past the block shift left to close the gap.
                    Buffer.BlockCopy(buffer, source, buffer, destination, length - source);
                }

                // Adjust the length and clear the remaining bytes.
                length -= discarded;
                Array.Clear(buffer, length, discarded);
            }

            // The returned length is never more than count.
            return destination - position;
        }

        /// <summary>
        /// Called when data needs to be read in to the buffer, copying any existing
        /// bytes to the new buffer.
        /// </summary>
        /// <param name="count">
        /// The number of bytes that are needed in the buffer.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when count is not a non-negative number.
        /// </exception>
        /// <exception cref="EndOfStreamException">
        /// Thrown when reading beyond the end of the stream.
        /// </exception>
        protected virtual void FillBuffer(int count)
        {
            // On return, at least count unread bytes start at position. position itself does not
            // advance.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Non-negative number required.");
            }

            // When the buffer must grow, its new size is count rounded up past the next multiple
            // of 16: 20 gives 32, and 32 gives 48.
            int remainingInBuffer = length - position;
            
            // Is buffer large enough for available bytes and requested bytes?
            if (count > remainingInBuffer)
            {
                // Is buffer too small for requested bytes?
                if (count > buffer.Length)
                {
                    // Create a new buffer large enough for the available and requested bytes.
                    byte[] temp = new byte[(count / BlockSize + 1) * BlockSize];

                    // Copy any remaining bytes from the old buffer to the new buffer.
                    if (remainingInBuffer > 0)
                    {
                        Buffer.BlockCopy(buffer, position, temp, 0, remainingInBuffer);
                    }

                    // Reset the position and assign the new buffer.
                    buffer = temp;
                    position = 0;
                }
                else if (count > buffer.Length - length)
                {
                    // Copy any remaining bytes to the start of the buffer.
                    if (remainingInBuffer > 0)
                    {
                        // Buffer.BlockCopy handles source and destination ranges that overlap in
                        // the same array.
                        Buffer.BlockCopy(buffer, position, buffer, 0, remainingInBuffer);
                    }

                    if (count < buffer.Length)
                    {
                        // Clear the remaining part of the buffer.
                        Array.Clear(buffer, count, buffer.Length - count);
                    }

                    // Reset the position of the buffer.
                    position = 0;
                }

                // Recalculate the length of the data in the buffer.
                length = position + count;

                // Read bytes into the buffer until the counted number of bytes are read.
                int sourcePosition = position + remainingInBuffer;

                // Only count - remainingInBuffer bytes are requested, so the stream is never read
                // beyond what callers ask for; RemainingBytes depends on this.
                int read = 0;

                if (count == 1)
                {
                    // remainingInBuffer is zero on this path, so the byte lands at position.
                    // ReadByte returns -1 at the end of the stream.
                    read = stream.ReadByte();
                    if (read == -1)
                    {
                        throw new EndOfStreamException("Unable to read beyond the end of the stream.");
                    }

                    buffer[sourcePosition] = (byte)read;
                    return;
                }

                do
                {
                    // Stream.Read may return fewer bytes than asked for, hence the loop. A result
                    // of zero means the stream has ended.
                    read = stream.Read(buffer, sourcePosition, length - sourcePosition);
                    if (read == 0)
                    {
                        throw new EndOfStreamException("Unable to read beyond the end of the stream.");
                    }

                    sourcePosition += read;
                }
                while (sourcePosition < length);
            }
        }
    }
}
