/*
 * Parses the header that comes before each frame's data in an ID3v2 tag, and maps frame
 * identifiers to readable names. Read takes the identifier, size and flags from a shared
 * Id3v2Reader in one of three layouts, chosen by the tag version: below 3, exactly 3, or 4 and
 * above. It rejects headers whose flags it cannot handle. For compressed frames, it has the reader
 * inflate the data in place, so DataLength reports the decompressed size. The caller passes the
 * version from the tag header and calls Read with the reader at the start of a frame; on return
 * the reader sits at that frame's data. A static table built once backs Description and ToString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace RenteTo.Common.Media.Id3
{
    /// <summary>
    /// Represents the header of an ID3v2 tag frame.
    /// </summary>
    public class Id3v2FrameHeader
    {
        /// <summary>
        /// Built once when the type is first used, shared by every instance and only read
        /// afterwards. Four-character keys serve versions 3 and 4 and three-character keys serve
        /// the older layout, so the two sets cannot clash. A duplicate key in the initializer would
        /// make the type fail to initialize, which would break every use of this class.
        /// </summary>
        private static Dictionary<string, string> descriptions = GenerateDescriptions();

        /// <summary>
        /// Gets the four-character identifier for the frame.
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets the length of the frame including headers, flags, and data.
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// Gets the length of the frame data excluding headers and flags.
        /// </summary>
        public int DataLength { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame should be discarded if the tag is
        /// altered.
        /// </summary>
        public bool DiscardIfTagAltered { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame should be discarded if the file is
        /// altered.
        /// </summary>
        public bool DiscardIfFileAltered { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame is marked as read-only.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame belongs in a group with other frames.
        /// </summary>
        public bool IsGrouped { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame is compressed.
        /// </summary>
        public bool IsCompressed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame is encrypted.
        /// </summary>
        public bool IsEncrypted { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame is unsynchronized.
        /// </summary>
        public bool IsUnsynchronized { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the frame contains a data length indicator.
        /// </summary>
        public bool HasDataLengthIndicator { get; private set; }

        /// <summary>
        /// Gets a description of the frame based on its identifier.
        /// </summary>
        /// <value>
        /// A value describing the frame based on its identifier or <c>Unknown</c> if the
        /// frame identifier is unknown.
        /// </value>
        public string Description
        {
            get
            {
                string description;

                // The lookup is exact and case-sensitive, using the default string comparer.
                // ReadString has already trimmed trailing nulls and whitespace from Identifier, so
                // a four-byte identifier that ends in spaces or nulls may match a three-character
                // key.
                if (descriptions.TryGetValue(Identifier, out description))
                {
                    return description;
                }

                // Any identifier not in the table gets this fixed text instead of an exception.
                return "Unknown";
            }
        }

        /// <summary>
        /// Reads an ID3v2 tag frame header.
        /// </summary>
        /// <param name="reader">
        /// An ID3v2 reader from which to read the frame header.
        /// </param>
        /// <param name="version">
        /// The version of the tag being read.
        /// </param>
        /// <returns>
        /// The frame header that was constructed from data in the specified ID3v2 reader.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="reader" /> is a null reference.
        /// </exception>
        /// <exception cref="Id3v2Exception">
        /// Thrown when insufficient data for a frame header is remaining in the
        /// <paramref name="reader" />, or when the flags contain unsupported values.
        /// </exception>
        /// <exception cref="NotImplementedException">
        /// Thrown when any of the frame header flags <see cref="IsGrouped" />,
        /// <see cref="IsEncrypted" />, <see cref="IsUnsynchronized" />, or
        /// <see cref="HasDataLengthIndicator" /> indicate that the functionality is not
        /// implemented.
        /// </exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ArgumentNullException is already declared.")]
        public static Id3v2FrameHeader Read(Id3v2Reader reader, byte version)
        {
            // Checked before any read, so a missing reader fails with the parameter name instead
            // of a null dereference further down.
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Version 2.2 frame headers have no flags and take six bytes.
            if (reader.RemainingBytes < (version >= 3 ? 10 : 6))
            {
                // Nothing has been consumed yet, so the reader stays where it was when this
                // throws. For example, a version 3 tag with only 8 bytes left fails here, while a
                // version 2 tag with 8 bytes left passes.
                throw new Id3v2Exception(
                    "The ID3v2 tag frame header length is invalid.");
            }

            // The properties have private setters, so this method is the only place that fills
            // them. Flags it never sets stay false, which is how a header below version 3 ends up
            // with every flag cleared.
            var header = new Id3v2FrameHeader();

            // Read frame identifier
            if (version >= 3)
            {
                // Versions 3 and 4 use four ASCII characters, such as TIT2.
                header.Identifier = reader.ReadString(4, Id3v2EncodingMethod.Ascii);
            }
            else
            {
                // Older tags use three characters, such as TT2. This length difference keeps the
                // two halves of the description table apart.
                header.Identifier = reader.ReadString(3, Id3v2EncodingMethod.Ascii);
            }

            // Read frame size
            if (version >= 4)
            {
                // Version 4 sizes are synchsafe: each of the four bytes carries seven bits, and
                // the reader throws if any byte has its top bit set. For example, bytes 00 00 02
                // 01 give (2 << 7) | 1 = 257.
                header.Size = reader.ReadSynchSafeInt32(4);
            }
            else if (version >= 3)
            {
                // Version 3 uses a plain 32-bit big-endian size, so the same bytes 00 00 02 01
                // give (2 << 8) | 1 = 513.
                header.Size = reader.ReadBigEndianInt32();
            }
            else
            {
                // The older layout stores the size in three big-endian bytes. For example, 00 02
                // 01 gives 513, and the largest possible size is 16777215.
                header.Size = reader.ReadBigEndianInt32(3);
            }

            // Read frame flags
            if (version >= 4)
            {
                // The two flag bytes are read as one big-endian value: the first byte lands in
                // bits 15 to 8 and the second in bits 7 to 0.
                int flags = reader.ReadBigEndianInt16();

                // 36784 is 0x8FB0, exactly the bits not assigned to a flag below, whose mask is
                // 0x704F. Any set bit outside those eight fails the whole read instead of being
                // ignored.
                if ((flags & 36784) > 0)
                {
                    throw new Id3v2Exception(
                        "The ID3v2 tag frame header contains unsupported flags.");
                }

                // For example, flags 0x4008 (16392) pass the mask check and set
                // DiscardIfTagAltered and IsCompressed, leaving the rest false. That frame then
                // goes through Inflate below.
                header.DiscardIfTagAltered = (flags & 16384) > 0;
                header.DiscardIfFileAltered = (flags & 8192) > 0;
                header.IsReadOnly = (flags & 4096) > 0;
                header.IsGrouped = (flags & 64) > 0;
                header.IsCompressed = (flags & 8) > 0;
                header.IsEncrypted = (flags & 4) > 0;
                header.IsUnsynchronized = (flags & 2) > 0;
                header.HasDataLengthIndicator = (flags & 1) > 0;
            }
            else if (version >= 3)
            {
                // These are the same two bytes as in version 4, but with a different bit layout,
                // so the masks cannot be shared between the branches.
                int flags = reader.ReadBigEndianInt16();

                // 7967 is 0x1F1F, the complement of the six bits read below (0xE0E0). This branch
                // never sets IsUnsynchronized or HasDataLengthIndicator, so those stay false for
                // version 3.
                if ((flags & 7967) > 0)
                {
                    throw new Id3v2Exception(
                        "The ID3v2 tag frame header contains unsupported flags.");
                }

                // The status flags sit at bits 15 to 13, one position above version 4. The format
                // flags sit at bits 7 to 5 in a different order, so IsGrouped is 32 here but 64 in
                // the version 4 branch.
                header.DiscardIfTagAltered = (flags & 32768) > 0;
                header.DiscardIfFileAltered = (flags & 16384) > 0;
                header.IsReadOnly = (flags & 8192) > 0;
                header.IsCompressed = (flags & 128) > 0;
                header.IsEncrypted = (flags & 64) > 0;
                header.IsGrouped = (flags & 32) > 0;
            }

            // These checks run for every version after the flags are decoded; a header with no
            // flag bytes passes all of them. They come before the compression step, so a frame
            // that is both grouped and compressed throws here before Inflate can replace the
            // reader's buffer.
            if (header.IsGrouped)
            {
                throw new NotImplementedException("Grouping is not implemented.");
            }

            // Like grouping, this flag can come from either version 3 or version 4. When this
            // throws, the reader is left at the start of the frame data.
            if (header.IsEncrypted)
            {
                throw new NotImplementedException("Encryption is not implemented.");
            }

            // Only a version 4 header can reach this, because the version 3 branch never sets
            // IsUnsynchronized.
            if (header.IsUnsynchronized)
            {
                throw new NotImplementedException("Unsynchronization is not implemented.");
            }

            // Likewise, only a version 4 header can reach this.
            if (header.HasDataLengthIndicator)
            {
                throw new NotImplementedException("Data length indicator is not implemented.");
            }

            // Compression is handled last, once no unsupported feature can abort the read.
            if (header.IsCompressed)
            {
                // Inflate reads a four-byte big-endian decompressed length from the start of the
                // frame data and inflates the remaining Size minus 4 bytes. It then swaps the
                // reader's buffer for the decompressed bytes followed by whatever was buffered
                // after them. Size keeps the on-disk length, while DataLength becomes the
                // decompressed length. A Size below 4 throws ArgumentOutOfRangeException.
                header.DataLength = reader.Inflate(header.Size);
            }
            else
            {
                // Uncompressed data is stored as is, so both lengths match and the reader stays at
                // the first data byte.
                header.DataLength = header.Size;
            }

            // The reader now sits at the first byte of frame data. Id3v2Tag.Read passes this
            // header to Id3v2Frame.Read next.
            return header;
        }

        /// <summary>
        /// Gets a descriptive string for the header.
        /// </summary>
        /// <returns>
        /// A descriptive string for the header that includes the identifier and description.
        /// </returns>
        public override string ToString()
        {
            // For example, a header with identifier TIT2 formats as [TIT2] Title/songname/content
            // description. An unlisted identifier shows Unknown after the brackets.
            return string.Format(
                CultureInfo.CurrentCulture,
                "[{0}] {1}",
                Identifier,
                Description);
        }

        /// <summary>
        /// Called once from the static field initializer. Each description is a local constant so
        /// the same text can back several keys, such as Comments for both COMM and COM.
        /// </summary>
        private static Dictionary<string, string> GenerateDescriptions()
        {
            const string AudioEncryption = "Audio encryption";
            const string AttachedPicture = "Attached picture";
            const string AudioSeekPointIndex = "Audio seek point index";
            const string Comments = "Comments";
            const string CommercialFrame = "Commercial frame";
            const string EncryptionMethodRegistration = "Encryption method registration";
            const string EqualisationV2 = "Equalisation (2)";
            const string EventTimingCodes = "Event timing codes";
            const string GeneralEncapsulatedObject = "General encapsulated object";
            const string GroupIdentificationRegistration = "Group identification registration";
            const string LinkedInformation = "Linked information";
            const string MusicCdIdentifier = "Music CD identifier";
            const string MpegLocationLookupTable = "MPEG location lookup table";
            const string OwnershipFrame = "Ownership frame";
            const string PrivateFrame = "Private frame";
            const string PlayCounter = "Play counter";
            const string Popularimeter = "Popularimeter";
            const string PositionSynchronisationFrame = "Position synchronisation frame";
            const string RecommendedBufferSize = "Recommended buffer size";
            const string RelativeVolumeAdjustmentV2 = "Relative volume adjustment (2)";
            const string Reverb = "Reverb";
            const string SeekFrame = "Seek frame";
            const string SignatureFrame = "Signature frame";
            const string SynchronisedLyricText = "Synchronised lyric/text";
            const string SynchronisedTempoCodes = "Synchronised tempo codes";
            const string AlbumMovieShowTitle = "Album/Movie/Show title";
            const string BeatsPerMinute = "BPM (beats per minute)";
            const string Composer = "Composer";
            const string ContentType = "Content type";
            const string CopyrightMessage = "Copyright message";
            const string EncodingTime = "Encoding time";
            const string PlaylistDelay = "Playlist delay";
            const string OriginalReleaseTime = "Original release time";
            const string RecordingTime = "Recording time";
            const string ReleaseTime = "Release time";
            const string TaggingTime = "Tagging time";
            const string EncodedBy = "Encoded by";
            const string LyricistTextWriter = "Lyricist/Text writer";
            const string FileType = "File type";
            const string InvolvedPeopleList = "Involved people list";
            const string ContentGroupDescription = "Content group description";
            const string TitleSongnameContentDescription = "Title/songname/content description";
            const string SubtitleDescriptionRefinement = "Subtitle/Description refinement";
            const string InitialKey = "Initial key";
            const string Languages = "Language(s)";
            const string Length = "Length";
            const string MusicianCreditsList = "Musician credits list";
            const string MediaType = "Media type";
            const string Mood = "Mood";
            const string OriginalAlbumMovieShowTitle = "Original album/movie/show title";
            const string OriginalFilename = "Original filename";
            const string OriginalLyricistTextWriter = "Original lyricist(s)/text writer(s)";
            const string OriginalArtistPerformer = "Original artist(s)/performer(s)";
            const string FileOwnerLicensee = "File owner/licensee";
            const string LeadPerformerSoloist = "Lead performer(s)/Soloist(s)";
            const string BandOrchestraAccompaniment = "Band/orchestra/accompaniment";
            const string ConductorPerformerRefinement = "Conductor/performer refinement";
            const string InterpretedRemixedOrOtherwiseModifiedBy = "Interpreted, remixed, or otherwise modified by";
            const string PartOfASet = "Part of a set";
            const string ProducedNotice = "Produced notice";
            const string Publisher = "Publisher";
            const string TrackNumberPositionInSet = "Track number/Position in set";
            const string InternetRadioStationName = "Internet radio station name";
            const string InternetRadioStationOwner = "Internet radio station owner";
            const string AlbumSortOrder = "Album sort order";
            const string PerformerSortOrder = "Performer sort order";
            const string TitleSortOrder = "Title sort order";
            const string Isrc = "ISRC (international standard recording code)";
            const string EncodedFor = "Software/Hardware and settings used for encoding";
            const string SetSubtitle = "Set subtitle";
            const string UserDefinedTextInformationFrame = "User defined text information frame";
            const string UniqueFileIdentifier = "Unique file identifier";
            const string TermsOfUse = "Terms of use";
            const string UnsynchronisedLyricTextTranscription = "Unsynchronised lyric/text transcription";
            const string CommercialInformation = "Commercial information";
            const string CopyrightLegalInformation = "Copyright/Legal information";
            const string OfficialAudioFileWebpage = "Official audio file webpage";
            const string OfficialArtistPerformerWebpage = "Official artist/performer webpage";
            const string OfficialAudioSourceWebpage = "Official audio source webpage";
            const string OfficialInternetRadioStationHomepage = "Official Internet radio station homepage";
            const string Payment = "Payment";
            const string PublishersOfficialWebpage = "Publishers official webpage";
            const string UserDefinedUrlLinkFrame = "User defined URL link frame";
            const string Equalization = "Equalization";
            const string RelativeVolumeAdjustment = "Relative volume adjustment";
            const string Date = "Date";
            const string Time = "Time";
            const string OriginalReleaseYear = "Original release year";
            const string RecordingDates = "Recording dates";
            const string Year = "Year";
            const string Size = "Size";
            const string EncryptedMetaFrame = "Encrypted meta frame";
            // These older-layout texts differ from the newer ones only in capitalisation or
            // wording, so they need their own constants instead of reusing the ones above.
            const string MusicCdIdentifierV22 = "Music CD Identifier";
            const string SynchronizedLyricText = "Synchronized lyric/text";
            const string SyncedTempoCodes = "Synced tempo codes";
            const string BeatsPerMinuteV22 = "BPM (Beats Per Minute)";
            const string OriginalLyricistTextWriterV22 = "Original Lyricist(s)/text writer(s)";
            const string OriginalAlbumMovieShowTitleV22 = "Original album/Movie/Show title";
            const string LeadArtistPerformerSoloistGroup = "Lead artist(s)/Lead performer(s)/Soloist(s)/Performing group";
            const string BandOrchestraAccompanimentV22 = "Band/Orchestra/Accompaniment";
            const string ConductorPerformerRefinementV22 = "Conductor/Performer refinement";
            const string IsrcV22 = "ISRC (International Standard Recording Code)";
            const string EncodedForV22 = "Software/hardware and settings used for encoding";
            const string TitleSongnameContentDescriptionV22 = "Title/Songname/Content description";
            const string LyricistTextWriterV22 = "Lyricist/text writer";
            const string UnsychronizedLyricTextTranscription = "Unsychronized lyric/text transcription";

            // Some frames appear under several keys with the same text, such as TIPL, IPLS and IPL
            // for the involved people list. A reverse lookup from description to identifier is
            // therefore not unique.
            return new Dictionary<string, string>
            {
                { "AENC", AudioEncryption },
                { "APIC", AttachedPicture },
                { "ASPI", AudioSeekPointIndex },
                { "COMM", Comments },
                { "COMR", CommercialFrame },
                { "ENCR", EncryptionMethodRegistration },
                { "EQU2", EqualisationV2 },
                { "ETCO", EventTimingCodes },
                { "GEOB", GeneralEncapsulatedObject },
                { "GRID", GroupIdentificationRegistration },
                { "LINK", LinkedInformation },
                { "MCDI", MusicCdIdentifier },
                { "MLLT", MpegLocationLookupTable },
                { "OWNE", OwnershipFrame },
                { "PRIV", PrivateFrame },
                { "PCNT", PlayCounter },
                { "POPM", Popularimeter },
                { "POSS", PositionSynchronisationFrame },
                { "RBUF", RecommendedBufferSize },
                { "RVA2", RelativeVolumeAdjustmentV2 },
                { "RVRB", Reverb },
                { "SEEK", SeekFrame },
                { "SIGN", SignatureFrame },
                { "SYLT", SynchronisedLyricText },
                { "SYTC", SynchronisedTempoCodes },
                { "TALB", AlbumMovieShowTitle },
                { "TBPM", BeatsPerMinute },
                { "TCOM", Composer },
                { "TCON", ContentType },
                { "TCOP", CopyrightMessage },
                { "TDEN", EncodingTime },
                { "TDLY", PlaylistDelay },
                { "TDOR", OriginalReleaseTime },
                { "TDRC", RecordingTime },
                { "TDRL", ReleaseTime },
                { "TDTG", TaggingTime },
                { "TENC", EncodedBy },
                { "TEXT", LyricistTextWriter },
                { "TFLT", FileType },
                { "TIPL", InvolvedPeopleList },
                { "TIT1", ContentGroupDescription },
                { "TIT2", TitleSongnameContentDescription },
                { "TIT3", SubtitleDescriptionRefinement },
                { "TKEY", InitialKey },
                { "TLAN", Languages },
                { "TLEN", Length },
                { "TMCL", MusicianCreditsList },
                { "TMED", MediaType },
                { "TMOO", Mood },
                { "TOAL", OriginalAlbumMovieShowTitle },
                { "TOFN", OriginalFilename },
                { "TOLY", OriginalLyricistTextWriter },
                { "TOPE", OriginalArtistPerformer },
                { "TOWN", FileOwnerLicensee },
                { "TPE1", LeadPerformerSoloist },
                { "TPE2", BandOrchestraAccompaniment },
                { "TPE3", ConductorPerformerRefinement },
                { "TPE4", InterpretedRemixedOrOtherwiseModifiedBy },
                { "TPOS", PartOfASet },
                { "TPRO", ProducedNotice },
                { "TPUB", Publisher },
                { "TRCK", TrackNumberPositionInSet },
                { "TRSN", InternetRadioStationName },
                { "TRSO", InternetRadioStationOwner },
                { "TSOA", AlbumSortOrder },
                { "TSOP", PerformerSortOrder },
                { "TSOT", TitleSortOrder },
                { "TSRC", Isrc },
                { "TSSE", EncodedFor },
                { "TSST", SetSubtitle },
                { "TXXX", UserDefinedTextInformationFrame },
                { "UFID", UniqueFileIdentifier },
                { "USER", TermsOfUse },
                { "USLT", UnsynchronisedLyricTextTranscription },
                { "WCOM", CommercialInformation },
                { "WCOP", CopyrightLegalInformation },
                { "WOAF", OfficialAudioFileWebpage },
                { "WOAR", OfficialArtistPerformerWebpage },
                { "WOAS", OfficialAudioSourceWebpage },
                { "WORS", OfficialInternetRadioStationHomepage },
                { "WPAY", Payment },
                { "WPUB", PublishersOfficialWebpage },
                { "WXXX", UserDefinedUrlLinkFrame },

                // Deprecated v2.2 and v2.3 frames
                { "EQUA", Equalization },
                { "IPLS", InvolvedPeopleList },
                { "RVAD", RelativeVolumeAdjustment },
                { "TDAT", Date },
                { "TIME", Time },
                { "TORY", OriginalReleaseYear },
                { "TRDA", RecordingDates },
                { "TYER", Year },
                { "TSIZ", Size },
                { "BUF", RecommendedBufferSize },
                { "CNT", PlayCounter },
                { "COM", Comments },
                { "CRA", AudioEncryption },
                { "CRM", EncryptedMetaFrame },
                { "ETC", EventTimingCodes },
                { "EQU", Equalization },
                { "GEO", GeneralEncapsulatedObject },
                { "IPL", InvolvedPeopleList },
                { "LNK", LinkedInformation },
                { "MCI", MusicCdIdentifierV22 },
                { "MLL", MpegLocationLookupTable },
                { "PIC", AttachedPicture },
                { "POP", Popularimeter },
                { "REV", Reverb },
                { "RVA", RelativeVolumeAdjustment },
                { "SLT", SynchronizedLyricText },
                { "STC", SyncedTempoCodes },
                { "TAL", AlbumMovieShowTitle },
                { "TBP", BeatsPerMinuteV22 },
                { "TCM", Composer },
                { "TCO", ContentType },
                { "TCR", CopyrightMessage },
                { "TDA", Date },
                { "TDY", PlaylistDelay },
                { "TEN", EncodedBy },
                { "TFT", FileType },
                { "TIM", Time },
                { "TKE", InitialKey },
                { "TLA", Languages },
                { "TLE", Length },
                { "TMT", MediaType },
                { "TOA", OriginalArtistPerformer },
                { "TOF", OriginalFilename },
                { "TOL", OriginalLyricistTextWriterV22 },
                { "TOR", OriginalReleaseYear },
                { "TOT", OriginalAlbumMovieShowTitleV22 },
                { "TP1", LeadArtistPerformerSoloistGroup },
                { "TP2", BandOrchestraAccompanimentV22 },
                { "TP3", ConductorPerformerRefinementV22 },
                { "TP4", InterpretedRemixedOrOtherwiseModifiedBy },
                { "TPA", PartOfASet },
                { "TPB", Publisher },
                { "TRC", IsrcV22 },
                { "TRD", RecordingDates },
                { "TRK", TrackNumberPositionInSet },
                { "TSI", Size },
                { "TSS", EncodedForV22 },
                { "TT1", ContentGroupDescription },
                { "TT2", TitleSongnameContentDescriptionV22 },
                { "TT3", SubtitleDescriptionRefinement },
                { "TXT", LyricistTextWriterV22 },
                { "TXX", UserDefinedTextInformationFrame },
                { "TYE", Year },
                { "UFI", UniqueFileIdentifier },
                { "ULT", UnsychronizedLyricTextTranscription },
                { "WAF", OfficialAudioFileWebpage },
                { "WAR", OfficialArtistPerformerWebpage },
                { "WAS", OfficialAudioSourceWebpage },
                { "WCM", CommercialInformation },
                { "WCP", CopyrightLegalInformation },
                { "WPB", PublishersOfficialWebpage },
                { "WXX", UserDefinedUrlLinkFrame }
            };
        }
    }
}
