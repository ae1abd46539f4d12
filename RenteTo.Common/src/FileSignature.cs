/*
 * Holds a leading-byte pattern together with the file type and description it signals, and exposes
 * the bytes only through Length and an indexer. The constructor keeps the caller's array itself.
 */
namespace RenteTo.Common
{
   public class FileSignature
   {
      private readonly byte[] signature;

      public FileSignature(byte[] signature, FileType fileType, string description)
      {
         this.signature = signature;
         FileType = fileType;
         Description = description;
      }

      public string Description { get; private set; }
      public FileType FileType { get; private set; }
      public int Length { get { return signature.Length; } }

      public byte this[int index] { get { return signature[index]; } }
   }
}
