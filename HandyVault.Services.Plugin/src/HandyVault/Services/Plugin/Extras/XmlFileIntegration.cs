/*
 * Writes an entity and all its non-deleted descendants to an XML file chosen in a save dialog. The
 * file-level overload opens one XmlWriter, and the recursive overload writes through it for the
 * whole tree. Each entity becomes an Entity element with id, name and type attributes, then up to
 * three Attributes groups, an optional Text element, and an optional Entities element holding the
 * children in the order the client returns them.
 */
namespace HandyVault.Services.Plugin.Extras
{
#region Using Directives

using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;

using HandyVault.Data;
using HandyVault.Services.Plugin.Properties;

#endregion

public static class XmlFileIntegration
{
    public static void ExportXmlFile(EntityNode node)
    {
        if (node == null)
            throw new ArgumentNullException("node");

        using (var dialog = new SaveFileDialog())
        {
            dialog.Filter = Resources.XmlFileIntegration_Filter;

            if (dialog.ShowDialog() == DialogResult.OK)
                ExportXml(node.Client, node.Entity, dialog.FileName);
        }
    }

    #region Implementation

    static void ExportXml(HandyVaultClient client, Entity entity, String fileName)
    {
        if (entity == null)
            throw new ArgumentNullException("entity");

        if (fileName == null)
            throw new ArgumentNullException("fileName");

        using (var writer = XmlWriter.Create(fileName))
            ExportXml(client, entity, writer);
    }

    static void ExportXml(HandyVaultClient client, Entity entity, XmlWriter writer)
    {
        // Returning here also skips the deleted entity's whole subtree, because its children are
        // only reached from below this point.
        if (entity.Deleted)
            return;

        writer.WriteStartElement("Entity");
        writer.WriteAttributeString("id", entity.EntityId.ToString());
        writer.WriteAttributeString("name", entity.Name);
        writer.WriteAttributeString("type", entity.TypeName);

        // The Attribute set is written under the name "Data", so export names differ from the
        // AttributeSet names.
        ExportXml(client, entity, writer, AttributeSet.Attribute, "Data");
        ExportXml(client, entity, writer, AttributeSet.Configuration, "Configuration");
        ExportXml(client, entity, writer, AttributeSet.InputMap, "InputMap");

        var text = client.GetText(entity);
        // Null and empty text both leave out the Text element, so the export cannot tell them
        // apart.
        if (!String.IsNullOrEmpty(text))
        {
            writer.WriteStartElement("Text");
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        // The Entities wrapper is opened on the first child only, so a leaf gets no empty element.
        // A deleted child still opens it, because the Deleted check runs inside the recursive
        // call. So a parent whose only child is deleted gets an empty Entities element.
        var children = client.GetEntities(entity);
        var hasChildren = false;

        foreach (var child in children)
        {
            if (!hasChildren)
            {
                writer.WriteStartElement("Entities");
                hasChildren = true;
            }

            ExportXml(client, child, writer);
        }

        // Closes Entities before the entity's own element, keeping the nesting balanced.
        if (hasChildren)
            writer.WriteEndElement();

        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes nothing for an empty set. Otherwise it writes an Attributes element labelled with
    /// attributeName, which holds one Attribute element per key with name and value.
    /// </summary>
    static void ExportXml(HandyVaultClient client, Entity entity, XmlWriter writer, AttributeSet attributeSet, String attributeName)
    {
        NameValueCollection values = client.GetAttributeValues(entity, attributeSet);
        if (values.Count > 0)
        {
            writer.WriteStartElement("Attributes");
            writer.WriteAttributeString("name", attributeName);

            foreach (String key in values)
            {
                // The NameValueCollection indexer joins several values under one key with commas,
                // so each key yields one Attribute; a null value is written as an empty string.
                var value = values[key] ?? String.Empty;

                writer.WriteStartElement("Attribute");
                writer.WriteAttributeString("name", key);
                writer.WriteAttributeString("value", value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
    }

    #endregion
}

} // HandyVault.Services.Plugin.Extras
