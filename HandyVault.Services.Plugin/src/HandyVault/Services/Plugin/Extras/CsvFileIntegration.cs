/*
 * Moves records between a node's children and CSV files, with files chosen through standard
 * dialogs. Export writes a Name column followed by the node's child attribute names, then one line
 * per non-folder child. Import turns each chosen file into a new Folder under the node and fills
 * it with one Item per record. It then invalidates and refreshes the node so the tree rebuilds its
 * children.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using RenteTo.Common;
using HandyVault.Data;
using HandyVault.Plugins;

namespace HandyVault.Services.Plugin.Extras
{
    public static class CsvFileIntegration
    {
        #region Export to CSV file

        public static void ExportCsvFile(EntityNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Properties.Resources.CsvFileIntegration_Filter;
                if (dialog.ShowDialog() == DialogResult.OK)
                    ExportCsvFile(node, dialog.FileName);
            }
        }

        private static void ExportCsvFile(EntityNode node, string fileName)
        {
            Entity entity = node.Entity;

            using (StreamWriter writer = new StreamWriter(fileName))
            {
                // The header order fixes the value order of every row, so each child's values are
                // looked up by these names. An absent value becomes an empty field through Quoted.
                string[] attributeNames = node.Client.GetChildAttributeNames(entity);

                // The first header is written bare, and the name comes first on every row.
                writer.Write("Name");
                foreach (string attributeName in attributeNames)
                {
                    writer.Write(',');
                    writer.Write(Quoted(attributeName));
                }
                writer.WriteLine();

                NameValueCollection values;
                string value;

                foreach (Entity child in node.Client.GetEntities(entity))
                {
                    // Folders are skipped by type name regardless of case, and their contents are
                    // not exported.
                    if (child.TypeName.ToUpperInvariant() == "FOLDER")
                        continue;

                    writer.Write(Quoted(child.Name));
                    values = node.Client.GetAttributeValues(child, AttributeSet.Attribute);
                    foreach (string attributeName in attributeNames)
                    {
                        value = values[attributeName];
                        writer.Write(',');
                        writer.Write(Quoted(value));
                    }
                    writer.WriteLine();
                }
            }
        }

        #endregion Export to CSV file

        #region Import from CSV file

        public static void ImportCsvFile(EntityNode parentNode)
        {
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Properties.Resources.CsvFileIntegration_Filter;
                dialog.Multiselect = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (string fileName in dialog.FileNames)
                    {
                        // The node is expanded before each file is imported, and the import then
                        // refreshes it.
                        parentNode.Host.ExpandNode(parentNode);
                        ImportCsvFile(parentNode, fileName);
                    }
                }
            }
        }

        internal static void ImportCsvFile(EntityNode parentNode, string fileName)
        {
            // The folder is named after the file without its extension, so logins.csv becomes
            // logins.
            Entity folderEntity = parentNode.Client.CreateEntity(parentNode.Entity, "Folder", Path.GetFileNameWithoutExtension(fileName), false);
            ImportCsvFile(parentNode.Client, folderEntity, fileName);
            // The cached children do not contain the new folder, so they are dropped before the
            // host redraws the node.
            parentNode.Invalidate();
            parentNode.Host.RefreshNode(parentNode);
        }

        private static void ImportCsvFile(HandyVaultClient client, Entity parentEntity, string fileName)
        {
            using (DelimitedDataReader reader = new DelimitedDataReader(fileName))
            {
                int row = 0;
                while (reader.Read())
                {
                    // Counts every record read, including ones with no fields, so a default name
                    // reflects the record's position. An unnamed third record becomes Row 3.
                    row++;
                    if (reader.FieldCount > 0)
                    {
                        string name;
                        int nameColumn;
                        nameColumn = reader.GetOrdinal("Name");
                        // Without a Name column, the first column supplies the name. nameColumn
                        // then stays negative, so the first column is also kept as an attribute.
                        if (nameColumn >= 0)
                            name = reader.GetString(nameColumn);
                        else
                            name = reader.GetString(0);
                        if (String.IsNullOrEmpty(name))
                            name = "Row " + row;

                        NameValueCollection values = new NameValueCollection();
                        // Every other column becomes an attribute keyed by its header. A file with
                        // Name, Url and User yields an Item with attributes Url and User.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (i != nameColumn)
                            {
                                values.Add(reader.GetName(i), reader.GetString(i));
                            }
                        }

                        // The entity is created first, and its attributes are written in a second
                        // call.
                        Entity entity = client.CreateEntity(parentEntity, "Item", name, false);
                        client.UpdateAttributeValues(entity, AttributeSet.Attribute, values);
                    }
                }
            }
        }
        #endregion Import from CSV file

        #region Helpers

        /// <summary>
        /// Only values containing a quote, comma or line break are wrapped, with inner quotes
        /// doubled: a"b becomes "a""b". Null is written as an empty field.
        /// </summary>
        private static string Quoted(string value)
        {
            if (value == null)
                return String.Empty;
            if (value.IndexOfAny(new[] { '"', ',', '\r', '\n' }) >= 0)
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        #endregion Helpers
    }
}
