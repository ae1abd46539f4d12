/*
 * Imports a chosen directory tree as nested Folder entities. Each directory becomes a Folder under
 * its parent's record, and its subdirectories are imported first. Then CSV files go through
 * CsvFileIntegration and files with a listed text extension through TextFileIntegration, while
 * other files are ignored. After each directory the parent node is invalidated and refreshed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Plugins;

namespace HandyVault.Services.Plugin.Extras
{
    public static class FolderIntegration
    {
        /// <summary>
        /// Pipe-delimited so that a lookup of the extension wrapped in pipes matches whole
        /// extensions only: .htm matches but .ht does not. Matching is ordinal, so .TXT is not
        /// recognised, and the same holds for .CSV in the check below.
        /// </summary>
        private const string TextExtensions = "|.txt|.xml|.htm|.html|";

        public static void ImportFolder(EntityNode parentNode)
        {
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                   DirectoryInfo folder = new DirectoryInfo(dialog.SelectedPath);
                    ImportFolder(parentNode, folder);
                }
            }
        }

        private static void ImportFolder(EntityNode parentNode, DirectoryInfo folder)
        {
            Entity folderEntity = parentNode.Client.CreateEntity(parentNode.Entity, "Folder", folder.Name, false);
            // This node is not added to the parent's children. It only carries the client and host
            // into the recursive calls, and the parent's refresh builds the visible nodes.
            EntityNode folderNode = new EntityNode(parentNode.Plugin, parentNode.Host, parentNode.Client, parentNode, folderEntity);

            foreach (DirectoryInfo subfolder in folder.GetDirectories())
            {
                ImportFolder(folderNode, subfolder);
            }
            
            foreach (FileInfo file in folder.GetFiles())
            {
                if (file.Extension == ".csv")
                {
                    CsvFileIntegration.ImportCsvFile(folderNode, file.FullName);
                }
                else if (TextExtensions.IndexOf("|" + file.Extension + "|", StringComparison.Ordinal) >= 0)
                {
                    TextFileIntegration.ImportTextFile(folderNode, file.FullName);
                }
            }
            parentNode.Invalidate();
            parentNode.Host.RefreshNode(parentNode);
        }
    }
}
