/*
 * Links a shared browser instance to the record held in EntityNode so that web forms are filled
 * from that record. The static state holds the browser, the current record and the last list of
 * named input fields. The document-complete handler reads the record's attributes and input map
 * and writes mapped values into the page's inputs, and the quit handler clears the browser
 * reference.
 */
using System;
using System.Collections.Specialized;
using mshtml;
using HandyVault.Data;
using System.Windows.Forms;

namespace HandyVault.Services.Plugin.Extras
{
    public static partial class InternetExplorerIntegration
    {
        private static SHDocVw.InternetExplorer ie = null;

        public static EntityNode EntityNode { get; private set; }
        public static StringCollection Fields { get; private set; }

        public static void OpenInternetExplorer(EntityNode entityNode, string url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            // The string is parsed as a Uri first, so a malformed address throws before anything
            // opens.
            OpenInternetExplorer(entityNode, new Uri(url));
        }

        /// <summary>
        /// After each page load, every named input is recorded in Fields. Where the record's
        /// "InputMap" set maps a field name to an attribute, that attribute's text value is put
        /// in the field.
        /// </summary>
        private static void InternetExplorerDocumentComplete(object browser, ref object url)
        {
            SHDocVw.InternetExplorer internetExplorer = (SHDocVw.InternetExplorer)browser;

            HTMLDocument document = (HTMLDocument)internetExplorer.Document;
            IHTMLElementCollection inputs = document.getElementsByTagName("input");
            StringCollection fields = new StringCollection();

            if (inputs != null)
            {
                EntityNode entityNode = InternetExplorerIntegration.EntityNode;
                NameValueCollection lastValues = null;
                NameValueCollection identifiers = null;
                // With no current record, the field names are still collected but nothing is
                // filled.
                if (entityNode!=null)
                {
                    lastValues = entityNode.Client.GetAttributeValues(entityNode.Entity, AttributeSet.Attribute);
                    identifiers = entityNode.Client.GetAttributeValues(entityNode.Entity, AttributeSet.InputMap);
                }
                foreach (var inputObject in inputs)
                {
                    // Every element of the input collection is cast to an input element, and the
                    // cast throws if one is not.
                    IHTMLInputElement input = (IHTMLInputElement)inputObject;
                    if (input.name != null)
                    {
                        fields.Add(input.name);

                        if (lastValues!=null && identifiers!=null)
                        {
                            // The input map pairs a form field name with an attribute name. Unmapped
                            // fields keep whatever the page put there.
                            string attributeName = identifiers[input.name];
                            if (attributeName != null)
                            {
                                string value = lastValues[attributeName];
                                input.value = value;
                            }
                        }
                    }
                }
            }

            // Fields is replaced only when the page had named inputs, so a page without any keeps
            // the previous list.
            if (fields.Count > 0)
                Fields = fields;
        }

        private static void InternetExplorerOnQuit()
        {
            // Only the shared browser reference is cleared. EntityNode and Fields keep their
            // values.
            ie = null;
        }
    }
}
