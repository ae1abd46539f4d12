using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace RenteTo.Common
{
    /// <summary>
    /// Encapsulates the process for reading embedded resources as streams, text, or XML.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// Returns the specified embedded resource as a byte array.
        /// </summary>
        /// <param name="name">The name of the embedded resource.</param>
        public static byte[] GetBytes(string name)
        {
            Assembly asm = Assembly.GetCallingAssembly();
            using (Stream stream = asm.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    //
                    // EMBEDDED RESOURCE NOT FOUND.  Example:
                    // byte resource = Resource.GetBytes("MyAssembly.MyDirectory.Icons.MyIcon.ico");
                    //
                    return null;
                }
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, Convert.ToInt32(stream.Length));
                return bytes;
            }
        }
        /// <summary>
        /// Returns an array that contains the names of the embedded resources matching the pattern.
        /// </summary>
        public static string[] GetResourceNames(string pattern)
        {
            Assembly asm = Assembly.GetCallingAssembly();
            String[] strings = asm.GetManifestResourceNames();
            var reg = new Regex(pattern);
            var names = new List<string>();
            foreach (string name in strings)
            {
                Match match = reg.Match(name);
                if (match.Success)
                {
                    if (match.Groups.Count > 1)
                    {
                        names.Add(match.Groups[1].Value);
                    }
                    else
                    {
                        names.Add(match.Value);
                    }
                }
            }
            return names.ToArray();
        }
        /// <summary>
        /// Returns the specified embedded resource as a stream.
        /// </summary>
        /// <param name="name">The name of the embedded resource.</param>
        public static Stream GetStream(string name)
        {
            // ASSEMBLY MUST BE ACCESSED OUTSIDE THIS CLASS (WHERE ITS STORED)
            Assembly asm = Assembly.GetCallingAssembly();
            Stream stream = asm.GetManifestResourceStream(name);
            if (stream == null)
            {
                throw new ArgumentException("Embedded resource '" + name + "' cannot be found.");
            }
            return stream;
        }
        /// <summary>
        /// Returns the specified embedded resource as a string.
        /// </summary>
        /// <param name="name">The name of the embedded resource.</param>
        public static string GetString(string name)
        {
            // ASSEMBLY MUST BE ACCESSED OUTSIDE THIS CLASS (WHERE ITS STORED)
            Assembly asm = Assembly.GetCallingAssembly();
            Stream stream = null;
            StreamReader reader = null;
            try
            {
                // the resource is compiled into the executable itself
                stream = asm.GetManifestResourceStream(name);
                if (stream == null)
                {
                    throw new ArgumentException("Embedded resource '" + name + "' cannot be found.");
                }
                reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
            finally
            {
                // if you don't manually dispose a stream, 
                // it might not get disposed depending upon exceptions
                if (reader != null)
                {
                    reader.Dispose();
                    stream = null;
                }
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns the specified embedded resource as you can query it.
        /// </summary>
        /// <param name="name">The name of the embedded resource.</param>
        public static IXPathNavigable GetXml(string name)
        {
            // ASSEMBLY MUST BE ACCESSED OUTSIDE THIS CLASS (WHERE ITS STORED)
            Assembly asm = Assembly.GetCallingAssembly();
            using (Stream stream = asm.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    throw new ArgumentException("Embedded resource '" + name + "' cannot be found.");
                }
                var settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                using (XmlReader xmlReader = XmlReader.Create(stream, settings))
                {
                    return new XPathDocument(xmlReader);
                }
            }
        }
    }
}
