namespace RenteTo.Common.Media.Id3.Frames
{
    /// <summary>
    /// Describes an ID3v2 tag frame containing text.
    /// </summary>
    public interface IId3v2TextFrame
    {
        /// <summary>
        /// Gets the text of the frame.
        /// </summary>
        string Text { get; }
    }
}
