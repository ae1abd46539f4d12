namespace RenteTo.Common
{
   /// <summary>
   /// The kind of content a file holds.
   /// </summary>
   public enum FileType
   {
      Binary,
      Plaintext,
      RichText
   }
}
