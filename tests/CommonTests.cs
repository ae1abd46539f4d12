/*
 * Unit tests for the RenteTo.Common helpers. Each test builds its input in memory or in a
 * temporary file, calls one helper or a small group of them, and asserts the results, so a failure
 * points at one helper. The tests share no state except the process-wide DataDirectory setting,
 * which the logging test sets and then clears.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using RenteTo.Common;
using RenteTo.Common.Logging;
using Xunit;

namespace HandyVault.Tests
{
   public class CommonTests
   {
      [Fact]
      public void DelimitedDataReaderReadsHeaderQuotesAndShortRows()
      {
         string path = Path.GetTempFileName();
         // Row one has a quoted field holding a comma and doubled quotes, expected back as a,"b".
         // Row two has only two of the three fields.
         File.WriteAllText(path, "Name,Password,Note\r\nmail,\"a,\"\"b\"\"\",x\r\nbank,123\r\n");
         using (var reader = new DelimitedDataReader(path))
         {
            Assert.True(reader.Read());
            Assert.Equal(3, reader.FieldCount);
            Assert.Equal("Password", reader.GetName(1));
            // The lower-case "password" expects column names to be looked up without regard to
            // case.
            Assert.Equal("a,\"b\"", reader["password"]);
            var firstTwo = new object[2];
            // The array has two slots for a three-field row, so only two values are expected to be
            // copied, with 2 returned.
            Assert.Equal(2, reader.GetValues(firstTwo));
            Assert.Equal("mail", firstTwo[0]);
            Assert.True(reader.Read());
            Assert.Equal("123", reader.GetString(1));
            // The field missing from the short row is expected to read as DBNull, not as an empty
            // string.
            Assert.True(reader.IsDBNull(2));
            Assert.False(reader.Read());
         }
      }

      [Fact]
      public void DelimitedStringCollectionParsesAndQuotes()
      {
         var collection = new DelimitedStringCollection("Grid,\"a,b\",Text");
         Assert.Equal(new[] { "Grid", "a,b", "Text" }, collection.ToArray());
         // Expects a match that ignores the surrounding spaces and the case.
         Assert.True(collection.Contains(" grid "));
         // The value holding a comma has to be quoted again for the text to parse back to the same
         // three items.
         Assert.Equal("Grid,\"a,b\",Text", collection.ToString());
         // Null input is expected to leave the collection empty rather than throw.
         collection.Parse(null);
         Assert.Empty(collection);
      }

      [Fact]
      public void StringExtensionsConvertOrFallBack()
      {
         Assert.True("true".ToBoolean());
         Assert.Equal(42, "42".ToInt32());
         // The second argument is the value returned when the text does not parse.
         Assert.Equal(7, "x".ToInt32(7));
         Guid guid = Guid.NewGuid();
         Assert.Equal(guid, guid.ToString().ToGuid());
         Assert.True(guid.ToString().IsGuid());
         Assert.False("not a guid".IsGuid());
      }

      [Fact]
      public void SqlCeUtilityRunsBatchAndReaderExtensionsConvert()
      {
         // A new GUID name per run, because CreateDatabase throws if the file already exists.
         string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sdf");
         string connectionString = "Data Source='" + path + "';Password='secret';";
         using (var engine = new SqlCeEngine(connectionString))
         {
            engine.CreateDatabase();
         }
         using (var connection = new SqlCeConnection(connectionString))
         {
            connection.Open();
            // Statements are split at lines reading GO and run one by one.
            SqlCeUtility.ExecuteBatch(connection,
               "CREATE TABLE T (ID uniqueidentifier, Name nvarchar(20), Flag bit, Number int)\nGO\n" +
               "INSERT INTO T VALUES (NULL, 'one', 1, 5)\nGO\n");
            Assert.Equal("one", SqlCeUtility.ExecuteScalar(connection, "SELECT Name FROM T"));
            using (SqlCeCommand command = connection.CreateCommand())
            {
               command.CommandText = "SELECT ID, Name, Flag, Number FROM T";
               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  Assert.True(reader.Read());
                  // ID was inserted as NULL, and ToGuid is expected to turn it into Guid.Empty.
                  Assert.Equal(Guid.Empty, reader.ToGuid("ID"));
                  Assert.Equal("one", reader.ToString(1));
                  Assert.True(reader.ToBoolean("Flag"));
                  Assert.Equal(5, reader.ToInt32(3));
               }
            }
         }
      }

      private class ListHandler : ILogHandler
      {
         public readonly List<LogMessage> Messages = new List<LogMessage>();

         public void OnLogEvent(LogMessage message)
         {
            Messages.Add(message);
         }
      }

      [Fact]
      public void LogServiceHandsMessagesAtOrAboveSeverity()
      {
         string dataDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
         // DataDirectory is set only while FileLogHandler is constructed. The later check that
         // FileName starts with that folder expects the handler to fix its location at
         // construction, not when it writes.
         AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
         var fileHandler = new FileLogHandler();
         AppDomain.CurrentDomain.SetData("DataDirectory", null);
         var errorsOnly = new ListHandler();
         var service = new LogService();
         service.AddHandler(fileHandler, LogSeverity.Information);
         service.AddHandler(errorsOnly, LogSeverity.Error);

         service.Write("started", LogSeverity.Warning);
         service.Write(new InvalidOperationException("broken"));

         // The Warning message is below the Error threshold of errorsOnly, so only the exception
         // reaches it, while the file handler at Information gets both.
         Assert.Single(errorsOnly.Messages);
         string log = File.ReadAllText(fileHandler.FileName);
         Assert.StartsWith(dataDirectory, fileHandler.FileName);
         Assert.Contains("started", log);
         Assert.Contains("System.InvalidOperationException", log);
      }

      [Fact]
      public void PasswordHashVerifiesOnlyTheRightPassword()
      {
         string hash = PasswordHash.Compute("open sesame");
         Assert.True(PasswordHash.Verify("open sesame", hash));
         Assert.False(PasswordHash.Verify("open sesame!", hash));
      }

      [Fact]
      public void MemoryBufferReadsBackWhatItWrote()
      {
         var buffer = new MemoryBuffer(Encoding.UTF8);
         buffer.Write(0x12345678);
         buffer.Write("vault");
         buffer.Position = 0;
         // Byte 0 holding 0x12, the high byte of 0x12345678, expects Int32 values to be written
         // most significant byte first.
         Assert.Equal(0x12, buffer.ReadByte(0));
         Assert.Equal(0x12345678, buffer.ReadInt32());
         Assert.Equal("vault", buffer.ReadString());

         int bytesUsed;
         byte[] prefixed = { 0xFF, 0x00, 0x02, (byte)'a', (byte)'b' };
         // At offset 1 the length byte is 0, so the string is empty and 1 byte is used. At offset
         // 2 the length byte is 2 and "ab" follows, so 3 bytes are used.
         Assert.Equal(string.Empty, MemoryBuffer.ReadString(prefixed, 1, Encoding.ASCII, out bytesUsed));
         Assert.Equal(1, bytesUsed);
         Assert.Equal("ab", MemoryBuffer.ReadString(prefixed, 2, Encoding.ASCII, out bytesUsed));
         Assert.Equal(3, bytesUsed);
         // The region covers 3 of the 4 bytes, but the prefix at offset 0 claims 3 characters,
         // which would run past the region's end, so the read must throw.
         var region = new MemoryBuffer(new byte[] { 0x03, (byte)'a', (byte)'b', (byte)'c' }, 0, 3);
         Assert.Throws<InvalidOperationException>(() => region.ReadString(0));
         // "abc" does not fit in a count of 2, so the write is expected to throw rather than
         // truncate.
         Assert.Throws<ArgumentOutOfRangeException>(() => MemoryBuffer.Write("abc", new byte[8], 0, 2, Encoding.ASCII));
      }

      [Fact]
      public void ValueListDictionaryGroupsValuesByKey()
      {
         var dictionary = new ValueListDictionary<string, int>();
         dictionary.Add("a", 1);
         dictionary.Add("a", 2);
         dictionary.Add("b", 3);
         Assert.Equal(new[] { 1, 2 }, dictionary["a"]);
         // Count is the number of keys, 2, not the 3 values added.
         Assert.Equal(2, dictionary.Count);
      }

      [Fact]
      public void FilePropertiesDescribeAFile()
      {
         string path = Path.GetTempFileName();
         File.WriteAllText(path, "abc");
         // These are the standard MD5 and SHA-1 digests of "abc", expected as upper-case hex with
         // no separators.
         Assert.Equal("900150983CD24FB0D6963F7D28E17F72", FileProperties.GetMD5(path));
         Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", FileProperties.GetSHA1(path));
         // 1536 bytes at 1024 per KB gives 1.5, shown with three decimals in the current culture.
         Assert.Equal((1.5).ToString("0.000") + " KB", FileProperties.GetSizeString(1536));
         // A zero byte in the second input and a leading {\rtf in the third are what set these
         // apart from plain text.
         Assert.Equal(FileType.Plaintext, FileProperties.GetFileType(new MemoryStream(Encoding.ASCII.GetBytes("plain text"))));
         Assert.Equal(FileType.Binary, FileProperties.GetFileType(new MemoryStream(new byte[] { 1, 0, 2 })));
         Assert.Equal(FileType.RichText, FileProperties.GetFileType(new MemoryStream(Encoding.ASCII.GetBytes("{\\rtf1 x}"))));
         // Expects one letter per set attribute, with R before A.
         Assert.Equal("RA", FileProperties.GetAbbreviation(FileAttributes.ReadOnly | FileAttributes.Archive));
         // Matching ignores case and covers the whole name, so the trailing ".bak" makes the
         // second pattern fail even though ? matches the "a".
         Assert.True(FileProperties.IsMatch("Vault.SDF", "*.sdf"));
         Assert.False(FileProperties.IsMatch("Vault.sdf.bak", "v?ult.sdf"));
      }
   }
}
