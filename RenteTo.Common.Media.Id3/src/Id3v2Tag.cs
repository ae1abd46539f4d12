using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RenteTo.Common.Media.Id3.Frames;

namespace RenteTo.Common.Media.Id3
{
    /// <summary>
    /// Represents an ID3v2 tag.
    /// </summary>
    public class Id3v2Tag
    {
        /// <summary>
        /// Creates an instance of the <see cref="Id3v2Tag" /> class.
        /// </summary>
        public Id3v2Tag()
        {
            // Each identifier maps to a list, because a tag can hold several frames with the same
            // identifier.
            this.Frames = new ValueListDictionary<string, Id3v2Frame>();
        }

        /// <summary>
        /// Gets the header of the ID3v2 tag.
        /// </summary>
        public Id3v2Header Header { get; private set; }

        /// <summary>
        /// Gets the extended header of the ID3v2 tag.
        /// </summary>
        public Id3v2ExtendedHeader ExtendedHeader { get; private set; }

        /// <summary>
        /// Gets a collection of frames indexed by their identifiers.
        /// </summary>
        public ValueListDictionary<string, Id3v2Frame> Frames { get; private set; }

        /// <summary>
        /// Gets the length of the padding following the ID3v2 tag.
        /// </summary>
        public int Padding { get; private set; }

        /// <summary>
        /// Reads an ID3v2 tag from the specified file.
        /// </summary>
        /// <param name="path">
        /// The path of the file from which to read the ID3v2 tag.
        /// </param>
        /// <returns>
        /// The ID3v2 tag that was constructed from data in the specified file.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1057:StringUriOverloadsCallSystemUriOverloads",
            Justification = "The path is not a URI.")]
        public static Id3v2Tag Read(string path)
        {
            // FileShare.ReadWrite allows opening the file while other handles are writing to it.
            // The stream is disposed once the tag has been parsed.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return Read(stream);
            }
        }

        /// <summary>
        /// Reads an ID3v2 tag from the specified stream.
        /// </summary>
        /// <param name="stream">
        /// A stream from which to read the ID3v2 tag.
        /// </param>
        /// <returns>
        /// The ID3v2 tag that was constructed from data in the specified stream.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="stream" /> is a null reference.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ArgumentNullException is already declared.")]
        public static Id3v2Tag Read(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Reading starts at the stream's current position; there is no seek to the start.
            var reader = new Id3v2Reader(stream);
            var tag = new Id3v2Tag();

            tag.Header = Id3v2Header.Read(reader, "ID3");
            // Null means there is no "ID3" header at that position, or fewer than ten bytes
            // remain.
            if (tag.Header == null)
            {
                return null;
            }

            // Limits RemainingBytes to the tag body, so the frame loop stops before the data that
            // follows the tag.
            reader.SetTagLength(tag.Header.Size);

            if (tag.Header.HasFooter)
            {
                throw new NotImplementedException("Footers are not implemented.");
            }

            if (tag.Header.HasExtendedHeader)
            {
                // The extended header sits between the header and the first frame, so it has to be
                // read first.
                tag.ExtendedHeader = Id3v2ExtendedHeader.Read(reader, tag.Header.Version);
            }

            // A zero byte where an identifier should begin marks the start of padding. The loop
            // also ends at the end of the tag.
            while (reader.RemainingBytes > 0 && reader.PeekByte() != 0)
            {
                Id3v2FrameHeader frameHeader = Id3v2FrameHeader.Read(reader, tag.Header.Version);
                // This can only be checked after the frame header, because the size is known only
                // then.
                if (reader.RemainingBytes < frameHeader.Size)
                {
                    throw new Id3v2Exception(
                        "Frame length exceeds the length of the tag.");
                }

                var frame = Id3v2Frame.Read(reader, frameHeader);
                tag.Frames.Add(frame.Header.Identifier, frame);
            }

            // Everything left in the tag after the last frame, including the zero byte that ended
            // the loop.
            tag.Padding = (int)reader.RemainingBytes;

            return tag;
        }

        /// <summary>
        /// Gets the first value in the specified text frames.
        /// </summary>
        /// <param name="frameId">
        /// One or more frame identifiers from which to select the first value.
        /// </param>
        /// <returns>
        /// The first value in the specified text frames.
        /// </returns>
        public string GetText(params string[] frameId)
        {
            IList<Id3v2Frame> frames;

            // Identifiers are tried in argument order, and the frames of each identifier in list
            // order; the first non-empty text wins. Passing "TIT2" and "TT2" covers both four- and
            // three-character tags. Non-text frames are skipped, and a null array or no match
            // yields an empty string, never null.
            if (frameId != null)
            {
                foreach (var id in frameId)
                {
                    if (this.Frames.TryGetValue(id, out frames) && frames.Count > 0)
                    {
                        foreach (var frame in frames)
                        {
                            var textFrame = frame as IId3v2TextFrame;

                            if (textFrame != null && textFrame.Text.Length > 0)
                            {
                                return textFrame.Text;
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }
    }
}
