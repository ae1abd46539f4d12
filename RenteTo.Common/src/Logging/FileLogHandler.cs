/*
 * Appends log messages to a text file whose path is fixed when the handler is built, so one
 * handler writes one file for its whole life. The folder is the app domain's DataDirectory value
 * when set. Otherwise it is the application-data folder under the company and product names, with
 * a Logs subfolder.
 */
using System;
using System.Globalization;
using System.IO;

namespace RenteTo.Common.Logging
{
   public class FileLogHandler : ILogHandler
   {
      public FileLogHandler()
         : this(new AssemblyInfo())
      {
      }

      public FileLogHandler(AssemblyInfo productAssembly)
      {
         if (productAssembly == null)
         {
            throw new ArgumentNullException("productAssembly");
         }

         string dataDir = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
         if (dataDir == null)
         {
            dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            dataDir = Path.Combine(dataDir, productAssembly.Company, productAssembly.Name);
         }

         // The name is the assembly's file name without extension plus the local construction
         // time, as in Tool_<yyyyMMdd>_<HHmmss>.log. Two handlers built within the same second
         // share one file.
         string fileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMdd_HHmmss}.log", Path.GetFileNameWithoutExtension(productAssembly.Assembly.Location), DateTime.Now);
         string logDir = Path.Combine(dataDir, "Logs");
         FileName = Path.Combine(logDir, fileName);

         ProductAssembly = productAssembly;
      }

      public string FileName { get; private set; }
      public AssemblyInfo ProductAssembly { get; private set; }

      public void OnLogEvent(LogMessage message)
      {
         if (message == null)
         {
            return;
         }
         // The folder is created on every write, which does nothing if it already exists. The file
         // is opened in append mode and closed after each message.
         Directory.CreateDirectory(new FileInfo(FileName).DirectoryName);
         using (var writer = new StreamWriter(FileName, true))
         {
            // Position 0 right after opening for append means the file is new or empty, so the two
            // header lines are written only once per file.
            if (writer.BaseStream.Position == 0)
            {
               writer.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + ProductAssembly.ProductFullName);
               writer.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + ProductAssembly.Assembly.FullName);
            }
            writer.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture) + " " + message.Text);
            if (message.Exception != null)
            {
               writer.WriteLine("--------------------------------------------------------------------------------");
               writer.Write(message.ExceptionDetails);
               writer.WriteLine("--------------------------------------------------------------------------------");
            }
         }
      }
   }
}
