using System;

namespace HandyVault.Services.Plugin.Extras
{
    public static partial class InternetExplorerIntegration
    {
        /// <summary>
        /// Remembers the node whose values fill the page's form, then shows the page in the open
        /// browser, or in a new one.
        /// </summary>
        public static void OpenInternetExplorer(EntityNode entityNode, Uri url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            EntityNode = entityNode;
            if (ie == null)
            {
                ie = new SHDocVw.InternetExplorer();
                ie.DocumentComplete += InternetExplorerDocumentComplete;
                ie.OnQuit += InternetExplorerOnQuit;
            }

            ie.Visible = true;
            ie.Navigate(url.AbsoluteUri);
        }
    }
}
