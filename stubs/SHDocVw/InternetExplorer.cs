// Stand-in for Internet Explorer (SHDocVw) and its document object model (mshtml), a host program
// that this machine does not have. It is compiled into the vault plugin, beside the event delegates
// of SHDocVw/WebBrowserInterop.cs. Navigate reads the page (a file, or a page that this machine
// serves), finds its <input> elements, raises DocumentComplete, then prints each input's name and
// final value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SHDocVw
{
    public class InternetExplorer
    {
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        /// <summary>
        /// This stub never raises OnQuit, while Internet Explorer raises it when the browser
        /// closes.
        /// </summary>
        public event DWebBrowserEvents2_OnQuitEventHandler OnQuit;

        public object Document { get; private set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Unlike Internet Explorer, which loads asynchronously and raises DocumentComplete later,
        /// this stub reads the page synchronously and raises DocumentComplete before Navigate
        /// returns.
        /// </summary>
        public void Navigate(string url)
        {
            string html;
            try
            {
                var uri = new Uri(url);
                using (var client = new WebClient())
                {
                    html = uri.IsFile ? File.ReadAllText(uri.LocalPath) : client.DownloadString(uri);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is WebException || ex is UriFormatException || ex is NotSupportedException)
            {
                throw new COMException(ex.Message, ex);
            }

            var document = new mshtml.HTMLDocument(html);
            Document = document;
            if (DocumentComplete != null)
            {
                object location = url;
                DocumentComplete(this, ref location);
            }

            foreach (mshtml.IHTMLInputElement input in document.getElementsByTagName("input"))
            {
                Console.WriteLine("input " + input.name + " = " + input.value);
            }
        }
    }
}

namespace mshtml
{
    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface IHTMLInputElement
    {
        string name { get; }

        string value { get; set; }
    }

    public class HTMLDocument
    {
        private readonly List<InputElement> inputs = new List<InputElement>();

        public HTMLDocument(string html)
        {
            foreach (Match tag in Regex.Matches(html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                inputs.Add(new InputElement { name = Attribute(tag.Value, "name"), value = Attribute(tag.Value, "value") });
            }
        }

        public IHTMLElementCollection getElementsByTagName(string tagName)
        {
            // Only "input" yields elements here, and any other tag name gives an empty collection,
            // whereas mshtml returns every element with that tag.
            return new ElementCollection(string.Equals(tagName, "input", StringComparison.OrdinalIgnoreCase) ? inputs : new List<InputElement>());
        }

        private static string Attribute(string tag, string attributeName)
        {
            Match match = Regex.Match(tag, @"\b" + attributeName + @"\s*=\s*(""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\s>]+))", RegexOptions.IgnoreCase);
            return match.Success ? WebUtility.HtmlDecode(match.Groups["v"].Value) : null;
        }

        private sealed class InputElement : IHTMLInputElement
        {
            public string name { get; set; }

            public string value { get; set; }
        }

        private sealed class ElementCollection : IHTMLElementCollection
        {
            private readonly List<InputElement> elements;

            public ElementCollection(List<InputElement> elements)
            {
                this.elements = elements;
            }

            public IEnumerator GetEnumerator()
            {
                return elements.GetEnumerator();
            }
        }
    }
}
