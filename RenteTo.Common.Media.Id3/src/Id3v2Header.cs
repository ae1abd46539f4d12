using System;
using System.Diagnostics.CodeAnalysis;

namespace RenteTo.Common.Media.Id3
{
    /// <summary>
    /// Represents an ID3v2 tag header.
    /// </summary>
    public class Id3v2Header
    {
        /// <summary>
        /// Gets the identifier of the ID3v2 tag.
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets the verison of the ID3v2 tag.
        /// </summary>
        public byte Version { get; private set; }

        /// <summary>
        /// Gets the revision of the ID3v2 tag.
        /// </summary>
        public byte Revision { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the synchronisation scheme is applied across
        /// the entire tag.
        /// </summary>
        public bool IsUnsynchronized { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the tag has an extended header.
        /// </summary>
        public bool HasExtendedHeader { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the tag has experimental data.
        /// </summary>
        public bool IsExperimental { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the tag contains a footer header.
        /// </summary>
        public bool HasFooter { get; private set; }

        /// <summary>
        /// Gets the size of the tag excluding this header.
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// Gets the size of the tag data.
        /// </summary>
        public int DataLength { get; private set; }

        /// <summary>
        /// Reads an ID3v2 tag header.
        /// </summary>
        /// <param name="reader">
        /// An ID3v2 reader from which to read the tag header.
        /// </param>
        /// <param name="identifier">
        /// The identifier of the tag to read.
        /// </param>
        /// <returns>
        /// The tag header that was constructed from data in the specified ID3v2 reader.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="reader" /> is a null reference.
        /// </exception>
        /// <exception cref="Id3v2Exception">
        /// Thrown when the version number of the tag is not supported, or when flags the
        /// tag cannot be assigned due to illegal values.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ArgumentNullException is already declared.")]
        public static Id3v2Header Read(Id3v2Reader reader, string identifier)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Ten bytes is the fixed header: three identifier bytes, version, revision, flags and
            // a four-byte size. With fewer bytes there is no tag, and this is reported as null
            // rather than as an exception.
            if (reader.RemainingBytes < 10)
            {
                return null;
            }

            var header = new Id3v2Header();

            header.Identifier = reader.ReadString(3, Id3v2EncodingMethod.Ascii);
            // A mismatch also returns null. The three identifier bytes have already been consumed,
            // so the reader is no longer at its starting point.
            if (header.Identifier != identifier)
            {
                return null;
            }

            header.Version = reader.ReadByte();
            header.Revision = reader.ReadByte();

            // Accepted are any version up to 3 with any revision except 255, and version 4 only
            // with revision 0.
            if (header.Version > 4
                || (header.Version == 4 && header.Revision > 0)
                || header.Revision == byte.MaxValue)
            {
                throw new Id3v2Exception(
                    "The version of the ID3v2 tag header is not supported.");
            }

            int flags = reader.ReadByte();
            // None of the low four bits is assigned to a flag below, so a tag with any of them set
            // is rejected.
            if ((flags & 15) > 0)
            {
                throw new Id3v2Exception(
                    "The ID3v2 tag header contains unsupported flags.");
            }

            header.IsUnsynchronized = (flags & 128) > 0;
            header.HasExtendedHeader = (flags & 64) > 0;
            header.IsExperimental = (flags & 32) > 0;
            header.HasFooter = (flags & 16) > 0;

            // The tag size is always synchsafe and excludes this ten-byte header. For example,
            // bytes 00 00 07 76 give 7 × 128 + 118 = 1014.
            header.Size = reader.ReadSynchSafeInt32(4);
            if (header.IsUnsynchronized)
            {
                // With whole-tag unsynchronisation, each 0x00 that follows 0xFF is removed inside
                // the buffer, so DataLength can be smaller than Size.
                header.DataLength = reader.Unsafe(header.Size);
            }
            else
            {
                header.DataLength = header.Size;
            }

            return header;
        }
    }
}
